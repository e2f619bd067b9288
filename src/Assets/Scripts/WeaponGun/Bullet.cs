using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Bullet.
/// 子弹：武器的子弹池中取出，设置后激活，命中或飞完后回收（失活）。
/// Flies one of three ways, by the last call before it is activated:
/// SetTarget - homes on the target and hits it;
/// SetDirection - flies straight, hitting what it meets on the target's layer (a piercing one goes on);
/// SetPosition - flies to a point on a layer (ExplodeBullet explodes or lays a mine there).
/// A hit is the weapon's: PlayHurtEffect, SetAttacker, OnApplyDamage, then the weapon's buff.
/// </summary>
public class Bullet : MonoBehaviour
{
	public float m_speed = 15f;
	public float m_lifeTime = 3f;			///< 最长飞行时间
	public float m_hitRadius = 0.5f;
	public bool isNeedFixRotation_1 = false;
	public GameObject m_auraPrefab;			///< 植物离开时留下的光环
	
	[HideInInspector]
	public GameObject m_weaponSendBuff;
	
	protected GameObject m_target;
	protected GameObject m_owner;
	protected float m_damage;
	protected int m_layer;
	protected Vector3 m_direction;
	protected Vector3 m_position;
	protected bool m_useDirection = false;
	protected bool m_usePosition = false;
	protected bool m_canPierce = false;
	protected float m_timer = 0f;
	protected List<GameObject> m_hitObjects = new List<GameObject>();
	
	public void SetTarget(GameObject target)
	{
		m_target = target;
		// A null target leaves layer 0. SetPosition sets its own layer after this.
		m_layer = target ? target.layer : 0;
		m_useDirection = false;
		m_usePosition = false;
		m_timer = 0f;
		m_hitObjects.Clear();
	}
	
	public void SetDirection(Vector3 direction, GameObject target, bool canPierce)
	{
		// SetTarget resets the mode flags, timer and hit list, so each setter calls it first and
		// then sets its own mode.
		SetTarget(target);
		m_direction = direction.normalized;
		m_canPierce = canPierce;
		m_useDirection = true;
	}
	
	public void SetPosition(Vector3 position, int layer)
	{
		SetTarget(null);
		m_position = position;
		m_layer = layer;
		m_usePosition = true;
	}
	
	public void SetDamage(float damage)
	{
		m_damage = damage;
	}
	
	public void SetOwner(GameObject owner)
	{
		m_owner = owner;
	}
	
	void Update()
	{
		if (LevelInfo.GAME_PAUSE)
			return;
		
		m_timer += Time.deltaTime;
		// Position bullets have no lifetime limit. They fly until they arrive.
		if (!m_usePosition && m_timer > m_lifeTime)
		{
			Over();
			return;
		}
		// Example: speed 15 at 1/30 s moves 0.5 per frame.
		Fly(m_speed * Time.deltaTime);
	}
	
	protected virtual void Fly(float step)
	{
		if (m_usePosition)
		{
			if (MoveTo(m_position, step))
				Arrive();
		}
		else if (m_useDirection)
		{
			transform.position += m_direction * step;
			foreach (Collider c in Physics.OverlapSphere(transform.position, m_hitRadius, 1 << m_layer))
			{
				GameObject go = c.gameObject;
				// m_hitObjects stops a piercing bullet from hitting the same object again on later
				// frames.
				if (go == m_owner || m_hitObjects.Contains(go) || !Global.IsValidObject(go))
					continue;
				m_hitObjects.Add(go);
				Hit(go);
				// Hit is virtual and may deactivate the bullet. The bullet stops then too.
				if (!m_canPierce || !gameObject.active)
				{
					Over();
					return;
				}
			}
		}
		else if (Global.IsValidObject(m_target))
		{
			// A homing bullet hits on reaching the target's collider centre, or once within
			// m_hitRadius of it. The target needs a collider.
			if (MoveTo(m_target.collider.bounds.center, step) || Vector3.Distance(transform.position, m_target.collider.bounds.center) <= m_hitRadius)
			{
				Hit(m_target);
				Over();
			}
		}
		else
		{
			Over();
		}
	}
	
	/// <summary>
	/// 向目标点移动一步，到达返回 true。
	/// </summary>
	protected bool MoveTo(Vector3 dest, float step)
	{
		Vector3 diff = dest - transform.position;
		if (diff.magnitude <= step)
		{
			transform.position = dest;
			return true;
		}
		transform.position += diff.normalized * step;
		return false;
	}
	
	protected virtual void Arrive()
	{
		// Hits every valid object in the radius except the owner, with no hit-list check.
		foreach (Collider c in Physics.OverlapSphere(transform.position, m_hitRadius, 1 << m_layer))
		{
			if (c.gameObject != m_owner && Global.IsValidObject(c.gameObject))
				Hit(c.gameObject);
		}
		Over();
	}
	
	protected virtual void Hit(GameObject target)
	{
		Damage(target, m_damage);
	}
	
	protected void Damage(GameObject target, float damage)
	{
		target.SendMessage("PlayHurtEffect", Global.GetClosestPoint(transform.position, target));
		target.SendMessage("SetAttacker", m_owner);
		target.SendMessage("OnApplyDamage", damage);
		Buff.AddBuffViaWeapon(m_weaponSendBuff, m_owner, target);
	}
	
	protected void Over()
	{
		// Deactivated rather than destroyed, so the weapon's pool can reuse it.
		gameObject.SetActiveRecursively(false);
	}
}
