/*
 * Answers FIX_POS with the sender in go and m_FixSpeed in param[0], handing querying code both the
 * sender and the speed.
 */
using UnityEngine;

public class PosFixBuff : Buff
{
    public float m_FixSpeed = 1.0f;

    // Use this for initialization
    void Start()
    {

    }

    public override void BuffUpdate()
    {
        base.BuffUpdate();
    }

    public override bool BuffCare(Buff.BuffCareEnum care, ref GameObject go, ref float[] param)
    {
        if (param == null)
            param = new float[Global.CARE_PARAM_NUM];

        if (care == Buff.BuffCareEnum.FIX_POS)
        {
            go = m_sender;
            param[0] = m_FixSpeed;
            return true;
        }
        else
        {
            return false;
        }
    }
}
