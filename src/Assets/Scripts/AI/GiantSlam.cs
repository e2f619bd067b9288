/*
 * Runs a giant's slam attack as a timed sequence that the per-frame BaseAI drives. UpdateAttack
 * starts the sequence: it plays the prepare and looping attack animations, sets three countdown
 * timers and locks the AI. BaseAI then counts the timers down, and the damage and end animation
 * fire as each one reaches zero. While locked, the AI neither retargets nor moves, and it unlocks
 * once both the attack and end timers are zero. A fix-position buff overrides everything: it
 * zeroes the timers and unlocks the AI. DamageAdjust scales the damage taken from attackers in
 * front of the giant.
 */
using UnityEngine;
using System;

public class GiantSlam : Giant
{
	protected string m_currentAttackPrepareAnim;
	
	private float m_attackAnimTimer;	
	private float m_endAnimTimer;	
	private float m_doDamageTimer;
	
	public float m_dummTime = 2;
	
	public override void Die()
	{
		// Stops any pending invokes and hides the attack effect before the base death handling.
		base.CancelInvoke();
		HideAttackEffect();
		
		base.Die();
	}
	
	// implement Giant's behaviour
	public override void BaseAI(GameObject selectTarget, Vector3 selectPoint)
	{
		// check our actor's state
		if (m_Actor.IsDead() || m_Actor.IsVanishing() || m_Actor.IsTeleporting())
			return;
		
		// get curse status from player
		GameObject selectplayer = null;
		float[] param = new float[Global.CARE_PARAM_NUM];
		
		// fix position of ai actor
		if(m_Actor.BuffCare(Buff.BuffCareEnum.FIX_POS, ref selectplayer, ref param))
		{
			// The buff pulls the giant toward the player, one step per axis. Each step is the sign
			// of the offset times min(|offset|, |param[0]|), and an axis within 0.5 does not move.
			// Example: offset (3, 0, 0.3) with param[0] = 0.2 moves the giant by (0.2, 0, 0). The
			// method returns here even when no player was given.
			if(selectplayer)
			{				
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
				
				if(!AnimationManager.IsPlaying(transform, Global.Animation_Idle)) {
					AnimationManager.PlayAnimation(transform, Global.Animation_Idle, WrapMode.Loop);
				}
				
				m_attackAnimTimer = 0;
				m_endAnimTimer = 0;
				m_doDamageTimer = 0;
				HideAttackEffect();
				
				m_lockAI = false;
			}			
			return;
		}
		
		
		// Once the attack timer expires, the end animation starts and sets the end timer. The
		// damage timer fires DoDamage on its own schedule.
		if(m_attackAnimTimer > 0)
		{
			m_attackAnimTimer -= Time.deltaTime;
			if(m_attackAnimTimer <= 0)
			{
				m_attackAnimTimer = 0;
				PlayAttackEndAnim();
			}
		}
		if(m_endAnimTimer > 0)
		{
			m_endAnimTimer -= Time.deltaTime;
			if(m_endAnimTimer <= 0)
			{
				m_endAnimTimer = 0;
				
			}
		}
		if(m_doDamageTimer > 0)
		{
			m_doDamageTimer -= Time.deltaTime;
			if(m_doDamageTimer <= 0)
			{
				m_doDamageTimer = 0;
				DoDamage();
			}
		}
		
		Weapon _weapon = (Weapon)m_Actor.GetEquip(Actor.EquipEnum.Weapon);
		if(m_lockAI)
		{
			// Both timers must be zero before unlocking. Unlocking first lets RefreshTarget use
			// the base search instead of returning the kept m_target.
			if(m_attackAnimTimer == 0 && m_endAnimTimer == 0)
			{
				m_lockAI = false;
				selectTarget = RefreshTarget();
				m_target = selectTarget;
			}
			else
			{
				return;
			}
		}
		
		
		GameObject selectObj = null;
		float[] resultParam = new float[Global.CARE_PARAM_NUM];
		if( m_Actor.BuffCare(Buff.BuffCareEnum.TARGET_SELECT, ref selectObj, ref resultParam) )
		{
			if( selectObj && Global.IsValidObject(selectObj) )
				selectTarget = selectObj;
		}
		
		if(_weapon)
		{
			if(Global.IsValidObject(selectTarget))
			{
				LastTarget = selectTarget;
				if(m_Actor.IsInAttackRadius(selectTarget))
				{
					UpdateAttack(_weapon, selectTarget);
				}
				else if(m_attackAnimTimer == 0 && m_endAnimTimer == 0)
				{
					// move ocward select target
					SetPositionAndMove(selectTarget);
				}
			}
			else
			{
				m_Actor.TargetMovePosition = transform.position;
				m_Actor.SetActorStop(true);
			}
		}
	}

