/*
 * Marks the accepter as teleporting: it answers TELEPORT, and while it lasts the actor's temporary
 * drag move is off. On init it also resets the foot point to follow the character and clears the
 * actor's selected points. BuffFadeOver turns drag move back on.
 */
using UnityEngine;

public class TeleportBuff : Buff
{
    public GameObject m_disappearEffectPrefab;
    public GameObject m_appearEffectPrefab;

    public override bool BuffCare(Buff.BuffCareEnum care, ref GameObject go, ref float[] param)
    {
        if (param == null)
            param = new float[Global.CARE_PARAM_NUM];


        if (care == Buff.BuffCareEnum.TELEPORT)
        {
            return true;
        }

        return false;
    }

    public override void InitBuffForChild(GameObject sender, GameObject accepter)
    {
        if (m_effectPerfab && accepter)
        {
            GameObject gObj;
            // Spawned at the collider's bounds centre and parented so the effect stays on the
            // accepter.
            gObj = (GameObject)Instantiate(m_effectPerfab,
                accepter.gameObject.collider.bounds.center,
                accepter.gameObject.transform.rotation);
            gObj.transform.parent = accepter.gameObject.transform;
            m_effectObject = gObj;
        }
        
        // m_accepter is already set, because Buff.InitBuff assigns it before calling
        // InitBuffForChild.
        if (m_accepter)
        {
            Actor tempActor = m_accepter.GetComponent<Actor>();
            if (tempActor)
            {
                tempActor.SetTempDragMove(false);

                tempActor.SetFootPointFollowState
                    (Actor.FootPointFollowState.CHARACTER, new Vector3(0, 0, 0));

                //teleport event should cancel the current order
                tempActor.ClearSelectPointList();
            }
        }
    }

    public override void BuffFadeOver()
    {
        Actor tempActor = m_accepter.GetComponent<Actor>();
        if (tempActor)
        {
            tempActor.SetTempDragMove(true);
        }
    }
}
