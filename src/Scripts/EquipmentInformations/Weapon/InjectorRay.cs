using UnityEngine;

/// <summary>
/// The particle ray of a RayWeaponOld from its Emitter to its Target. Emit lays the particles along
/// the ray (sizes from particleSize, which the weapon scales with its energy); StopEmit clears it.
/// </summary>
public class InjectorRay : MonoBehaviour
{
	public int m_particleNum = 8;
	public float m_particleSize = 0.5f;
	
	[HideInInspector]
	public Particle[] particles;
	[HideInInspector]
	public float[] particleSize;
	
	public GameObject Target { get; set; }
	public GameObject Emitter { get; set; }
	
	void Awake()
	{
		// Particle is a struct, so the slots exist without allocation. m_particleNum is read only
		// here, so later changes do not resize.
		particles = new Particle[m_particleNum];
		particleSize = new float[m_particleNum];
		for (int i = 0; i < m_particleNum; ++i)
		{
			particleSize[i] = particles[i].size = m_particleSize;
		}
	}
	
	public void Emit()
	{
		if (Target && Emitter)
		{
			Vector3 start = Emitter.transform.position;
			Vector3 end = Target.collider ? Target.collider.bounds.center : Target.transform.position;
			for (int i = 0; i < particles.Length; ++i)
			{
				// Particles sit at segment midpoints. With 8, the fractions are 1/16, 3/16 …
				// 15/16, so none lands on either end.
				particles[i].position = start + (end - start) * ((i + 0.5f) / particles.Length);
				particles[i].energy = 1f;
			}
		}
	}
	
	public void StopEmit()
	{
		for (int i = 0; i < particles.Length; ++i)
		{
			// Zero energy ends each particle's life.
			particles[i].energy = 0f;
		}
	}
}
