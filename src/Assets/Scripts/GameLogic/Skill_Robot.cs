using UnityEngine;

/// <summary>
/// A skill that places a Robot in front of its user (black hole, time freeze); the robot reads the
/// skill's level data itself. The skill is in use until the robot is gone.
/// </summary>
public class RobotSkill : Skill
{
	public GameObject m_robotPrefab;
	public float m_placeDistance = 3f;
	
	private GameObject m_robot;
	
	protected override void Using()
	{
		base.Using();
		
		if (m_robotPrefab)
		{
			Vector3 pos = m_skillUser.transform.position + m_skillUser.transform.forward * m_placeDistance;
			m_robot = (GameObject)Instantiate(m_robotPrefab, pos, Quaternion.identity);
			m_robot.GetComponent<Robot>().SetSkillType(m_skillType);
		}
	}
	
	protected override void UseOver()
	{
		if (!m_robot)
			State = SKILL_STATE.WAITED;
	}
	
	public override void Destroy()
	{
		GameObject.Destroy(gameObject);
	}
}
