/*
 * Pickup for MP or money that joins the level's collectable list, waits for a character to come
 * near, then flies to that character and pays out. Stay counts its life down only while the game
 * is not paused, and it checks each current character against a pickup range of 3 units, unless
 * the AUTO_PICKUP skill supplies a range. When a character is in range, the pickup leaves the list
 * and enters Move, which flies it toward that character until within 0.3. Over adds the amount to
 * the user's MP or to the level's gold, plays an optional effect and destroys the object.
 */
using UnityEngine;

public class CollectAi : MonoBehaviour {
    public enum CollectType
    {
        MP,
        MONEY,
    }
    public enum State
    {
        Stay,
        Move,
        Over,
    }
    public GameObject m_overEffectPerfab;
    
	int m_addNum = 0;

    GameObject m_moveTarget = null;

    public float m_lifeTime = 20f;
    /// <summary>
    /// This speed is static, so all pickups share the same speed.
    /// </summary>
    static float m_speed = 10f;
    CollectType m_type = CollectType.MP;
    State m_state = State.Stay;
    public State state
    {
        get { return m_state; }
        set { m_state = value; }
    }
    private void Start()
    {
        AddToList();
    }
    void Update()
    {
        switch (state)
        {
            case State.Stay:
                processStop();
                break;
            case State.Move:
                processMove();
                break;
            case State.Over:
                processOver();
                break;
        }
    }
    public void Init(CollectType type,int  addNum)
    {
        m_addNum = addNum;
        state = State.Stay;
        m_moveTarget = null;
        m_type = type;
    }
    void processStop()
    {
        if (LevelInfo.GAME_PAUSE)
        {
            return;
        }

        m_lifeTime -= Time.deltaTime;
        if (m_lifeTime < 0)
        {
            // The pickup is taken out of the collectable list before being destroyed on expiry, as
            // it is when caught.
            RemoveFromList();
            Destroy(gameObject);
        }
        else if (LevelInfo.Active)
        {
            // The loop walks over a copy of the character list.
            foreach (GameObject obj in LevelInfo.Active.m_currentCharObjects.ToArray())
            {
                float dist = 3f;
                float[] gainParams = new float[Global.CARE_PARAM_NUM];
                Actor actor = obj.GetComponent<Actor>();
                if (actor)
                {
                    if (actor.ActorSkillCare(Skill.SkillCareEnum.AUTO_PICKUP, ref gainParams))
                    {
                        // The AUTO_PICKUP skill replaces the default 3-unit range with its first
                        // parameter.
                        dist = gainParams[0];
                    }
                    if (Vector3.Distance(transform.position, obj.transform.position) <= dist)
                    {
                        RemoveFromList();
                        m_moveTarget = obj;
                        state = State.Move;
                        // The first character in range claims the pickup, and later ones are not
                        // checked.
                        break;
                    }
                }
            }
        }
    }
    void AddToList()
    {
        if (LevelInfo.Active)
        {
            LevelInfo.Active.m_currentCollectableObjects.Add(gameObject);
        }
    }
    public void RemoveFromList()
    {
        if (LevelInfo.Active)
        {
            LevelInfo.Active.m_currentCollectableObjects.Remove(gameObject);
        }
    }
    void processMove()
    {
        if (m_moveTarget)
        {
            Vector3 pos = m_moveTarget.transform.position;
            MoveTowards(pos);
            if (Vector3.Distance(pos, gameObject.transform.position) < 0.3f)
            {
                state = State.Over;
            }
        }
        else
        {
            // If the target is destroyed mid-flight, the pickup still pays out where it is.
            state = State.Over;
        }
    }
    void processOver()
    {
        switch (m_type)
        {
            case CollectType.MP:
                if (UserPack.Active)
                {
                    UserPack.Active.AddItemMp(m_addNum);
                }
                break;
            case CollectType.MONEY:
                LevelInfo.AddGainGlod(m_addNum);
                break;
        }
    
        if (m_overEffectPerfab != null)
        {
            Instantiate(m_overEffectPerfab, transform.position, Quaternion.identity);
        }
        Destroy(gameObject);
    }
    public void MoveTowards(Vector3 position)
    {
        Vector3 dir = (position - transform.position).normalized;
        Vector3 direction = dir;
        // A normalized vector dotted with itself is 1, or 0 when the target position is reached,
        // so the speed is m_speed. At 10 units per second and 60 frames, that is about 0.17 units
        // a frame.
        float directionLength = Vector3.Dot(direction, dir);
        directionLength = Mathf.Clamp01(directionLength);
        float speed = m_speed;
        dir = direction * speed * directionLength * directionLength;
        transform.Translate(dir * Time.deltaTime, Space.World);
    }
}
