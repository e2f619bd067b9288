using UnityEngine;

/// <summary>
/// The leech ray of a RayWeapon: its ends (hand, target) are placed by the weapon; while it drains,
/// a circle effect marks the target end. m_dropHpEffect is what falls back when the leech dies.
/// </summary>
public class LeechRay : MonoBehaviour
{
	public Transform m_handTrans;
	public Transform m_targetTrans;
	public GameObject m_circlePrefab;
	public GameObject m_dropHpEffect;
	
	private GameObject m_circle;
	
	void Update()
	{
		// While it is active, the circle follows the target end every frame.
		if (m_circle && m_circle.active && m_targetTrans)
		{
			m_circle.transform.position = m_targetTrans.position;
		}
	}
	
	public void StartCircle()
	{
		// Made once on the first start, then only toggled. The first start needs both the prefab
		// and the target transform.
		if (m_circle == null && m_circlePrefab && m_targetTrans)
		{
			m_circle = (GameObject)Instantiate(m_circlePrefab, m_targetTrans.position, Quaternion.identity);
		}
		if (m_circle)
		{
			m_circle.SetActiveRecursively(true);
		}
	}
	
	public void StopCircle()
	{
		if (m_circle)
		{
			m_circle.SetActiveRecursively(false);
		}
	}
	
	public void DestroyCircle()
	{
		if (m_circle)
		{
			// After Destroy the reference compares null, so a later StartCircle builds a new
			// circle.
			Destroy(m_circle);
		}
	}
}
