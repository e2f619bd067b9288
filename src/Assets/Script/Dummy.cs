/*
 * A practice target with no AI that never dies; each damage check plays Hurt on its Scarecrow
 * child if idle and returns 0, so it takes no damage.
 */
using UnityEngine;

public class Dummy : Enemy
{
	public override void Start()
	{
		Transform tr = transform.FindChild("Scarecrow");
		if (tr) {
			m_Animation = tr.gameObject.animation;
		}
	}

	void Update()
	{
	}

	public override void BaseAI(GameObject selectTarget, Vector3 selectPoint)
	{
		
	}

	public override float DamageAdjust()
	{
		//return 0 means invincible objects.
		if (m_Animation && !m_Animation.isPlaying) {
			m_Animation.Play("Hurt");
		}
		return 0;
	}
	public override void Die()
	{
	}
	
	private Animation m_Animation;
}
