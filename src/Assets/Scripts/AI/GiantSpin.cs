/*
 * Drives a giant enemy through a state machine that AiUpdate advances once per call. Idle passes
 * to Move, which walks toward a target; once the target is in attack radius with no wall between
 * them, a series of SpinPrepare and Spin phases begins. ChangeState does each state's entry work
 * (animations, speed, stop flag, timers), while AiUpdate counts those timers down and picks the
 * next state. The Spin type ends its spins Exhausted and takes extra damage. The Charge_Slam type
 * charges at a fixed point and finishes with a delayed area slam. DamageAdjust reads the current
 * state to scale incoming damage, and CheckSpin and CheckSlam deal hits through SendMessage.
 */
using UnityEngine;

public class GiantSpin : Giant 
{
	public enum Type
	{
		Spin,
		Charge_Slam
	}
	public Type m_giantType;
	
    string Animation_Exhausted = "stun";
   	/// <summary>
   	/// These are swapped to the attack clip on entering Spin and restored on Move, so anything
   	/// playing Animation_Walk or Animation_Idle plays the spin loop while spinning.
   	/// </summary>
   	[HideInInspector]
    public string Animation_Walk = Global.Animation_Walk;
    public string Animation_Idle = Global.Animation_Idle;
	
	string Animation_Slam_Prepare = "attack_prepare_1";
	string Animation_Slam = "attack_1";
	string Animation_Slam_End = "attack_end_1";
	
	public float m_slamRadius = 2.0f;
	/// <summary>
	/// This is the hold after the slam prepare clip; the slam hit lands when m_slamTimer drops to
	/// this value.
	/// </summary>
	public float m_slamDummTime = 2.0f;
	
	/// <summary>
	/// Zero means a spin hit may land this frame; after a hit it counts down from
	/// m_spinDamageInterval.
	/// </summary>
	float m_spinDamageTimer;
	
	public float m_spinMoveSpeed = 2;
	public float m_spinRadius = 2;
		
	public float m_spinDamageInterval = 0.5f;
	public int m_maxSpinTime = 3;
	public float m_timeOfEachSpin = 3;
	public float m_exhaustedTime = 4;
	
	float m_baseMoveSpeed;
	
	/// <summary>
	/// Spins left. It is set in Move and decremented on each entry to SpinPrepare, so it reads 0
	/// during the last spin.
	/// </summary>
	int m_spinTime;
	float m_spinTimer;
	
	float m_exhaustedTimer;
	
	/// <summary>
	/// When true, Slam replaces Exhausted after the last spin; Start sets it only for Charge_Slam.
	/// </summary>
	bool m_slamAfterSpin;
	float m_slamTimer;
	
    public enum State
    {
        Idle = 0,
		Move,
		SpinPrepare,
        Spin,
        Exhausted,
		Slam
    }
	
	GameObject m_effect;
	
	float timer;
	
