/*
 * A gun that fires a horizontal fan with optional piercing, one bullet per child muzzle named
 * child/Projectile, child/Projectile_1 and so on. Start finds the muzzles, which set the bullet
 * count, and then sizes the effect array. Each bullet aims from its own muzzle at the target's
 * collider center on the horizontal plane, then turns by its share of m_multiShotAngle. PlayEffect
 * shows a single flash at the first muzzle.
 */
using UnityEngine;


/// <summary>
/// Multi shot gun.
/// 多重击枪
/// 
/// </summary>
public class MultiShotGun : Gun 
{	
	/// <summary>
	/// Stays 3 when no muzzle child is found, even though the muzzle list is then empty.
	/// </summary>
	private int m_multiShotNumber = 3;
	
	public float m_multiShotAngle = 90;

	public bool m_canPierce = true;
		
	public override void Start()
	{
		base.Start();
		
		m_type = Gun.Type.MultiShotGun;
		
		InitProjectilePosition();
		
		m_projectileEffect = new GameObject[m_multiShotNumber];
	}
	
	/// <summary>
	/// 初始化弹出位置
	/// </summary>
	public override void InitProjectilePosition()
	{
		int i = 0;
		while(true)
		{
			// Index 0 has no suffix; the search stops at the first missing index, so a gap hides
			// any later muzzles.
			Transform projectileTransform = transform.Find("child/Projectile" + (i == 0 ? string.Empty : "_" + i));
			if (projectileTransform == null)
			{
				break;
			}			
			m_projectileTransform.Add(projectileTransform);
			
			i++;
		}
		
		if (i > 0)
		{
			m_multiShotNumber = i;
		}
	}
	
	/// <summary>
	/// 发出弹
	/// </summary>
	public override void SendBullets()
	{
		for (int i = 0; i < m_multiShotNumber; i++)
		{
			Vector3 direction = m_target.collider.bounds.center - m_projectileTransform[i].position;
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
					// Example: 3 bullets over 90 degrees give 45, 0 and -45; a single bullet goes
					// straight.
					rotationAngle = m_multiShotAngle * 0.5f - m_multiShotAngle / (m_multiShotNumber - 1) * i;
				}
				
				// Rotates about the bullet's own up axis at its own position, so only the heading
				// changes.
				bullet.transform.RotateAround(bullet.transform.position, bullet.transform.up, rotationAngle);
				
				direction = bullet.transform.forward;
				Bullet bulletScript = bullet.GetComponent<Bullet>();
				if(bulletScript)
				{
					bulletScript.SetDirection(direction, m_target, m_canPierce);
					bulletScript.SetDamage(m_damage);
					bulletScript.SetOwner(m_owner);
					bulletScript.m_weaponSendBuff = buffPrefab;	// 子弹必须有
					bullet.SetActiveRecursively(true);
				}
			}
		}
	}
	
	/// <summary>
	/// 播放发射特效
	/// </summary>
	public override void PlayEffect(string animname, float speed)
	{
		if (m_FireEffectTimer > 0)
			return;
		m_FireEffectTimer = m_FireEffectTime;
		
		// The loop bound keeps the flash to the first muzzle only.
		for (int i = 0; i < 1; i++)
		{
			if(m_projectileEffect != null && i < m_projectileEffect.Length && m_projectileEffect[i])
				Destroy(m_projectileEffect[i]);
			
			// Turned 180 degrees about Y only while the effect spawns, and restored at the end.
			if(m_projectileTransform != null && i < m_projectileTransform.Count && m_projectileTransform[i])
				m_projectileTransform[i].Rotate(0, 180, 0);
			
			if (animname.Contains("skill"))
			{
				if (m_skillFireEffect)
				{
					m_projectileEffect[i] = (GameObject)Instantiate(m_skillFireEffect, m_projectileTransform[i].position, m_projectileTransform[i].rotation);
				}
				else if (m_fireEffect)
				{
					m_projectileEffect[i] = (GameObject)Instantiate(m_fireEffect, m_projectileTransform[i].position, m_projectileTransform[i].rotation);
				}
			}
			else
			{
				if (m_fireEffect)
				{
					m_projectileEffect[i] = (GameObject)Instantiate(m_fireEffect, m_projectileTransform[i].position, m_projectileTransform[i].rotation);
				}
			}
			
			if (m_projectileEffect[i])
			{
				m_projectileEffect[i].transform.parent = transform;
			}
						
			m_projectileTransform[i].Rotate(0, -180, 0);
		}
	}
}
