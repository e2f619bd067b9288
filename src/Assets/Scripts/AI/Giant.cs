/*
 * Base for giant enemies: it holds the damage-reduction and shield settings, and turns on or off
 * every child mesh whose material has a _TintColor property.
 */
using UnityEngine;

public class Giant : Enemy
{
	public float m_faceDamageProportion = 0.25f;
	public GameObject m_defenceShield;
	/// <summary>
	/// This is the Time.time of the last shield spawn, used to space spawns at least 0.5 s apart.
	/// </summary>
	public float m_shieldTime = 0f;
	
	public void HideAttackEffect()
	{
		MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer m in mrs)
		{
			if(m.renderer.material.HasProperty("_TintColor"))
			{
				m.renderer.enabled = false;
			}
		}
	}
	public void ShowAttackEffect()
	{
		MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer m in mrs)
		{
			if(m.renderer.material.HasProperty("_TintColor"))
			{
				m.renderer.enabled = true;
			}
		}
	}
}