	State m_state = State.Idle;
    /// <summary>
    /// Runs the entry actions of the new state, then records it. Asking for the current state does
    /// nothing, so a second call for the same state in one frame is harmless.
    /// </summary>
    private void ChangeState(State state)
    {
        if (m_state == state)
            return;

		// m_state still holds the old state here, so the tinted meshes shown in SpinPrepare are
		// hidden only when Spin is left.
		if(m_state == State.Spin)
		{
			HideAttackEffect();
		}
		
		switch(state)
		{
		case State.Move:
			m_target = InitTarget(null);
			// Resetting to Idle makes UpdateWalkState restart the gait from the beginning.
			if(m_giantType == Type.Spin)
				ChangeWalkState(WalkState.Idle);
			Animation_Walk = Global.Animation_Walk;
        	Animation_Idle = Global.Animation_Idle;
			m_Actor.MoveSpeed = m_baseMoveSpeed;
			m_Actor.SetActorStop(false);
			break;
		case State.SpinPrepare:
			ShowAttackEffect();
			
			m_Actor.SetActorStop(true);
            transform.LookAt(m_target.transform.position);
			
			// Each prepare uses up one spin; AiUpdate checks for 0 when a spin ends.
			m_spinTime--;
			AnimationManager.PlayAnimation(transform, Global.Animation_Attack_Prepare);
			timer = AnimationManager.GetRealLength(transform, Global.Animation_Attack_Prepare);
			
			// The spin aims at the nearest point on the target's bounds as it is now; Charge_Slam
			// keeps this point for the whole charge.
			m_Actor.TargetMovePosition = m_target.collider.ClosestPointOnBounds(transform.position);
			break;
		case State.Spin:
			m_Actor.SetActorStop(false);
            // The path is computed only when the actor is released, toward the point chosen in
            // SpinPrepare.
            AstarPath.CalculatePaths(m_Actor.GetSeeker(), transform.position, m_Actor.TargetMovePosition);
			Animation_Walk = Global.Animation_Attack;
        	Animation_Idle = Global.Animation_Attack;
			
			m_spinTimer = m_timeOfEachSpin;
			AnimationManager.PlayAnimation(transform, Global.Animation_Attack, WrapMode.Loop);
			m_Actor.MoveSpeed = m_spinMoveSpeed;
        	break;
		case State.Exhausted:
			
			transform.LookAt(m_target.transform.position);
			
			m_Actor.SetActorStop(true);
			m_Actor.MoveSpeed = m_baseMoveSpeed;
			m_exhaustedTimer = m_exhaustedTime;
			AnimationManager.PlayAnimation(transform, Global.Animation_Attack_End);
         	AnimationManager.PlayAnimation(transform, Animation_Exhausted, true, WrapMode.Loop);
			break;
		case State.Slam:
			
			transform.LookAt(m_Actor.TargetMovePosition);
            m_Actor.SetActorStop(true);
			m_Actor.MoveSpeed = m_baseMoveSpeed;
		
			// The full slam duration is the prepare clip plus the hold. For example, a 1.2 s clip
			// plus 2 s gives 3.2; the hit lands at 2.0 and the end clip starts at 0.
			m_slamTimer = AnimationManager.GetRealLength(transform, Animation_Slam_Prepare) + m_slamDummTime;
			m_lockAI = true;
			 
			AnimationManager.PlayAnimation(transform, Animation_Slam_Prepare);
         	AnimationManager.PlayAnimation(transform, Animation_Slam, true, WrapMode.Loop);
			
			break;
		}
		m_state = state;
	}
	
	
	/// <summary>
	/// Returns the multiplier for incoming damage. The angle between attacker-to-giant and the
	/// giant's forward is 90 or more when the attacker is in front. Straight ahead gives 180 and
	/// reduces damage to m_faceDamageProportion; straight behind gives 0 and returns 1. Charge_Slam
	/// applies this in every state, but Spin applies it only in Move.
	/// </summary>
	public override float DamageAdjust()
	{
		if(m_giantType == Type.Charge_Slam)
		{
			if(Attacker)
			{
				Vector3 fromAttacker = transform.position - Attacker.transform.position;
				Vector3 forward = (transform.forward);
				
				float angle = Vector3.Angle(fromAttacker, forward);
				
				if(angle >= 90)
				{
					float timeOffset = Time.time - m_shieldTime;
					// The shield prefab spawns at most once per 0.5 s, while the reduction applies
					// to every frontal hit.
					if(timeOffset > 0.5f)
					{
						if(m_defenceShield)
						{
							// spawn shield object !				
							GameObject.Instantiate(m_defenceShield, transform.position, transform.rotation);
						}
						m_shieldTime = Time.time;
					}
					return m_faceDamageProportion;
				}
			}
		}
		else if(m_giantType == Type.Spin)
		{
			switch(m_state)
			{
				case State.Move:
					if(Attacker)
					{
						Vector3 fromAttacker = transform.position - Attacker.transform.position;
						Vector3 forward = (transform.forward);
						
						float angle = Vector3.Angle(fromAttacker, forward);
						
						if(angle >= 90)
						{
							float timeOffset = Time.time - m_shieldTime;
							if(timeOffset > 0.5f)
							{
								if(m_defenceShield)
								{
									// spawn shield object !				
									GameObject.Instantiate(m_defenceShield, transform.position, transform.rotation);
								}
								m_shieldTime = Time.time;
							}
							return m_faceDamageProportion;
						}
					}
					break;
				case State.SpinPrepare:
				// While preparing or spinning, damage is reduced from any direction, and the
				// shield is turned toward the attacker.
				case State.Spin:
					if(m_defenceShield && Attacker)
					{
						Vector3 vec = Attacker.transform.position - transform.position;
						float timeOffset = Time.time - m_shieldTime;
						if(timeOffset > 0.5f)
						{
							if(m_defenceShield)
							{
								// spawn shield object !				
								GameObject.Instantiate(m_defenceShield, transform.position, Quaternion.LookRotation(vec));
							}
							m_shieldTime = Time.time;
						}
					}
					return m_faceDamageProportion;
				case State.Exhausted:
					// Exhausted giants take more damage, double with the default value.
					return m_exhaustedDamageProportion;
			}
		}
		// Idle, Slam, hits from behind and a missing Attacker all take full damage.
		return 1;
	}
	
