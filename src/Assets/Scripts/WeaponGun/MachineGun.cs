/*
 * A single-muzzle gun that fires one pooled bullet from child/Projectile straight at the target's
 * collider center and shows one flash at that muzzle. Start loads the muzzle before allocating the
 * single effect slot, and PlayEffect replaces the previous flash whenever its timer allows.
 */
using UnityEngine;
/// <summary>
/// Machine gun.
/// 
/// 机枪
/// </summary>
public class MachineGun : Gun
{
	private Vector3 m_angles;
	
	public override void Start()
	{
		base.Start();
		
		m_type = Gun.Type.Machinegun;
		
		InitProjectilePosition();
		
		m_projectileEffect = new GameObject[1];
	}
	
	/// <summary>
	/// 初始化弹出位置
	/// </summary>
	public override void InitProjectilePosition()
	{	
		Transform projectileTransform = transform.Find("child/Projectile");
		if (projectileTransform == null)
		{
			return;
		}
		
		// Appends without clearing, so every call adds another entry; only index 0 is ever read.
		m_projectileTransform.Add(projectileTransform);
	}
	
	/// <summary>
	/// 发出弹
	/// </summary>
	public override void SendBullets()
	{
		// The aim is not flattened, so the bullet can travel up or down to reach the target's
		// center.
		Vector3 direction = m_target.collider.bounds.center - m_projectileTransform[0].position;
		
		GameObject bullet = GetBullet();
		if (bullet)
		{

			bullet.transform.position = m_projectileTransform[0].position;
			bullet.transform.rotation = Quaternion.LookRotation(direction);

			
			Bullet bulletScript = bullet.GetComponent<Bullet>();
			if(bulletScript)
			{
				bulletScript.SetTarget(m_target);
				bulletScript.SetDamage(m_damage);
				bulletScript.SetOwner(m_owner);
				bulletScript.m_weaponSendBuff = buffPrefab;	// 子弹必须有
				bullet.SetActiveRecursively(true);
			}
		}
	}
	
	public override void PlayEffect(string animname, float speed)
	{	//只播放一次，Update(结算）检测攻击范围，销毁特效的方式造成了不统一
	
	
		// Limited by m_FireEffectTimer, which Weapon.EquipmentUpdate counts down.
		if (m_FireEffectTimer > 0)
			return;
		m_FireEffectTimer = m_FireEffectTime;	
			
		Destroy(m_projectileEffect[0]);
		// Turned 180 degrees about Y only while the effect spawns, then restored at the end.
		m_projectileTransform[0].Rotate(0, 180, 0);
		if (animname.Contains("skill"))
		{
			if (m_skillFireEffect)
			{
				m_projectileEffect[0] = (GameObject)Instantiate(m_skillFireEffect, m_projectileTransform[0].position, m_projectileTransform[0].rotation);
			}
			else if (m_fireEffect)
			{
				m_projectileEffect[0] = (GameObject)Instantiate(m_fireEffect, m_projectileTransform[0].position, m_projectileTransform[0].rotation);
			}
		}
		else
		{
			if (m_fireEffect)
			{
				m_projectileEffect[0] = (GameObject)Instantiate(m_fireEffect, m_projectileTransform[0].position, m_projectileTransform[0].rotation);
			}
		}
		
		if (m_projectileEffect[0])
		{
			m_projectileEffect[0].transform.parent = transform;
		}
			
		m_projectileTransform[0].Rotate(0, -180, 0);
	}
}
