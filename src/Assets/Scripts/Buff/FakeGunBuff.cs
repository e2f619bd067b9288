/*
 * Answers FAKE_GUN with FakeGunNum in param[0] and AttackPow in param[1], so the param array must
 * hold at least two entries.
 */
using UnityEngine;

public class FakeGunBuff : Buff
{
    public int FakeGunNum = 4;
    public int AttackPow = 0;
    public static int PARAM_TAB = 1 * 100000;
    
    public override void BuffUpdate()
    {
        base.BuffUpdate();
    }

    public override bool BuffCare(Buff.BuffCareEnum care, ref GameObject go, ref float[] param)
    {
        if (param == null)
            param = new float[Global.CARE_PARAM_NUM];


        if (care == Buff.BuffCareEnum.FAKE_GUN)
        {
            param[0] = FakeGunNum;
            param[1] = AttackPow;
            return true;
        }

        return false;
    }
}