	public float m_exhaustedDamageProportion = 2f;
	
	private WalkState m_walkState = WalkState.Idle;
	
	/// <summary>
	/// Values 0 to 3 index Animation_Slow_Walk. Idle (-1) never indexes it, because its case only
	/// stops animation.
	/// </summary>
	public enum WalkState
	{
		Left_Move, 
		Left_Idle, 
		Right_Move, 
		Right_Idle,
		Idle = -1
	}
	
	string[] Animation_Slow_Walk = 
	{
		"walk_move",
		"walk_idle1",
		"walk_move1",
		"walk_idle"
	};
	
	float m_walkTimer;
	public float m_walkIdleTime = 0.5f;
	
	/// <summary>
	/// For Spin giants in Move, any slow walk clip counts. Otherwise only the clip named by
	/// Animation_Walk counts, and that is the attack clip while spinning.
	/// </summary>
	public bool IsPlayingWalkAnim()
	{
		Animation anim = AnimationManager.GetBaseAnim(transform);
		if(m_giantType == Type.Spin)
		{
			if(m_state == State.Move)
			{
				foreach(string animation in this.Animation_Slow_Walk)
				{
					if(anim.IsPlaying(animation))
						return true;
				}
			}
			else
			{
				return anim.IsPlaying(Animation_Walk);
			}
		}
		else if(m_giantType == Type.Charge_Slam)
		{
			return anim.IsPlaying(Animation_Walk);
		}
		return false;
	}
	
	/// <summary>
	/// Move states run for their clip's length and idle states for m_walkIdleTime; UpdateWalkState
	/// counts m_walkTimer down.
	/// </summary>
	public void ChangeWalkState(WalkState walkstate)
	{
		if (m_walkState == walkstate)
            return;
		
		switch(walkstate)
		{
		case WalkState.Idle:
			AnimationManager.StopAnimation(transform);
			break;
		case WalkState.Left_Move:
			AnimationManager.PlayAnimation(transform, Animation_Slow_Walk[(int)walkstate]);
			m_walkTimer = AnimationManager.GetRealLength(transform, Animation_Slow_Walk[(int)walkstate]);
			break;
		case WalkState.Left_Idle:
			AnimationManager.PlayAnimation(transform, Animation_Slow_Walk[(int)walkstate], WrapMode.Loop);
			m_walkTimer = m_walkIdleTime;
			break;
		case WalkState.Right_Move:
			AnimationManager.PlayAnimation(transform, Animation_Slow_Walk[(int)walkstate]);
			m_walkTimer = AnimationManager.GetRealLength(transform, Animation_Slow_Walk[(int)walkstate]);
			break;
		case WalkState.Right_Idle:
			AnimationManager.PlayAnimation(transform, Animation_Slow_Walk[(int)walkstate], WrapMode.Loop);
			m_walkTimer = m_walkIdleTime;
			break;
		}
		m_walkState = walkstate;
				
	}
	
