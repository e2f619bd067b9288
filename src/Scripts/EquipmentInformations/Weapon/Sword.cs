/*
 * Melee weapon that replays its swing effect at the owner's position and rotation on each attack,
 * and destroys that effect object along with itself.
 */
using UnityEngine;

/// <summary>
/// 近战武器：刀(Blade)与拳(Fist)的基类。
/// 攻击时在拥有者身上播放挥击特效(m_effectPrefab 生成的 m_effectObject)。
/// </summary>
public class Sword : Weapon {

	public enum Type
	{
		Blade = 0,
		Fist
	}

	public Type m_type;

	public GameObject m_effectPrefab;		///< 挥击特效
	protected GameObject m_effectObject;

	/// <summary>
	/// 把特效放到指定的位置与朝向。
	/// </summary>
	public void FixEffectPos(Vector3 position, Quaternion rotation)
	{
		if( m_effectObject ) {
			m_effectObject.transform.position = position;
			m_effectObject.transform.rotation = rotation;
		}
	}

	/// <summary>
	/// 随攻击动作播放挥击特效。
	/// </summary>
	public override void PlayEffect(string animname, float speed)
	{
		if( m_effectObject ) {
			// m_owner must be set through SetMyOwner whenever an effect object exists.
			FixEffectPos(m_owner.transform.position, m_owner.transform.rotation);
			m_effectObject.SetActiveRecursively(true);
			Animation effectAnimation = m_effectObject.animation;
			if( effectAnimation ) {
				// Stopping first restarts the effect when a new attack comes while the last swing
				// plays; each state takes the attack speed so the effect keeps pace.
				effectAnimation.Stop();
				foreach( AnimationState state in effectAnimation ) {
					state.speed = speed;
				}
				effectAnimation.Play();
			}
		}
	}

	public override void Destroy()
	{
		if( m_effectObject ) {
			// The effect object is destroyed on its own before base.Destroy removes the weapon's
			// object.
			Destroy(m_effectObject);
		}
		base.Destroy();
	}
}
