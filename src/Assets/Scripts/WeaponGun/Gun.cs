/*
 * Base class for ranged weapons. It keeps a pool of pre-instantiated bullets, fires them when
 * Weapon's attack timer expires, and manages the energy orbs that follow an owner who has the
 * fake-gun buff. Start builds the pool only after Weapon.Start has cached the owner, because pool
 * size and prefab depend on whether the owner is an enemy. UpdateAttack sends either the
 * forced-direction shot set by SetDirection or the subclass's SendBullets volley, then clears the
 * target. EquipmentUpdate creates, places or flies off the orbs each frame, and AttackByEnergyOrb
 * fires from the orbs using the same pool.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gun.
/// 枪械武器类。
/// </summary>
public class Gun : Weapon 
{
	public enum Type
	{
		Machinegun = 0,
		Shotgun = 1, 
		MultiShotGun = 2, 
		ExplodeGun = 3,
		MineLayer = 4
	};
	
	public Gun.Type m_type;
	
	public GameObject m_userPrefab;
	/// <summary>
	/// Bullets are reused rather than spawned during play; a slot counts as free while its object
	/// is inactive.
	/// </summary>
	private GameObject[] m_BulletPool;

	private int m_BulletCacheIndex;
	
	public GameObject m_fireEffect;		///< 发射特效
	public GameObject m_skillFireEffect;///< 技能发射特效
	 
	/// <summary>
	/// 弹出点。子弹发射的点。<br />
	/// Muzzle list of projectiles.
	/// </summary>
	protected List<Transform> m_projectileTransform = new List<Transform>();
	
	
	protected GameObject[] m_projectileEffect;
	
	/// <summary>
	/// The m_has fake gun.
	/// 是否装备了假枪（追随能量球）。
	/// </summary>
	[HideInInspector]
	public bool m_hasFakeGun = false;
	/// <summary>
	/// The m_is fake gun.
	/// 武器为假枪也有外表，需要和真枪的状态保持一致
	/// </summary>
	[HideInInspector]
	public bool m_isFakeGun = false;
	public GameObject m_EnergyOrbPerfab;
	
	private GameObject[] m_EnergyArray = new GameObject[Global.ENERGY_ORB_MAX_NUM];
	private Transform[] m_EnergyTrArray = new Transform[Global.ENERGY_ORB_MAX_NUM];
	private Renderer[] m_EnergyRenderArray = new Renderer[Global.ENERGY_ORB_MAX_NUM];	
	/// <summary>
	/// Set once InitEnergyOrb has run. It is cleared on every frame the buff is absent, so the orbs
	/// are set up again when the buff returns.
	/// </summary>
	private bool m_IsEnergyInit = false;
	
	#region 增加了强制攻击方向
	private bool m_adjustDirection = false;
	private Vector3 m_bulletDirection;
	#endregion
	

	// Use this for initialization
	public override void Start() 
	{
		// Must run first, because Weapon.Start fills in the owner's Enemy reference that
		// IsEnmeyWeapon reads.
		base.Start();		
        GameObject bulletPrefab = null;
		// Enemy guns get 15 bullets made from the enemy's prefab; other guns get 70 from their own
		// prefab.
		if(IsEnmeyWeapon())
		{
			m_BulletPool = new GameObject[15];
            bulletPrefab = GetEnemyScript().m_userPrefab;
		}
		else
		{
			m_BulletPool = new GameObject[70];
            bulletPrefab = m_userPrefab;
		}
		// With no prefab, every slot stays null and GetBullet always returns null.
		if(bulletPrefab)
		{
			for (int i = 0; i < m_BulletPool.Length; i++)
			{
                m_BulletPool[i] = (GameObject)Instantiate(bulletPrefab);
				m_BulletPool[i].SetActiveRecursively(false);
			}
			m_BulletCacheIndex = 0;
		}
	}
	
	/// <summary>
	/// 获得子弹。
	/// 返回null表示子弹池中无可用的资源。
	/// </summary>
	/// <returns>
	/// The bullet.
	/// </returns>
	public GameObject GetBullet()
	{
		// Checks each slot at most once, starting at the cache index. Example: with 3 slots, index
		// 2, slot 2 active and slot 0 inactive, it checks slot 2, then returns slot 0 and leaves
		// the index at 1.
		for (int i = 0; i < m_BulletPool.Length; i++)
		{
			GameObject bullet = m_BulletPool[m_BulletCacheIndex];
			m_BulletCacheIndex = (m_BulletCacheIndex + 1) % m_BulletPool.Length;
			if (bullet && !bullet.active)
			{
				return bullet;
			}
		}
		return null;
	}
	
	// 初始化，每一种类型的枪不一样。
	public virtual void InitProjectilePosition()
	{

	}
	// 以下为假枪能量球
	/// <summary>
	/// 追随角色的能量球
	/// </summary>
	public override void EquipmentUpdate()
	{
		base.EquipmentUpdate();
		
		// A fake gun only mirrors the real gun's state and spawns no orbs of its own.
		if(m_isFakeGun)
			return;
		// 目前有机器人装备能量球
		GameObject dummyObj = null;
		float[] effectParamArray = new float[Global.CARE_PARAM_NUM];
		// BuffCare fills effectParamArray. Slot 0 is read as the orb count here, and slot 1 as orb
		// damage in AttackByEnergyOrb.
		if(m_owner.GetComponent<Actor>().BuffCare(Buff.BuffCareEnum.FAKE_GUN, ref dummyObj, ref effectParamArray))
	    {
	        m_hasFakeGun = true;
	    }
		else
			m_hasFakeGun = false;
			
		
	
		// 如果装备了能量球则初始化，否则毁灭能量球
		if(m_hasFakeGun)
		{
				// Orbs are built and placed once per buff period; after that they stay parented to
				// the owner.
				if (m_IsEnergyInit == false)
				{
					InitEnergyOrb((int)effectParamArray[0]);
					UpdateEnergyOrb();
				}
				
		}
		else
		{
			// Runs every frame while the buff is absent, lifting the orbs away a little each
			// frame.
			UpdateDestroyEnergyOrb();
		}
	}
	public void InitEnergyOrb(int orbNum)
	{
		for (int i = 0; i < m_EnergyArray.Length; i++)
		{
			// Only missing orbs are created, so a returning buff reuses earlier ones. If the
			// owner's CharacterAi has a microbot prefab, it replaces the default orb prefab.
			if(m_EnergyArray[i] == null)
			{
				CharacterAi l_characterAi = m_owner.GetComponent<CharacterAi>();
				if(l_characterAi && l_characterAi.m_microbot)
				{
					m_EnergyArray[i] = (GameObject)Instantiate(l_characterAi.m_microbot);
				}
				else
				{
					m_EnergyArray[i] = (GameObject)Instantiate(m_EnergyOrbPerfab);
				}
				m_EnergyTrArray[i] = m_EnergyArray[i].transform.FindChild("Projectile");
				m_EnergyRenderArray[i] = m_EnergyArray[i].transform.FindChild("Robot/Dummy001/Robot").GetComponent<Renderer>();
				
			}
		}
		// Negative counts become 1 and counts above ENERGY_ORB_MAX_NUM are capped. A count of 0
		// stays 0 and hides every orb.
		if(orbNum < 0)
		{
			orbNum = 1;
		}
		if(orbNum > Global.ENERGY_ORB_MAX_NUM)
		{
			orbNum = Global.ENERGY_ORB_MAX_NUM;
		}
		for (int i = 0; i < m_EnergyArray.Length; i++)
		{
			if(i < orbNum)
			{
				m_EnergyRenderArray[i].enabled = true;
				m_EnergyArray[i].SetActiveRecursively(true);
			}
			else
			{
				m_EnergyArray[i].SetActiveRecursively(false);
			}
		}
		m_IsEnergyInit = true;
	}
	// 能量球攻击
	public void AttackByEnergyOrb()
	{
		if (m_target)
		{
			GameObject dummyObj = null;
			float[] effectParamArray = new float[Global.CARE_PARAM_NUM];
			// Re-read on every volley, so orb damage follows the buff's current value in slot 1.
			m_owner.GetComponent<Actor>().BuffCare(Buff.BuffCareEnum.FAKE_GUN, ref dummyObj, ref effectParamArray);
	        
			for (int i = 0; i < m_EnergyArray.Length; i++)
			{	
				if (m_EnergyArray[i] && m_EnergyArray[i].active)
				{
					if(!m_EnergyRenderArray[i].enabled)
						m_EnergyRenderArray[i].enabled = true;
					
					Transform projectileTransform = m_EnergyTrArray[i];
					
					if (projectileTransform)
					{
						GameObject bullet = GetBullet();
						if (bullet)
						{
							bullet.transform.position = projectileTransform.position;
							// Bullets take the orb muzzle's rotation instead of being aimed at the
							// target.
							bullet.transform.rotation = projectileTransform.rotation;
							
							Bullet bulletScript = bullet.GetComponent<Bullet>();
							if (bulletScript)
							{
								bulletScript.SetTarget(m_target);
								bulletScript.SetDamage(effectParamArray[1]);
								bulletScript.SetOwner(m_owner);
								bulletScript.m_weaponSendBuff = buffPrefab;	// 子弹必须有
								bullet.SetActiveRecursively(true);
							}
						}
					}
				}
			}
		}		
	}
	
	/// <summary>
	/// 目标生成追随球。
	/// </summary>
	public void UpdateEnergyOrb()
	{
		// Orbs sit at half the owner's collider height, offset in owner space: one unit to the
		// left, one to the right, and two behind at half a unit each way. Active orb i takes entry
		// i.
		float yPos = m_owner.collider.bounds.size.y / 2;
		Vector3[] positions = new Vector3[4] { new Vector3(-1.0f, yPos, 0), new Vector3(1.0f, yPos, 0), new Vector3(0.5f, yPos, -0.5f), new Vector3(-0.5f, yPos, -0.5f) };
		for (int i = 0; i < m_EnergyArray.Length; i++)
		{
			if (m_EnergyArray[i] && m_EnergyArray[i].active)
			{
				// bug_fix 战斗界面渲染位置不正确
				m_EnergyArray[i].transform.parent = m_owner.transform;
				m_EnergyArray[i].transform.position = m_owner.transform.position;
				m_EnergyArray[i].transform.rotation = m_owner.transform.rotation;
				m_EnergyArray[i].transform.Translate(positions[i], Space.Self);
			}
		}
	}
	/// <summary>
	/// 销毁追随球
	/// </summary>
	public void UpdateDestroyEnergyOrb()
	{
		
		float LeaveSpeed = 30;
		for (int i = 0; i < m_EnergyArray.Length; i++)
		{
			if (m_EnergyArray[i] != null)
			{
				// Orbs are unparented so they stop following the owner. They rise at LeaveSpeed,
				// 30 units per second, until y reaches 20, and are then deactivated.
				m_EnergyArray[i].transform.parent = null;
				
				Vector3 pos = m_EnergyArray[i].transform.position;
				if(pos.y < 20)
				{
					pos.y += LeaveSpeed * Time.deltaTime;
					m_EnergyArray[i].transform.position = pos;
				}
				else
				{
					if(m_EnergyArray[i].active)
						m_EnergyArray[i].SetActiveRecursively(false);
				}
			}
		}
		m_IsEnergyInit = false;
	}
	//Is important func
	public override void UpdateAttack()
	{	
		if (m_target)
		{
			Enemy owner = m_owner.GetComponent<Enemy>();
			if(owner)
			{
				// Copying the enemy's prefab does not change the bullets already in the pool.
				m_userPrefab = owner.m_userPrefab;
			}
			
			#region 增加了强制攻击方向.
			if(m_adjustDirection)
			{
				// A forced direction uses the base single-bullet SendBullets(Vector3), not a
				// subclass volley.
				SendBullets(m_bulletDirection);
				m_adjustDirection = false;
			}
			else
			{
				SendBullets();
			}
			#endregion
			
			// Clearing the target makes repeat calls do nothing until a new target is set.
			SetTarget(null);
		}
	}
	
	/// <summary>
	/// 设置强制攻击下的方向
	/// </summary>
	public virtual void SetDirection(Vector3 direction)
	{
		m_adjustDirection = true;
		m_bulletDirection = direction;
	}
	
	/// <summary>
	/// 发出子弹类型
	/// </summary>
	public virtual void SendBullets()
	{
		Vector3 direction = m_owner.transform.forward;
		direction.y = 0;
		SendBullets(direction);
	}
	/// <summary>
	/// 发射指定方向的子弹
	/// </summary>
	public virtual void SendBullets(Vector3 direction) 
	{
		Quaternion rotation = transform.rotation;
		GameObject bullet = GetBullet();
		if (bullet)
		{
			Bullet bulletScript = bullet.GetComponent<Bullet>();
			if(bulletScript)
			{
				bullet.transform.position = transform.position;
				
				// These bullets keep the gun's yaw but take fixed pitch and roll values.
				if(bulletScript.isNeedFixRotation_1)
				{
						rotation.eulerAngles = new Vector3(270, rotation.eulerAngles.y, 195);
						bullet.transform.rotation = rotation;
				}
				else
				{
					bullet.transform.rotation = rotation;
				}
				
				bulletScript.SetTarget(m_target);
				bulletScript.SetDirection(direction, m_target, false);
				bulletScript.SetDamage(m_damage);
				bulletScript.SetOwner(m_owner);
				bulletScript.m_weaponSendBuff = buffPrefab;	// 子弹必须有
				bullet.SetActiveRecursively(true);
			}
		}
	}
	
	/// <summary>
	/// 把攻击时间设得任意小。攻击在下面。
	/// 由 FixedUpdate() 发射。
	/// 防止Update攻击造成不统一.
	/// </summary>
	/// <param name='time'>
	/// Time.
	/// </param>
	public override void SetAttackTime(float time)
	{
		// Ignores the requested delay, so the attack fires on the next FixedUpdate; an attack
		// still pending fires at once through Weapon.SetAttackTime.
		base.SetAttackTime(0.0001f);
	}
	
	// 销毁产生的那些追随球
	private void DestroyFakeGuns()
	{
		foreach(GameObject gun in m_EnergyArray)
		{
			Destroy(gun);
		}
	}
	
	/// <summary>
	/// 销毁
	/// </summary>
	public override void Destroy ()
	{
		DestroyFakeGuns();
		if (m_BulletPool != null)
		{
			for (int i = 0; i < m_BulletPool.Length; i++)
			{
				// Only inactive bullets are destroyed; bullets in flight are left alone.
				if (m_BulletPool[i] && !m_BulletPool[i].active)
				{
					Destroy(m_BulletPool[i]);
				}
			}
		}
		Destroy(gameObject);
	}
}
