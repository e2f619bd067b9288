using UnityEngine;

/// <summary>
/// A hero's skill: a child of the hero (Actor.LoadSkills), used from its HUD button.
/// Use: IsCanUse -> WAITING_SELECT (WaitingSelect) -> USING (Using once, then UseOver every frame
/// until the skill sets WAITED) -> cool down (SkillDatabase CD of the skill's level) -> NONE.
/// </summary>
public abstract class Skill : MonoBehaviour
{
	public enum SKILL_TYPE
	{
		NONE = 0,
		BLACK_HOLE,
		TIME_FREEZE,
		ADRENALINE,
		VACUUM,
		VALKYRIE,
		ENERGY_ORB,
		SHIELD,
		MICROBOT
	}
	
	public enum SkillCareEnum
	{
		AUTO_PICKUP		// param[0]: pick-up radius
	}
	
	public enum SKILL_STATE
	{
		NONE,			// ready, or cooling down
		WAITING_SELECT,
		USING,
		WAITED			// use is over: the cool down starts
	}
	
	public SKILL_TYPE m_skillType = SKILL_TYPE.NONE;
	public string UI_NAME;
	public bool m_isPassiveSkill = false;
	public int m_unlockLevel = 1;
	public int m_nameTextId;
	public int m_describeId;
	public int m_Order;
	
	protected GameObject m_skillUser;
	protected SkillData m_data;			// the level's data, read when the use starts
	private float m_useTimer = 0f;
	private float m_coolDownTimer = 0f;
	
	private SKILL_STATE m_state = SKILL_STATE.NONE;
	public SKILL_STATE State
	{
		get { return m_state; }
		set { m_state = value; }
	}
	
	public void SetUser(GameObject user)
	{
		m_skillUser = user;
	}
	
	public bool UseSkill(GameObject user)
	{
		if (m_isPassiveSkill || IsUsing() || !IsCoolDown())
			return false;
		
		m_skillUser = user;
		if (!IsCanUse())
			return false;
		
		State = SKILL_STATE.WAITING_SELECT;
		return true;
	}
	
	public bool IsUsing()
	{
		return State != SKILL_STATE.NONE;
	}
	
	// true when the cool down is over
	public bool IsCoolDown()
	{
		return m_coolDownTimer <= 0f;
	}
	
	// the cool down of the skill's current level
	public float GetCurrentCoolDown()
	{
		SkillData data = GetSkillData();
		return data != null ? data.m_skillCd : 0f;
	}
	
	public int GetLeftCoolDown()
	{
		return (int)System.Math.Ceiling(m_coolDownTimer);
	}
	
	protected SkillData GetSkillData()
	{
		int level = DataCache.CurrentPlayerInfo.GetSkillLevel((int)m_skillType, (int)UICharacterSelect.SelectCharacterType);
		return DataTables.GetSkillData((int)m_skillType, level);
	}
	
	public virtual float CalculationAttr(float baseValue, Attribute.AttributeEnum attrEnum)
	{
		return 0f;
	}
	
	public virtual bool SkillCare(SkillCareEnum careType, ref float[] param)
	{
		return false;
	}
	
	protected virtual bool IsCanUse()
	{
		return true;
	}
	
	protected virtual void WaitingSelect()
	{
		State = SKILL_STATE.USING;
	}
	
	protected virtual void Using()
	{
		m_data = GetSkillData();
		m_useTimer = m_data != null ? m_data.m_duration : 0f;
	}
	
	protected virtual void UseOver()
	{
		m_useTimer -= Time.deltaTime;
		if (m_useTimer <= 0f)
			State = SKILL_STATE.WAITED;
	}
	
	void Update()
	{
		if (LevelInfo.GAME_PAUSE)
			return;
		
		switch (State)
		{
			case SKILL_STATE.WAITING_SELECT:
				WaitingSelect();
				if (State == SKILL_STATE.USING)
					Using();
				break;
			case SKILL_STATE.USING:
				UseOver();
				break;
			case SKILL_STATE.WAITED:
				m_coolDownTimer = GetCurrentCoolDown();
				State = SKILL_STATE.NONE;
				break;
			default:
				if (m_coolDownTimer > 0f)
					m_coolDownTimer -= Time.deltaTime;
				break;
		}
	}
	
	public abstract void Destroy();
}
