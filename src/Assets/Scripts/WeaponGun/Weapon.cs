/*
 * Base weapon that holds the target, damage and attack timer shared by all weapons. Start reads
 * level-based attack power and interval from the data tables and caches the owner's collider,
 * Actor and Enemy components, which the other methods depend on. SetAttackTime arms a countdown
 * that FixedUpdate runs down before calling UpdateAttack. By default, UpdateAttack applies the
 * hurt effect, damage, buffs and knockback to the target directly, then clears it. SetTarget
 * gathers on-hit buffs from the owner's skills, and FixWeaponPos keeps the weapon attached to the
 * owner's weapon point.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class Weapon : Equipment 
{
	protected GameObject m_target;
	protected float m_damage;
    public GameObject m_weaponSkill;
    public AudioClip m_attackAudio;
	public Global.WeaponType m_weaponType;

	public Global.CharIndex m_OwnerType;
	public GameObject buffPrefab;
	
	private CapsuleCollider m_ownerCc;
	private Actor m_ownerActor;
	private Enemy m_ownerEnemy;
	
	public List<GameObject> m_skillSendBuff = new List<GameObject>();
    
    public Transform m_weaponTrans;
	
	#region "BugFix"
	/// <summary>
	/// Filled by AddObjAttacked and emptied by ClearObjAttacked; nothing here reads it.
	/// </summary>
	protected List<GameObject> m_gameObjectsAttacked = new List<GameObject>();
	protected float m_FireEffectTime = 0.3f;				///<发射时特效播放间隔。
	protected float m_FireEffectTimer;						///<发射时计时器
	/// <summary>
	/// Seconds left before a pending UpdateAttack; 0 means no attack is pending.
	/// </summary>
	protected float attackTimer;							///<攻击计时器。
	
	/// <summary>
	/// 添加受影响的目标。
	/// </summary>
	/// <param name='go'>
	/// 目标。
	/// </param>
	public void AddObjAttacked(GameObject go)
	{
		m_gameObjectsAttacked.Add(go);
	}
	/// <summary>
	/// 清除所有受影响的目标。
	/// </summary>
	public void ClearObjAttacked()
	{
		m_gameObjectsAttacked.Clear();
	}

	public virtual void PrepareObjectsAttacked(GameObject target)
	{
		return;
	}
	
	#endregion
	

	public virtual void Start () 
	{				
		WeaponInitAttr();
	}
	
    public bool IsEnmeyWeapon()
    {
        // Only correct after WeaponInitAttr has cached the owner's Enemy component.
        if(m_ownerEnemy)
        {
            return true;
        }
        return false;
    }
	
	public Enemy GetEnemyScript()
	{
		return m_ownerEnemy;
	}
	
	public override void EquipmentUpdate ()
	{
		// Counts down with no floor; only its sign is tested.
		m_FireEffectTimer -= Time.deltaTime;
		FixWeaponPos();
	}
	/// <summary>
	/// 初始化武器的基本属性。
	/// </summary>
	public void WeaponInitAttr()
	{
		//查找武器数据表
		if((int)m_OwnerType < (int)Global.CharIndex.CharNum)
		{
			int level = DataCache.CurrentPlayerInfo.GetWeaponLevel(m_OwnerType, m_weaponType);
			
			WeaponData weapondata = DataTables.GetWeaponData(m_OwnerType, m_weaponType, level);
			if(weapondata != null)
			{
				// Attack power is added to the current value, while the interval is replaced.
				AttackPower += weapondata.m_atkPow;
				AttackInterval = weapondata.m_atkInterval;
			}
		}
	    
        m_ownerCc = m_owner.GetComponent<CapsuleCollider>();
		m_ownerActor = m_owner.GetComponent<Actor>();
		m_ownerEnemy = m_owner.GetComponent<Enemy>();
		if(m_ownerActor)
        	m_weaponTrans = m_ownerActor.GetWeaponTransfrom();
	}
	public static float AddForceNum = 1000f;
	/// <summary>
	/// 根据属性修正方式计算最终属性值.衰减的百分比(%)
	/// </summary>
	/// <param name="baseValue">角色基础属性值</param>
	/// <param name="attrEnum">属性类型</param>
	public override float CalculationAttr(float baseValue, Attribute.AttributeEnum attrEnum)
    {
        float AttributeValue = 0f;
        
        EquipAttribute.AttributeFixMode AttributeFixMod = EquipAttribute.AttributeFixMode.ASM_VALUE;
        switch(attrEnum)
        {
            case Attribute.AttributeEnum.MaxHP:     // 最大生命值
                AttributeValue = MaxHitpoint;
                AttributeFixMod = HpFixMod;
            break;
            case Attribute.AttributeEnum.DEFENCE:   // 防御力
                AttributeValue = Defence;
                AttributeFixMod = DefenceFixMod;
            break;
            case Attribute.AttributeEnum.ATTACK_POW:// 攻击力
                AttributeValue = AttackPower;
                AttributeFixMod = AttackPowerFixMod;
            break;
            case Attribute.AttributeEnum.MOVE_SPEED:// 移动速度
                AttributeValue = MoveSpeed;
                AttributeFixMod = MoveSpeedFixMod;				
            break;
            case Attribute.AttributeEnum.ROTAT_SPEED: // 旋转速度
                AttributeValue = RotationSpeed;
                AttributeFixMod = RotationSpeedFixMod;
            break;
			case Attribute.AttributeEnum.ATTACK_TAB:
				AttributeValue = AttackInterval;
                AttributeFixMod = AttackIntervalFixMod;
			break;
			case Attribute.AttributeEnum.ATTACK_RADIUS: //攻击范围
                AttributeValue = AttackRadius;
                AttributeFixMod = AttackRadiusFixMod;
			break;
			case Attribute.AttributeEnum.AC:			//护甲
                AttributeValue = AC;
                AttributeFixMod = ACFixMod;
			break;
			case Attribute.AttributeEnum.ALARMRADIUS:	//警戒范围
				AttributeValue = AlarmRadius;
                AttributeFixMod = AlarmRadiusFixMod;
			break;
        }
        // Values smaller than 0.01 count as zero, so attributes not listed above, which stay at 0,
        // also return 0.
        if(Mathf.Abs(AttributeValue)<0.01)
        {
            return 0;
        }
        switch(AttributeFixMod)
        {
            // ASM_VALUE returns the stored value unchanged, and ASM_PERCENTAGE scales the base
            // value: 0.2 with a base of 50 gives 10.
            case EquipAttribute.AttributeFixMode.ASM_VALUE:		//百分比转数值
                return AttributeValue;
            case EquipAttribute.AttributeFixMode.ASM_PERCENTAGE://数值转百分比
                return AttributeValue * baseValue;
        }
        return 0;
    }
	
	/// <summary>
	/// 设置目标
	/// </summary>
	/// <param name="attackTarget">攻击目标</param>
    public virtual void SetTarget(GameObject attackTarget)
    {
		m_target = attackTarget;
		
		// Rebuilt on every call, including SetTarget(null), from the owner's
		// SelfBuffWithHitBuffSkill skills whose hit buff prefab is set and whose buff exists.
		m_skillSendBuff.Clear();		
		Actor actor = m_ownerActor;
		if(actor)
		{
			for(int i=0; i<actor.GetSkillNum(true); i++)
			{
				Skill skill = actor.GetSkill(i);
				if(skill && skill is SelfBuffWithHitBuffSkill)
				{
					GameObject buffObj = ((SelfBuffWithHitBuffSkill)skill).m_buffPrefabByHit;
					if(buffObj && ((SelfBuffWithHitBuffSkill)skill).BuffExist)
						m_skillSendBuff.Add(buffObj);
				}
			}
		}
    }
	/// <summary>
	/// 设置攻击力
	/// </summary>
	public virtual void SetDamage(float damage)
	{
		m_damage = damage;
	}
	
	public virtual void PlayEffect(string animname, float speed)
	{}
	
	/// <summary>
	/// 具体攻击结算时间。
	/// </summary>
	/// <param name='time'></param>
	public virtual void SetAttackTime(float time)
	{
		// A new call while an attack is pending fires that attack first, so back-to-back calls do
		// not drop one.
		if (attackTimer > 0)
		{
			UpdateAttack();
		}
	    attackTimer = time;
	}
	
	public virtual void FixedUpdate()
	{
		if (attackTimer > 0)
		{
			attackTimer -= Time.fixedDeltaTime;
			// Clamped to 0 so the timer stays idle until the next SetAttackTime.
			if (attackTimer <= 0)
			{
				attackTimer = 0;
				UpdateAttack();
			}
		}	
	}
	/// <summary>
	/// 进行攻击伤害检测并附带效果。
	/// 
	/// 根据攻击类型得到应该受到攻击的所有物体，区分敌我双方，然后附加上攻击效果。
	/// </summary>
	public virtual void UpdateAttack()
	{	
		if (m_target)
		{
			UpdateAttack(m_target, m_damage);
			SetTarget(null);
		}
	}
	/// <summary>
	/// 攻击改成一个物品。
	/// </summary>
	/// <param name='target'>
	/// 攻击物。
	/// </param>
	/// <param name='damage'>
	/// 伤害数量。
	/// </param>
	public virtual void UpdateAttack(GameObject target, float damage)
	{
        Vector3 thisPos;
		CapsuleCollider cc = m_ownerCc;
		if(cc)
		{
			// The hurt effect is placed at the target point closest to the owner's collider
			// center, or to the weapon if the owner has no collider.
			thisPos = cc.bounds.center;
		}
		else
		{
			thisPos = transform.position;
		}		
		Vector3 closestPoint = Global.GetClosestPoint(thisPos, target);
		target.SendMessage("PlayHurtEffect", closestPoint);			
		target.SendMessage("SetAttacker", m_owner);
	    target.SendMessage("OnApplyDamage", damage);
	    Buff.AddBuffViaWeapon(buffPrefab, m_owner, target);
		
		// 计算技能的被动效果：BuffPrefab
		foreach(GameObject buffObj in m_skillSendBuff)
		{
			Buff.AddBuff(buffObj, m_owner, target);
		}
		
		// 附加击退效果
		Actor owner = m_ownerActor;
		GameObject dummyObj = null;
		float[] effectParamArray = new float[Global.CARE_PARAM_NUM];
		// Only targets with a Rigidbody are knocked back: a horizontal push from owner to target,
		// with AddForceNum (1000) applied along the normalized direction.
		if(owner && owner.BuffCare(Buff.BuffCareEnum.KNOCK_BACK, ref dummyObj, ref effectParamArray))
		{
			if (target.rigidbody != null)
			{
				// 击飞算法
				Vector3 Direction = target.transform.position - m_owner.transform.position;		
				Direction.y = 0;
				target.rigidbody.AddForce(Direction.normalized * AddForceNum);
			}
		}
		if(IsEnmeyWeapon())
		{
			// A self-exploding enemy dies right after landing its hit.
			if(m_ownerEnemy.m_isSelfExplode)
			{
                m_owner.SendMessage("Die");
			}
		}
	}
    
    /// <summary>
    /// 修正武器位置：将武器根据其拥有者Actor的属性修正属性值，重新绑定其武器贴点。
	/// 由于在游戏动作打击的过程中可能会换装，这就导致了武器贴点的变化，需要重新绑定。
	/// ！！！武器可能非Actor所有，这里需要判断其父物件是否为武器贴点，如是，则不需要重新绑定，以避免计算的消耗！！！
    /// </summary>
    public virtual void FixWeaponPos()
    {
        Transform tmpTrans = m_weaponTrans;
        // Reparents only when detached, snapping to the attach point first so the weapon keeps no
        // leftover offset.
        if(tmpTrans && transform.parent != tmpTrans)
        {
			transform.position = tmpTrans.position;
            transform.rotation = tmpTrans.rotation;
			
            transform.parent = tmpTrans;
        }
        // Re-reads the attach point from the Actor, so a change of equipment is picked up on the
        // next call.
        if(tmpTrans && m_ownerActor)
        {
        	m_weaponTrans = m_ownerActor.GetWeaponTransfrom();
        }
    }
}
