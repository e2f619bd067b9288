/*
 * Runs an enemy that burrows and resurfaces near its target as a state machine. AiUpdate skips
 * dead, vanishing or teleporting actors and handles dizziness first, then runs the current state
 * each frame, while ChangeState runs the entry actions of the new state. The cycle goes
 * TryToAppear, Appear, Attack, Hide, then Move and back to Appear, or back to TryToAppear when no
 * target is held. While moving, the mesh is hidden, the collider becomes a trigger and the actor
 * is marked invalid, and Appear reverses all three. Leaving Hide and dying both drop the bullet
 * prefab's aura at the plant's feet.
 */
using UnityEngine;

public class Plant : MultiShotEnemy {
	
	public enum State
	{
		TryToAppear,
		Appear,
		Attack,
		Hide,
		Move,
	}
	
	string Animation_Unhide = "unhide";
	string Animation_Hide = "hide";
	string GameObject_Effect = "Effect";
	
	public float m_attackIdleTime = 0.5f;
	
	Vector3 m_targetPosition;
	
	public float m_retargetInterval = 0.5f;
	
	GameObject m_mesh = null;
	GameObject m_lightning = null;
	float timer = 0.0f;
	
	State m_state = State.TryToAppear;
	
	float m_retargetTimer = 0.0f;
	
	void ChangeState(State state)
	{
		switch (state)
		{
		case State.TryToAppear:
			{
				// The plant stays parked at Actor.INVALID_POS until TryToAppear finds a free spot
				// and calls Appear, which moves it there.
				transform.position = Actor.INVALID_POS;
				break;
			}
		case State.Appear:
			{
				// The mesh child is looked up once and cached, so later Appear or Move entries
				// skip the search.
				if (m_mesh == null)
				{
					Transform tempTransform = gameObject.transform.FindChild(Global.MESH_CHILD_NAME);
					if (tempTransform)
					{
						m_mesh = tempTransform.gameObject;
					}
				}
				if (m_mesh)
				{
    				m_mesh.SetActiveRecursively(true);
				}
    			
    			AnimationManager.PlayAnimation(transform, Animation_Unhide);
    			// The Appear state counts this timer down to zero and then enters Attack, so the
    			// unhide animation finishes before any shot.
    			timer = AnimationManager.GetRealLength(transform, Animation_Unhide);
    			
				collider.isTrigger = false;
				
				m_Actor.m_invalid = false;
    			break;
    		}
		case State.Attack:
    		{
    			// The first shot after surfacing waits m_attackIdleTime, because UpdateAttack
    			// fires only when IsAttackCoolDown returns true.
    			m_Actor.SetAttackCoolDown(m_attackIdleTime);
    			break;
    		}
		case State.Hide:
    		{
    			AnimationManager.PlayAnimation(transform, Animation_Hide);
    			// The Hide state counts this timer down before it leaves the aura and picks the
    			// next state.
    			timer = AnimationManager.GetRealLength(transform, Animation_Hide);
    			break;
    		}
    	case State.Move:
    		{
    			if (m_mesh == null)
				{
					Transform tempTransform = gameObject.transform.FindChild(Global.MESH_CHILD_NAME);
					if (tempTransform)
					{
						m_mesh = tempTransform.gameObject;
					}
				}
				// The effect is a child of the mesh, so it can only be found once the mesh is
				// known.
				if (m_lightning == null && m_mesh)
				{
					Transform effectTransform = m_mesh.transform.FindChild(GameObject_Effect);
					if (effectTransform)
					{
						m_lightning = effectTransform.gameObject;
					}					
				}				
				if (m_mesh)
				{
    				m_mesh.SetActiveRecursively(false);
				}
				if (m_lightning)
				{
					m_lightning.active = true;
				}

				RetargetAndMove();
				
				// The plant is a trigger and marked invalid while it travels hidden. Entering
				// Appear sets both back.
				collider.isTrigger = true;
				
				m_Actor.m_invalid = true;
    		}
    		break;
		}
		
		// The new state is recorded only after its entry actions, so code inside a case still sees
		// the previous m_state.
		m_state = state;
	}
	
	void RetargetAndMove()
	{
		// m_target must be non-null here. Move is entered only when a target is held, and the Move
		// state checks IsValidObject before it retargets.
		m_targetPosition = SelectPos(m_target.transform.position);
		
		m_Actor.TargetMovePosition = m_targetPosition;
		m_Actor.SetActorStop(false);
		
		m_retargetTimer = m_retargetInterval;
	}
	
	public override void Start()
	{
		base.Start();

		ChangeState(State.TryToAppear);
	}
	