    public override void Start()
    {
        base.Start();
		// The speed is read after base setup so that Move, Exhausted and Slam can restore the
		// speed Spin replaces.
		m_baseMoveSpeed = m_Actor.MoveSpeed;
		if(m_giantType == Type.Charge_Slam)
			m_slamAfterSpin = true;
    }
	
	/// <summary>
	/// Steps the Spin giant's stop-and-go gait: Left_Move, Left_Idle, Right_Move, Right_Idle, then
	/// Left_Move again. The follower is told to Walk while a move clip plays and to Stay while an
	/// idle clip plays, so the giant advances only during step clips. Idle leaves the cycle only
	/// when the follower already has the Walk command.
	/// </summary>
	void UpdateWalkState()
	{
		switch(m_walkState)
		{
		case WalkState.Idle:
			if(m_Actor.GetAiFollow() && m_Actor.GetAiFollow().command == AIFollow.Command.Walk)
				ChangeWalkState(WalkState.Left_Move);
			break;
		case WalkState.Left_Move:
			if(m_Actor.GetAiFollow() && AnimationManager.IsPlaying(transform, Animation_Slow_Walk[(int)m_walkState]))
				m_Actor.GetAiFollow().command = AIFollow.Command.Walk;
			
			m_walkTimer -= Time.deltaTime;
			if(m_walkTimer <= 0)
				ChangeWalkState(WalkState.Left_Idle);
			break;
		case WalkState.Left_Idle:
			if(m_Actor.GetAiFollow() && AnimationManager.IsPlaying(transform, Animation_Slow_Walk[(int)m_walkState]))
				m_Actor.GetAiFollow().command = AIFollow.Command.Stay;
			
			m_walkTimer -= Time.deltaTime;
			if(m_walkTimer <= 0)
				ChangeWalkState(WalkState.Right_Move);
			break;
		case WalkState.Right_Move:
			if(m_Actor.GetAiFollow() && AnimationManager.IsPlaying(transform, Animation_Slow_Walk[(int)m_walkState]))
				m_Actor.GetAiFollow().command = AIFollow.Command.Walk;
			
			m_walkTimer -= Time.deltaTime;
			if(m_walkTimer <= 0)
				ChangeWalkState(WalkState.Right_Idle);
			break;
		case WalkState.Right_Idle:
			if(m_Actor.GetAiFollow() && AnimationManager.IsPlaying(transform, Animation_Slow_Walk[(int)m_walkState]))
				m_Actor.GetAiFollow().command = AIFollow.Command.Stay;
			
			m_walkTimer -= Time.deltaTime;
			if(m_walkTimer <= 0)
				ChangeWalkState(WalkState.Left_Move);
			break;
		}
	}
	
