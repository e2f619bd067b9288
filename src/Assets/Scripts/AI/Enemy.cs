/*
 * An enemy AI that picks a player character to target, closes in and attacks it, and on death
 * drops coins and MP and updates the level's counters. Start finds an initial target through
 * InitTarget. AiUpdate then runs every frame: it re-selects a target with RefreshTarget every
 * tenth frame and hands the cached m_target to BaseAI. BaseAI applies position-fixing, dizzy and
 * target-override buffs before moving toward or attacking the target. UpdateAttack fires the
 * weapon and counts down m_targetShotNum, which RefreshTarget reads for the Ranged_Real_Random
 * type. The GetBasic* and GetDrop methods turn a level into stats, using either growth curves or
 * fixed values.
 */
using UnityEngine;
using System.Collections.Generic;

public class Enemy : BaseCharacterAi
{
	public bool m_isBoss;
	public GameObject m_advancedVersion;
	/// <summary>
	/// Multiplies the boss-only term of the experience and drop curves.
	/// </summary>
	public int m_advancedAddLevel = 30;
	
	public enum EnemyAIType
	{
		Melee_Attack_Near,
		Ranged_Random,
		Ranged_Attack_The_Weak,
		Ranged_Real_Random 
	};
	
	public int m_drop = 1;
	public int m_mpDrop;
	public float m_mpDropRate = 0.1f;
	public EnemyAIType m_aiType;
	
	/// <summary>
	/// Each flag chooses between a level-based curve and the fixed value on the actor (or m_drop)
	/// in the matching Get method below.
	/// </summary>
	public bool m_useExpDevelopmentCurve = true;
	public bool m_useHpDevelopmentCurve = true;
	public bool m_useAttackDevelopmentCurve = true;
	public bool m_useDefenceDevelopmentCurve = true;
	public bool m_useDropDevelopmentCurve = true;
	
	public float m_baseHp = 10f;
	public float m_baseExp = 1f;
	/// <summary>
	/// Weight scales the experience and hit point curves.
	/// </summary>
	public float m_weight = 1f;
	public float m_baseAttack = 1f;
	public float m_baseDefence = 1f;
	public float m_bossBonus = 1f;
	public float m_baseDrop = 1f;
	
	[HideInInspector] public GameObject m_target;
	
	/// <summary>
	/// Attacks left against the current target for Ranged_Real_Random. RefreshTarget sets it to 3
	/// or 4, and UpdateAttack lowers it by one per attack, never below 0.
	/// </summary>
	[HideInInspector] public int m_targetShotNum;
	
	private GameObject m_attacker;
	public GameObject Attacker
	{
		set{m_attacker = value;}
		get{return m_attacker;}
	}
	private Spawner m_spawner;
	public Spawner EnemySpawner
	{
		set{m_spawner = value;}
		get{return m_spawner;}
	}
	
	public GameObject m_userPrefab;
	public GameObject m_buffPrefabViaWeapon;
	public GameObject m_hurtEffect;
	public GameObject m_dieEffect;
	public bool m_isSelfExplode;
	
	public override void Start()
	{
		base.Start();
		
		m_Actor.StartFindPath();
		
		//check target valid
		if(m_target == null)
		{
			m_target = InitTarget(null);
		}
	}
	
	public override void AiUpdate()
	{
		// Re-selection runs only on frames whose count is a multiple of 10. Other frames reuse the
		// cached target.
		if(Time.frameCount % 10 == 0)
			m_target = RefreshTarget();
		
		BaseAI(m_target, Actor.INVALID_POS);
	}
	
