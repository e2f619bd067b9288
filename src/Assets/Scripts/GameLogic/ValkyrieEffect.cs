using UnityEngine;

/// <summary>
/// The effect a Valkyrie puts on its target (its parent): on StarExplode it damages the target
/// for its user and is gone. A self-destroying one (the aim mark) goes when its animation ends.
/// </summary>
public class ValkyrieEffect : MonoBehaviour
{
	private float m_damage = 0f;
	private GameObject m_user = null;
	private bool m_playHurt = false;
	private bool m_selfDestroy = false;
	
	public void SetDamage(float damage)
	{
		m_damage = damage;
	}
	
	public void SetUser(GameObject user)
	{
		m_user = user;
	}
	
	public void SetPlayHurt(bool playHurt)
	{
		m_playHurt = playHurt;
	}
	
	public void SetSelfDestroy(bool selfDestroy)
	{
		m_selfDestroy = selfDestroy;
	}
	
	void Update()
	{
		if (m_selfDestroy && !(animation && animation.isPlaying))
		{
			Destroy(gameObject);
		}
	}
	
	void StarExplode()
	{
		Transform target = transform.parent;
		if (target && Global.IsValidObject(target.gameObject))
		{
			if (m_playHurt)
			{
				target.SendMessage("PlayHurtEffect", target.collider.bounds.center);
			}
			target.SendMessage("SetAttacker", m_user);
			target.SendMessage("OnApplyDamage", m_damage);
		}
		Destroy(gameObject);
	}
}
