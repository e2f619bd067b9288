using UnityEngine;

/// <summary>
/// Explode bullet.
/// 爆炸弹：命中目标受全部伤害，爆炸半径内其他目标受 m_explodeDamageProportion 比例的伤害。
/// A missile (SetPosition with rise and suspend times) rises, hangs over its point, then falls on it.
/// With m_minePrefab it lays a mine (MineAi) where it lands instead of exploding.
/// </summary>
public class ExplodeBullet : Bullet
{
	public float m_explodeRadius = 3f;
	public float m_explodeDamageProportion = 0.3f;
	public GameObject m_minePrefab;
	public float m_mineTime = 3f;			///< 地雷爆炸前的时间
	
	private float m_riseTime = 0f;
	private float m_suspendTime = 0f;
	
	public void SetPosition(Vector3 position, int layer, float riseTime, float suspendTime)
	{
		SetPosition(position, layer);
		m_riseTime = riseTime;
		m_suspendTime = suspendTime;
	}
	
	protected override void Fly(float step)
	{
		if (m_usePosition && m_timer < m_riseTime)
		{
			transform.position += Vector3.up * step;
		}
		else if (m_usePosition && m_timer < m_riseTime + m_suspendTime)
		{
			Vector3 pos = m_position;
			pos.y = transform.position.y;
			transform.position = pos;
		}
		else
		{
			base.Fly(step);
		}
	}
	
	protected override void Arrive()
	{
		if (m_minePrefab)
		{
			GameObject mine = (GameObject)Instantiate(m_minePrefab, m_position, Quaternion.identity);
			MineAi mineAi = mine.GetComponent<MineAi>();
			if (mineAi)
			{
				mineAi.Init(m_explodeRadius, m_mineTime, (int)m_damage);
				mineAi.SetUser(m_owner);
			}
			Over();
		}
		else
		{
			Explode(null);
		}
	}
	
	protected override void Hit(GameObject target)
	{
		Explode(target);
	}
	
	void Explode(GameObject target)
	{
		if (target)
		{
			Damage(target, m_damage);
		}
		foreach (Collider c in Physics.OverlapSphere(transform.position, m_explodeRadius, 1 << m_layer))
		{
			GameObject go = c.gameObject;
			if (go != target && go != m_owner && Global.IsValidObject(go))
				Damage(go, m_damage * m_explodeDamageProportion);
		}
		Over();
	}
}
