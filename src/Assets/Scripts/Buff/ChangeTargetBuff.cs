/*
 * Answers TARGET_SELECT by handing back the sender as the target for the querying code to choose.
 */
using UnityEngine;

//引诱buff
public class ChangeTargetBuff : Buff
{
    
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
        /*
         * This function was designed to attract others.
         */
        if (param == null)
            param = new float[Global.CARE_PARAM_NUM];

        if (care == Buff.BuffCareEnum.TARGET_SELECT)
        {
            go = m_sender;
            return true;
        }
        else
        {
            // Other queries clear go, overwriting any value the caller passed in.
            go = null;
            return false;
        }
    }
}
