using UnityEngine;

/// <summary>
/// Passive skill (vacuum): collectables fly to the user from the level's radius (CollectAi).
/// </summary>
public class AutoPickupSkill : Skill
{
	public override bool SkillCare(SkillCareEnum careType, ref float[] param)
	{
		SkillData data = GetSkillData();
		if (careType != SkillCareEnum.AUTO_PICKUP || data == null)
			return false;
		
		param[0] = data.m_radius;
		return true;
	}
	
	public override void Destroy()
	{
		GameObject.Destroy(gameObject);
	}
}
