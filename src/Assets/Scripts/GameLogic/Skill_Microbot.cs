using UnityEngine;

/// <summary>
/// The microbot floats beside its user; the skill makes it attack for the level's duration,
/// with the level's attack power and interval.
/// </summary>
public class MicrobotSkill : Skill
{
	public GameObject m_microbotPrefab;
	
	private Microbot m_microbot;
	
	void Start()
	{
		if (m_microbotPrefab && m_skillUser)
		{
			GameObject go = (GameObject)Instantiate(m_microbotPrefab, m_skillUser.transform.position, m_skillUser.transform.rotation);
			m_microbot = go.GetComponent<Microbot>();
			m_microbot.Owner = m_skillUser;
		}
	}
	
	protected override void Using()
	{
		base.Using();
		
		if (m_microbot && m_data != null)
		{
			m_microbot.PlayActiveEffect();
			m_microbot.StartAttack(m_data.m_attack_power, m_data.m_attack_interval, m_data.m_duration);
		}
	}
	
	public override void Destroy()
	{
		if (m_microbot)
			GameObject.Destroy(m_microbot.gameObject);
		GameObject.Destroy(gameObject);
	}
}
