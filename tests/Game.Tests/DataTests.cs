using System.Linq;
using UnityEngine;
using Xunit;

// The data tables as DataTables reads them: every row parsed, the last one included; a row not there is null
// (the files end with a line break: no empty row). The lists as the start reads them: each line once.
public class DataTests
{
	[Fact]
	public void EveryTableRowIsReadAndAMissingRowIsNull()
	{
		// The static getters below read the tables that this component loads.
		new GameObject("DataTables").AddComponent<DataTables>();
		Assert.NotNull(DataTables.GetCharacterData(Global.CharIndex.Explode, Global.MAX_LEVEL));
		// One level past the top asks for the row after the last, and it must come back null.
		Assert.Null(DataTables.GetCharacterData(Global.CharIndex.Explode, Global.MAX_LEVEL + 1));
		Assert.NotNull(DataTables.GetWeaponData(Global.CharIndex.Explode, Global.WeaponType.Weapon_2, Global.MAX_WEAPON_LEVEL));
		Assert.Null(DataTables.GetWeaponData(Global.CharIndex.Explode, Global.WeaponType.Weapon_2, Global.MAX_WEAPON_LEVEL + 1));
		Assert.NotNull(DataTables.GetWaveData(100));
		Assert.Null(DataTables.GetWaveData(101));
		// Waves count from 1, so there is no row for wave 0.
		Assert.Null(DataTables.GetWaveData(0));
		Assert.NotNull(DataTables.GetSkillData((int)Skill.SKILL_TYPE.MICROBOT, Global.MAX_SKILL_LEVEL));
		Assert.Null(DataTables.GetSkillData((int)Skill.SKILL_TYPE.MICROBOT, Global.MAX_SKILL_LEVEL + 1));
		Assert.NotNull(DataTables.GetFacilitiesData(3, 10));
		Assert.Null(DataTables.GetFacilitiesData(3, 11));
		Assert.NotNull(DataTables.GetItemData(8, 1));
		Assert.NotEmpty(DataTables.GetTextDataByID(288, TextDataEnum.ENGLISH));
		DataCache.LoadGameDataList();
		// Distinct keeps the first of each line in order, so this equals the list only if no line
		// repeats.
		Assert.Equal(DataCache.m_stringEnemyWeapon.Distinct(), DataCache.m_stringEnemyWeapon);
	}
}