	public override void AiUpdate()
	{
		// check our actor's state
		if (m_Actor.IsDead() || m_Actor.IsVanishing() || m_Actor.IsTeleporting())
			return;
		
		// get curse status from player
		GameObject selectplayer = null;
		float[] param = new float[Global.CARE_PARAM_NUM];

		// fix position of ai actor
		if(m_Actor.BuffCare(Buff.BuffCareEnum.FIX_POS, ref selectplayer, ref param))
		if(selectplayer)
		{				
			// Pulls the giant toward the buff's player one axis at a time. Each axis moves by its
			// sign times min(distance, |param[0]|), and an axis within 0.5 does not move. With
			// param[0] 1, offset.x 3 moves 1 and offset.x 0.3 moves 0.
			Vector3 offset = selectplayer.transform.position - base.gameObject.transform.position;
			
			float lOffsetX = 0;
			float lOffsetZ = 0;
			
			if(Mathf.Abs(offset.x) > 0.5f)
				lOffsetX = offset.x / Mathf.Abs(offset.x);
			
			if(Mathf.Abs(offset.z) > 0.5f)
				lOffsetZ = offset.z / Mathf.Abs(offset.z);
			
			lOffsetX *= Mathf.Min(Mathf.Abs(offset.x), Mathf.Abs(param[0]));
			lOffsetZ *= Mathf.Min(Mathf.Abs(offset.z), Mathf.Abs(param[0]));
			
			base.gameObject.transform.position += new Vector3(lOffsetX, 0, lOffsetZ);
			
			// Any state except Exhausted is cut to Idle and the update ends; the next unbuffed
			// update goes back to Move. An exhausted giant falls through and keeps its stun
			// countdown.
			if(m_state != State.Exhausted)
			{
				Animation anim = AnimationManager.GetBaseAnim(transform);
	            if(anim && !anim.IsPlaying(Global.Animation_Idle)) {
	            	anim.Play(Global.Animation_Idle);
	            }
				
				ChangeState(State.Idle);
			
				return;
			}
		}
		
		
		if(m_state == State.Idle)
		{
			ChangeState(State.Move);
		}
		
		switch(m_state)
        {
			case State.Move:
				if(m_giantType == Type.Spin)
				{
					UpdateWalkState();
				}
				
				// select target
				m_target = RefreshTarget();
				if(m_target && m_target.collider)
				{
					m_Actor.TargetMovePosition = m_target.collider.ClosestPointOnBounds(transform.position);
					
					// The mask holds only the Wall layer, so a wall between the two centres blocks
					// the attack.
					if(m_Actor.IsInAttackRadius(m_target) && !Physics.Linecast(transform.position, m_target.transform.position, 1 << LayerMask.NameToLayer(Global.Wall_Layer)))
					{
						// Charge_Slam always gets one spin. Spin adds 0 to m_maxSpinTime - 1 more,
						// because integer Random.Range excludes its maximum; the default of 3
						// gives 1 to 3 spins.
						m_spinTime = 1;
						if(m_giantType == Type.Spin)
							m_spinTime += Random.Range(0, m_maxSpinTime);

						ChangeState(State.SpinPrepare);
					}
				}
				break;
			case State.SpinPrepare:
				timer -= Time.deltaTime;
				if(timer <= 0)
				{
					timer = 0;
					ChangeState(State.Spin);
				}
				break;
			case State.Spin:
				
			if(m_target && m_target.collider)
			{
				
				m_spinTimer -= Time.deltaTime;
				if(m_spinTimer <= 0)
				{
					m_spinTimer = 0;
					
					// When a spin ends, a lost target returns to Move, the last spin ends in
					// Exhausted or Slam, and any other spin leads to another prepare.
					if(!Global.IsValidObject(m_target))
					{
						ChangeState(State.Move);
					}
					else if(m_spinTime == 0)
					{
						if(!m_slamAfterSpin)
						{
							ChangeState(State.Exhausted);
						}
						else
						{
							ChangeState(State.Slam);
						}
					}
					else
					{
						ChangeState(State.SpinPrepare);
					}
				}
				
				bool damageTarget = false;
				if(LevelInfo.Active)
				{
					// One pass damages every character in range at once, then waits
					// m_spinDamageInterval. A pass with no hit leaves the timer at 0, so it tries
					// again next frame.
					if(m_spinDamageTimer == 0)
					{
						bool isdamage = false;
						foreach(GameObject other in LevelInfo.Active.m_currentCharObjects.ToArray())
						{
							if(CheckSpin(other))
							{
								isdamage = true;
								if(other == m_target)
									damageTarget = true;
							}
						}
						if(isdamage == true)
							m_spinDamageTimer = m_spinDamageInterval;
					}
					else
					{
						m_spinDamageTimer -= Time.deltaTime;
						if(m_spinDamageTimer <= 0)
						{
							m_spinDamageTimer = 0;
						}
					}
				}

				if(m_giantType == Type.Spin)
				{
					// Spin giants re-aim at the target every frame, while Charge_Slam keeps the
					// point set in SpinPrepare.
					m_Actor.TargetMovePosition = m_target.collider.ClosestPointOnBounds(transform.position);
				}
				else if(m_giantType == Type.Charge_Slam)
				{				
					// Charge_Slam slams on reaching that point (within its own capsule radius plus
					// m_spinRadius) or as soon as a spin hit lands on its target.
					if(Vector3.Distance(transform.position, m_Actor.TargetMovePosition) <= ((CapsuleCollider)collider).radius + m_spinRadius)
					{
						ChangeState(State.Slam);
					}
					
					if(damageTarget)
					{
						ChangeState(State.Slam);
					}
				}
			}
			else
				ChangeState(State.Move);
				break;
			case State.Exhausted:
				
				m_exhaustedTimer -= Time.deltaTime;
				if(m_exhaustedTimer <= 0)
				{
					m_exhaustedTimer = 0;
					ChangeState(State.Move);
				}
				
				break;
			case State.Slam:
			
				// Phase one counts down the prepare clip. When the timer crosses m_slamDummTime,
				// the hit lands once: an effect appears at the weapon bone, parented to the giant,
				// and CheckSlam runs on every character.
				if(m_slamTimer > m_slamDummTime)
				{
					m_slamTimer -= Time.deltaTime;
					if(m_slamTimer <= m_slamDummTime)
					{
						// Only one slam effect exists at a time, so any earlier one is removed
						// first.
						if(m_effect)
							GameObject.DestroyImmediate(m_effect);
							
							
						if(m_userPrefab)
						{
							Actor actor = GetComponent<Actor>();
							Transform weapon_bone = actor.GetWeaponTransfrom();
							
							m_effect = (GameObject)GameObject.Instantiate(m_userPrefab, weapon_bone.position, Quaternion.identity);
							m_effect.transform.parent = transform;						
						}
						
						if(LevelInfo.Active)
						{
							foreach(GameObject other in LevelInfo.Active.m_currentCharObjects.ToArray())
							{
								CheckSlam(other);
							}
						}
					}
				}
				else if(m_slamTimer > 0)
				{
					// Phase two holds for the rest of m_slamDummTime, then plays the end clip.
					m_slamTimer -= Time.deltaTime;
					if(m_slamTimer <= 0)
					{
						m_slamTimer = 0;
						AnimationManager.PlayAnimation(transform, Animation_Slam_End);
					}
				}
				else if(!AnimationManager.IsPlaying(transform, Animation_Slam_End))
				{					
					// Phase three returns to Move once the end clip has stopped playing.
					ChangeState(State.Move);
				}
				break;
		}
	}
	
