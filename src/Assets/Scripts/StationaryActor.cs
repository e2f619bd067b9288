/*
 * Takes damage through the OnApplyDamage message and destroys its object once hit points reach
 * zero or below.
 */
using UnityEngine;

/// <summary>
/// 不会移动的目标(由 Spawner 生成的建筑一类)：没有 AI，只承受伤害。
/// m_isImmortal 为真时不受伤害；生命值耗尽即死亡并被移除。
/// </summary>
public class StationaryActor : MonoBehaviour
{
	public float m_hp = 100.0f;
	public bool m_isImmortal = false;

	private Spawner m_spawner;
	public Spawner EnemySpawner
	{
		set{m_spawner = value;}
		get{return m_spawner;}
	}

	public bool IsDead()
	{
		return m_hp <= 0;
	}

	void OnApplyDamage(float damage)
	{
		// Damage after death is ignored, so Destroy runs once.
		if (m_isImmortal || IsDead())
			return;

		m_hp -= damage;
		if (IsDead())
		{
			Destroy(gameObject);
		}
	}
}