	protected override void CreateWeapon()
	{
		// Maps the attack type to a weapon key, then gives the buff prefab to whatever weapon ends
		// up equipped.
		if(m_attackType == AttackType.OneShot)
		{
			m_Actor.ChangeEquip("enemy_null_ranged", Actor.EquipEnum.Weapon);
		}
		else if(m_attackType == AttackType.Melee)
		{
			m_Actor.ChangeEquip("enemy_null_melee", Actor.EquipEnum.Weapon);
		}
		else if(m_attackType == AttackType.Melee_Hold)
		{
			m_Actor.ChangeEquip("enemy_null_melee_hold", Actor.EquipEnum.Weapon);
		}
		else if(m_attackType == AttackType.Continous_Buff)
		{
			m_Actor.ChangeEquip("enemy_null_continous_buff", Actor.EquipEnum.Weapon);
		}
		else if(m_attackType == AttackType.Continous_Attack)
		{
			m_Actor.ChangeEquip("enemy_null_continous_attack", Actor.EquipEnum.Weapon);
		}
		else if(m_attackType == AttackType.LayMine)
		{
			m_Actor.ChangeEquip("enemy_null_minelayer", Actor.EquipEnum.Weapon);
		}

		if(m_attackType == AttackType.MultiShot)
		{
			m_Actor.ChangeEquip("enemy_null_ranged_multi", Actor.EquipEnum.Weapon);
		}
			
		((Weapon)m_Actor.GetEquip(Actor.EquipEnum.Weapon)).buffPrefab = m_buffPrefabViaWeapon;
	}
	
	/// <summary>
	/// Enemies equip neither trinkets nor armor, so these overrides do nothing.
	/// </summary>
	protected override void CreateTrinket(){}
	public override void CreateArmors(){}
    public override void Die()
    {
		// The kill is counted before base.Die runs.
		CalculateEnemyKillNum();
        base.Die();
		
		//drop
		if(UserPack.Active)
		{
	        // This needs EnemySpawner to have been assigned whenever a UserPack is active.
	        int coinDrop = EnemySpawner.GetEnemyCoinDrop();
			int mpDrop = EnemySpawner.GetEnemyMpDrop();
			
		    if(coinDrop > 0)
		    {
		        UserPack.Active.InitCoin(transform.position, coinDrop);
		    }
		    if(mpDrop > 0)
		    {
		        UserPack.Active.InitItemMp(transform.position, mpDrop);
		    }
		}
		
        if (m_dieEffect)
        {
            GameObject effectObj = (GameObject)Instantiate(m_dieEffect, transform.position, transform.rotation);
            Vector3 pos = effectObj.transform.position;
            // Puts the death effect just above ground level, whatever the enemy's height.
            pos.y = 0.1f;
            effectObj.transform.position = pos;	          
			
			EffectAutoDestruct e = effectObj.GetComponent<EffectAutoDestruct>();
            if (effectObj.animation != null && e == null)
            {
            }
			//DestroyActor
			m_Actor.DestroyActor();
        }
		
		if(LevelInfo.Active)
		{
			LevelInfo.Active.m_currentEnemyObjects.Remove(gameObject);
			LevelInfo.Active.RefreshBoss();
			
			// Counts consecutive kills during a time freeze. Any kill outside a freeze resets the
			// count to 0.
			if(LevelInfo.Active.ActiveTimeFreeze)
			{
				LevelInfo.Active.m_killNumberDuringTimeFreeze = LevelInfo.Active.m_killNumberDuringTimeFreeze + 1;
			}
			else
			{
				LevelInfo.Active.m_killNumberDuringTimeFreeze = 0;
			}
		}
    }
	
	public void CalculateEnemyKillNum()
	{
		DataCache.CurrentPlayerInfo.AddEnemyKillNum(UICharacterSelect.SelectCharacterType, m_Actor.m_characterType, 1);
	}
	
	protected virtual GameObject InitTarget(GameObject exception)
    {
		// Starts from the current target, so if there are no characters the previous target is
		// returned.
		GameObject target = m_target;
		List<GameObject> active = LevelInfo.Active.m_currentCharObjects;
		if(active.Contains(exception))active.Remove(exception);
		GameObject[] characters = active.ToArray();
		switch(m_aiType)
		{
		case EnemyAIType.Melee_Attack_Near:
		case EnemyAIType.Ranged_Random:
		case EnemyAIType.Ranged_Real_Random:
			//get nearest character (init)
			if(characters.Length > 0)
			{
				int nearest = 0;
				for(int i = 0;i < characters.Length;i++)
				{
					// The strict comparison keeps the first of several equally near characters.
					if(Vector3.Distance(transform.position, characters[i].transform.position) < 
						Vector3.Distance(transform.position, characters[nearest].transform.position))
					{
						nearest = i;
					}
				}
				
				target = characters[nearest];
			}
			break;
			
		case EnemyAIType.Ranged_Attack_The_Weak:
			if(characters.Length > 0)
			{
				//get weakest character (init)
				target = characters[0];
				foreach(GameObject c in characters)
				{
					Actor actor = c.GetComponent(typeof(Actor)) as Actor;
					Actor oldTarget = target.GetComponent(typeof(Actor)) as Actor;
					// Picks the character with the lowest Hitpoint. On a tie, the earlier one in
					// the list wins.
					if(actor.Hitpoint < oldTarget.Hitpoint)
					{
						target = c;
					}
				}
			}
			break;
			
		
		default:
			if(characters.Length > 0)
			{
				//get characters[0] (init)
				target = characters[0];
			}
			break;
		}
		return target;
	}
	
