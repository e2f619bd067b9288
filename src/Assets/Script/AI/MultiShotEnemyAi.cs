/*
 * Counts shots within a burst: after m_shotTime shots the counter resets and the default attack
 * cooldown applies, otherwise only m_shotInterval passes before the next shot.
 */
using UnityEngine;

public class MultiShotEnemy : Enemy {

	int m_shotIndex = 0;
	
	public int m_bulletNumber = 3;
	public float m_bulletAngle = 90.0f;
	public int m_shotTime = 2;
	public float m_shotInterval = 0.5f;
	
	public override void Start()
	{
		base.Start();
		
		m_attackType = AttackType.MultiShot;
	}
	
	public override void PostAttack()
	{
		++m_shotIndex;
		
		if (m_shotIndex >= m_shotTime)
		{
			m_shotIndex = 0;
			m_Actor.SetAttackCoolDown();
		}
		else
		{
			m_Actor.SetAttackCoolDown(m_shotInterval);
		}
	}
}
