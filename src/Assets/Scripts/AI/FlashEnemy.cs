/*
 * An enemy that alternates between vanishing and reappearing beside a chosen object, attacking
 * while visible. Start vanishes at once and stores a random character position as a fallback place
 * to appear. While vanished, BaseAI counts down m_disappearTimer and then calls TryToAppear.
 * TryToAppear picks a target by flash type and a nearby point, and appears only if that point is
 * walkable and free; otherwise it retries on later frames. After appearing, the enemy vanishes
 * again when m_appearTimer runs out, when it loses enough HP, or when its target becomes invalid.
 * The Life_Suck type records the damage it deals and heals those objects back on death.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlashEnemy : Enemy
{
	public enum FlashType
	{
		Flash_Buff_Friendly,
		Flash_Heal,
		Flash_Seal,
		Flash_Life_Suck,
	}
	
	public FlashType m_flashType = FlashType.Flash_Seal;
	
	public float m_appearTime = 13;
	public float m_disappearTime = 3;
	private float m_appearTimer = 0;
	private float m_disappearTimer = 0;
	/// <summary>
	/// Hit points at the moment of appearing, used to measure damage taken since then.
	/// </summary>
	private float m_appearHp = 0;
	/// <summary>
	/// Fallback position used when no target can be selected.
	/// </summary>
	private Vector3 m_lastPosition = Vector3.zero;
	
	/// <summary>
	/// Fraction of MaxHP that, once lost during one visible phase, makes the enemy vanish.
	/// </summary>
	public float m_fleeDamageProportion = 0.5f;
	
	private Dictionary<GameObject, float> m_damagedObjects = new Dictionary<GameObject, float>();
	
	public float m_returnLifeProportion = 0.5f;

	public GameObject m_effectPrefab;
	public override void Start ()
	{
		base.Start ();
		
		Disappear();
		
		if(LevelInfo.Active)
		{
			List<GameObject> l = LevelInfo.Active.m_currentCharObjects;
			if(l.Count > 0)
				m_lastPosition =  l[Random.Range(0, l.Count)].transform.position;
		}
	}
	
	public override void AiUpdate ()
	{
		// Unlike the base class, this never calls RefreshTarget. Targets come only from Appear and
		// are cleared by Disappear.
		BaseAI(m_target, Actor.INVALID_POS);
	}
		
	public override void BaseAI(GameObject target, Vector3 selectPoint)
	{
		//Safty Check
		if(m_Actor.IsDead())
		{
			return;
		}
		
		//Fix Position
		GameObject ani = null;
		float[] toolParams = new float[Global.CARE_PARAM_NUM];
		// Position fixing applies only while the enemy is visible.
		if(!m_Actor.IsVanishing() && m_Actor.BuffCare(Buff.BuffCareEnum.FIX_POS, ref ani, ref toolParams))
		{
			if(ani)
			{
				Vector3 diff = ani.transform.position - gameObject.transform.position;
				float signX = 0f,signZ = 0f;
				if(Mathf.Abs(diff.x) > 0.5f)
				{
					signX = diff.x/Mathf.Abs(diff.x);
				}
				if(Mathf.Abs(diff.z) > 0.5f)
				{
					signZ = diff.z/Mathf.Abs(diff.z);
				}
				signX *= Mathf.Min(Mathf.Abs(diff.x), Mathf.Abs(toolParams[0]));
				signZ *= Mathf.Min(Mathf.Abs(diff.z), Mathf.Abs(toolParams[0]));
				gameObject.transform.position += new Vector3(signX, 0f, signZ);
				
				if(!AnimationManager.IsPlaying(transform, Global.Animation_Idle))
				{
					AnimationManager.PlayAnimation(transform, Global.Animation_Idle,  WrapMode.Loop);
				}
				// Makes the visible phase expire on the next timer check once the pull ends.
				m_appearTimer = 0.01f;
			}
			
			return;
		}
		
		//Dizzy
		if(m_Actor.BuffCare(Buff.BuffCareEnum.DIZZY, ref ani, ref toolParams))
		{
			DoDizzy();
			return;
		}

		//Flash Check
		if(m_appearTimer > 0)
		{
			m_appearTimer -= Time.deltaTime;
			if(m_appearTimer <= 0)
			{
				m_appearTimer = 0;
				Disappear();
				return;
			}
			else if(m_appearHp - m_Actor.Hitpoint >= m_Actor.GetActorAttr(Attribute.AttributeEnum.MaxHP) * m_fleeDamageProportion)
			{
				Disappear();
				return;
			}
		}
		// After a failed TryToAppear, the timer stays at 0 and this branch retries every frame
		// until an appearance succeeds.
		if(m_disappearTimer >= 0 && m_Actor.IsVanishing())
		{
			m_disappearTimer -= Time.deltaTime;
			if(m_disappearTimer <= 0)
			{
				m_disappearTimer = 0;
				TryToAppear();
			}
			return;
		}
		
		//Attack
		Weapon wp = (Weapon)m_Actor.GetEquip(Actor.EquipEnum.Weapon);
		if(wp)
		{
			if(Global.IsValidObject(target))
			{
				UpdateAttack(wp, target);
			}
			else
			{
				Disappear();
			}
		}
		else
		{
		}
	}
		
	public override void UpdateAttack (Weapon weapon, GameObject target)
	{
		if(weapon == null)
			return;
		
		if(target == null)
			return;

		m_Actor.SetActorStop(true);
		
		//face target
		float result = m_Actor.MoveToward(target);
		
		if(result > 0.95f)
		{	
			float addOn = 1.0f;
			GameObject aniAttackSpeed = null;
			float[] attackSpeedParams = new float[Global.CARE_PARAM_NUM];
			if(m_Actor.BuffCare(Buff.BuffCareEnum.ATTACK_SPEED, ref aniAttackSpeed, ref attackSpeedParams))
			{
				addOn = attackSpeedParams[0];
			}
			// The prepare and looping attack animations start only when coming from Idle or after
			// a skill. Later calls just refresh damage each time the cooldown allows.
			if(m_Actor.ActorState == Actor.State.Idle || m_needToReturnFromSkill)
			{
				m_needToReturnFromSkill = false;
				AnimationManager.PlayAnimation(transform, Global.Animation_Attack_Prepare, addOn);
				AnimationManager.PlayAnimation(transform, Global.Animation_Attack, true, WrapMode.Loop, addOn);
				
				//set target
				weapon.SetTarget(target);
				
				m_Actor.PlaySound(m_Actor.m_attackAudio);
			}
			m_Actor.ActorState = Actor.State.Attack;
			
			//dynamic attack speed
			if(m_Actor.IsAttackCoolDown())
			{
				if(this as Enemy)
				{
					m_targetShotNum = m_targetShotNum <= 0 ? 0 : m_targetShotNum - 1;
				}
				//set target
				weapon.SetTarget(target);
							  
				//set damage
				weapon.SetDamage(m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_POW));
				
				PostAttack();
			}
		}
	}
	
	public virtual void Disappear()
	{
		m_Actor.Vanish();
		
		m_target = null;
		
		// A RayWeapon's beam is stopped when the enemy vanishes.
		Equipment wp = m_Actor.GetEquip(Actor.EquipEnum.Weapon);
		if(wp as RayWeapon)
		{
			((RayWeapon)wp).StopEffect();
		}
		
		// Restarts the hidden countdown.
		m_disappearTimer = m_disappearTime;
	}
	
	public virtual void TryToAppear()
	{
		GameObject target = SelectATarget();
		if(target == null)
		{
			target = gameObject;
		}
		
		Vector3 appearPos;
		
		if(target == gameObject)
		{
			appearPos = FlashPosition(m_lastPosition);
		}
		else
		{
			appearPos = FlashPosition(target.transform.position);
		}
		
		bool isStandable = AstarPath.IsPosNodeWalkable(appearPos);
		CapsuleCollider capsule = GetComponent<CapsuleCollider>();
		float scale = transform.localScale.x;
		// pointA and pointB are the lower and upper sphere centres of the scaled capsule at the
		// candidate spot. For example, height 2, radius 0.5 and scale 1 give centres 0.5 below and
		// 0.5 above the capsule centre.
		Vector3 pointA = appearPos + capsule.center * scale + Vector3.down * (capsule.height * scale - capsule.radius * scale * 2) * 0.5f;
		Vector3 pointB = pointA + Vector3.up * (capsule.height * scale - capsule.radius * scale * 2);
        // The overlap test looks only at the character and enemy layers.
        int mask = (1 << LayerMask.NameToLayer(Global.CHARACTER_TAG)) | (1 << LayerMask.NameToLayer(Global.ENEMY_TAG));
        bool isInWall = Physics.CheckCapsule(pointA, pointB, capsule.radius * scale, mask);
		if(isStandable && !isInWall)
		{
			Appear(target, appearPos);
		}
	}
	
	public virtual void Appear(GameObject target, Vector3 pos)
	{
		m_target = target;
		
		transform.position = pos;
		
		m_Actor.ActorState = Actor.State.Idle;
		
		m_appearHp = m_Actor.Hitpoint;
		
		// Starts the visible countdown and records the HP baseline for the flee check.
		m_appearTimer = m_appearTime;
	}
	
	//could be null
	public virtual GameObject SelectATarget()
	{
		List<GameObject> valids = new List<GameObject>();
		switch(m_flashType)
		{
		case FlashType.Flash_Buff_Friendly:
			// Buff_Friendly picks a random valid enemy.
			foreach(GameObject e in LevelInfo.Active.m_currentEnemyObjects)
			{
				if(Global.IsValidObject(e))
				{
					valids.Add(e);
				}
			}
			if(valids.Count > 0)return valids[Random.Range(0, valids.Count)];
			break;
			
		case FlashType.Flash_Heal:
			GameObject weakest = null;
			foreach(GameObject e in LevelInfo.Active.m_currentEnemyObjects)
			{
				if(Global.IsLivingObject(e))
				{
					// Heal picks the living enemy with the largest lost-HP proportion.
					if(weakest == null || e.GetComponent<Actor>().LostHpProportion() 
						> weakest.GetComponent<Actor>().LostHpProportion())
					{
						weakest = e;
					}
				}
			}
			return weakest;
			
		case FlashType.Flash_Seal:
		case FlashType.Flash_Life_Suck:
			// Seal and Life_Suck pick a random valid character. The method returns null when no
			// candidate exists.
			foreach(GameObject c in LevelInfo.Active.m_currentCharObjects.ToArray())
			{
				if(Global.IsValidObject(c))
				{
					valids.Add(c);
				}
			}
			if(valids.Count > 0)return valids[Random.Range(0, valids.Count)];
			break;
		}
		return null;
	}
	
	public virtual Vector3 FlashPosition(Vector3 pos)
	{
		float disMin = m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_RADIUS) * 0.3f;
		float disMax = m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_RADIUS) * 0.5f;
		float[] newX = new float[2];
		float[] newZ = new float[2];
		// Offsets on both axes fall between 0.3 and 0.5 of ATTACK_RADIUS, and both go the same
		// way, both negative or both positive. For example, radius 10 around the origin gives x
		// and z both in [-5,-3] or both in [3,5].
		newX[0] = Random.Range(pos.x - disMax, pos.x - disMin);
		newX[1] = Random.Range(pos.x + disMin, pos.x + disMax);
		newZ[0] = Random.Range(pos.z - disMax, pos.z - disMin);
		newZ[1] = Random.Range(pos.z + disMin, pos.z + disMax);
		int whichPara = Random.Range(0, 2);
		
		return new Vector3(newX[whichPara], pos.y, newZ[whichPara]);
	}
	
	public bool CannotDamage()
	{
		// Every flash type except Life_Suck reports true.
		return m_flashType != FlashType.Flash_Life_Suck;
	}
	
	//for life suck
	public void RecordHistoryDamage(GameObject target, float damage)
	{
		if(m_flashType == FlashType.Flash_Life_Suck)
		{
			// Damage accumulates per target, and only for Life_Suck.
			if(!m_damagedObjects.ContainsKey(target))
			{
				m_damagedObjects.Add(target, damage);
			}
			else
			{
				m_damagedObjects[target] += damage;
			}
		}
	}
	
	//on dying
	public override void Die ()
	{
		base.Die ();
		
		if(m_flashType == FlashType.Flash_Life_Suck)
		{
			foreach(GameObject go in m_damagedObjects.Keys)
			{
				if(go)
					go.SendMessage("OnApplyHeal", m_damagedObjects[go] * m_returnLifeProportion);
			}
		}
		
		Equipment wp = m_Actor.GetEquip(Actor.EquipEnum.Weapon);
		if(wp as RayWeapon)
		{
			((RayWeapon)wp).LeechHpBack();
		}
	}
}
