/*
 * An enemy gun that fires a horizontal fan of bullets, with count and spread taken from the
 * owner's MultiShotEnemy component. Every muzzle entry is the gun's own transform, so all bullets
 * start at one point and differ only in angle. Unlike Gun, it keeps the real attack delay.
 */
using UnityEngine;

/// <summary>
/// Multi shot gun.
/// 多重击枪
/// 
/// </summary>
public class MultiShotEnemyGun : Gun 
{	
	private int m_multiShotNumber;
	
	public float m_multiShotAngle = 90;

	public override void Start()
	{
		base.Start();
		
		m_type = Gun.Type.MultiShotGun;
		
		InitProjectilePosition();
	}
	
	/// <summary>
	/// 初始化弹出位置
	/// </summary>
	public override void InitProjectilePosition()
	{
		// Without a MultiShotEnemy component, the count stays 0 and no bullets fire.
		MultiShotEnemy tmpEnemy = m_owner.GetComponent<MultiShotEnemy>();
		if(tmpEnemy)
		{
			m_multiShotNumber = tmpEnemy.m_bulletNumber;
			m_multiShotAngle = tmpEnemy.m_bulletAngle;
			for(int i=0; i<m_multiShotNumber; i++)
			{
				m_projectileTransform.Add(transform);
			}
		}
	}
	
	/// <summary>
	/// 发出弹
	/// </summary>
	public override void SendBullets()
	{
		SendBulletsSub();
	}
	
	private void SendBulletsSub()
	{
		if(!Global.IsValidObject(m_owner))
		{
			return;
		}
		for (int i = 0; i < m_multiShotNumber; i++)
		{
			Vector3 direction = m_target.collider.bounds.center - m_projectileTransform[i].position;
			// Flattened so the whole fan lies in the horizontal plane.
			direction.y = 0;
			
			GameObject bullet = GetBullet();
			if (bullet)
			{
				bullet.transform.position = m_projectileTransform[i].position;
				bullet.transform.rotation = Quaternion.LookRotation(direction);
				
				float rotationAngle = 0;
				if (m_multiShotNumber == 1)
				{
					rotationAngle = 0;
				}
				else
				{
					// Spreads evenly from plus half to minus half the angle: 3 bullets over 90
					// degrees give 45, 0 and -45.
					rotationAngle = m_multiShotAngle * 0.5f - m_multiShotAngle / (m_multiShotNumber - 1) * i;
				}
				
				bullet.transform.RotateAround(bullet.transform.position, bullet.transform.up, rotationAngle);
				
				direction = bullet.transform.forward;
				Bullet bulletScript = bullet.GetComponent<Bullet>();
				if(bulletScript)
				{
					// Piercing is always off for this gun.
					bulletScript.SetDirection(direction, m_target, false);
					bulletScript.SetDamage(m_damage);
					bulletScript.SetOwner(m_owner);
					bulletScript.m_weaponSendBuff = buffPrefab;	// 子弹必须有
					bullet.SetActiveRecursively(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Sets the attack time.
	/// 
	/// 攻击时间设定。
	/// </summary>
	/// <param name="time">Time.</param>
	public override void SetAttackTime(float time)
	{
		// Keeps the requested delay; an attack still pending fires before the new one is armed.
		if (attackTimer > 0)
		{
			UpdateAttack();
		}
	    attackTimer = time;
	}
}