	public override void AiUpdate()
	{
		if (m_Actor.IsDead() || m_Actor.IsVanishing() || m_Actor.IsTeleporting())
		{
			return;
		}
		
		GameObject gainObject = null;
		float[] gainParam = new float[Global.CARE_PARAM_NUM];
		
		// Dizziness overrides every state, so timers and movement checks are frozen for as long as
		// the buff holds.
		if (m_Actor.BuffCare(Buff.BuffCareEnum.DIZZY, ref gainObject, ref gainParam))
		{
			DoDizzy();
			
			return;
		}
		
		switch (m_state)
		{
		case State.TryToAppear:
			{
				TryToAppear();
				break;
			}
		case State.Appear:
			{
				timer -= Time.deltaTime;
				
				if (timer <= 0.0f)
	            {
	                timer = 0.0f;
	                
					ChangeState(State.Attack);
	            }
	            
			    break;
			}
		case State.Attack:
			{
				if (m_Actor.BuffCare(Buff.BuffCareEnum.FIX_POS, ref gainObject, ref gainParam))
				{
					if (gainObject)
					{
						Vector3 dirVec = gainObject.transform.position - gameObject.transform.position;
						
						float dirX = 0.0f;
						float dirZ = 0.0f;
						
						// Each axis moves by at most gainParam[0] toward gainObject and ignores
						// offsets of 0.5 or less. For example, dirVec (2, 0, -0.3) with
						// gainParam[0] 0.5 gives a step of (0.5, 0, 0).
						if (Mathf.Abs(dirVec.x) > 0.5f)
						{
							dirX = dirVec.x / Mathf.Abs(dirVec.x);
						}
						
						if (Mathf.Abs(dirVec.z) > 0.5f)
						{
							dirZ = dirVec.z / Mathf.Abs(dirVec.z);
						}
						
						dirX *= Mathf.Min(Mathf.Abs(dirVec.x), Mathf.Abs(gainParam[0]));
						dirZ *= Mathf.Min(Mathf.Abs(dirVec.z), Mathf.Abs(gainParam[0]));
						
						gameObject.transform.position += new Vector3(dirX, 0.0f, dirZ);
						
						if (!AnimationManager.IsPlaying(transform, Global.Animation_Idle))
						{
							AnimationManager.PlayAnimation(transform, Global.Animation_Idle, WrapMode.Loop);
						}
					}
				}
				else
				{
					// A target that is no longer a valid object is dropped, which sends the plant
					// into Hide.
					if (!Global.IsValidObject(m_target))
					{
						m_target = null;
					}
					if (m_target)
					{
						// The plant keeps attacking only while the target is within ALARMRADIUS.
						// Outside it, the plant burrows.
						if (Vector3.Distance(transform.position, m_target.transform.position) <= 
							m_Actor.GetActorAttr(Attribute.AttributeEnum.ALARMRADIUS))
						{
							UpdateAttack((Weapon)m_Actor.GetEquip(Actor.EquipEnum.Weapon), m_target);
						}
		    			else
		    			{
		    				ChangeState(State.Hide);
		    			}
					}
					else
					{
		    			ChangeState(State.Hide);
					}
				}
				break;
			}
		case State.Hide:
			{
				timer -= Time.deltaTime;
				
				if (timer <= 0.0f)
	            {
	                timer = 0.0f;
	                
					// The aura is dropped where the plant goes underground, before it decides
					// whether to chase or search again.
					LeaveBulletAura();
					
					if (m_target)
					{
    					ChangeState(State.Move);
					}
					else
					{
						ChangeState(State.TryToAppear);
					}
	            }
	            
				break;
			}
		case State.Move:
		    {
		    	m_retargetTimer -= Time.deltaTime;
		    	if (m_retargetTimer <= 0.0f)
		    	{
		    		m_retargetTimer = m_retargetInterval;
					// The plant retargets only when the target has drifted more than half of
					// ATTACK_RADIUS from the chosen spot, checked at most every m_retargetInterval
					// seconds.
					if (Global.IsValidObject(m_target) && Vector3.Distance(m_targetPosition, m_target.transform.position) 
						> m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_RADIUS) * 0.5f)
					{
						RetargetAndMove();
					}
		    	}
		    	
		    	// When the actor stops moving, the plant surfaces wherever it stopped. Appear's
		    	// entry actions do not reposition it.
		    	if (m_Actor.IsActorMoveStop())
		    	{
		    		ChangeState(State.Appear);
		    	}
		    	
		    	break;
		    }
		}
	}
	
	void LeaveBulletAura()
	{
		// This assumes m_userPrefab carries a Bullet component.
		Bullet bullet = m_userPrefab.GetComponent<Bullet>();
		if (bullet.m_auraPrefab)
		{
			Vector3 pos = transform.position;
			// The aura is placed slightly above ground height (y 0.1), whatever the plant's own
			// height.
			pos.y = 0.1f;
			
			GameObject aura = (GameObject)Instantiate(bullet.m_auraPrefab, pos, Quaternion.identity);
			aura.GetComponent<Aura>().Owner = gameObject;
		}
	}
	
	public override void UpdateAttack(Weapon weapon, GameObject target)
	{
        if (weapon == null)
        {
            return;
        }
		
        if (target == null)
        {
            return;
        }
		
        // The actor is halted on every attack update, so the plant never walks while attacking.
        m_Actor.SetActorStop(true);
		
		float facing = m_Actor.MoveToward(target);
        // The plant fires only when MoveToward returns more than 0.95 and IsAttackCoolDown returns
        // true.
        if (facing > 0.95f && m_Actor.IsAttackCoolDown())
        {
            string attackAnimation = Global.Animation_Attack;
            string attackEndAnimation = Global.Animation_Attack_End;
            
            float speed = 1.0f;
            
			GameObject gainObject = null;
			float[] gainParam = new float[Global.CARE_PARAM_NUM];
            
			if (m_Actor.BuffCare(Buff.BuffCareEnum.ATTACK_SPEED, ref gainObject, ref gainParam))
			{
				// The ATTACK_SPEED buff replaces the default speed of 1. The animations, the
				// effect and the attack time all scale with it.
				speed = gainParam[0];
			}
			
            AnimationManager.PlayAnimation(transform, attackAnimation, speed);
            AnimationManager.PlayAnimation(transform, attackEndAnimation, true, speed);

            weapon.SetTarget(target);
            weapon.SetDamage(m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_POW));
			weapon.PrepareObjectsAttacked(target);
			
			weapon.PlayEffect(attackAnimation, speed);
            
			// The attack time shrinks with speed. For example, a 1.2 s animation at speed 2 gives
			// 0.6 s.
			weapon.SetAttackTime(AnimationManager.GetLength(transform, attackAnimation) / speed);
			
			// MultiShotEnemy.PostAttack counts the burst and sets either the short interval or the
			// full cooldown.
			PostAttack();
    		m_Actor.PlaySound(m_Actor.m_attackAudio);
        	m_Actor.ActorState = Actor.State.Attack;
        }
	}
	
	public void TryToAppear()
	{
		GameObject target = InitTarget(null);
		
		if (target == null)
		{
			return;
		}
		
		Vector3 pos = SelectPos(target.transform.position);
		
		bool bWalkable = AstarPath.IsPosNodeWalkable(pos);
		
		CapsuleCollider capsule = GetComponent<CapsuleCollider>();
		
		float scale = transform.localScale.x;
		
		// p0 and p1 are the centres of the capsule's lower and upper end spheres. For example,
		// height 2, radius 0.5 and scale 1 place p0 0.5 below the centre and p1 1 above p0.
		Vector3 p0 = pos + capsule.center * scale + Vector3.down *
			(capsule.height * scale - capsule.radius * scale * 2.0f) * 0.5f;
		
		Vector3 p1 = p0 + Vector3.up * (capsule.height * scale - capsule.radius * scale * 2.0f);
		
		int Character_Layer = 1 << LayerMask.NameToLayer(Global.CHARACTER_TAG);
		int Enemy_Layer = 1 << LayerMask.NameToLayer(Global.ENEMY_TAG);
		int Layer_Mask = Character_Layer | Enemy_Layer;
		
		bool bHit = Physics.CheckCapsule(p0, p1, capsule.radius * scale, Layer_Mask);
		
		// The plant appears only on a walkable node that no character or enemy overlaps. Otherwise
		// TryToAppear runs again next frame.
		if (bWalkable && !bHit)
		{
			Appear(target, pos);
		}
	}
	
	public void Appear(GameObject target, Vector3 pos)
	{
		m_target = target;
		
		transform.position = pos;
		
		m_Actor.ActorState = Actor.State.Idle;
		
		ChangeState(State.Appear);
	}
	
	/// <summary>
	/// The spot is picked between 0.33 and 0.5 of ATTACK_RADIUS from pos on each axis. With a
	/// radius of 6 this is 1.98 to 3. Index picks both offsets negative or both positive, so only
	/// two diagonal quadrants are used. Up to tries + 1 picks are made, and the last one is
	/// returned even if it is not walkable.
	/// </summary>
	public Vector3 SelectPos(Vector3 pos, int tries = 10)
	{
		float minDis = m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_RADIUS) * 0.33f;
		float maxDis = m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_RADIUS) * 0.5f;
		
		float[] X = new float[2];
		float[] Z = new float[2];
		
		X[0] = Random.Range(pos.x - maxDis, pos.x - minDis);
		X[1] = Random.Range(pos.x + minDis, pos.x + maxDis);
		Z[0] = Random.Range(pos.z - maxDis, pos.z - minDis);
		Z[1] = Random.Range(pos.z + minDis, pos.z + maxDis);
		
		int index = Random.Range(0, 2);

		Vector3 p = new Vector3(X[index], pos.y, Z[index]);

		if (AstarPath.IsPosNodeWalkable(p) || tries <= 0)
		{
			return p;
		}
		
		return SelectPos(pos, tries - 1);
	}
	
	public override void Die()
	{
		// The aura is dropped on death as well as on each burrow.
		LeaveBulletAura();
		
		base.Die();
	}
}
