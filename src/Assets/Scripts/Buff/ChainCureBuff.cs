/*
 * Marks an actor as having chain cure. It answers CHAIN_CURE with the weapon child ray count in
 * param[0], and its public settings are read elsewhere, for example m_affectAttack by
 * LifeDrainViaChainAttackBuff.
 */
using UnityEngine;

public class ChainCureBuff : Buff
{
    public bool m_needChangeChildRayDistance = false;
    public bool m_needChangeDamage = false;
    public bool m_needChangeChildDamage = false;
    public int m_rayWeaponChildRayNum = 2;
    public float m_childRayDistance = 4.0f;
    public float m_mainDamageProportion = 1.75f;
    public float m_childRayDamageProportion = 1.0f;
    public bool m_affectCure = true;
    public bool m_affectAttack = true;

    public override bool BuffCare(Buff.BuffCareEnum care, ref GameObject go, ref float[] param)
    {
        if (param == null)
            param = new float[Global.CARE_PARAM_NUM];


        param[0] = m_rayWeaponChildRayNum;
        if (care == Buff.BuffCareEnum.CHAIN_CURE)
        {
            return true;
        }

        return false;
    }
}
