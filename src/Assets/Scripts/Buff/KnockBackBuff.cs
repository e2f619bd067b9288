/*
 * Carries no data; it only answers true to the KNOCK_BACK query so other code can detect it.
 */
using UnityEngine;

public class KnockBackBuff : Buff
{

    public override bool BuffCare(Buff.BuffCareEnum care, ref GameObject go, ref float[] param)
    {
        if (param == null)
            param = new float[Global.CARE_PARAM_NUM];

        if (care == Buff.BuffCareEnum.KNOCK_BACK)
        {
            return true;
        }

        return false;
    }
    
}
