using UnityEngine;

/// <summary>
/// An area left or carried by an enemy (a plant's bullet aura, a laser launcher's aura): every
/// m_interval it sends m_buffPrefab from its Owner to the characters of m_effectTag within m_radius.
/// A m_lifeTime above 0 ends it; otherwise it lasts as long as what holds it.
/// </summary>
public class Aura : MonoBehaviour
{
	public GameObject m_buffPrefab;
	public float m_radius = 2f;
	public float m_interval = 1f;
	public float m_lifeTime = 0f;
	public string m_effectTag = Global.CHARACTER_TAG;
	
	private GameObject m_owner;
	private float m_timer = 0f;
	
	public GameObject Owner
	{
		set { m_owner = value; }
	}
	
	void Update()
	{
		if (LevelInfo.GAME_PAUSE || LevelInfo.Active == null)
			return;
		
		if (m_lifeTime > 0f)
		{
			m_lifeTime -= Time.deltaTime;
			if (m_lifeTime <= 0f)
			{
				Destroy(gameObject);
				return;
			}
		}
		
		m_timer -= Time.deltaTime;
		if (m_timer > 0f)
			return;
		m_timer = m_interval;
		
		GameObject sender = m_owner ? m_owner : gameObject;
		GameObject[] targets = m_effectTag == Global.ENEMY_TAG ? LevelInfo.Active.m_currentEnemyObjects.ToArray() : LevelInfo.Active.m_currentCharObjects.ToArray();
		foreach (GameObject target in targets)
		{
			if (Global.IsValidObject(target) && Vector3.Distance(target.transform.position, transform.position) <= m_radius)
			{
				Buff.AddBuff(m_buffPrefab, sender, target);
			}
		}
	}
}
