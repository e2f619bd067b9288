/*
 * Adds one fix mode per attribute to Attribute's values; Equipment.CalculationAttr picks the mode
 * of the attribute asked for.
 */
using UnityEngine;

/// <summary>
/// 装备属性：每项属性的修正方式。
/// ASM_VALUE 为数值，直接加到角色的属性上；ASM_PERCENTAGE 为百分比，乘以角色的基础属性值。
/// </summary>
public class EquipAttribute : Attribute
{
	public enum AttributeFixMode
	{
		ASM_VALUE = 0, ASM_PERCENTAGE
	}

	/// <summary>
	/// Every mode starts as ASM_VALUE, so only attributes meant as percentages need a change.
	/// </summary>
	public AttributeFixMode HpFixMod = AttributeFixMode.ASM_VALUE;
	public AttributeFixMode DefenceFixMod = AttributeFixMode.ASM_VALUE;
	public AttributeFixMode AttackPowerFixMod = AttributeFixMode.ASM_VALUE;
	public AttributeFixMode MoveSpeedFixMod = AttributeFixMode.ASM_VALUE;
	public AttributeFixMode RotationSpeedFixMod = AttributeFixMode.ASM_VALUE;
	public AttributeFixMode AttackIntervalFixMod = AttributeFixMode.ASM_VALUE;
	public AttributeFixMode AttackRadiusFixMod = AttributeFixMode.ASM_VALUE;
	public AttributeFixMode ACFixMod = AttributeFixMode.ASM_VALUE;
	public AttributeFixMode AlarmRadiusFixMod = AttributeFixMode.ASM_VALUE;
}
