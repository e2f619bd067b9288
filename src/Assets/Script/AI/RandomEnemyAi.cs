/*
 * Spreads a burst of shots across a fan. The m_bulletAngle-degree fan is split into m_bulletNumber
 * equal sectors, and each shot takes a random angle inside a sector not yet used, until every
 * sector has been used and the set resets. PostAttack aims the gun this way and then counts shots
 * in the burst, as in a multi-shot attack.
 */
using UnityEngine;

public class RandomShotEnemy : Enemy {
	
	int m_shotIndex = 0;
	
	public int m_bulletNumber = 3;
	public float m_bulletAngle = 120.0f;
	public float m_shotInterval = 0.2f;
	
	bool[] m_hasShot;
	float[] m_minAngle;
	float[] m_maxAngle;
	
	public override void Start ()
	{
		base.Start();
		
		m_hasShot = new bool[m_bulletNumber];
		m_minAngle = new float[m_bulletNumber];
		m_maxAngle = new float[m_bulletNumber];
		
		for (int i = 0; i < m_bulletNumber; ++i)
		{
			m_hasShot[i]  = false;
			// Sectors run left to right across the fan. With 120 degrees and 3 bullets they are
			// [-60,-20], [-20,20] and [20,60].
			m_minAngle[i] = -m_bulletAngle * 0.5f + i * m_bulletAngle / m_bulletNumber;
			m_maxAngle[i] = -m_bulletAngle * 0.5f + (i + 1) * m_bulletAngle / m_bulletNumber;
		}
	}
	
	Vector3 SelectDirection()
	{
		// The reset runs first so that at least one sector is unused whenever m_bulletNumber is
		// positive, which keeps the random pick below in range.
		CheckReset();
		
		int unshotCount = 0;
		int[] index = new int[m_bulletNumber];
		for (int i = 0; i < m_bulletNumber; ++i)
		{
			if (m_hasShot[i] == false)
			{
				index[unshotCount++] = i;
			}
		}
		
		int shotIndex = index[Random.Range(0, unshotCount)];
		if (m_hasShot[shotIndex] == false)
		{
			float angle = Random.Range(m_minAngle[shotIndex], m_maxAngle[shotIndex]);
			// The transform is rotated to read the aimed forward vector and then rotated back, so
			// the enemy's facing is left unchanged.
			transform.RotateAround(transform.position, transform.up, angle);
		
			Vector3 result = transform.forward;
		
			transform.RotateAround(transform.position, transform.up, -angle);
		
			m_hasShot[shotIndex] = true;
			
			return result;
		}
		
		return transform.forward;
	}
	
	void CheckReset()
	{
		bool hasShotAll = true;
		foreach(bool hasShot in m_hasShot)
		{
			if (hasShot == false)
			{
				hasShotAll = false;
			}
		}
		
		if (hasShotAll)
		{
			for (int i = 0; i < m_bulletNumber; ++i)
			{
				m_hasShot[i] = false;
			}
		}
	}
	
	
	public override void PostAttack()
	{
		Gun gun = (Gun)m_Actor.GetEquip(Actor.EquipEnum.Weapon);
		gun.SetDirection(SelectDirection());

		++m_shotIndex;
		
		if (m_shotIndex >= m_bulletNumber)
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
