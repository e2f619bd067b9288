/*
 * Launcher that fires a volley of missiles at spots scattered around its target. Start fills a
 * pool of 15 inactive copies of m_userPrefab and finds the projectile bone, and StartAttack resets
 * the volley counters. UpdateAttack alternates between firing one missile and waiting
 * m_missileInterval until m_bulletNumber have been fired. Afterwards, UpdateEndAttack waits out
 * the exhausted timer and picks Accumulate or GetUp by the target's distance, while UpdateCrouch
 * moves to Attack once the crouch animation ends.
 */
using UnityEngine;

public class MissileLauncher : Launcher {
	
	int m_bulletIndex = 0;
	public int m_bulletNumber = 5;
	Transform m_projectileTrans = null;
	string m_strProjectilePath = "bone_body/Dummy001";
	string m_strProjectileSuffix = "/projectile";
	public float m_missileRiseTime = 2.0f;
	public float m_missileSuspendTime = 3.0f;
	float m_missileTimer = 0.0f;
	public float m_attackTime = 5.0f;
	public float m_missileInterval = 0.5f;
	
	public float m_bulletDistance = 1.5f;

	bool m_isLaunching = false;
	
	public GameObject m_fireEffectPrefab = null;
	
	GameObject[] m_BulletPool = null;		//发射预制体缓存
	int m_BulletCacheIndex = 0;
	
	
	public override void Start ()
	{
		base.Start ();
		
		// The pool size is fixed. When every pooled missile is in flight, GetBullet returns null
		// and that shot is skipped but still counted.
		m_BulletPool = new GameObject[15];
		if (m_userPrefab)
		{
			for (int i = 0; i < m_BulletPool.Length; ++i)
			{
				m_BulletPool[i] = (GameObject)Instantiate(m_userPrefab);
	            m_BulletPool[i].SetActiveRecursively(false);
			}
			m_BulletCacheIndex = 0;
		}
		
		m_projectileTrans = Global.GetTransform(transform, m_strProjectilePath + m_strProjectileSuffix);
	}
	
	public override void StartAttack()
	{
		m_attackTimer = m_attackTime;
		m_bulletIndex = 0;
		m_missileTimer = 0;
		m_isLaunching = false;
	}
	
	public override void UpdateAttack()
	{
		if (!m_isLaunching)
		{
			if (m_bulletIndex >= m_bulletNumber)
			{
				return;
			}
			
			Transform projectileTrans = GetCurrentProjectile();
			if (!projectileTrans || !m_userPrefab)
			{
				return;
			}
			
			float speed = 1.0f;
			
			float duration = 
				AnimationManager.GetLength(transform, Global.Animation_Attack_Prepare) +
				AnimationManager.GetLength(transform, Global.Animation_Attack);
			
			if (duration > m_missileInterval)
			{
				// The animations are sped up to fit one interval. For example, prepare 0.4 s plus
				// attack 0.6 s with a 0.5 s interval gives speed 2.
				speed = duration / m_missileInterval;
			}
			
			AnimationManager.PlayAnimation(transform, Global.Animation_Attack_Prepare, speed);
			AnimationManager.PlayAnimation(transform, Global.Animation_Attack, true, speed);
			
			if (m_fireEffectPrefab)
			{
				Instantiate(m_fireEffectPrefab, projectileTrans.position, Quaternion.identity);
			}
			
			
			GameObject obj = GetBullet();
			
			if (obj)
			{
				obj.transform.position = projectileTrans.position;
				obj.transform.rotation = Quaternion.identity;
				
				ExplodeBullet bullet = obj.GetComponent<ExplodeBullet>();
				if (bullet)
				{
					// x is drawn from [-range, range] and z is limited by sqrt(range² - x²), so
					// the impact lies within a disc of that radius around the target. For example,
					// radius 2 and distance 1.5 give range 3, and x 1.8 allows z up to ±2.4.
					float range = bullet.m_explodeRadius * m_bulletDistance;
					
					float x = Random.Range(-range, range);
					float z = Mathf.Sqrt(range * range - x * x);
					
					z = Random.Range(-z, z);
					
					Vector3 pos = m_target.transform.position;
					pos.x += x;
					pos.z += z;
					
					bullet.SetPosition(pos, m_target.layer, m_missileRiseTime, m_missileSuspendTime);
					
					bullet.SetOwner(gameObject);
					bullet.SetDamage(m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_POW));
					
					bullet.m_weaponSendBuff = m_buffPrefabViaWeapon;
					
					obj.SetActiveRecursively(true);
				}
			}
			
			// The wait and the count advance even if no missile was available.
			m_isLaunching = true;
			m_missileTimer = m_missileInterval;
			
			++m_bulletIndex;
		}
		else
		{
			m_missileTimer -= Time.deltaTime;
			if (m_missileTimer <= 0)
			{
				m_missileTimer = 0;
				
				m_isLaunching = false;
			}
		}
	}
	
	Transform GetCurrentProjectile()
	{
		return m_projectileTrans;
	}
	
	public override void UpdateEndAttack()
	{
		m_exhaustedTimer -= Time.deltaTime;
        if (m_exhaustedTimer <= 0)
        {
        	m_exhaustedTimer = 0;
			// This reads m_target's position, so a target must still be set when the exhausted
			// timer runs out.
			if (Vector3.Distance(m_target.transform.position, transform.position) <= m_Actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_RADIUS))
			{
            	LaserState = State.Accumulate;
			}
			else
			{
				LaserState = State.GetUp;
			}
        }
	}
	
	public override void UpdateCrouch()
	{
		if (!AnimationManager.IsPlaying(transform, Animation_Crouch))
		{
    		LaserState = State.Attack;
    	}
	}
	
	public override void UpdateAccumulate()
	{
		
	}
	
	public GameObject GetBullet()
	{
		for (int i = 0; i < m_BulletPool.Length; ++i)
		{
			GameObject obj = m_BulletPool[m_BulletCacheIndex];
			
			// The pool is searched round-robin from the last position, so that missiles are reused
			// in turn. After one full lap with no inactive missile, the method returns null.
			m_BulletCacheIndex = (m_BulletCacheIndex + 1) % m_BulletPool.Length;
			
			if (obj && obj.active == false)
			{
				return obj;
			}
		}
		
		return null;
	}
	
	public override void Destroy()
	{
		if (m_BulletPool != null)
		{
			for (int i = 0; i < m_BulletPool.Length; ++i)
			{
				// Only inactive pooled missiles are destroyed here. Missiles still in flight are
				// left alone.
				if (m_BulletPool[i] && m_BulletPool[i].active == false)
				{
					GameObject.Destroy(m_BulletPool[i]);
				}
			}
		}
		GameObject.Destroy(gameObject);
	}
}
