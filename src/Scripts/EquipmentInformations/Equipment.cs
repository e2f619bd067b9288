/*
 * Base component for equipment. It holds shop data and the owner, and forwards Unity's Update to
 * EquipmentUpdate except while LevelInfo.GAME_PAUSE is set. CalculationAttr turns Attribute's
 * values into the bonus for one attribute, as a flat value or as a share of the base.
 */
using UnityEngine;

/// <summary>
/// 装备：武器(Weapon)、盔甲(Armor)、饰品(Trinket)的基类。
/// 商店的排序、解锁波数、价格、图标、名称，以及装备给拥有者附加的属性。
/// </summary>
public class Equipment : EquipAttribute
{
	public int m_Order = 0;				///< 列表中的排序
	public int m_unlockLevel = 0;		///< 解锁的波数
	public int m_hardCurrency = 0;		///< 宝石价格
	public int m_softCurrency = 0;		///< 金币价格
	public string m_IconName;			///< 图标名
	public int m_nameTextId = 0;		///< 名称的文字ID

	/// <summary>
	/// Null until SetMyOwner; Sword reads it to place its effect.
	/// </summary>
	protected GameObject m_owner;		///< 装备的拥有者

	public void SetMyOwner(GameObject owner)
	{
		m_owner = owner;
	}

	void Update()
	{
		// While paused, subclasses get no per-frame update at all.
		if (LevelInfo.GAME_PAUSE)
			return;

		EquipmentUpdate();
	}

	/// <summary>
	/// 每帧更新。
	/// </summary>
	public virtual void EquipmentUpdate()
	{
	}

	/// <summary>
	/// 根据属性修正方式计算装备附加的属性值。
	/// </summary>
	/// <param name="baseValue">角色基础属性值</param>
	/// <param name="attrEnum">属性类型</param>
	public virtual float CalculationAttr(float baseValue, Attribute.AttributeEnum attrEnum)
	{
		float value = 0f;
		AttributeFixMode fixMod = AttributeFixMode.ASM_VALUE;
		// Attributes not listed keep value 0 and ASM_VALUE, so they add nothing.
		switch (attrEnum)
		{
			case AttributeEnum.MaxHP:			value = MaxHitpoint;	fixMod = HpFixMod;				break;
			case AttributeEnum.DEFENCE:			value = Defence;		fixMod = DefenceFixMod;			break;
			case AttributeEnum.ATTACK_POW:		value = AttackPower;	fixMod = AttackPowerFixMod;		break;
			case AttributeEnum.MOVE_SPEED:		value = MoveSpeed;		fixMod = MoveSpeedFixMod;		break;
			case AttributeEnum.ROTAT_SPEED:		value = RotationSpeed;	fixMod = RotationSpeedFixMod;	break;
			case AttributeEnum.ATTACK_TAB:		value = AttackInterval;	fixMod = AttackIntervalFixMod;	break;
			case AttributeEnum.ATTACK_RADIUS:	value = AttackRadius;	fixMod = AttackRadiusFixMod;	break;
			case AttributeEnum.AC:				value = AC;				fixMod = ACFixMod;				break;
			case AttributeEnum.ALARMRADIUS:		value = AlarmRadius;	fixMod = AlarmRadiusFixMod;		break;
		}
		// With AttackPower 0.2 as ASM_PERCENTAGE and a base of 50 the bonus is 10; as ASM_VALUE it
		// is 0.2 whatever the base.
		if (fixMod == AttributeFixMode.ASM_PERCENTAGE)
			return value * baseValue;
		return value;
	}

	/// <summary>
	/// 销毁装备。
	/// </summary>
	public virtual void Destroy()
	{
		// Removes the whole object this component is on, not only the component.
		Destroy(gameObject);
	}
}