	public override void UpdateAttack(Weapon weapon, GameObject target)
	{
		// invaild weapon object !
		if(weapon == null)
			return;
		if(target == null)
			return;
		
		m_Actor.SetActorStop(true);
		
		float moveState = m_Actor.MoveToward(target);
		// An attack begins only when MoveToward reports 0.95 or more and the attack cool-down is
		// ready.
		if(moveState >= 0.95f && m_Actor.IsAttackCoolDown() == true)
		{
			// play attack animation
			String prepareAnimation = Global.Animation_Attack_Prepare;
			String attackAnimation = Global.Animation_Attack;
			String attackEndAnimation = Global.Animation_Attack_End;
			m_currentAttackPrepareAnim = prepareAnimation;
			m_currentAttackAnim = attackAnimation;
			m_currentAttackEndAnim = attackEndAnimation;
			
			float animationSpeed = 1;
			
			GameObject selectObj = null;
			float[] resultParam = new float[Global.CARE_PARAM_NUM];
			if( m_Actor.BuffCare(Buff.BuffCareEnum.ATTACK_SPEED, ref selectObj, ref resultParam) )
			{
				animationSpeed = resultParam[0];
			}
			
			m_lockAI = true;
			
			ShowAttackEffect();
			
			AnimationManager.PlayAnimation(transform, prepareAnimation, animationSpeed);
			AnimationManager.PlayAnimation(transform, attackAnimation, true, WrapMode.Loop, animationSpeed);
			AnimationManager.SetSpeed(transform, attackEndAnimation, animationSpeed);
			
			// The timers are divided by the ATTACK_SPEED buff's factor. Example: a prepare length
			// of 1.5, speed 1 and m_dummTime 2 deal damage at 1.5 s and start the end animation at
			// 3.5 s. At speed 2, these happen at 0.75 s and 2.75 s.
			m_attackAnimTimer = AnimationManager.GetLength(transform, prepareAnimation) / animationSpeed + m_dummTime;
			m_doDamageTimer = AnimationManager.GetLength(transform, prepareAnimation) / animationSpeed;
			
			PostAttack();
			
			m_Actor.ActorState = Actor.State.Attack;
		}
	}
	
	private void DoDamage()
	{
		Weapon _weapon = (Weapon)m_Actor.GetEquip(Actor.EquipEnum.Weapon);
		if(_weapon == null)
			return;
		
		// prepare basic damage, need to multiple
		_weapon.SetDamage(m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_POW));
		// spawn damage object, which can attack enemy
		_weapon.PrepareObjectsAttacked(null);
		
		// The weapon's damage comes from the actor's current ATTACK_POW at the moment the prepare
		// animation ends, not when the attack started.
		_weapon.SetAttackTime(0.001f);
		m_Actor.PlaySound(m_Actor.m_attackAudio);
		_weapon.PlayEffect(m_currentAttackAnim, 1);
	}
	
	private void PlayAttackEndAnim()
	{
		HideAttackEffect();
		
		AnimationManager.PlayAnimation(transform, Global.Animation_Attack_End);
		m_endAnimTimer = AnimationManager.GetRealLength(transform, Global.Animation_Attack_End);
	}
	
 	public override GameObject RefreshTarget() 
	{
		if(m_lockAI == false)
			return base.RefreshTarget();
		else
			return m_target;
	}
	
	// special algorithm
	public override float DamageAdjust()
	{
		if(Attacker)
		{
			Vector3 fromAttacker = transform.position - Attacker.transform.position;
			Vector3 forward = (transform.forward);
			
			// fromAttacker points from the attacker to the giant. An angle of 90 or more therefore
			// means the attacker stands in front of the giant, so the hit is scaled by
			// m_faceDamageProportion.
			float angle = Vector3.Angle(fromAttacker, forward);
			
			if(angle >= 90)
			{
				if(m_defenceShield)
				{
					float timeOffset = Time.time - m_shieldTime;
					// A new shield object is spawned at most once every 0.5 s.
					if(timeOffset > 0.5f)
					{
						// spawn shield object !				
						GameObject.Instantiate(m_defenceShield, transform.position, transform.rotation);
						m_shieldTime = Time.time;
					}
				}
				return m_faceDamageProportion;
			}
		}
		return 1;
	}
}
