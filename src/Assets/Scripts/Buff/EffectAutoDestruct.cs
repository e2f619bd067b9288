using UnityEngine;

/// <summary>
/// Destroys its effect object m_maxLastTime seconds after it was added.
/// </summary>
public class EffectAutoDestruct : MonoBehaviour
{
    public float m_maxLastTime = 2f;
    private float m_time = 0f;

    void Update()
    {
        m_time += Time.deltaTime;
        // m_time keeps adding up, so changing m_maxLastTime later still takes effect.
        if (m_time >= m_maxLastTime)
        {
            Destroy(gameObject);
        }
    }
}
