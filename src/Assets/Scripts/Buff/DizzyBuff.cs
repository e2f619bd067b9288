/*
 * Answers only the DIZZY query; Buff.AddBuff uses that answer to refuse this buff for actors whose
 * m_canDizzy is false.
 */
using UnityEngine;

public class DizzyBuff : Buff {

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

        if (care == Buff.BuffCareEnum.DIZZY)
        {
            return true;
        }

        return false;
    }
}
