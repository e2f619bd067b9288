/*
 * Fires one explosive bullet from each muzzle in the current muzzle set toward the target's
 * collider center, and spawns a flash at each muzzle. Start loads the first set and then sizes the
 * effect array to match it. Each later call to InitProjectilePosition moves on to the next
 * numbered set, and wraps back to the first set when a set has no muzzles. Pooled bullets get the
 * gun's damage, owner and buff, and ExplodeBullet instances also get the blast radius and damage
 * share.
 */
using UnityEngine;
/// <summary>
/// Explode gun.
/// 
/// 爆炸枪。
/// </summary>
public class ExplodeGun : Gun 
{	
	/// <summary>
	/// Which muzzle set the next InitProjectilePosition call loads; 0 means the unnumbered set.
	/// </summary>
	private int m_shotLineIndex;
	
	public float m_bulletExplodeRadius = 3f;
	
	public float m_bulletExplodeDamageProportion = 0.3f;
	
	private int m_multiShotNumber = 1;
	
	public override void Start()
	{
		base.Start();
		
		m_type = Gun.Type.ExplodeGun;
		
		InitProjectilePosition();
		
		// Allocated after InitProjectilePosition so there is one effect slot per muzzle found.
		m_projectileEffect = new GameObject[m_multiShotNumber];
	}
	
	/// <summary>
	/// 初始化弹出位置
	/// </summary>
	public override void InitProjectilePosition()
	{
		Transform projectileTransform = transform.Find("child/Projectile");
		// Without the base muzzle, the current list and count are left unchanged.
		if (projectileTransform == null)
		{
			return;
		}
		
		m_projectileTransform.Clear();
		int i = 0;
		while(true)
		{ 
			// Builds names such as child/Projectile and child/Projectile_1 for set 0, and
			// child/Projectile1 and child/Projectile1_2 for set 1. The loop stops at the first
			// missing index.
			projectileTransform = transform.Find("child/Projectile" + (m_shotLineIndex == 0 ? string.Empty : string.Empty + m_shotLineIndex) + (i == 0 ? string.Empty : "_" + i));
			if (projectileTransform == null)
			{
				break;
			}
			m_projectileTransform.Add(projectileTransform);
			
			i++;
		}
		
		// A found set advances the index for the next call. An empty set restarts at set 0, and
		// that recursion ends because the check above already found child/Projectile.
		if (i > 0)
		{
			m_multiShotNumber = i;
			m_shotLineIndex++;
		}
		else
		{
			m_shotLineIndex = 0;
			InitProjectilePosition();
		}
	}
	
	/// <summary>
	/// 发出弹
	/// </summary>
	public override void SendBullets()
	{
		for (int i = 0; i < m_multiShotNumber; i++)
		{
			// The aim is not flattened, so bullets can climb or drop toward the target's center.
			Vector3 direction = m_target.collider.bounds.center - m_projectileTransform[i].position;
			
			GameObject bullet = GetBullet();
			// When the pool is exhausted, this muzzle is skipped for this volley.
			if (bullet)
			{
				bullet.transform.position = m_projectileTransform[i].position;
				bullet.transform.rotation = Quaternion.LookRotation(direction);
				
				Bullet bulletScript = bullet.GetComponent<Bullet>();
				if (bulletScript)
				{
					bulletScript.SetTarget(m_target);
					bulletScript.SetDamage(m_damage);
					bulletScript.SetOwner(m_owner);
					bulletScript.m_weaponSendBuff = buffPrefab;
					
					if (bulletScript is ExplodeBullet)
					{
						((ExplodeBullet)bulletScript).m_explodeRadius = m_bulletExplodeRadius;
						((ExplodeBullet)bulletScript).m_explodeDamageProportion = m_bulletExplodeDamageProportion;
					}
					
					bullet.SetActiveRecursively(true);
				}
			}
		}
	}
	
	/// <summary>
	/// 播放特效.
	/// </summary>
	/// <param name="animname">Animname.</param>
	/// <param name="speed">Speed.</param>
	public override void PlayEffect(string animname, float speed)
	{
		// Limits flashes to one per m_FireEffectTime; Weapon.EquipmentUpdate counts the timer
		// down.
		if (m_FireEffectTimer > 0)
		{
			return;
		}
		
		m_FireEffectTimer = m_FireEffectTime;

		for (int i = 0; i < m_multiShotNumber; i++)
		{
			Destroy(m_projectileEffect[i]);
			
			// The muzzle is turned 180 degrees about Y only while the effect spawns, so the effect
			// takes the reversed facing; it is turned back at the end of the loop.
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
