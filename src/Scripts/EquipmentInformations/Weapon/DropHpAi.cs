using UnityEngine;

/// <summary>
/// HP that falls back from a dead leech: flies to its Target and is gone there.
/// </summary>
public class DropHpAi : MonoBehaviour
{
	public float m_speed = 6f;
	private GameObject m_target;
	
	public GameObject Target
	{
		set { m_target = value; }
	}
	
	void Update()
	{
		// With no target set, or a destroyed one, the drop is removed at once.
		if (m_target == null)
		{
			Destroy(gameObject);
			return;
		}
		
		Vector3 dest = m_target.collider ? m_target.collider.bounds.center : m_target.transform.position;
		Vector3 diff = dest - transform.position;
		float step = m_speed * Time.deltaTime;
		// It arrives when the remaining distance fits in this frame's step, so it never
		// overshoots.
		if (diff.magnitude <= step)
		{
			Destroy(gameObject);
		}
		else
		{
			transform.position += diff.normalized * step;
		}
	}
}
