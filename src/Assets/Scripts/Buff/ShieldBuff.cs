using UnityEngine;

/// <summary>
/// Absorbs damage (Actor asks ABSORB_DAMAGE with the damage in param[0]) until its HP is spent.
/// </summary>
public class ShieldBuff : Buff
{
    public float m_shieldHp = 100f;

    public override bool BuffCare(Buff.BuffCareEnum care, ref GameObject go, ref float[] param)
    {
        if (care != Buff.BuffCareEnum.ABSORB_DAMAGE)
            return false;

        // param must not be null here. E.g. 30 damage on a 20 HP shield: 20 is absorbed and 10
        // passes on.
        float absorbed = Mathf.Min(param[0], m_shieldHp);
        m_shieldHp -= absorbed;
        param[0] -= absorbed;
        if (m_shieldHp <= 0)
            m_buffTime = 0;     // spent: BuffUpdate ends it
        return true;
    }
}
