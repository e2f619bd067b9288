/*
 * Drops a pooled bullet at the gun and gives it the target's position and layer rather than a
 * target to chase.
 */
using UnityEngine;

/// <summary>
/// 炸弹布洒者 Mine layer.
/// </summary>
public class MineLayer : Gun 
{
	public override void Start()
	{
		base.Start();
		
		m_type = Gun.Type.MineLayer;
	}
	
	/// <summary>
	/// Sets the attack time.
	/// </summary>
	/// <param name="time">Time.</param>
	public override void SetAttackTime(float time)
	{
		// Brings back Weapon's timing that Gun replaced: the requested delay is kept, and an
		// attack still pending fires first.
		if (attackTimer > 0)
		{
			UpdateAttack();
		}
	    attackTimer = time;
	}
	
	/// <summary>
	/// 发出弹
	/// </summary>
	public override void SendBullets()
	{
		GameObject bullet = GetBullet();
		if (bullet)
		{
			bullet.transform.position = transform.position;
			bullet.transform.rotation = transform.rotation;

			Bullet bulletScript = bullet.GetComponent<Bullet>();
			if(bulletScript)
			{
				bulletScript.SetPosition( m_target.transform.position, m_target.layer);
				bulletScript.SetDamage(m_damage);
				bulletScript.SetOwner(m_owner);
				bulletScript.m_weaponSendBuff = buffPrefab;	// 子弹必须有
				bullet.SetActiveRecursively(true);
			}
		}
	}
}
