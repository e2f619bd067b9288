/*
 * Heals the accepter each tick in proportion to how many enemies its chain attack holds. The count
 * is read at init and refreshed every BuffUpdate. A repeating invoke started in InitBuff calls
 * DrainLife every m_timePerTick seconds until Destroy cancels it.
 */
using UnityEngine;

public class LifeDrainViaChainAttackBuff : Buff
{
    public float m_timePerTick = 1.0f;
    public float m_curePerEnemy = 0.02f;

    private int m_drainNumber = 0;
    
    public override void InitBuff(GameObject sender, GameObject accepter)
    {
        base.InitBuff(sender, accepter);
        m_drainNumber = GetDrainNumber();
        // The first call comes after one m_timePerTick, not immediately.
        InvokeRepeating("DrainLife", m_timePerTick, m_timePerTick);
    }

    void DrainLife()
    {
        Actor tempActor = m_accepter.GetComponent<Actor>();
        if (tempActor)
        {
            // For example, MaxHitpoint 1000, m_curePerEnemy 0.02 and 3 chained enemies heal 60 per
            // tick; a count of 0 heals 0.
            m_accepter.SendMessage("OnApplyHeal", tempActor.MaxHitpoint * m_curePerEnemy * m_drainNumber);
        }
    }

    public override void BuffUpdate()
    {
        base.BuffUpdate();

        m_drainNumber = GetDrainNumber();
    }

    /// <summary>
    /// Returns the chain count when three conditions hold: the Buff the actor returns for
    /// CHAIN_CURE is a ChainCureBuff, its m_affectAttack is set, and the equipped weapon is a
    /// RayWeaponOld. Every other case gives 0.
    /// </summary>
    int GetDrainNumber()
    {
        bool affectAck = true;
        GameObject infoGO = null;
        float[] info = new float[Global.CARE_PARAM_NUM];

        Actor tmepActor = m_accepter.GetComponent<Actor>();
        if (tmepActor)
        {
            Buff tempBuff = tmepActor.BuffCare(BuffCareEnum.CHAIN_CURE, ref infoGO, ref info);
            if (tempBuff)
            {
                if (tempBuff is ChainCureBuff)
                {
                    affectAck = ((ChainCureBuff)tempBuff).m_affectAttack;
                    if (affectAck)
                    {
                        Equipment equipment = tmepActor.GetEquip(Actor.EquipEnum.Weapon);
                        if (equipment is RayWeaponOld)
                        {
                            return ((RayWeaponOld)equipment).m_ChainedEnemyTotalNumber;
                        }
                    }
                }
            }
        }

        return 0;
    }

    public override bool BuffCare(Buff.BuffCareEnum care, ref GameObject go, ref float[] param)
    {
        if (param == null)
            param = new float[Global.CARE_PARAM_NUM];


        if (care == Buff.BuffCareEnum.LIFE_DRAIN_VIA_CHAIN_ATTACK)
        {
            return true;
        }

        return false;
    }

    public override void Destroy()
    {
        CancelInvoke("DrainLife");
        Destroy(m_effectObject);
        Destroy(this.gameObject);
    }

}
