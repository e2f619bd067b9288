/*
 * Holds the enum of skill targets, numbered from zero.
 */
namespace StriveEnums
{
	/// 技能作用的目标：敌人，或己方(选中的角色)。
	public enum TargetType
	{
		Enemy = 0,
		Selection
	}
}
