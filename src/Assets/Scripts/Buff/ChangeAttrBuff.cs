/*
 * Adds periodic healing and damage on top of AttributeBuff's percentage changes. A countdown set
 * in InitBuffForChild is reduced in each BuffUpdate while the buff is not over. Each time it drops
 * below zero, OnEffect applies fixed and max-HP-based heal and damage to the accepter and the
 * countdown restarts. The effect's lifetime is stretched to match the buff.
 */
using UnityEngine;

public class ChangeAttrBuff : AttributeBuff
{
    public float m_ChangeInterval = 1;

    public float m_cureHpPercentageValue;
    public float m_cureHpValue;
    public float m_damageHpPercentageValue;
    public float m_damageHpValue;
    float m_curTime;

    void Start()
    {
    }

    public override void InitBuffForChild(GameObject sender, GameObject accepter)
    {
        // The first tick comes one full interval after init, not at once.
        m_curTime = m_ChangeInterval;
        base.InitBuffForChild(sender, accepter);

        //change the effect time
        if (m_effectObject)
        {
            EffectAutoDestruct effectAutoDestruct = m_effectObject.GetComponent<EffectAutoDestruct>();
            ParticleEmitter particleEmitter = m_effectObject.GetComponent<ParticleEmitter>();
            if (effectAutoDestruct)
            {
                // For example, m_buffTime 10 with maxEnergy 1.5 gives 11.5 seconds, so the last
                // emitted particles can live out their lifetime.
                effectAutoDestruct.m_maxLastTime = m_buffTime;
                if (particleEmitter)
                {
                    effectAutoDestruct.m_maxLastTime += particleEmitter.maxEnergy;
                }
            }
        }
    }

    public override void BuffUpdate()
    {
        base.BuffUpdate();

        if (!GetBuffOver())
        {
            m_curTime -= Time.deltaTime;
            if (m_curTime < 0)
            {
                OnEffect();

                // Resetting to the full interval drops the overshoot, so ticks land slightly later
                // than exact multiples of the interval.
                m_curTime = m_ChangeInterval;
            }
        }
    }

    void OnEffect()
    {
        if (m_accepter)
        {
            Actor tempActor = m_accepter.GetComponent<Actor>();
            if (tempActor)
            {
                // Each of the four amounts is applied on its own when above the small threshold,
                // so zero or negative values do nothing. For example, MaxHP 500 with
                // m_cureHpPercentageValue 0.05 heals 25.
                if (m_cureHpPercentageValue > 0.00001f)
                {
                    float hp = tempActor.GetActorAttr(Attribute.AttributeEnum.MaxHP);
                    float value = hp * m_cureHpPercentageValue;
                    tempActor.SendMessage("OnApplyHeal", value);
                }

                if (m_damageHpPercentageValue > 0.00001f)
                {
                    float hp = tempActor.GetActorAttr(Attribute.AttributeEnum.MaxHP);
                    float value = hp * m_damageHpPercentageValue;
                    tempActor.SendMessage("OnApplySilenceDamage", value);
                }

                if (m_cureHpValue > 0.00001f)
                {
                    tempActor.SendMessage("OnApplyHeal", this.m_cureHpValue);
                }

                if (m_damageHpValue > 0.00001f)
                {
                    tempActor.SendMessage("OnApplySilenceDamage", this.m_damageHpValue);
                }
            }

        }
    }

    public override void Destroy()
    {
        if (m_effectObject)
        {
            EffectAutoDestruct auto = m_effectObject.AddComponent<EffectAutoDestruct>();
            ParticleEmitter[] emitters = m_effectObject.GetComponentsInChildren<ParticleEmitter>();

            foreach (ParticleEmitter emitter in emitters)
            {
                if (emitter)
                {
                    emitter.emit = false;
                }
            }

            auto.m_maxLastTime = 2;
        }
        Destroy(this.gameObject);
    }
}
