/*
 * Base component for timed effects on an actor, and the static entry point for adding them.
 * AddBuff checks the prefab, picks the accepter, and runs the immunity and probability checks
 * before handing the prefab to the accepter's Actor. Once InitBuff has stored sender, accepter and
 * start time, each unpaused Update runs BuffUpdate, which keeps the effect on the accepter and,
 * when m_buffTime has passed, calls BuffFadeOver and then Destroy.
 */
using UnityEngine;

public class Buff : MonoBehaviour {

    /// <summary>
    /// Kinds of query passed to BuffCare. A buff returns true for the kinds it handles and may fill
    /// go and param with details.
    /// </summary>
    public enum BuffCareEnum
    {
        TARGET_SELECT = 0,
        DIZZY,
        MOVE_SPEED,
        ATTACK_SPEED,
        CANOT_DAMAGE,
        CANOT_ADD_DEBUFF,
        ABSORB_DAMAGE,
        FAKE_GUN,
        TELEPORT,
        KNOCK_BACK,
        CHAIN_CURE,
        LIFE_DRAIN_VIA_CHAIN_ATTACK,
        REDUCE_DAMAGE_PERCENT,
        REDUCE_DAMAGE_ABS,
        FIX_POS
    }

    /// <summary>
    /// When true, AddBuff places the buff on the sender whatever accepter is given.
    /// </summary>
    public bool m_forceAddToSender = false;
    public bool m_IsDebuff;
    /// <summary>
    /// Chance from 0 to 1 that AddBuff applies the buff; 1 passes every roll.
    /// </summary>
    public float m_effectProbability = 1.0f;
    public bool m_IsNeedToReplace = true;
    public GameObject m_effectPerfab;

    protected GameObject m_effectObject;
    protected GameObject m_sender;
    protected GameObject m_accepter;
    protected float m_sendTime;
    protected bool m_buffOver;
    public float m_buffTime = 10f;
    public string m_buffType = string.Empty;
    protected float m_buffLeftTime = 10f;


    public GameObject GetSender()
    {
        return m_sender;
    }
    public virtual float CalculationAttr(float baseValue, Attribute.AttributeEnum attrEnum)
    {
        float changeValue = 0.0f;
        switch (attrEnum)
        {
            case Attribute.AttributeEnum.MaxHP:
                break;

            case Attribute.AttributeEnum.DEFENCE:
                break;

            case Attribute.AttributeEnum.ATTACK_POW:
                break;

            case Attribute.AttributeEnum.MOVE_SPEED:
                break;

            case Attribute.AttributeEnum.ROTAT_SPEED:
                break;

            case Attribute.AttributeEnum.ATTACK_TAB:
                break;

            case Attribute.AttributeEnum.ATTACK_RADIUS:
                break;

            case Attribute.AttributeEnum.AC:
                break;
        }

        return changeValue;
    }

    /// <summary>
    /// The fields are set before InitBuffForChild, so subclass versions can already read m_sender
    /// and m_accepter. m_sendTime is the start point the expiry check measures from.
    /// </summary>
    public virtual void InitBuff(GameObject sender, GameObject accepter)
    {
        m_buffLeftTime = m_buffTime;

        m_sender = sender;
        m_accepter = accepter;
        m_sendTime = Time.time;
        m_buffOver = false;

        InitBuffForChild(sender, accepter);
    }

    /// <summary>
    /// The effect is not parented here; BuffUpdate moves it to the accepter each frame.
    /// </summary>
    public virtual void InitBuffForChild(GameObject sender, GameObject accepter)
    {
        if (m_effectPerfab && accepter)
        {
            GameObject gObj;
            gObj = (GameObject)Instantiate(m_effectPerfab,
                accepter.gameObject.transform.position,
                accepter.gameObject.transform.rotation);

            m_effectObject = gObj;
        }
    }

    public float GetSendTime()
    {
        return m_sendTime;
    }

    void Update()
    {
        if (LevelInfo.GAME_PAUSE)
        {
            return;
        }

        BuffUpdate();
    }

    public virtual void BuffUpdate()
    {
        // For example, a buff sent at 5.0 with m_buffTime 10 ends on the first update after 15.0.
        // Unity destroys objects at the end of the frame, so the follow step below still runs this
        // frame.
        if (Time.time - m_sendTime > m_buffTime)
        {
            m_buffOver = true;

            BuffFadeOver();

            Destroy();
        }

        if (m_effectObject && m_accepter)
        {
            m_effectObject.transform.position = m_accepter.transform.position;
        }
    }

    public bool GetBuffOver()
    {
        return m_buffOver;
    }

    public virtual void BuffFadeOver()
    {
    
    }

    /// <summary>
    /// Removes the effect immediately along with the buff's own GameObject; some subclasses
    /// override this to let the effect fade.
    /// </summary>
    public virtual void Destroy()
    {
        Destroy(m_effectObject);
        Destroy(this.gameObject);        
    }

    /// <summary>
    /// The default handles no query. Overrides treat go and param as outputs.
    /// </summary>
    public virtual bool BuffCare(Buff.BuffCareEnum care, ref GameObject go, ref float[] param)
    {
        return false;
    }

    //add buff via weapon
    public static Buff AddBuffViaWeapon(GameObject buffPrefab, GameObject sender, GameObject accepter)
    {
        return AddBuff(buffPrefab, sender, accepter, false);
    }

    public static Buff AddBuff(GameObject buffPrefab, GameObject sender, GameObject accepter)
    {
        return AddBuff(buffPrefab, sender, accepter, false);
    }

    //static function use this to add a buff
    //return value: Buff added
    public static Buff AddBuff(GameObject buffPrefab, GameObject sender, GameObject accepter, bool selfBuff)
    {
        if (buffPrefab == null)
            return null;

        if (sender == null)
            return null;
                
        Buff buff = buffPrefab.GetComponent(typeof(Buff)) as Buff;

        if (buff == null)
            return null;

        if(selfBuff == true)
        {
            accepter = sender;
        }

        if(buff.m_forceAddToSender == true)
        {
            accepter = sender;
        }

        if (accepter == null)
            return null;

        Actor actor = accepter.GetComponent<Actor>();
        if (actor == null)
            return null;

        GameObject tempGO = null;
        float[] param = new float[Global.CARE_PARAM_NUM];

        if (buff.m_IsDebuff)
        {
            if (actor.BuffCare(Buff.BuffCareEnum.CANOT_ADD_DEBUFF, ref tempGO, ref param))
            {
                return null;
            }
        }
        if (actor.m_canDizzy == false)
        {
            // A buff that answers DIZZY is refused for an actor whose m_canDizzy is false.
            if (buff.BuffCare(Buff.BuffCareEnum.DIZZY, ref tempGO, ref param))
            {
                return null;
            }
        }

        // For example, with m_effectProbability 0.3, rolls above 0.3 reject, so the buff lands
        // about 30% of the time.
        float probability = Random.Range(0.0f, 1.0f);
        if(probability > buff.m_effectProbability)
        {
            return null;
        }

        return actor.AddBuff(buffPrefab, sender, accepter);
    }
}
