using UnityEngine;

/// <summary>
/// A skill that puts a buff on its user for the level's duration (adrenaline, energy orb, shield).
/// While the buff lasts the user's weapon also sends m_buffPrefabByHit to what it hits (Weapon.SetTarget),
/// and the level's attack power is added to the user's attack (the Exploder's scaled by Global.ExploaderFixAttack).
/// </summary>
public class SelfBuffWithHitBuffSkill : Skill
{
	public GameObject m_buffPrefab;
	public GameObject m_buffPrefabByHit;
	
	private Buff m_buff;
	
	public bool BuffExist
	{
		get { return m_buff; }
	}
	
	protected override void Using()
	{
		base.Using();
		
		m_buff = Buff.AddBuff(m_buffPrefab, m_skillUser, m_skillUser, true);
		if (m_buff && m_data != null)
		{
			m_buff.m_buffTime = m_data.m_duration;
			if (m_buff is FakeGunBuff)
				((FakeGunBuff)m_buff).FakeGunNum = m_data.m_energy_orb_number;
			if (m_buff is ShieldBuff)
				((ShieldBuff)m_buff).m_shieldHp = m_data.m_shieldHp;
		}
	}
	
	protected override void UseOver()
	{
		if (!BuffExist)
			State = SKILL_STATE.WAITED;
	}
	
	public override float CalculationAttr(float baseValue, Attribute.AttributeEnum attrEnum)
	{
		if (attrEnum != Attribute.AttributeEnum.ATTACK_POW || !BuffExist || m_data == null)
			return 0f;
		
		if (UICharacterSelect.SelectCharacterType == Global.CharIndex.Explode)
			return m_data.m_attack_power * Global.ExploaderFixAttack;
		return m_data.m_attack_power;
	}
	
	public override void Destroy()
	{
		GameObject.Destroy(gameObject);
	}
}
