/*
 * Protects the accepter. On init it clears all of the accepter's debuffs and spawns an effect at
 * its collider centre, parented so it moves with the accepter. While active it answers
 * CANOT_DAMAGE with 0 in param[0], and it answers CANOT_ADD_DEBUFF, which makes Buff.AddBuff
 * refuse new debuffs.
 */
using UnityEngine;

public class GodBuff : Buff
{
    
    // Use this for initialization
    void Start()
    {

    }

    public override void BuffUpdate()
    {
        base.BuffUpdate();
    }

    /// <summary>
    /// Replaces the base version entirely, so the effect is spawned and parented here rather than
    /// at the accepter's position.
    /// </summary>
    public override void InitBuffForChild(GameObject sender, GameObject accepter)
    {
        //remove all debuff
        if (accepter)
        {
            Actor actor = accepter.GetComponent(typeof(Actor)) as Actor;
            if (actor)
            {
                actor.DelAllDeBuff();
            }

            if (m_effectPerfab)
            {
                GameObject gObj;
                gObj = (GameObject)Instantiate(m_effectPerfab,
                    accepter.gameObject.collider.bounds.center,
                    accepter.gameObject.transform.rotation);
                gObj.transform.parent = accepter.gameObject.transform;
                m_effectObject = gObj;
            }
        }
    }

    public override bool BuffCare(Buff.BuffCareEnum care, ref GameObject go, ref float[] param)
    {
        /*
         * if you are God, you can't be damaged.
         */

        if (param == null)
            param = new float[Global.CARE_PARAM_NUM];

        if (care == Buff.BuffCareEnum.CANOT_DAMAGE)
        {
            param[0] = 0.0f;
            return true;
        }

        if(care == Buff.BuffCareEnum.CANOT_ADD_DEBUFF)
        { 
            return true;
        }

        return false;
    }
}