	//every 10 frames
	public virtual GameObject RefreshTarget()
	{
		//if game ends
		if(LevelInfo.Active == null)
			return null;
		//check target valid
		if(!Global.IsValidObject(m_target))
		{
			m_target = InitTarget(null);
		}
		
		GameObject target = m_target;
		GameObject[] characters = LevelInfo.Active.m_currentCharObjects.ToArray();
		switch(m_aiType)
		{
		case EnemyAIType.Melee_Attack_Near:
			foreach(GameObject c in characters)
			{
				// Switches only to a character strictly closer than the current target. Nothing
				// happens while target is null.
				if(target && Vector3.Distance(transform.position, c.transform.position) 
					< Vector3.Distance(transform.position, target.transform.position))
				{
					target = c;
				}
			}
			break;
			
		case EnemyAIType.Ranged_Random:
			//only those within attack radius
			List<GameObject> inRadius = new List<GameObject>();
			foreach(GameObject c in characters)
			{
				Vector3 cPos = c.transform.position;
				float dist = Vector3.Distance(cPos, transform.position);
				// Only characters within the actor's ATTACK_RADIUS are candidates.
				if(dist <= m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_RADIUS))
				{
					inRadius.Add(c);
				}
			}
			// A new random pick happens only when IsAttackCoolDown returns true, so the target can
			// change between attacks.
			if(m_Actor.IsAttackCoolDown() && inRadius.Count > 0)
			{
				int ran = Random.Range(0, inRadius.Count);
				target = inRadius[ran];
			}
			break;
			
		case EnemyAIType.Ranged_Real_Random:
			// Keeps the same target until its shot count is used up.
			if(m_targetShotNum == 0)
			{
				List<GameObject> valids = new List<GameObject>();
				foreach(GameObject c in characters)
				{
					valids.Add(c);
				}
				if(m_Actor.IsAttackCoolDown() && valids.Count > 0)
				{
					int ran = Random.Range(0, valids.Count);
					target = valids[ran];
					// Random.Range with ints excludes the upper bound, so this gives 3 or 4
					// attacks.
					m_targetShotNum = Random.Range(3, 5);
				}
			}
			break;
			
		case EnemyAIType.Ranged_Attack_The_Weak:
			if(characters.Length > 0)
			{
				//get weakest character (init)
				target = characters[0];
				foreach(GameObject c in characters)
				{
					Actor actor = c.GetComponent(typeof(Actor)) as Actor;
					Actor oldTarget = target.GetComponent(typeof(Actor)) as Actor;
					if(actor.Hitpoint < oldTarget.Hitpoint)
					{
						target = c;
					}
				}
			}
			break;
		
		default:
			// The default case assigns characters[0] only when there is no current target.
			if(characters.Length > 0 && m_target == null)
			{
				target = characters[0];
			}
			break;
		}
		return target;
	}
	
	public override void BaseAI(GameObject selectTarget, Vector3 selectPoint)
	{
		//Safty Check
		if(m_Actor.IsDead() || m_Actor.IsVanishing() || m_Actor.IsTeleporting())
		{
			return;
		}
		
		//Fix Position
		GameObject ani = null;
		// BuffCare fills ani with the buff's related object and toolParams with its parameters.
		// The buffs are checked in order: FIX_POS, then DIZZY, then TARGET_SELECT.
		float[] toolParams = new float[Global.CARE_PARAM_NUM];
		if(m_Actor.BuffCare(Buff.BuffCareEnum.FIX_POS, ref ani, ref toolParams))
		{
			if(ani)
			{
				// Pulls the enemy toward the buff object by at most toolParams[0] on each axis per
				// call. An axis gap of 0.5 or less gives no movement on that axis. For example,
				// diff (3, _, 0.3) with toolParams[0] 1 moves the enemy by (1, 0, 0).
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
			}
			
			return;
		}
		
		//Dizzy
		if(m_Actor.BuffCare(Buff.BuffCareEnum.DIZZY, ref ani, ref toolParams))
		{
			DoDizzy();
			return ;
		}
		
		Weapon wp = (Weapon)m_Actor.GetEquip(Actor.EquipEnum.Weapon);
		
		//Target Select
		if(!Global.IsValidObject(selectTarget))
		{
			selectTarget = null;
		}
		// A valid TARGET_SELECT buff object overrides the target chosen by the AI.
		if(m_Actor.BuffCare(Buff.BuffCareEnum.TARGET_SELECT, ref ani, ref toolParams))
		{
			if(Global.IsValidObject(ani))
			{
				selectTarget = ani;
			}
		}
		
		m_selectTarget = selectTarget;
		
		//Attack
		if(wp)
		{
			if(selectTarget)
			{
				LastTarget = selectTarget;
				if(m_Actor.IsInAttackRadius(selectTarget))
				{
					UpdateAttack(wp, selectTarget);
				}
				else
				{
					//for melee, do not move when last attack is not done
					if( ( m_attackType != AttackType.Melee 
						&& m_attackType != AttackType.Melee_Hold ) 
						|| 
						( !AnimationManager.IsPlaying(transform, m_currentAttackAnim)
						&& !AnimationManager.IsPlaying(transform, m_currentAttackEndAnim) ) )
					{
						SetPositionAndMove(selectTarget);
					}
				}
			}
			else
			{
				// With no target, the enemy stops where it stands.
				m_Actor.TargetMovePosition = transform.position;
				m_Actor.SetActorStop(true);
			}
		}
	}
	
	public override void UpdateAttack(Weapon weapon, GameObject target)
	{
		if(weapon == null)
			return;
		
		if(target == null)
			return;
		
		m_Actor.SetActorStop(true);
		
		//face target
		float result = m_Actor.MoveToward(target);
		
		// Attacks only once MoveToward reports the enemy is almost facing the target.
		if(result > 0.95f)
		{	
			// Only these four attack types fire from this method. Other types turn to face the
			// target but do not attack here.
			switch(m_attackType)
			{
			case AttackType.OneShot:
			case AttackType.Melee:
			case AttackType.LayMine:
			case AttackType.MultiShot:
				//dynamic attack speed
				if(m_Actor.IsAttackCoolDown())
				{
					string newAttackAnim = Global.Animation_Attack, newAttackEndAnim = Global.Animation_Attack_End;
					m_currentAttackAnim = newAttackAnim;
					m_currentAttackEndAnim = newAttackEndAnim;
					
					float addOn = 1.0f;
					GameObject aniAttackSpeed = null;
					float[] attackSpeedParams = new float[Global.CARE_PARAM_NUM];
					if(m_Actor.BuffCare(Buff.BuffCareEnum.ATTACK_SPEED, ref aniAttackSpeed, ref attackSpeedParams))
					{
						addOn = attackSpeedParams[0];
					}
					
					float atkTab = m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_TAB);
					float totalTime = atkTab;
					totalTime = AnimationManager.GetLength(transform, newAttackAnim) + AnimationManager.GetLength(transform, newAttackEndAnim);
					// Speeds the animations up so that attack plus attack-end fit inside
					// ATTACK_TAB. For example, 0.8 s plus 0.4 s is 1.2 s; with ATTACK_TAB 0.6 and
					// addOn 1, addOn becomes 2.
					if(totalTime / addOn > atkTab)
					{
						if(atkTab != 0)
						{
							addOn = totalTime / atkTab;
						}
					}	
					
					AnimationManager.PlayAnimation(transform, newAttackAnim, addOn);
					AnimationManager.PlayAnimation(transform, newAttackEndAnim, true, addOn);
					AnimationManager.PlayAnimation(transform, Global.Animation_Idle, true, WrapMode.Loop, addOn);
					
					//Enemy
					m_targetShotNum = m_targetShotNum <= 0 ? 0 : m_targetShotNum - 1;
					//set target
					weapon.SetTarget(target);
							  
					//set damage
					weapon.SetDamage(m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_POW));
					
					//check object effected (for example, Melee swipe stuff)
					weapon.PrepareObjectsAttacked(target);
					
					//play weapon effect
					weapon.PlayEffect(newAttackAnim, addOn);
					
					// Attack time is the attack clip's length at the final speed, which is 0.4 s
					// in the example above.
					weapon.SetAttackTime(AnimationManager.GetLength(transform, newAttackAnim) / addOn);
					PostAttack();
					
					m_Actor.PlaySound(m_Actor.m_attackAudio);
					
					m_Actor.ActorState = Actor.State.Attack;
				}
				break;
			}
		}
	}
	
	//calculate base max exp
    public override float GetBasicMaxExp(int level)
    {
		if(m_useExpDevelopmentCurve)
		{
			// Example with all bases 1 at level 10: 1*1*10*0.2 + 1*1*10*0.5 = 7 before
			// Global.Round.
			float result = Global.Round((m_bossBonus * m_baseExp * level) * 0.2f + m_weight * m_baseExp * level * 0.5f);
			
			if(result < 1)
				return 1;
			
			return result;
		}
		else
		{
			if(m_Actor)
			{
				return m_Actor.m_exp;
			}
		}
		return 0;
	}
	
	public override float GetBasicMaxHp(int level)
	{
		if(m_useHpDevelopmentCurve)
		{

			// Example with m_baseHp 10, weight 1 and level 10: (20 + 4) * 10 = 240, which becomes
			// 480 when the level has two characters.
			float result = Global.Round((m_weight * m_baseHp * level * 0.2f + 4f * m_baseHp / level) * level);

			if(LevelInfo.Active && LevelInfo.Active.m_charNum == 2)
			{
				result *= 2;
			}
			if(result < 1)
				return 1;
			
			return result;
		}
		else
		{
			if(m_Actor)
			{
				return m_Actor.m_hp;
			}
		}
		return 0;
	}
	
	//calculate base max attack
	public override float GetBasicAttack(int level)
	{
		if(m_useAttackDevelopmentCurve)
		{
			// Example with m_baseAttack 1 at level 6: 36/12 + 30/9 + 5/7 is about 3 + 3.33 + 0.71
			// = 7.05 before rounding.
			float result = Global.Round((1f * level * level * m_baseAttack / 12f) + (level * m_baseAttack * 5f / 9f) + (m_baseAttack * 5f / (level + m_baseAttack))); 
			
			if(result < 1)
				return 1;
			
			return result;
		}
		else
		{
			if(m_Actor)
			{
				return m_Actor.m_attackPower;
			}
		}
		return 0;
	}
	
	//calculate base max defence
	public override float GetBasicDefence(int level)
	{
		if(m_useDefenceDevelopmentCurve)
		{
			// Example with m_baseDefence 1 at level 6: 6 * 4 / 3 = 8. If the curve is off and
			// there is no actor, -1 is returned.
			float result = Global.Round(m_baseDefence * level * 4/3); 
			
			if(result < 0)
				return 0;
			
			return result;
		}
		else
		{
			if(m_Actor)
			{
				return m_Actor.m_defence;
			}
		}
		return -1;
	}
	
	//calculate enemy coins dropping number
	public virtual int GetDrop(int level)
	{
		if(m_useDropDevelopmentCurve)
		{
			// Example with defaults at level 63: 63/9 + 63/7 = 7 + 9 = 16 coins, rounded and then
			// cast to int.
			int result = (int)Global.Round(m_baseDrop * m_bossBonus * level/9 + level * m_baseDrop/7);
			
			if(result < 0)
				return 0;
			
			return result;
		}
		else
		{
			if(m_Actor)
			{
				return m_drop;
			}
		}
		return 0;
	}
}