	/// <summary>
	/// Measures from the weapon bone to the nearest bounds point of the object, or to its position
	/// if it has no collider. Within m_slamRadius it sends the hurt effect, the attacker and
	/// ATTACK_POW damage, and returns true.
	/// </summary>
	bool CheckSlam(GameObject go)
	{
		if(go == null)
			return false;
		
		Actor actor = GetComponent<Actor>();
		Transform weapon_bone = actor.GetWeaponTransfrom();
		
		Vector3 point;
		if(go.collider)
		{
			point = go.collider.ClosestPointOnBounds(weapon_bone.position);
		}
		else
		{
			point = go.transform.position;
		}
		
		if(Vector3.Distance(point, weapon_bone.position) <= m_slamRadius)
		{
			go.SendMessage("PlayHurtEffect", point);
			go.SendMessage("SetAttacker", this.gameObject);
			go.SendMessage("OnApplyDamage", m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_POW));
			return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// Sends the same hit messages as CheckSlam, but measures from the giant's centre with a reach
	/// of m_spinRadius plus its own capsule radius (2 + 0.5 gives 2.5). Objects without a collider
	/// are never hit.
	/// </summary>
	bool CheckSpin(GameObject go)
	{
		if(go && go.collider)
		{
			Vector3 point = go.collider.ClosestPointOnBounds(transform.position);
			
			if(Vector3.Distance(transform.position, point) <= m_spinRadius + ((CapsuleCollider)collider).radius)
			{
				go.SendMessage("PlayHurtEffect", point);
				go.SendMessage("SetAttacker", this.gameObject);
				go.SendMessage("OnApplyDamage", m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_POW));
				return true;
			}
		}
		return false;
	}
}
