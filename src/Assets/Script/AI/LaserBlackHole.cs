/*
 * Drives an enemy that patrols around its target, then crouches and opens a black hole that
 * applies buffs to nearby characters, then rests before repeating. BaseAI stores the target each
 * tick and MyAi dispatches on m_BlackHoleState. Each state method moves to the next state itself,
 * giving the cycle MOVE, PATROL, DOWN, CROUCH, WAIT, GET_UP and back to MOVE. The patrol, down and
 * wait timers are fields that each state resets as it leaves.
 */
using UnityEngine;

public class LaserBlackHole : Enemy
{
	public enum BlackHoleState
	{
		MOVE,
		PATROL,
		DOWN,
		CROUCH,
		WAIT,
		GET_UP
	}
	/// <summary>
	/// Starts as PATROL here, but Start switches it to MOVE, so the cycle begins by approaching the
	/// target.
	/// </summary>
	BlackHoleState m_BlackHoleState = BlackHoleState.PATROL;
	public GameObject m_FixPosBuffer;
	public GameObject m_DamageBuffer;
	public float m_dummTime = 2.0f;
	public string Animation_Get_Up = "get_up";
	public string Animation_Crouch = "crouch";
	public string Animation_Accumulate = "accumulate";
	public GameObject m_blackHolePerfab;
	public GameObject m_tipPerfab;
	GameObject m_tipEffect;
	GameObject m_blackHoleEffect;
	public float m_patrolMinTime = 2.0f;
	public float m_patrolMaxTime = 5.0f;
	public float m_waiteTotalTime = 3.0f;
	public float m_downTotalTime = 1.0f;
	float m_waiteTime = 0.0f;
	float m_downTime = 0.0f;
	float m_patrolTime = 0.0f;
	/// <summary>
	/// Random duration picked in Move from m_patrolMinTime to m_patrolMaxTime, then compared with
	/// m_patrolTime in Patrol.
	/// </summary>
	float m_patrolTotalTime = 0.0f;
	public override void Start()
	{
		base.Start();
		if( m_tipPerfab )
		{
			// The tip effect is created once and kept as a hidden child. It is shown only from the
			// end of patrol until Down spawns the black hole.
			m_tipEffect = Instantiate(m_tipPerfab,transform.position,transform.rotation)as GameObject;
			m_tipEffect.transform.parent = this.transform;
			m_tipEffect.SetActiveRecursively(false);
		}
		m_BlackHoleState = BlackHoleState.MOVE;
	}
	public override void BaseAI(GameObject selectTarget, Vector3 selectPoint)
	{
		// No AI step runs while the actor is dead, vanishing or teleporting, so the state timers
		// pause as well.
		if( m_Actor.IsDead() || m_Actor.IsVanishing() || m_Actor.IsTeleporting() )
		{
			return;
		}
		// An invalid target skips the tick entirely, leaving the state and its timers unchanged.
		if( Global.IsValidObject( selectTarget ) )
		{
			m_selectTarget = selectTarget;
			MyAi();
		}
	}
	public void MyAi()
	{
		switch( m_BlackHoleState )
		{
		case BlackHoleState.MOVE:
			Move();
			break;
		case BlackHoleState.PATROL:
			Patrol();
			break;
		case BlackHoleState.CROUCH:
			Crouch();
			break;
		case BlackHoleState.WAIT:
			Wait();
			break;
		case BlackHoleState.GET_UP:
			GetUp();
			break;
		case BlackHoleState.DOWN:
			Down();
			break;
		}
	}
	public void Move()
	{
		if( m_selectTarget )
		{
			// Inside attack radius the enemy switches to patrolling around the target. If ten
			// tries find no walkable point, it stands still and tries again next tick.
			if( m_Actor.IsInAttackRadius( m_selectTarget ) )
			{
				Vector3 findPos = Vector3.zero;
				if( FindParrolPos(ref findPos) )
				{
					m_Actor.TargetMovePosition = findPos;
					m_Actor.SetActorStop(false);
					m_patrolTotalTime = Random.Range( m_patrolMinTime , m_patrolMaxTime );
					m_patrolTime = 0;
					m_BlackHoleState = BlackHoleState.PATROL;
				}
				else
				{
					m_Actor.SetActorStop(true);
				}
			}
			else
			{
				SetPositionAndMove( m_selectTarget );
			}
		}
		else
		{
			Stop();
		}
	}
	public void Down()
	{
		// Waits m_downTotalTime seconds (default 1) with the tip effect showing. It then swaps the
		// tip for the black hole effect and starts the accumulate animation, whose length sets how
		// long CROUCH lasts.
		m_downTime += Time.deltaTime;
		if( m_downTime > m_downTotalTime )
		{
			if( m_tipEffect )
			{
				m_tipEffect.SetActiveRecursively(false);
			}
			if( m_blackHolePerfab )
			{
				m_blackHoleEffect = Instantiate(m_blackHolePerfab,transform.position,transform.rotation)as GameObject;
				m_blackHoleEffect.transform.parent = this.transform;
			}
			AnimationManager.PlayAnimation( transform ,Animation_Accumulate);
			m_downTime = 0.0f;
			m_BlackHoleState = BlackHoleState.CROUCH;
		}
	}
	public bool FindParrolPos( ref Vector3 pos )
	{
		Vector3 targetForward = m_selectTarget.transform.TransformDirection( Vector3.forward );
		float attackRange = m_Actor.GetActorAttr( Attribute.AttributeEnum.ATTACK_RADIUS );
		float moveRange = attackRange * 0.75f;
		// Tries up to ten random headings around the target and returns the first candidate whose
		// A* node is walkable. With no active A* graph every try fails and the method returns
		// false.
		for( int i = 0;i <10;++i )
		{
			Quaternion turn  = Random.rotation;
			// Zeroing x and z and renormalising y and w leaves a pure rotation about the vertical
			// axis.
			turn.z = 0.0f;
			turn.x = 0.0f;
			float length = Mathf.Sqrt( turn.y * turn.y + turn.w * turn.w );
			turn.y /= length;
			turn.w /= length;
			Vector3 candidate = turn * targetForward;
			// The offset (moveRange, 0, moveRange) has length moveRange * 1.414. With an attack
			// radius of 8, moveRange is 6, so the point lands about 8.5 units from the target at a
			// random bearing.
			candidate = turn *  new Vector3( moveRange , 0.0f , moveRange) + m_selectTarget.transform.position;
			if( AstarPath.active )
			{
				AstarClasses.Int3 position = AstarPath.ToLocal(candidate);
				AstarClasses.Node node = AstarPath.GetNode(position);
				if( node.walkable )
				{
					pos = candidate;
					return true;
				}
			}
		}
		return false;
	}
	public void Patrol()
	{
		m_patrolTime += Time.deltaTime ;
		if( m_patrolTime < m_patrolTotalTime )
		{
			// A new point is picked only once the enemy is within 0.5 units of the current one, so
			// it keeps walking between random points until the patrol time runs out.
			if( Vector3.Distance(m_Actor.TargetMovePosition,gameObject.transform.position) < 0.5f )
			{
				Vector3 findPos = Vector3.zero;
				if( FindParrolPos(ref findPos) )
				{
					m_Actor.TargetMovePosition = findPos;
					m_Actor.SetActorStop(false);
				}
			}
		}
		else
		{
			// Patrol time is used up, so the enemy stops, crouches and shows the tip effect where
			// the black hole will open after DOWN's delay.
			m_Actor.SetActorStop(true);
			AnimationManager.PlayAnimation( transform,Animation_Crouch);
			m_patrolTime = 0.0f;
			if( m_tipEffect )
			{
				m_tipEffect.SetActiveRecursively(true);
			}
			
			m_BlackHoleState = BlackHoleState.DOWN;
		}
	}
	public void Stop()
	{
		// Acts only while the actor is moving, pinning its move target to its current position.
		if( false ==  m_Actor.IsActorMoveStop())
		{
			m_Actor.TargetMovePosition = transform.position;
			m_Actor.SetActorStop(true);
		}
	}
	public void Wait()
	{
		m_waiteTime += Time.deltaTime;
		if( m_waiteTime > m_waiteTotalTime )
		{
			m_BlackHoleState = BlackHoleState.GET_UP;
			m_waiteTime = 0.0f;
			AnimationManager.PlayAnimation( transform,Animation_Get_Up);
		}
	}
	public void GetUp()
	{
		// Returns to MOVE once get_up finishes. Each timer was reset when its state ended, so the
		// next cycle starts fresh.
		if( false == AnimationManager.IsPlaying( transform,Animation_Get_Up) )
		{
			m_BlackHoleState = BlackHoleState.MOVE;
		}
	}
	public void Crouch()
	{
		// effectEnable stays true while the accumulate animation plays. On the tick it finishes,
		// the black hole is destroyed, the state moves to WAIT, and every character has this
		// enemy's buffs removed.
		bool effectEnable = true;
		if( false == AnimationManager.IsPlaying( transform,Animation_Accumulate ))
		{
			if( m_blackHoleEffect )
			{
				Object.Destroy( m_blackHoleEffect );
			}
			m_BlackHoleState = BlackHoleState.WAIT;
			effectEnable  = false;
		}
		if( LevelInfo.Active )
		{
			// The list is copied to an array first, so the loop walks a snapshot taken this tick.
			GameObject[] gos = LevelInfo.Active.m_currentCharObjects.ToArray();
			foreach( GameObject player in gos )
			{
				if( player )
				{
					Actor actor = player.GetComponent<Actor>();
					if( actor )
					{
						if( effectEnable )
						{
							float dis = Vector3.Distance( player.transform.position , transform.position);
							// Characters within 4 units get the damage buff, and farther ones go
							// through DelSomeBodySendBuff. After that, the fix-position buff below
							// is added to every character, near or far.
							if( dis < 4.0f )
							{
								actor.AddBuff( m_DamageBuffer ,  gameObject , player );
							}
							else
							{
								actor.DelSomeBodySendBuff( gameObject );
							}
							actor.AddBuff( m_FixPosBuffer ,  gameObject , player );
						}
						else
						{
							actor.DelSomeBodySendBuff( gameObject );
						}
					}
				}
			}
		}
	}
	public override void UpdateAttack(Weapon weapon , GameObject target)
	{
	}
	public override GameObject RefreshTarget()
	{
		// When m_lockAI is set, the current m_target is kept instead of letting the base class
		// choose a new one.
		if( !m_lockAI )
		{
			return base.RefreshTarget();
		}
		return m_target;
	}
	public override float DamageAdjust()
	{
		// Returns 1 only in WAIT and 0 in every other state, so the value is nonzero only while
		// the enemy rests after the black hole closes.
		if( m_BlackHoleState == BlackHoleState.WAIT )
			return 1.0f;
		return 0.0f;
	}
}
