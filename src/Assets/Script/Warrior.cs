/*
 * Warrior AI: runs BaseAI each tick, and while it moves it applies its run buff to every valid
 * enemy nearer than m_runSendBuffRadius.
 */
using UnityEngine;

public class Warrior : CharacterAi
{
	public GameObject m_runSendBuff = null;
	public float m_runSendBuffRadius = 1.0f;

	public override void Start()
	{
		base.Start();

		m_Actor.StartFindPath();
	}

	public override void AiUpdate()
	{
		base.AiUpdate();
		BaseAI(m_Actor.GetUserSelectTarget(), m_Actor.GetUserSelectPoint());

		// The buff is re-added every tick the warrior is moving, to each valid enemy within the
		// radius.
		if (m_runSendBuff && !m_Actor.IsActorMoveStop())
		{
			foreach (GameObject enemy in LevelInfo.Active.m_currentEnemyObjects)
			{
				if (!Global.IsValidObject(enemy)) {
					continue;
				}

				float distance = Vector3.Distance(enemy.transform.position, transform.position);
				if (distance < m_runSendBuffRadius)
				{   
					Actor enemyActor = enemy.GetComponent<Actor>();
					if (enemyActor)
					{
						enemyActor.AddBuff(m_runSendBuff, gameObject, enemy);
					}
				}
			}
		}
	}
}
