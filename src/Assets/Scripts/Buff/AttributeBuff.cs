/*
 * Applies percentage changes to an actor's attributes while the buff lasts. CalculationAttr turns
 * a base value into a change amount from the matching percent field, and BuffCare answers
 * attack-speed, move-speed and damage-reduction queries from the same kind of fields. The effect
 * is parented to the accepter on init; on Destroy it stops emitting and is left to fade rather
 * than being removed at once.
 */
using UnityEngine;

public class AttributeBuff : Buff
{
    public float m_MaxHpPercentFix;
    public float m_DefencePercentFix;
    public float m_AttackPercentFix;
    public float m_MoveSpeedPercentFix;
    public float m_RotateSpeedPercentFix;
    public float m_AttackIntervalPercentFix;
    public float m_AttackRadiusPercentFix;
    public float m_AcPercentFix;
    public float m_AlarmRadiusPercentFix;
    public float m_ReduceDamagePercentFix;
    /// <summary>
    /// Holds the effect this component spawned; InitBuffForChild checks it so a second call on the
    /// same component does not spawn another effect.
    /// </summary>
    GameObject m_effect;

    public override void InitBuffForChild(GameObject sender, GameObject accepter)
    {
        if (m_effectPerfab && accepter && m_effect == null)
        {
            GameObject gObj;
            gObj = (GameObject)Instantiate(m_effectPerfab,
                accepter.gameObject.transform.position,
                accepter.gameObject.transform.rotation);
            // Parenting makes the effect move with the accepter.
            gObj.transform.parent = accepter.transform;
            m_effect = m_effectObject = gObj;
        }
    }

    public override void Destroy()
    {
        if (m_effectObject)
        {
            // The effect is not destroyed here. Emission is switched off on every child emitter,
            // and EffectAutoDestruct with a 2 second limit removes the effect, so particles
            // already in flight can finish.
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

    public override void BuffUpdate()
    {
        base.BuffUpdate();
    }

    /// <summary>
    /// Returns the amount of change, not the new value: baseValue times the field for that
    /// attribute. For example, ATTACK_POW base 100 with m_AttackPercentFix 0.2 gives 20. Attributes
    /// with no case here give 0, and m_ReduceDamagePercentFix is reported through BuffCare instead.
    /// </summary>
    public override float CalculationAttr(float baseValue, Attribute.AttributeEnum attrEnum)
    {
        float changeValue = 0.0f;
        switch (attrEnum)
        {
            case Attribute.AttributeEnum.MaxHP:
                changeValue = baseValue * m_MaxHpPercentFix;
            break;

            case Attribute.AttributeEnum.DEFENCE:
                changeValue = baseValue * m_DefencePercentFix;
            break;

            case Attribute.AttributeEnum.ATTACK_POW:
                changeValue = baseValue * m_AttackPercentFix;
            break;

            case Attribute.AttributeEnum.MOVE_SPEED:
                changeValue = baseValue * m_MoveSpeedPercentFix;
            break;
         
            case Attribute.AttributeEnum.ROTAT_SPEED:
                changeValue = baseValue * m_RotateSpeedPercentFix;
            break;

            case Attribute.AttributeEnum.ATTACK_TAB:
                changeValue = baseValue * m_AttackIntervalPercentFix;
            break;

            case Attribute.AttributeEnum.ATTACK_RADIUS:
                changeValue = baseValue * m_AttackRadiusPercentFix;
            break;

            case Attribute.AttributeEnum.AC:
                changeValue = baseValue * m_AcPercentFix;
            break;

            case Attribute.AttributeEnum.ALARMRADIUS:
                changeValue = baseValue * m_AlarmRadiusPercentFix;
            break;
        }

        
        
        return changeValue;
    }

    public override bool BuffCare(Buff.BuffCareEnum care, ref GameObject go, ref float[] param)
    {
        if (param == null)
            param = new float[Global.CARE_PARAM_NUM];

         // Speed queries get a multiplier in param[0]. For example, m_AttackIntervalPercentFix
         // -0.25 gives 0.75. A zero field returns false, so the buff does not answer that query.
         if(care == Buff.BuffCareEnum.ATTACK_SPEED && m_AttackIntervalPercentFix != 0.0f)
         {
            param[0] = 1 + m_AttackIntervalPercentFix;
            return true;
        }
       if(care == Buff.BuffCareEnum.MOVE_SPEED && m_MoveSpeedPercentFix != 0.0f)
        {
            param[0] = 1 + m_MoveSpeedPercentFix;
            return true;
        }

        // Damage reduction is passed as the raw fraction, not as 1 plus the fix.
        if(care == Buff.BuffCareEnum.REDUCE_DAMAGE_PERCENT && m_ReduceDamagePercentFix != 0.0f)
        {
            param[0] = m_ReduceDamagePercentFix;
            return true;
        }

        return false;
    }
}
