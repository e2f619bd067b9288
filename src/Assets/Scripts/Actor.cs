/*
 * Runs one game unit, either a player character or an enemy. It holds the unit's state machine,
 * its movement commands through AIFollow, its equipment, skills and buffs, and the damage and heal
 * rules, and it draws the path the user drags out for the unit to follow. Awake gets the AIFollow
 * component and loads the equipped skills from saved player data. Start then gets the
 * BaseCharacterAi, works out base stats for the level and parks the unit in a stopped Idle state.
 * Update then counts down the attack cooldown and the immortality timer, refreshes the enemy's
 * attack-radius cache and runs the fade-out after death. Effective stats always come from
 * GetActorAttr, which adds the modifiers from equipment, buffs, skills, the weapon skill and the
 * trinket skill to the base value. The user target and the user point are kept mutually exclusive,
 * and either one restarts movement.
 */
using System.Collections;
using System.Collections.Generic;
using AstarClasses;
using System;
using UnityEngine;

/// <summary>
/// Base stat fields such as m_hp, m_attackPower and m_defence, and the properties read in
/// GetActorAttr, come from the base type.
/// </summary>
public class Actor : Attribute 
{
	/// <summary>
	/// Num is used as the slot count of the equipment arrays. Hat, Upper and Pants minus one are
	/// used as indexes into Armor.categoryStr, so the order of these members must not change.
	/// </summary>
	public enum EquipEnum
	{
		Weapon = 0, Hat, Upper, Pants,Trinket,Num
	}

	/// <summary>
	/// IsDead treats Die, FadeOut and StoreShow as dead. ChangeActorState runs extra work only for
	/// Attack, Move, Idle, Vanish and Teleporting.
	/// </summary>
	public enum State
	{
		Inactive = 0, 
		Idle, 
		Move,
		Attack, 
		Die, 
		FadeOut, 
		Vanish,
		StoreShow,
        Teleporting
	}
	
	/// <summary>
	/// Length of the death fade in seconds. Awake copies it into m_fadeOutTimer, and the alpha is
	/// the time left divided by this value.
	/// </summary>
	public float m_fadeOutTime = 2.0f;
    public bool m_canDizzy = true;
    /// <summary>
    /// Fixed number of buff slots. When every slot is full, AddBuff evicts the buff with the
    /// earliest send time.
    /// </summary>
    private const int BUFF_MAX_NUM = 10;
    private const float SelectLineWidth = 0.2f;
    /// <summary>
    /// Assigned in Start, not in Awake, so it is null until Start has run.
    /// </summary>
    private BaseCharacterAi bca;
    [HideInInspector]
	public Vector3 m_position;
    public GameObject m_meshPrefab;
	public GameObject m_meshTorso;
	private AudioSource m_audioSource;   // 最終發聲用
	
	public AudioClip m_attackAudio;
	public AudioClip m_moveAudio;
	public AudioClip m_hurtAudio;
	public AudioClip m_dieAudio;

	/// <summary>
	/// The ordinal position is compared throughout. Values below Domo_Poison get an AudioSource,
	/// saved equipment data and a per-character weapon folder. Values from Domo_Poison up use the
	/// enemy weapon folder and fade out after dying.
	/// </summary>
	public Global.CharIndex m_characterType;

	/// <summary>
	/// For types from Gunner up to Domo_Poison, InitActorAttr replaces this and m_level with the
	/// values saved in player data.
	/// </summary>
	public float m_exp = 0.0f;
	public int m_level = 1;
	public string m_name;

	/// <summary>
	/// AvoidProcess derives its avoid time and angle from these bounds and m_avoidCount. With the
	/// count cycling 0 to 5, the angle runs 45 to 95 degrees and the time 0.5 to 1.0 seconds.
	/// </summary>
	public static float AvoidTimeMin = 0.5f;
	public static float AvoidTimeMax = 2.0f;
	public static int AvoidAngleMin = 45;
	public static int AvoidAngleMax = 120;

	private bool m_acotrInReLive=false;
	
	/// <summary>
	/// Current hit points, read and written through Hitpoint. The maximum is GetActorAttr(MaxHP),
	/// not this field.
	/// </summary>
	protected float m_curHp = 0.0f;

    //! move
	private AIFollow m_AiFollow;
	public Transform m_moveTargetAstar = null;
	/// <summary>
	/// Written only through TargetMovePosition, which keeps the actor's own height.
	/// </summary>
	private Vector3 m_targetMovePositionAstar;
	/// <summary>
	/// Detour point and flag set by AvoidProcess. The countAvoidTime coroutine clears the flag
	/// after the avoid time.
	/// </summary>
	private Vector3 m_AvoidCharacterPos = Vector3.zero;
	private bool m_IsAvoidCharacter = false;
	/// <summary>
	/// Stays null until InitSelectPointList runs, so every path method checks it before use.
	/// </summary>
	private List<Vector3> m_selectPointList = null;	
	private LineRenderer m_lineRenderer = null;	
	/// <summary>
	/// Counts avoid attempts. It widens the avoid angle and time, wraps back to 0 after 5, and
	/// SetActorStop(true) resets it.
	/// </summary>
	private int m_avoidCount = 0;
	private GameObject m_MeshObject;
    private bool m_CantFindTheWayToPoint = false;
	/// <summary>
	/// Alpha 0.5 while the drawn path is shown and 0.1 while it is hidden. Only the alpha changes
	/// between the two.
	/// </summary>
	private static Color LineRednerShowColor = new Color(1, 1, 1, 0.5f);
	private static Color LineRednerHideColor = new Color(1, 1, 1, 0.1f);
	/// <summary>
	/// Set by callers. GetLastMoveDistance measures the current position against it.
	/// </summary>
	private Vector3 m_lastActorPosition = Vector3.zero;
		
    //! weapon
	public GameObject m_equipWeapon_A_Default;
	public GameObject m_equipWeapon_B_Default;
	public GameObject m_equipHatDefault;
	public GameObject m_equipUpperDefault;
	public GameObject m_equipPantsDefault;
	public GameObject m_equipTrinketDefault;
	
	private Transform m_weaponTransform;
	
	/// <summary>
	/// Both arrays are indexed by EquipEnum. One holds the Equipment component and the other the
	/// instantiated GameObject for the same slot, and ChangeEquip replaces them together.
	/// </summary>
	private Equipment[] m_equipList = new Equipment[(int)EquipEnum.Num]; 
	private GameObject[] m_equipObjectList = new GameObject[(int)EquipEnum.Num];
	[HideInInspector]
	public Buff[] m_buffList = new Buff[BUFF_MAX_NUM];
	private List<Skill> m_skillList = new List<Skill>();
	
	/// <summary>
	/// Created from the equipped weapon and trinket prefabs. Each is destroyed and rebuilt when
	/// that slot changes.
	/// </summary>
	private Skill  m_weaponSkill;
	private Skill m_trinketSkill;
	
	/// <summary>
	/// Time of the last hurt effect, used to limit the effect to one per second.
	/// </summary>
	private float m_HurtTime=0f;
	/// <summary>
	/// Attack cooldown in seconds left. It counts down every frame and the attack is ready at zero
	/// or below.
	/// </summary>
	private float m_curAttackInterval = 0.0f;
	
	//! Selected by user
	[HideInInspector]
	public GameObject m_UserSelectTarget = null;
	[HideInInspector]
	public Vector3 m_UserSelectPoint = Actor.INVALID_POS;
	
	/// <summary>
	/// Marker for "no point", at a height far below any level. It also parks vanished actors and
	/// newly created equipment out of sight.
	/// </summary>
	public static Vector3 INVALID_POS = new Vector3(0.0f, -1000000.0f, 0.0f);

	[HideInInspector]
	public List<float> m_lastAnimSpeed;
		
	[HideInInspector]
	public bool m_invalid = false;

	private State m_state = State.Idle;

	private float m_fadeOutTimer = 0f;
	
	/// <summary>
	/// True while the actor is stopped. SetActorStop does nothing when asked for the value it
	/// already holds.
	/// </summary>
	private bool m_actorMoveStop = false;
	public string m_EnemyIcon = "Indicator_Dog";
	
	public int m_InitDataId = -1;
	
	private float m_lastClickTime = 0f;
	
	/// <summary>
	/// Seconds of damage immunity left. ShortImmortal sets it to m_immortalTime after a character
	/// takes damage, and PositiveInfinity means immunity that never ends.
	/// </summary>
	private float m_immortalTimer = 0f;
	private float m_immortalTime = 1.5f;
	
	/// <summary>
	/// The setter flattens the target to the actor's current height. With the actor at y = 2,
	/// setting (5, 0, 7) stores (5, 2, 7).
	/// </summary>
	public Vector3 TargetMovePosition
	{
		get
		{
			return m_targetMovePositionAstar;
		}
		set
		{
			m_targetMovePositionAstar = new Vector3(value.x, this.transform.position.y, value.z);
		}
	}

    public GameObject MeshObject
    {
        get
        {
            return m_MeshObject;
        }
        set
        {
            m_MeshObject = value;
        }
    }
    
    public string CharacterHpIcon
    {
    	get
    	{
    		return m_EnemyIcon;
    	}
    }
    
    public Vector3 AvoidCharacterPos
    {
        get
        {
            return m_AvoidCharacterPos;
        }
        set
        {
            m_AvoidCharacterPos = value;
        }
    }

    public bool IsAvoidCharacter
    {
        get
        {
            return m_IsAvoidCharacter;
        }
        set
        {
            m_IsAvoidCharacter = value;
        }
    }

	public bool IsLastAvoidIsLeft
    {
        get
        {
            return m_lastAvoidIsLeft;
        }
        set
        {
            m_lastAvoidIsLeft = value;
        }
    }

    public bool CantFindTheWayToPoint
    {
        get
        {
            return m_CantFindTheWayToPoint;
        }
        set
        {
            m_CantFindTheWayToPoint = value;
        }
    }
    /// <summary>
    /// Exposed read-only through CantFindTheWayScale. No code here changes it.
    /// </summary>
    private float m_cantFindTheWayScale = 3f;

    public float CantFindTheWayScale
    {
        get
        {
            return m_cantFindTheWayScale;
        }
    }
    /// <summary>
    /// Set true when the actor stops and false when it starts moving.
    /// </summary>
    private bool m_completeFindPath = true;

    public bool CompleteFindPath
    {
        get
        {
            return m_completeFindPath;
        }
        set
        {
            m_completeFindPath = value;
        }
    }
    
    /// <summary>
    /// The side the last detour took. AvoidProcess tries this side first and keeps it when both
    /// sides are blocked.
    /// </summary>
    bool m_lastAvoidIsLeft = true;

    /// <summary>
    /// Record the centres of the last left and right probe capsules in AvoidProcess.
    /// </summary>
    public Vector3 m_debugPos = Vector3.zero;
    public Vector3 m_debugPos1 = Vector3.zero;
    
    /// <summary>
    /// Toggled by the immortality blink so that the HP bar can hide in step with the renderers.
    /// </summary>
    private bool m_hideHpBar = false;

	/// <summary>
	/// The setter goes through ChangeActorState, so the side effects of entering a state always
	/// run.
	/// </summary>
	public State ActorState
	{
		get 
		{
			return m_state;
		}
		set 
		{
			ChangeActorState(value);
		}
	}
	
	/// <summary>
	/// Does nothing when the state is unchanged. The side effects run before m_state is assigned,
	/// so a branch can still read the previous state.
	/// </summary>
	public void ChangeActorState(State state)
	{
        if (state != m_state)
		{
            switch (state)
            {
                case State.Attack:
                    ChangeActorStateToAttack();
                    break;
                case State.Move:
                    ChangeActorStateToMove();
                    break;
                case State.Idle:
                    ChangeActorStateToIdle();
                    // m_state still holds the old state at this point. Leaving Attack for Idle
                    // plays the attack-end animation for the two continuous attack types.
                    if (m_state == State.Attack)
                    {
                        if (bca.m_attackType == BaseCharacterAi.AttackType.Continous_Buff ||
                            bca.m_attackType == BaseCharacterAi.AttackType.Continous_Attack)
                        {
                            AnimationManager.PlayAnimation(transform, Global.Animation_Attack_End);
                        }
                    }
                    break;
                case State.Vanish:
                    // Moves the actor far below the level, then makes every living opponent that
                    // had selected it drop that selection.
                    transform.position = INVALID_POS;
                    List<GameObject> currentObjects;
                    // An enemy is targeted by characters, so it scans the character list. Any
                    // other actor scans the enemy list.
                    if (this.gameObject.tag == Global.ENEMY_TAG)
                        currentObjects = LevelInfo.Active.m_currentCharObjects;
					else
                        currentObjects = LevelInfo.Active.m_currentEnemyObjects;
                    foreach (GameObject obj in currentObjects)
                    {
                        if (Global.IsLivingObject(obj))
                        {
                            Actor tempactor = obj.GetComponent<Actor>();
                            if (tempactor.GetUserSelectTarget() == gameObject)
                                tempactor.SetUserSelectTarget(null);
                        }
                    }
                    break;
                case State.Teleporting:
                    // Hides every child renderer. TeleportEnd shows them again after 0.1 seconds
                    // and switches back to Idle.
                    SetInvisible();
                    Invoke("TeleportEnd", 0.1f);
                    break;
                default:
                    break;
            }
            // Assigned last so that the branches above could compare against the old state.
            m_state = state;
        }
	}

    public void SetInvisible()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = false;
        }
    }

    /// <summary>
    /// Runs from the Invoke in the Teleporting branch. Renderers hidden for any other reason are
    /// also enabled again.
    /// </summary>
    public void TeleportEnd()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = true;
        }
        ActorState = State.Idle;
    }
	
	public void ChangeActorStateToIdle()
	{

        if (this.gameObject.tag == Global.ENEMY_TAG)
		{
        }
	}
	
	public void ChangeActorStateToMove()
	{
        if (this.gameObject.tag == Global.ENEMY_TAG)
        {

        }
	}
	
	public void ChangeActorStateToAttack()
	{

        if (this.gameObject.tag == Global.ENEMY_TAG)
        {

        }
	}
	
	public void SetActorStop(bool value)//設定 移動停止or開始
	{
		// Returning early keeps repeated calls from re-running the stop or start steps.
		if (m_actorMoveStop == value)
			return;
		
		m_actorMoveStop = value;
		
		if (value == true)
		{
			// Stopping closes the target search, marks the path complete, drops a point-move for a
			// character with no target, goes to Idle with an AIFollow Stay command and clears the
			// drawn path.
			CloseTargetSearch();	
			CompleteFindPath = true;
			
			//value is true then user stop move,so need to clear user long-press to move process
			if (gameObject.tag == Global.CHARACTER_TAG && GetUserSelectTarget()==null)
			{   
				SetUserSelectPoint(INVALID_POS);
			}
			ActorState = State.Idle;
			SetMoveState(AIFollow.Command.Stay);
			m_avoidCount = 0;
			ClearSelectPointList();
		}
		else
		{
			if (gameObject.tag == Global.CHARACTER_TAG)
			{
				// A character moves to the point the user selected. Enemies keep the
				// TargetMovePosition that other code set.
				TargetMovePosition = GetUserSelectPoint();
			}
			
			StarTargetSearch();
			CompleteFindPath = false;
			ActorState = State.Move;
			// Only types below CharNum get the Walk command. Others keep their current AIFollow
			// command.
			if((int)m_characterType < (int)Global.CharIndex.CharNum)
				SetMoveState(AIFollow.Command.Walk);
		}
	}
	
	public bool IsActorMoveStop()
	{
		return m_actorMoveStop;
	}

	public bool IsDead()
	{
		return this.ActorState == State.Die || this.ActorState == State.FadeOut || this.ActorState == State.StoreShow;
	}
	
	public bool IsTeleporting()
	{
		return this.ActorState == State.Teleporting;
	}

	public bool IsVanishing()
	{
		return this.ActorState == State.Vanish;
	}
	
	public void Vanish()
	{
		this.ActorState = State.Vanish;
	}
	
	/// <summary>
	/// A dead actor cannot be selected, so the target becomes null. Selecting clears the selected
	/// point, and only a non-null target starts movement.
	/// </summary>
	public void SetUserSelectTarget(GameObject target)
	{
        if (target)
        {
            Actor tempActor = target.GetComponent<Actor>();
            if (tempActor && tempActor.IsDead())
                target = null;
        }

		m_UserSelectTarget = target;
		m_UserSelectPoint = INVALID_POS;
		
		if(m_UserSelectTarget != null)
		{
			SetActorStop(false);
            CantFindTheWayToPoint = false;
		}
	}
    
	/// <summary>
	/// Clears the target, keeping target and point exclusive. Passing INVALID_POS clears the point
	/// without starting movement.
	/// </summary>
	public void SetUserSelectPoint(Vector3 selectPoint)
	{
		m_UserSelectPoint = selectPoint;
		m_UserSelectTarget = null;
		if(selectPoint != Actor.INVALID_POS)
		{
			SetActorStop(false);
            CantFindTheWayToPoint = false;
		}
	}

	public GameObject GetUserSelectTarget()
	{
		return m_UserSelectTarget;
	}
	
	public Vector3 GetUserSelectPoint()
	{
		return m_UserSelectPoint;
	}
	
	/// <summary>
	/// The time is recorded only when no double click is found. With clicks at 1.0, 1.2 and 1.25
	/// seconds, both later clicks count as double because each is compared to 1.0.
	/// </summary>
	public bool IsDoubleClickLeftMouse()
	{
		if (Time.time-m_lastClickTime<0.3) 
		{
			return true;
		}
		m_lastClickTime = Time.time;
		return false;
	}
	
	public float Hitpoint
	{
		get
		{
			return m_curHp;
		}
		set
		{
			m_curHp=value;
		}
	}
	
	/// <summary>
	/// Straight-line distance since LastActorPosition was last set.
	/// </summary>
	public float GetLastMoveDistance()
	{
		return Vector3.Distance(transform.position, m_lastActorPosition);
	}
	public Vector3 LastActorPosition
	{
		get
		{
			return m_lastActorPosition;
		}
		set
		{
			m_lastActorPosition=value;
		}
	}

	/// <summary>
	/// Skills are loaded here, before any Start, so they exist before bca or the stats are set up.
	/// </summary>
	public void Awake()
	{	
		m_AiFollow = GetComponent(typeof(AIFollow)) as AIFollow;
		m_fadeOutTimer = m_fadeOutTime;
		LoadSkills();
	}
	
	/// <summary>
	/// Does nothing until Start has set bca. Each base stat is taken from bca for the current
	/// level, and the earlier value is kept when the new one is invalid: zero or below for HP and
	/// attack, -1 or below for defence.
	/// </summary>
	public void InitActorAttr()
	{
        if (bca)
        {
            // Only this ordinal range reads level and experience from the current player's saved
            // data.
            if ((int)m_characterType < (int)Global.CharIndex.Domo_Poison && (int)m_characterType >= (int)Global.CharIndex.Gunner)
            {
                m_level = DataCache.CurrentPlayerInfo.m_charLevel[(int)m_characterType];
                m_exp = DataCache.CurrentPlayerInfo.m_charExp[(int)m_characterType];
            }
            m_fbFollowState = FootPointFollowState.CHARACTER;
            // If GetBasicMaxHp returns 0, m_hp keeps the value it had before, such as one set in
            // the inspector.
            float tmp = m_hp;
            m_hp = bca.GetBasicMaxHp(m_level);
            if (m_hp <= 0)
                m_hp = tmp;
            tmp = m_attackPower;
            m_attackPower = bca.GetBasicAttack(m_level);
            if (m_attackPower <= 0)
                m_attackPower = tmp;
            tmp = m_defence;
            m_defence = bca.GetBasicDefence(m_level);
            if (m_defence <= -1.0f)
                m_defence = tmp;
            // Enemies also get their drop amount for the level, with the same
            // keep-old-if-not-positive rule.
            if (bca is Enemy)
            {
                Enemy enemy = (Enemy)bca;
                int drop = enemy.m_drop;
                enemy.m_drop = enemy.GetDrop(m_level);
                if (enemy.m_drop <= 0)
                    enemy.m_drop = drop;
            }
        }
	}
	/// <summary>
	/// Unlike InitActorAttr, this has no fallback, so a zero or negative result is stored.
	/// </summary>
	public void RecoutMaxHp()
	{
        if (bca)
		    m_hp = bca.GetBasicMaxHp(m_level);
	}
	
	/// <summary>
	/// Order matters here: bca first, then the stats that need it. m_actorMoveStop starts false, so
	/// SetActorStop(true) gets past its early exit and runs the full stop steps.
	/// </summary>
	public void Start()
	{	
        bca = GetComponent<BaseCharacterAi>();
        InitActorAttr();

		m_lastCheckPos = gameObject.transform.position;
		SetUserSelectPoint(INVALID_POS);
		SetActorStop(true);
		
		m_audioSource = GetComponent<AudioSource>();
		
		// An AudioSource is added only for types below Domo_Poison. PlayDieSound sends the other
		// types' death sound through the UI manager.
		if (m_audioSource == null && (int)m_characterType < (int)Global.CharIndex.Domo_Poison)
		{
			m_audioSource = gameObject.AddComponent<AudioSource>();
		}
        // The birth position and its screen position under the main camera are recorded once and
        // never updated.
        m_bronPos = gameObject.transform.position;
		m_bronPosInScreen = Camera.main.WorldToScreenPoint(m_bronPos);
        
        SetUserSelectCircleActive(false);
        m_HurtTime = 0f;
	}
    #region Born pos
    private Vector3 m_bronPos = Vector3.zero;
    private Vector3 m_bronPosInScreen = Vector3.zero;
    public Vector3 GetBornPos()
    {
        return m_bronPos;
    }
    public Vector3 GetBornScreenPos()
    {
        return m_bronPosInScreen;
    }
    #endregion
	public void SetUserSelectCircleActive(bool active)
	{
	}
	
	public void SetUserSelectCirclePos(Vector3 pos)
	{
	}
		
	public AIFollow.Command MoveState()
	{
		return m_AiFollow.command;
	}
	
	/// <summary>
	/// The command is changed and ChangeAnimation is called only on a real change, so repeated
	/// calls do not restart the animation.
	/// </summary>
	public void SetMoveState(AIFollow.Command state)
	{		
		if (m_AiFollow && m_AiFollow.command != state)
		{	
			m_AiFollow.command = state;
			m_AiFollow.ChangeAnimation();
		}
	}
	public AIFollow GetAiFollow()
	{
		return m_AiFollow;
	}
	public Seeker GetSeeker()
	{
		return m_AiFollow.GetSeeker;
	}
	/// <summary>
	/// Forwards to AIFollow, or only logs when the component is missing.
	/// </summary>
	public void StartFindPath()
	{
		if(m_AiFollow)
			m_AiFollow.StartFindPath();
		else
			Debug.Log("StartFindPath : m_AiFollow == null");
	}
	public void StopFindPath()
	{
		if (m_AiFollow)
			m_AiFollow.StopFindPath();
		else
			Debug.Log("StopFindPath : m_AiFollow == null");
	}
	public void StarTargetSearch()
	{
		if (m_AiFollow)
		{
			m_AiFollow.StarTargetSearch();
		}
		else
		{
		}
	}
	public void CloseTargetSearch()
	{
		if (m_AiFollow)
		{
			m_AiFollow.CloseTargetSearch();
		}
		else
		{
		}
	}
	

	/// <summary>
	/// Starts from the base stat and then applies five stages in a fixed order: equipment, buffs,
	/// learned skills, the weapon skill and the trinket skill. Each CalculationAttr result is added
	/// to the running total. An attribute with no case starts from 0.
	/// </summary>
	public float GetActorAttr(AttributeEnum attrEnum)
	{
        float value = 0;
        float total = 0;

		switch(attrEnum)
		{
		case AttributeEnum.MaxHP:
			value = this.MaxHitpoint;
			break;
			
		case AttributeEnum.DEFENCE:
			value = this.Defence;
			break;
		
		case AttributeEnum.ATTACK_POW:
			value = this.AttackPower;
			break;
		
		case AttributeEnum.MOVE_SPEED:
			value = this.MoveSpeed;
			break;
			
		case AttributeEnum.ROTAT_SPEED:
			value = this.RotationSpeed;
			break;
		
		case AttributeEnum.ATTACK_TAB:
			value = this.AttackInterval;
			break;
			
		case AttributeEnum.ATTACK_RADIUS:
			value = this.AttackRadius;
			break;
		
		case AttributeEnum.AC:
			value = this.AC;
			break;
           
        case AttributeEnum.ALARMRADIUS:
            value = this.AlarmRadius;
            break;
            
		default:
			break;
		}
		
		total = value;
		
        // Every equipment piece is given the unmodified base value, so equipment bonuses do not
        // build on one another.
        foreach(Equipment equip in m_equipList)
        {
            if (equip)
            {
                float newValue = equip.CalculationAttr(value, attrEnum);
                total += newValue;
            }
        }
		
		// From here on, each modifier receives the running total. If the base is 10, equipment
		// adds 5 and a buff returns a tenth of what it is given, the total becomes 15 + 1.5 =
		// 16.5.
		foreach(Buff buff in m_buffList)
		{
			if(buff)
			{
				float newValue = buff.CalculationAttr(total, attrEnum);
                total += newValue;
			}
		}
		
		foreach(Skill skill in m_skillList)
		{
			if(skill)
			{
				float newValue = skill.CalculationAttr(total, attrEnum);
                total += newValue;
			}
		}
		  
		if(m_weaponSkill)
		{
            float newValue = m_weaponSkill.CalculationAttr(total, attrEnum);
            total += newValue;
		}
		if (m_trinketSkill)
		{
            float newValue = m_trinketSkill.CalculationAttr(total, attrEnum);
            total += newValue;
		}
		return total;
	}
	
	public float LostHpProportion()
	{
		// Share of maximum HP already lost. A maximum of 200 with 150 left gives 0.25.
		float maxHitpoint = GetActorAttr(AttributeEnum.MaxHP);
		return (maxHitpoint - this.Hitpoint) / maxHitpoint;
	}
	
	/// <summary>
	/// Builds a Resources path from the slot and the character type, then loads the prefab. Weapons
	/// of types from Domo_Poison up come from the shared enemy folder. Other weapons and armour use
	/// the character's name from Global.CharString, and trinkets come from one common folder.
	/// </summary>
	public static GameObject GetEquipPerfabObject(string equipment, EquipEnum eEnum, Global.CharIndex characterType)
	{
		if ((int)characterType >= (int)Global.CharIndex.Domo_Poison && eEnum == EquipEnum.Weapon)
            equipment = "Character_Equipment/Weapon/enemy/" + equipment;
        else
        {
            switch (eEnum)
            {
                case EquipEnum.Weapon:
                    equipment = "Character_Equipment/Weapon/" + Global.CharString[(int)characterType] + "/" + equipment;
                    break;
                case EquipEnum.Hat:
                    equipment = "Character_Equipment/Armor/" + Global.CharString[(int)characterType] + "/hat/" + equipment;
                    break;
                case EquipEnum.Upper:
                    equipment = "Character_Equipment/Armor/" + Global.CharString[(int)characterType] + "/upper/" + equipment;
                    break;
                case EquipEnum.Pants:
                    equipment = "Character_Equipment/Armor/" + Global.CharString[(int)characterType] + "/pants/" + equipment;
                    break;
                case EquipEnum.Trinket:
                    equipment = "Character_Equipment/Trinket/" + equipment;
                    break;
            }
        }
        UnityEngine.Object perfab = Resources.Load(equipment, typeof(GameObject));
		// Resources.Load returns null when nothing is at the path, and ChangeEquip ignores a null
		// prefab.
		return (GameObject)perfab;
	}
	
	public GameObject GetEquipPerfabObject(string equipment, EquipEnum eEnum)
	{
		return GetEquipPerfabObject(equipment, eEnum, m_characterType);
	}
	
	public static GameObject GetSkillPerfabObject(string skill)
	{
		skill = "Skill/" + skill;
		
		UnityEngine.Object perfab = Resources.Load(skill, typeof(GameObject));
		return (GameObject)perfab;
	}
	
	public void ChangeEquip(string equipment, EquipEnum eEnum)
	{ 
		// This overload always saves the change to player data.
		ChangeEquip(GetEquipPerfabObject(equipment, eEnum), eEnum, true);
	}
	
	public void ChangeEquip(string equipment, EquipEnum eEnum, bool isNeedChangeData)
	{
		ChangeEquip(GetEquipPerfabObject(equipment, eEnum), eEnum,isNeedChangeData);

	}

	public bool ActorSkillCare(Skill.SkillCareEnum careType, ref float[] param)
	{
		// Stops at the first skill whose SkillCare returns true. param is passed by reference so
		// that skill can write its results into it.
		for (int i=0;i<this.GetSkillNum(true);i++)
		{
			Skill skill = this.GetSkill(i);
			
			if (skill)
			{
				if (skill.SkillCare(careType, ref param)==true)
					return true;
			}
		}
		return false;
	}
	
	/////////////////
	// private function
	/////////////////
	private void ChangeEquip(GameObject EquipPerfab, EquipEnum eEnum, bool isNeedChangeData)
	{
		// A null prefab leaves the slot untouched.
		if (EquipPerfab)
		{
			// Basic for equip weapon
			if (m_equipObjectList[(int)eEnum])
			{
				// Unity appends "(Clone)" to instantiated names. Removing it lets the equipped
				// instance be compared with the prefab, so equipping the same item again returns
				// early.
				String equipName = m_equipObjectList[(int)eEnum].name.Replace("(Clone)", string.Empty);
				String newEquipName = EquipPerfab.name.Replace("(Clone)", string.Empty);
				if (equipName == newEquipName)
					return;

                m_equipList[(int)eEnum].Destroy();
				Destroy(m_equipObjectList[(int)eEnum]);
			}
			// The new equipment is spawned at INVALID_POS. Its own code is expected to place it,
			// and SetMyOwner links it to this actor.
			m_equipObjectList[(int)eEnum] = (GameObject)Instantiate(EquipPerfab, INVALID_POS, Quaternion.identity);
			m_equipList[(int)eEnum] = (Equipment)m_equipObjectList[(int)eEnum].GetComponent(typeof(Equipment));
            m_equipList[(int)eEnum].SetMyOwner(this.gameObject);
			
			switch (eEnum)
			{
				case EquipEnum.Weapon:
					// The renderer list of a CharacterAi is used for the immortality blink. Null
					// entries left by the destroyed old weapon are removed, and the new weapon's
					// renderers are added so that it blinks too.
					if(bca is CharacterAi)
					{
						CharacterAi chara = (CharacterAi)bca;
						if(chara.Renderers.Count>0)
						{
							// Looping over an array copy lets Remove change the list without
							// breaking the loop.
							Renderer[] node = chara.Renderers.ToArray();
							foreach(Renderer render in node)
							{
								if(render == null)
									chara.Renderers.Remove(render);
							}
						}
						foreach (Renderer render in m_equipList[(int)eEnum].GetComponentsInChildren<Renderer>())
						{
							chara.Renderers.Add(render);
						}
					}
					// Basic for equip weapon
					if (m_weaponSkill)
					{
                        // The old weapon skill is destroyed even when the new weapon brings none.
                        m_weaponSkill.Destroy();
						m_weaponSkill = null;
					}
					Weapon weapon = m_equipObjectList[(int)eEnum].GetComponent<Weapon>();
					if (weapon)
					{				
						if (weapon.m_weaponSkill)
						{
							// The skill prefab is instantiated, parented to this actor and bound
							// to it as user. An instance without a Skill component is destroyed.
							GameObject perfabSkill = (GameObject)Instantiate(weapon.m_weaponSkill);
							if (perfabSkill)
							{
								Skill skill = perfabSkill.GetComponent(typeof(Skill)) as Skill;
								if (skill)
								{
                                    perfabSkill.transform.parent = transform;
									skill.SetUser(gameObject);
									m_weaponSkill = skill;
								}
								else 
									Destroy(perfabSkill);
							}
						}
						
						// Resets the cooldown to the new ATTACK_TAB value, which now includes the
						// new weapon and its skill.
						SetAttackCoolDown();
                        // Saved only for types below Domo_Poison, and only when the caller asked
                        // for it.
                        if (isNeedChangeData && (int)m_characterType < (int)Global.CharIndex.Domo_Poison)
							DataCache.CurrentPlayerInfo.SetWeaponStatus(m_characterType, m_equipObjectList[(int)eEnum].name.Replace("(Clone)", string.Empty), PlayerInfo.EquipmentStatus.Equipped);
					}
					break;
				case EquipEnum.Hat:
				case EquipEnum.Upper:
				case EquipEnum.Pants:
					Armor armor = m_equipObjectList[(int)eEnum].GetComponent<Armor>();
					if (armor)
					{
						// An unnamed armour gets a name built from the character name, its style
						// and its category, joined with underscores.
						if (armor.m_name == null || armor.m_name == string.Empty)
						{
							armor.m_name = Global.CharString[(int)m_characterType];
							armor.m_name = armor.m_name + '_' + armor.m_style;
							armor.m_name += '_' + Armor.categoryStr[(int)armor.m_category];
						}
						// Hat, Upper and Pants minus one give category indexes 0, 1 and 2.
						string type = Armor.categoryStr[(int)eEnum-1];
						string equipName = Global.CharString[(int)m_characterType];
						// The key passed to the mesh generator is character, category and armour
						// name, separated by '|'.
						equipName = equipName + '|' + type + '|' + armor.m_name;
						CreateChar.generator.ChangeElements(equipName);
						
                        if (isNeedChangeData && (int)m_characterType < (int)Global.CharIndex.Domo_Poison)
                            DataCache.CurrentPlayerInfo.SetArmorStatus(m_characterType, (Armor.Category)((int)eEnum-1), armor.m_name, PlayerInfo.EquipmentStatus.Equipped);

						// 刪除舊的Mesh
						SkinnedMeshRenderer[] renderList = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
						// DestroyImmediate removes the old skinned meshes, inactive ones included,
						// at once. Destroy would keep them alive until the frame ends, next to the
						// newly built model.
						for(int i=0;i<renderList.Length;++i)
						{
							if(renderList[i] != null)
								DestroyImmediate(renderList[i].gameObject);
						}
						
						// 產生新的Mesh
						GameObject[] finishedModel = CreateChar.CreateGameObject(m_meshPrefab, m_meshTorso, transform.position, transform.rotation);
						
						// The freshly combined model parts are attached under this actor.
						foreach (GameObject clone in finishedModel)
						{
							clone.transform.parent = transform;
						}
					}
					break;
                case EquipEnum.Trinket:
                    // As with the weapon, the old trinket skill is destroyed before the new one is
                    // looked up.
                    if (m_trinketSkill)
                    {
                        m_trinketSkill.Destroy();
                        m_trinketSkill = null;
                    }

                    Trinket trinket = m_equipObjectList[(int)eEnum].GetComponent<Trinket>();
                    if (trinket)
                    {
                        if (trinket.m_passiveSkill)
                        {
                            GameObject perfabSkill = (GameObject)Instantiate(trinket.m_passiveSkill);
                            if (perfabSkill)
                            {
                                Skill skill = perfabSkill.GetComponent(typeof(Skill)) as Skill;
                                if (skill)
                                {
                                    perfabSkill.transform.parent = transform;
                                    skill.SetUser(gameObject);
                                    m_trinketSkill = skill;
                                }
                                else
                                    Destroy(perfabSkill);
                            }
                        }

                        if (isNeedChangeData && (int)m_characterType < (int)Global.CharIndex.Domo_Poison)
                            DataCache.CurrentPlayerInfo.SetTrinketStatus(m_characterType, m_equipObjectList[(int)eEnum].name.Replace("(Clone)", string.Empty), PlayerInfo.EquipmentStatus.Equipped);
                    }
                    break;
			}
		}
	}

	/// <summary>
	/// Looks up the bone that weapons or projectiles come from and caches it. The cache test is for
	/// null, so a type without a path, or a path that is not found, repeats the search on every
	/// call.
	/// </summary>
	public Transform GetWeaponTransfrom()
	{
		if(m_weaponTransform == null){
			Transform weaponTransform = null;
			switch (this.m_characterType)
			{
	            case Global.CharIndex.Gunner:
                    weaponTransform = Global.GetTransform(this.transform, "bone_girl/bone_girl Pelvis/bone_girl Spine/bone_girl Spine1/bone_girl Neck/bone_girl R Clavicle/bone_girl R UpperArm/bone_girl R Forearm/bone_girl R Hand");
	                break;
	            case Global.CharIndex.Medic:
                    weaponTransform = Global.GetTransform(this.transform, "bone_doctor/bone_doctor Pelvis/bone_doctor Spine/bone_doctor Spine1/bone_doctor Spine2/bone_doctor Neck/bone_doctor R Clavicle/bone_doctor R UpperArm/bone_doctor R Forearm");
	                break;
	            case Global.CharIndex.Warrior:
                    weaponTransform = Global.GetTransform(this.transform, "bone/bone Pelvis/bone Spine/bone Spine1/bone Neck/bone R Clavicle/bone R UpperArm/bone R Forearm");
	                break;
                case Global.CharIndex.Explode:
                    weaponTransform = Global.GetTransform(this.transform, "bone_explode/bone_explode Pelvis/bone_explode Spine/bone_explode Spine1/weapon");
                    break;
	            case Global.CharIndex.Domo_Poison:
					weaponTransform = Global.GetTransform(this.transform, "bone_Domo/bone_Domo Pelvis/bone_Domo Spine/bone_Domo Neck/bone_Domo Head/projectile");
					break;
				case Global.CharIndex.Alien_Cannon:
					weaponTransform = Global.GetTransform(this.transform, "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Cannon_Projectile");
					break;				
				case Global.CharIndex.Alien_Gun:
					weaponTransform = Global.GetTransform(this.transform, "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/Gun_Projectile");
					break;				
				case Global.CharIndex.LaserLauncher:
				case Global.CharIndex.BlackHoleLauncher:
				case Global.CharIndex.LaserLauncherBoss:
					weaponTransform = Global.GetTransform(this.transform, "bone_body/projectile");
					break;
				case Global.CharIndex.RocketLauncherBoss:
					weaponTransform = Global.GetTransform(this.transform, "bone_body/gun/projectile");
					break;
                case Global.CharIndex.Buff_Attack:
                case Global.CharIndex.Buff_Defence:
                case Global.CharIndex.Buff_Heal:
                case Global.CharIndex.Buff_Seal:
                    weaponTransform = Global.GetTransform(this.transform, "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand");
					break;				
				case Global.CharIndex.Giant_Slam:
				case Global.CharIndex.Giant_Spin:
					weaponTransform = Global.GetTransform(this.transform, "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand");
					break;
				case Global.CharIndex.BadRobot:
					weaponTransform = this.transform;
					break;
				case Global.CharIndex.Plant_Paralysis:
					weaponTransform = Global.GetTransform(this.transform, "Bone009/Bone010/Bone011/Bone012/Bone013/Projectile");
					break;
				default:
					break;
			}
			m_weaponTransform=weaponTransform;
			return weaponTransform;
		}
		return m_weaponTransform;
	}
	
	/// <summary>
	/// While the game is paused nothing here advances, including cooldowns, immortality and the
	/// fade.
	/// </summary>
	void Update()
	{
        if (LevelInfo.GAME_PAUSE)
            return;
		UpdateAttackCoolDown();
		
		CheckAttackRadius();
        
        UpdateImmortal();
        
        UpdateAfterDeathAnim();
	}
	
    void LateUpdate()
    {
        if (!IsDead())
        {
            DrawHp();
        }
    }

	/// <summary>
	/// After the death animation ends, only types from Domo_Poison up move on to FadeOut. Player
	/// types stay in Die.
	/// </summary>
	void UpdateAfterDeathAnim()
	{
		if (ActorState == State.Die && !AnimationManager.IsPlaying(transform, Global.Animation_Die))
		{
            if ((int)m_characterType >= (int)Global.CharIndex.Domo_Poison)
				ActorState = State.FadeOut;
		}
	
		if (ActorState == State.FadeOut)
		{
		    // When the timer runs out the actor is destroyed and the fade returns at once.
		    m_fadeOutTimer -= Time.deltaTime;
		    if (m_fadeOutTimer <= 0)
		    {
		        DestroyActor();
		    	return;
		    }
		    // With a 2-second fade and 0.5 seconds left, alpha is 0.25.
		    float alpha = m_fadeOutTimer / m_fadeOutTime;
    
		    foreach (SkinnedMeshRenderer render in GetComponentsInChildren<SkinnedMeshRenderer>())
		    {
				if (render == null)
					continue;
				
                if (render.renderer.material.HasProperty("_Color"))
                {
                    Color color = render.renderer.material.GetColor("_Color");
                    // Alpha is only ever lowered, so parts that are already more transparent keep
                    // their own alpha.
                    if (alpha < color.a)
                        render.renderer.material.SetColor("_Color", new Color(color.r, color.g, color.b, alpha));
                }
                if (render.renderer.material.HasProperty("_TintColor"))
                {
                    Color color = render.renderer.material.GetColor("_TintColor");
                    if (alpha < color.a)
                        render.renderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, alpha));
                }
		    }
		    foreach (MeshRenderer render in GetComponentsInChildren<MeshRenderer>())
		    {
                if (render.renderer.material.HasProperty("_Color"))
                {
                    Color color = render.renderer.material.GetColor("_Color");
                    if (alpha < color.a)
				        render.renderer.material.SetColor("_Color", new Color(color.r, color.g, color.b, alpha));
                }
                if (render.renderer.material.HasProperty("_TintColor"))
                {
                    Color color = render.renderer.material.GetColor("_TintColor");
                    if (alpha < color.a)
                        render.renderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, alpha));
                }
		    }
		}
	} 
	
	public void playMoveSound()
	{
		PlaySound(m_moveAudio);
	}
	
	public Equipment GetEquip(EquipEnum eEnum)
	{
		return m_equipList[(int)eEnum];
	}
	
	public GameObject GetEquipObject(EquipEnum eEnum)
	{
		return m_equipObjectList[(int)eEnum];
	}
	
	/// <summary>
	/// Returns the global maximum number of equipped skills, not how many are loaded.
	/// </summary>
	public static int GetSkillSize()
	{
		return Global.MAX_EQUIPPED_SKILL;
	}
	
	/// <summary>
	/// The flag is not read. The count covers loaded skills only, without the weapon and trinket
	/// skills.
	/// </summary>
	public int GetSkillNum(bool includeweaponskill)
	{
        return m_skillList.Count;
	}
	
	public Skill GetSkill(int index)
	{
		if(index >= 0 && index < m_skillList.Count)
		{
		    return m_skillList[index];
		}
        return null;
	}
	
	/// <summary>
	/// The slot may be null when no buff is in it.
	/// </summary>
	public Buff GetBuff(int index)
	{
		if(index >= 0 && index < BUFF_MAX_NUM)
		{
		    return m_buffList[index];
		}
        return null;
	}
	
	/// <summary>
	/// Rebuilds m_skillList from the player's equipped skill indexes. Without player info, or
	/// without an equipped list, the current skills are kept.
	/// </summary>
	public void LoadSkills()
	{
		if (DataCache.CurrentPlayerInfo != null)
		{
			List<short> equippedSkill = DataCache.CurrentPlayerInfo.GetEquippedSkill(m_characterType);
		    if(equippedSkill != null)
		    {
		    	List<String> skillNameList = new List<String>();
				foreach(short index in equippedSkill)
				{
                    skillNameList.Add(DataCache.GetPerfabStrFromIndex(index));
				}
				
				for (int i = 0; i < m_skillList.Count; i++)
				{
                    m_skillList[i].Destroy();
				}
				m_skillList.Clear();
				// load equipped skill 
				for (int id = skillNameList.Count-1; id >= 0; id--)
		    	{
		    		// Goes backwards through the list, so equipped skills [a, b, c] load as [c, b,
		    		// a]. A prefab that is missing or has no Skill component is skipped, which can
		    		// make the list shorter.
		    		GameObject perfab = (GameObject)Resources.Load("Skill/" + skillNameList[id], typeof(GameObject));
                    if (perfab)
                    {
                        GameObject perfabSkill = (GameObject)Instantiate(perfab);
                        if (perfabSkill)
                        {
                            Skill skill = perfabSkill.GetComponent(typeof(Skill)) as Skill;
                            if (skill)
                            {
                                perfabSkill.transform.parent = (this.gameObject.transform);
                                skill.SetUser(this.gameObject);

                                m_skillList.Add(skill);
                            }
                            else
                                Destroy(perfabSkill);
                        }
                    }
		    	}
		    }	
		}
	}
	
	/// <summary>
	/// Only updates saved player data. A skill that is already equipped counts as success, and the
	/// loaded skills change only after LoadSkills runs again.
	/// </summary>
	public bool AddSkill(String name)
	{
		bool isSuccess = true;
		if (DataCache.CurrentPlayerInfo.IsEquippedSkill(m_characterType, name) == false)
		{
			isSuccess=DataCache.CurrentPlayerInfo.AddEquippedSkill(m_characterType, name);
		}
		return isSuccess;
	}
	
	public void DelSkill(String name)
	{
        DataCache.CurrentPlayerInfo.DelEquippedSkill(m_characterType, name);
    }
	
	/// <summary>
	/// Removes every buff whose sender has the same instance ID and frees its slot.
	/// </summary>
	public void DelSomeBodySendBuff(GameObject sender)
	{
		if(sender){
			for(int i=0; i< m_buffList.Length; ++i)
			{
				if(m_buffList[i] != null && m_buffList[i].GetSender().GetInstanceID() == sender.GetInstanceID())
				{
					m_buffList[i].Destroy();
					m_buffList[i] = null;
				}
			}
		}
	}
	
	/// <summary>
	/// The buff is instantiated and parented under accepter but stored in this actor's slots. Three
	/// rules are checked in order: replace a buff with the same name, then upgrade within the same
	/// buff family, then fill a free slot. If all slots are full, the oldest buff is evicted.
	/// </summary>
	public Buff AddBuff(GameObject buffPrefab, GameObject sender, GameObject accepter)
	{	
		GameObject perfabBuff = (GameObject)Instantiate(buffPrefab);
        if (perfabBuff)
        {
            perfabBuff.transform.parent = accepter.transform;

            Buff _buff = perfabBuff.GetComponent<Buff>();

            if (_buff)
            {
                for (int i = 0; i < m_buffList.Length; i++)
                {
                    if (m_buffList[i] != null)
                    {
                        // Same prefab name: if the new buff wants replacing it takes over the
                        // slot, otherwise the new copy is destroyed. Either way the buff now in
                        // that slot is returned.
                        if (m_buffList[i].gameObject.name.Replace("(Clone)",string.Empty) == _buff.gameObject.name.Replace("(Clone)",string.Empty))
                        {
                            if (_buff.m_IsNeedToReplace)
                            {
                                m_buffList[i].Destroy();
                                m_buffList[i] = _buff;
                                m_buffList[i].InitBuff(sender, accepter);
                            }
                            else
                            {
                                Destroy(perfabBuff);
                            }

                            return m_buffList[i];
                        }
                        else if (m_buffList[i].m_buffType != null && m_buffList[i].m_buffType != string.Empty && _buff.m_buffType != null && _buff.m_buffType != string.Empty)
                        {
                            // m_buffType is split as family_level. A new "Atk_3" replaces an
                            // "Atk_2" of the same family, while a new "Atk_1" is destroyed and
                            // null is returned.
                            string[] list = m_buffList[i].m_buffType.Split('_');
                            string[] newList = _buff.m_buffType.Split('_');
                            if (newList[0] == list[0])
                            {
                                if (int.Parse(newList[1]) >= int.Parse(list[1]))
                                {
                                    if (_buff.m_IsNeedToReplace)
                                    {
                                        m_buffList[i].Destroy();
                                        m_buffList[i] = _buff;
                                        m_buffList[i].InitBuff(sender, accepter);
                                    }
                                    else
                                    {
                                        Destroy(perfabBuff);
                                    }
                                    return m_buffList[i];
                                }
                                Destroy(perfabBuff);
                                return null;
                            }
                        }
                    }
                }
                //新的加進list
                for (int id = 0; id < m_buffList.Length; id++)
                {
                    // If no rule matched, the first empty slot in index order is used.
                    if (m_buffList[id] == null)
                    {
                        m_buffList[id] = _buff;
                        m_buffList[id].InitBuff(sender, accepter);
                        return m_buffList[id];
                    }
                }
                
                //永遠保留最後m_buffList.Length個Buff
                int m = 0;
                // Finds the buff with the earliest send time. The strict comparison keeps the
                // lowest index on ties, so send times [5, 3, 3, ...] evict slot 1.
                for (int i = 0; i < m_buffList.Length-1; i++)
                {
                    if (m_buffList[m].GetSendTime() > m_buffList[i + 1].GetSendTime())
                        m = i + 1;
                }

                if (m >= 0 && m < m_buffList.Length)
                {
                    m_buffList[m].Destroy();
                    m_buffList[m] = _buff;
                    m_buffList[m].InitBuff(sender, accepter);
                    return m_buffList[m];
                }
            }
        }

		return null;
	}
    
    /// <summary>
    /// Calls Destroy on each buff flagged as a debuff. The array entry itself is not set to null
    /// here.
    /// </summary>
    public void DelAllDeBuff()
    {
        for (int i = 0; i < m_buffList.Length; i++)
        {
            if (m_buffList[i] != null && m_buffList[i].m_IsDebuff)
            {
                m_buffList[i].Destroy();
            }
        }
    }
	
	public bool UseSkill(int index)
	{
		bool isUseSuccess = false;
        // An out-of-range index returns false and uses no skill.
        if (index >= 0 && index < this.GetSkillNum(true))
		{
			Skill skill = this.GetSkill(index);
			if (skill && skill.UseSkill(gameObject))
				isUseSuccess = true;
		}
		
		return isUseSuccess;
	}

	public bool UseSkill(string UI_NAME)
	{
		bool isUseSuccess = false;
		// Every skill with a matching UI_NAME is tried, not just the first. A successful use while
		// a drawn path exists writes Stay straight to AIFollow, with no animation change.
		for (int i=0;i<this.GetSkillNum(true);i++)
		{
			Skill skill = this.GetSkill(i);

			if (skill)
			{
				if (skill.UI_NAME == UI_NAME && skill.UseSkill(gameObject)==true)
				{
					isUseSuccess=true;
					if(IsHaveSelectPoint())
					{
						AIFollow aIFollow=GetComponent<AIFollow>();
						aIFollow.command = AIFollow.Command.Stay;
					}
				}
			}
		}
		return isUseSuccess;
	}
	
	public Buff BuffCare(Buff.BuffCareEnum careEnum, ref GameObject go, ref float[] param)
	{
		// Returns the first buff, in slot order, that handles the care type. go and param carry
		// results back to the caller.
		foreach(Buff buff in m_buffList)
		{
			if (buff)
			{
				if (buff.BuffCare(careEnum, ref go, ref param) == true)
					return buff;
			}
		}
		return null;
	}
	
	public void PlayHurtEffect(Vector3 position)
	{
		Enemy enemy=this.GetComponent<Enemy>();
		float t = Time.time - m_HurtTime;
		// Only enemies with a hurt effect show it, at most once per second.
		if (enemy && enemy.m_hurtEffect && t > 1)
        {
            Instantiate(enemy.m_hurtEffect, position, Quaternion.identity);
            m_HurtTime = Time.time;
        }
        else
        {
        }
	}
	
	public void SetAttacker(GameObject attacker)
	{
        // A vanished enemy keeps its current attacker.
        if (IsVanishing())
            return;
		Enemy myenemy = this.gameObject.GetComponent<Enemy>();
		if (myenemy)
		{
			myenemy.Attacker = attacker;
		}
	}
	
	public void PorcessCombos()
	{
        // An enemy hit by a character adds to the combo count. A hit on any non-enemy saves and
        // then resets the combos.
        if (this.gameObject.tag == Global.ENEMY_TAG)
        {
            Enemy myenemy = this.gameObject.GetComponent<Enemy>();
            if (myenemy != null && myenemy.Attacker != null)
            {
				if(myenemy.Attacker.tag==Global.CHARACTER_TAG)
					LevelInfo.AddCombos();
            }
        }
        else
        {
            LevelInfo.SaveCombos();
            LevelInfo.ClearCombos();
        }
	}
    
    public void PlayDieSound()
    {
        if ((int)m_characterType < (int)Global.CharIndex.Domo_Poison)
        {
            PlaySound(m_dieAudio);
        }
        else if (UIGameManager.Active)
        {
            UIGameManager.Active.PlaySfx(m_dieAudio);
        }
    }

	/// <summary>
	/// Damage is ignored while the actor is vanishing, immortal or dead. Combos are counted before
	/// the damage is worked out, and a CharacterAi that survives a hit gets m_immortalTime seconds
	/// of immunity.
	/// </summary>
	public void OnApplyDamage(float damage)
	{
        if (IsVanishing())
            return;
        if (m_immortalTimer > 0)
            return;
        if (IsDead())
            return;
        PorcessCombos();
		damage = OnApplyDamageSub(damage);
        if (Hitpoint <= 0)
        {
            bca.Die();
            PlayDieSound();
        }
        else if (damage > 0)
        {
            PlaySound(m_hurtAudio);
            if (bca is CharacterAi)
            {
                ShortImmortal(m_immortalTime);
                if (TutorialManager.Active)
                {
                    TutorialManager.Active.StartTutorial(TutorialManager.TutorialIndex.Tutorial_Attacked);
                }
            }
        }
	}
    
    /// <summary>
    /// Same HP and death handling, but with no combo count, hurt sound or immunity window.
    /// </summary>
    public void OnApplySilenceDamage(float damage)
    {
        if (IsVanishing())
            return;
        if (m_immortalTimer > 0)
            return;
        if (IsDead())
            return;
        OnApplyDamageSub(damage);
        if (Hitpoint <= 0)
        {
            bca.Die();
            PlayDieSound();
        }
    }
    
    /// <summary>
    /// Damage is worked out in order: a CANOT_DAMAGE buff cancels everything, then a percent
    /// reduction, the AI's multiplier and flat defence, floored at 0, then an absorb buff. For 100
    /// damage, a 0.2 reduction, a multiplier of 1 and 30 defence, 50 is taken from HP.
    /// </summary>
    float OnApplyDamageSub(float damage)
    {
        GameObject go = null;
		float[] param = new float[Global.CARE_PARAM_NUM];
        Buff buff = BuffCare(Buff.BuffCareEnum.CANOT_DAMAGE, ref go, ref param);
        
        if (buff)
        {
            return 0;
		}

        buff = BuffCare(Buff.BuffCareEnum.REDUCE_DAMAGE_PERCENT, ref go, ref param);
        if (buff)
        {
            // param[0] here is the fraction written by the reduction buff. A value of 0.2 turns
            // 100 into 80.
            damage -= param[0]*damage;
        }
        // Without an AI component, HP is left untouched and 0 is returned.
        if (bca == null)
            return 0;
        damage *= bca.DamageAdjust();

		if((int)this.m_characterType >= 0 && (int)this.m_characterType < (int)Global.CharIndex.CharNum)
		{
			if(UIGameManager.Active)
				UIGameManager.Active.CharacterHurt(this.m_characterType);
		}

		// Defence is the full effective attribute and is subtracted as a flat amount.
		damage -= GetActorAttr(AttributeEnum.DEFENCE);
		if (damage < 0)
        {
			damage = 0;
        }
        // The absorb buff receives the damage after defence in param[0] and may write a smaller
        // amount back.
        param[0] = damage;
        buff = BuffCare(Buff.BuffCareEnum.ABSORB_DAMAGE, ref go, ref param);
        if (buff)
        {
            damage = param[0];
        }

        // HP may go below zero. The callers treat zero or below as death.
        Hitpoint -= damage;
        return damage;
    }
	
    /// <summary>
    /// Renderers start out visible, and UpdateImmortal then blinks them.
    /// </summary>
    public void ShortImmortal(float time)
    {
        m_immortalTimer = time;
        foreach (Renderer r in ((CharacterAi)bca).Renderers)
        {
            if (r)
            {
                r.enabled = true;
            }
        }
    }

    /// <summary>
    /// Ends immunity at once and makes sure the actor and its HP bar are left visible.
    /// </summary>
    public void CancelImmortal()
    {
        m_immortalTimer = 0;
        m_hideHpBar = false;
        foreach (Renderer r in ((CharacterAi)bca).Renderers)
        {
            if (r)
            {
                r.enabled = true;
            }
        }
    }
    
    public bool isImmortal()
    {
        return m_immortalTimer > 0;
    }
    
    public bool IsHidingHpBar()
    {
        return m_hideHpBar;
    }
    
    void UpdateImmortal()
    {
        // An infinite timer is never counted down, so that immunity only ends through
        // CancelImmortal.
        if (m_immortalTimer > 0 && m_immortalTimer != float.PositiveInfinity)
        {
            m_immortalTimer -= Time.deltaTime;
            if (m_immortalTimer <= 0)
            {
                CancelImmortal();
            }
            else if ((int)(m_immortalTimer * 10) % 4 < 2)
            {
                // Blinks on a 0.4-second cycle. At 1.25 seconds left, (int)(12.5) % 4 = 0, so the
                // actor is hidden. At 1.45 seconds, 14 % 4 = 2, so it is shown.
                m_hideHpBar = true;
                foreach (Renderer r in ((CharacterAi)bca).Renderers)
                {
                    if (r)
                    {
                        r.enabled = false;
                    }
                }
            }
            else
            {
                m_hideHpBar = false;
                foreach (Renderer r in ((CharacterAi)bca).Renderers)
                {
                    if (r)
                    {
                        r.enabled = true;
                    }
                }
            }
        }
    }

	/// <summary>
	/// Position and countdown used by CheckSamePos to notice a unit that is stuck.
	/// </summary>
	private UnityEngine.Vector3 m_lastCheckPos = Vector3.zero;
	private int checkCount = 3;
	/// <summary>
	/// Equipment, skills, buffs and the AI are each given their own Destroy before the GameObject
	/// goes.
	/// </summary>
	public void DestroyActor()
	{
        foreach (Equipment equipment in m_equipList)
        {
            if (equipment)
                equipment.Destroy();
        }
        foreach(Skill skill in m_skillList)
        {
            if (skill)
                skill.Destroy();
        }
        foreach (Buff buff in m_buffList)
        {
            if (buff)
                buff.Destroy();
        }
        if (bca)
            bca.Destroy();
        Destroy(gameObject);
	}
	
	/// <summary>
	/// A negative heal is treated as 0, and the result is capped at the effective maximum HP.
	/// </summary>
	public void OnApplyHeal(float heal)
	{
        if (IsDead())
            return;
		if (heal < 0)
		{
			heal = 0;
		}
		Hitpoint += heal;
		if (Hitpoint > GetActorAttr(AttributeEnum.MaxHP))
		{
			Hitpoint = GetActorAttr(AttributeEnum.MaxHP);
		}
	}

	public void DrawHp()
	{
	}
	
	public void SetAttackCoolDown()
	{
		SetAttackCoolDown(this.GetActorAttr(AttributeEnum.ATTACK_TAB));
	}
	
	public void SetAttackCoolDown(float cd)
	{
		m_curAttackInterval = cd;
	}
	
	public bool IsAttackCoolDown()
	{
		return m_curAttackInterval <= 0.0f;
	}
	
	public void ClearAttackCoolDown()
	{
		m_curAttackInterval = 0.0f;
	}
	
	/// <summary>
	/// Sets a fixed 0.8-second cooldown, whatever the attack interval stat is.
	/// </summary>
	public void PreviewAttackCoolDown()
	{
        m_curAttackInterval = 0.8f;
	}
	
	void UpdateAttackCoolDown()
	{
		// Keeps counting below zero. IsAttackCoolDown only checks for zero or below.
		m_curAttackInterval -= Time.deltaTime;
	}

	/// <summary>
	/// Returns the nearest valid object of the given side within attack radius. Tags other than
	/// character and enemy give null.
	/// </summary>
	public GameObject GetTargetInAttackRadiusTag(String tagName)
	{
        GameObject[] objects;
        if (tagName == Global.CHARACTER_TAG)
        {
            objects = LevelInfo.Active.m_currentCharObjects.ToArray();
        }
        else if (tagName == Global.ENEMY_TAG)
        {
            objects = LevelInfo.Active.m_currentEnemyObjects.ToArray();
        }
        else
            return null;

        List<GameObject> targets = new List<GameObject>();
		foreach(GameObject obj in objects)
		{
			if(obj && Global.IsValidObject(obj) && IsInAttackRadius(obj))
            {
				targets.Add(obj);
            }
		}
        GameObject target = null;
        if (targets.Count > 0)
        {
            target = targets[0];
            if (targets.Count > 1)
            {
                for (int i = 1; i < targets.Count; i++)
                {
		            // A candidate replaces the best so far only when it is strictly closer, so
		            // ties keep the earlier entry.
		            float distanceF = Vector3.Distance(transform.position, target.transform.position);
		            float distanceL = Vector3.Distance(transform.position, targets[i].transform.position);
					if(distanceF > distanceL)
						target = targets[i];
                }
            }
        }
		return target;
	}
	
	public void PlaySound(AudioClip sound)
	{
		AudioManager.PlaySfx (m_audioSource, sound);
	}

	public void PlaySound(AudioClip sound, float volume)
	{
		AudioManager.PlaySfx(m_audioSource, sound, volume);
    }
    
    /// <summary>
    /// Turns toward the target on the horizontal plane. It returns the dot product of the facing
    /// and the direction to the target, where 1 means facing it and -1 means facing away.
    /// </summary>
    public float MoveToward(GameObject target)
    {
        if (target)
		{
            // Targeting itself counts as already facing. A null target returns 0.
            if (target.GetInstanceID() == this.gameObject.GetInstanceID())
                return 1;
            Vector3 toDir = target.transform.position - transform.position;
            toDir.y = 0;
            toDir = toDir.normalized;
            Vector3 frontDir = transform.TransformDirection(Vector3.forward);
            float p = Vector3.Dot(frontDir, toDir);
            if (p < 1)
            {
                transform.rotation = Quaternion.Slerp( transform.rotation, Quaternion.LookRotation(toDir), GetActorAttr(AttributeEnum.ROTAT_SPEED) * Time.deltaTime);
                // Pitch and roll are zeroed after the slerp so the actor stays upright.
                transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
                
                frontDir = transform.TransformDirection(Vector3.forward);
                p = Vector3.Dot(frontDir, toDir);
            }
			return p;
		}
        return 0;
    }

	/// <summary>
	/// Only enemies refresh this cache, and only every fifth frame. IsInAttackRadius for an enemy
	/// can therefore be up to four frames behind.
	/// </summary>
	void CheckAttackRadius()
	{
        if (this.gameObject.tag == Global.ENEMY_TAG && LevelInfo.Active && Time.frameCount % 5 == 0)
        {
            foreach (GameObject target in LevelInfo.Active.m_currentCharObjects.ToArray())
            {
                if (InAttackRadius(target))
                {
                    if (!m_objectInAttackRadius.Contains(target))
                    {
                        m_objectInAttackRadius.Add(target);
                    }
                }
                else
                {
                    if (m_objectInAttackRadius.Contains(target))
                    {
                        m_objectInAttackRadius.Remove(target);
                    }
                }
            }
        }
	}
	
    List<GameObject> m_objectInAttackRadius = new List<GameObject>();
	/// <summary>
	/// Enemies read the cache, while characters measure every time.
	/// </summary>
	public bool IsInAttackRadius(GameObject target)
	{
		if (this.gameObject.tag == Global.ENEMY_TAG)
        {
            return m_objectInAttackRadius.Contains(target);
        }
        else
        {
            return InAttackRadius(target);
        }
	} 
    
	/// <summary>
	/// Measures from this actor's capsule centre, or from its position when there is no capsule, to
	/// the closest point on the target's collider. Targets without a collider are never in range.
	/// </summary>
	public bool InAttackRadius(GameObject target)
	{
		if(target && target.GetComponent<Collider>()){
			float radius = 0;
	       	CapsuleCollider capsule = GetComponent<CapsuleCollider>();
            Vector3 center;
            if(capsule)
            {
                radius = capsule.radius;
                center = capsule.bounds.center;
            }
			else
			{
				center = transform.position;
			}
	        Vector3 closestPoint = Global.GetClosestPoint(center, target);
	        float distance = Vector3.Distance(closestPoint, center);
	        // The capsule radius is added to the reach. An attack radius of 2 and a capsule radius
	        // of 0.5 reach anything within 2.5.
	        if (distance < this.GetActorAttr(AttributeEnum.ATTACK_RADIUS) + radius)
	        {
	           return true; 
	        }
			
		}
        return false;
    }
	
    /// <summary>
    /// Counts checks in which a walking unit moved less than 0.5. After four in a row (3 down to
    /// -1) the unit is stopped and the count resets, and any real movement resets it too.
    /// </summary>
    void CheckSamePos()
    {
        if (Vector3.Distance(m_lastCheckPos, gameObject.transform.position) < 0.5)
        {
            if (MoveState() == AIFollow.Command.Walk)
            {
                checkCount--;
                if (checkCount < 0)
                {
                    SetActorStop(true);
                    checkCount = 3;
                }
            }
        }
        else
        {
            checkCount = 3;
        }
        m_lastCheckPos = gameObject.transform.position;
    }

	public bool IsInRelive()
	{
		return m_acotrInReLive;
	}
	
	public void SetColliderStop()
	{
		if (m_AiFollow)
		{   
			m_AiFollow.Stop();
		}
	}

	/// <summary>
	/// Both entering and staying in contact lead to AvoidProcess. The m_IsAvoidCharacter flag
	/// limits it to one detour per avoid time.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		AvoidProcess(collision);
	}

	void OnCollisionExit(Collision collision)
	{
	}
	
	private void OnCollisionStay(Collision collision)
	{
		AvoidProcess(collision);
	}
	
	void InitAAvoid()
	{
	}
		
	/// <summary>
	/// Only enemies steer around contacts, and only when touching enemies, walls or characters. A
	/// detour is chosen only if the blocking case applies and this unit is still moving.
	/// </summary>
	void AvoidProcess(Collision collision)
	{
		if(this.gameObject.tag == Global.ENEMY_TAG)
		{
            if (collision.gameObject.tag == Global.ENEMY_TAG || collision.gameObject.tag == Global.WALL_TAG || collision.gameObject.tag == Global.CHARACTER_TAG)
			{
                if (!m_IsAvoidCharacter)
				{
					bool bothStopToPoint = false;
					CapsuleCollider capsuleCollider = this.gameObject.GetComponent<CapsuleCollider>();
					
					// Something with a rigidbody blocks only when it is a stopped Actor. Other
					// contacts block when this unit is near its own target.
					if(collision.rigidbody)
					{
						Actor otherActor=collision.gameObject.GetComponent(typeof(Actor)) as Actor;
						if(otherActor && otherActor.IsActorMoveStop())
							bothStopToPoint = true;
					}else
					{
						
						float distanceToTarget=Vector3.Distance(this.TargetMovePosition,this.gameObject.transform.position);
			 			float distanceRatio=0.0f;
						
						if(capsuleCollider)
						{
							
							// Measures the distance to the target in body widths. 3 units with a
							// 0.5 radius gives 3, which is under 5 and counts as blocking. Without
							// a capsule the ratio stays 0 and always counts.
							distanceRatio=distanceToTarget/(capsuleCollider.radius*2);
						}
						
						if(distanceRatio<5.0f)
							bothStopToPoint = true;
					}
                    
                    // A count of 2 gives a 65-degree turn and a 0.7-second detour.
                    float avoidAngle = m_avoidCount * 10+AvoidAngleMin;
                    avoidAngle = Mathf.Clamp(avoidAngle, AvoidAngleMin, AvoidAngleMax);
                    float avoidAngleTime = m_avoidCount * 0.1f + AvoidTimeMin;
                    avoidAngleTime = Mathf.Clamp(avoidAngleTime, AvoidTimeMin, AvoidTimeMax);
					if (bothStopToPoint && IsActorMoveStop() == false)
					{
                        m_avoidCount++;
                        // The count cycles through 0 to 5, so the detour grows a little with each
                        // collision in a row and then starts small again.
                        if (m_avoidCount > 5)
                        {
                            m_avoidCount = 0;
                        }
						var distContact = this.TargetMovePosition - this.gameObject.transform.position;
						// The vector to the target is rotated about the vertical axis by minus and
						// plus the angle, giving the left and right detour directions.
						var leftAvoidWay = Quaternion.Euler(0, -avoidAngle, 0) * distContact;
						var rightAvoidWay = Quaternion.Euler(0, avoidAngle, 0) * distContact;
						var leftDetect = this.gameObject.transform.position + leftAvoidWay;
						var rightDetect = this.gameObject.transform.position + rightAvoidWay;	
						// This side is used when there is no capsule to probe with.
						if(IsLastAvoidIsLeft)
						{
							AvoidCharacterPos = leftDetect;
						}
						else
						{
							AvoidCharacterPos = rightDetect;
						}
						if(capsuleCollider)
						{
							// Each side is probed with a capsule of this unit's size, three radii
							// away, against the enemy, wall and character layers.
							Vector3 detectLPos = this.gameObject.transform.position + leftAvoidWay.normalized * capsuleCollider.radius * 3;
							Vector3 detectLTop =  detectLPos + new Vector3(0, capsuleCollider.height, 0);
							
							Vector3 detectRPos = this.gameObject.transform.position + rightAvoidWay.normalized * capsuleCollider.radius * 3;
							Vector3 detectRTop =  detectRPos + new Vector3(0, capsuleCollider.height, 0);
							
							int enemyLayerMask = 1 << LayerMask.NameToLayer(Global.Enemy_Layer);
							int wallLayerMask = 1 << LayerMask.NameToLayer(Global.Wall_Layer);
							int charLayerMask = 1 << LayerMask.NameToLayer(Global.Char_Layer);
							bool leftIsEche = Physics.CheckCapsule( detectLPos, detectLTop , capsuleCollider.radius, enemyLayerMask | wallLayerMask|charLayerMask);
							m_debugPos = detectLPos;	
							bool rightIsEche =  Physics.CheckCapsule( detectRPos, detectRTop , capsuleCollider.radius, enemyLayerMask | wallLayerMask|charLayerMask);
							m_debugPos1 = detectRPos;
							
							// A free left side always wins, and a free right side is next.
							if(leftIsEche == false)
							{
								AvoidCharacterPos = leftDetect;
								IsLastAvoidIsLeft=true;
							}
							else if(leftIsEche == true && rightIsEche == false)
							{
								AvoidCharacterPos = rightDetect;
								IsLastAvoidIsLeft=false;
							}
							else if(leftIsEche == true && rightIsEche == true || leftIsEche == false && rightIsEche == false)
							{
								// With both sides blocked, the last side is kept so the unit does
								// not swing back and forth.
								if(IsLastAvoidIsLeft)
								{
									AvoidCharacterPos = leftDetect;
									IsLastAvoidIsLeft=true;
								}
								else
								{
									AvoidCharacterPos = rightDetect;
									IsLastAvoidIsLeft=false;
								}
								
							}
							
						}
						
						IsAvoidCharacter = true;
						// Clears the avoid flag after the avoid time, so the next collision can
						// choose a new detour.
						StartCoroutine(countAvoidTime(avoidAngleTime));
					}
				}
            }
        }
	}

  private IEnumerator countAvoidTime(float time)
  {
  	yield return new WaitForSeconds(time);
  	
	IsAvoidCharacter = false;
  }
        
	#region LineRender
	/// <summary>
	/// Must run before any drawing. It creates the point list and adds a LineRenderer in world
	/// space.
	/// </summary>
	public void InitSelectPointList()
	{
		m_selectPointList = new List<Vector3>();
		
		m_lineRenderer = this.gameObject.AddComponent<LineRenderer>();

		if (m_lineRenderer)
		{			
            m_lineRenderer.SetWidth(SelectLineWidth, SelectLineWidth);

            m_lineRenderer.material = new Material(Shader.Find("Particles/Additive"));

            m_lineRenderer.SetColors(LineRednerShowColor, LineRednerShowColor);
            m_lineRenderer.SetVertexCount(0);
            m_lineRenderer.useWorldSpace = true;
        }
	}    
    
	public bool m_isUserDragMove = true;
    bool m_isUserTempDragMove = true;
    /// <summary>
    /// Drag movement needs both the permanent setting and the temporary switch.
    /// </summary>
    public bool IsUserDragMove()
    {
        if (m_isUserTempDragMove&&m_isUserDragMove)
        {
            return true;
        }
        return false;
    }

    public void SetTempDragMove(bool value)
    {
        m_isUserTempDragMove = value;
    }

	public void ClearSelectPointList()
	{
		if (m_selectPointList != null)
		{
			m_selectPointList.Clear();
			RefeshLineRender();
		}
	}
	
	/// <summary>
	/// Nothing is added without a capsule, before InitSelectPointList, once the list is full, or
	/// while adding is turned off.
	/// </summary>
	public void AddNewSelectPointList(Vector3 newPos)
	{
		CapsuleCollider capsulecollider = this.gameObject.GetComponent<CapsuleCollider>();
		if(capsulecollider  == null)
			return;
		if (m_selectPointList != null && m_selectPointList.Count < Global.SELECT_POINT_ARRAY_MAX_SIZE && GetCanAddNewPoint())
		{
			Vector3 newPosLastPos = GetLastSelectPointList();
			// When the list is empty the last point is INVALID_POS, which is far away, so the
			// first drag always gets past this check.
			if (Vector3.Distance(newPosLastPos, newPos) > Global.DRAG_SELECT_POINT_DISTANCE)
			{
				Vector3 ansPos = GetLastSelectPointList();
				if (ansPos == INVALID_POS)
				{	
					ansPos = transform.position;
				}
				// Starts at the last point, or at the actor, raised or lowered to the new point's
				// height.
				ansPos.y = newPos.y;
				Vector3 d = newPos - ansPos;
				Vector3 dn = d.normalized;
				Vector3 addPos = ansPos;
				float saveY = addPos.y;
				while (true)
				{
					// Steps toward the new point at the drag spacing. With a spacing of 1 and the
					// new point 3 units away, points are added at 1, 2 and 3, and the loop stops
					// at 3.
					addPos = addPos + dn * Global.DRAG_SELECT_POINT_DISTANCE;
					if (m_selectPointList.Count < Global.SELECT_POINT_ARRAY_MAX_SIZE)
					{
						Vector3 backPos = addPos;
						newPosLastPos = GetLastSelectPointList();

						AstarClasses.Int3 dd = AstarPath.ToLocal(addPos);
						AstarClasses.Node node = AstarPath.GetNode(dd);
						// On an unwalkable node it hands over to the A* path from the blocked step
						// to the target, adds that path and stops stepping.
						if (!node.walkable)
						{
							Vector3[] positions = AstarPath.CalculatePaths(addPos, newPos);
							if (positions != null)
							{
								foreach (Vector3 pos in positions)
								{
									Vector3 AutoPos = pos;
									// Path points are set to the starting height so the drawn line
									// stays flat.
									AutoPos.y = saveY;
									m_selectPointList.Add(AutoPos);
								}
							}
							break;
						}
						else
						{
							m_selectPointList.Add(backPos);
						}
					}
					else
					{
						// A full list turns adding off, which also pins the foot marker to the
						// last point.
						SetCanAddNewPoint(false);
						break;
					}
					
					// Stepping stops once a step lands within 0.3 of the dragged position.
					if (Vector3.Distance(addPos, newPos) < 0.3f)
						break;
				}
				RefeshLineRender();
			}
		}
	}
	
	
	/// <summary>
	/// Copies every point into the line's vertices, or clears the line when the list is empty.
	/// </summary>
	void RefeshLineRender()
	{
		if (m_selectPointList != null && m_lineRenderer != null)
		{
			if (m_selectPointList.Count > 0)
			{
				m_lineRenderer.SetVertexCount(m_selectPointList.Count);
				for (int i = 0; i < m_selectPointList.Count; i++)
				{
					m_lineRenderer.SetPosition(i, m_selectPointList[i]);
				}
			}
			else
			{
				m_lineRenderer.SetVertexCount (0);
			}
		}
	}
	
    public bool IsHaveSelectPoint()
    {
        if (m_selectPointList != null && m_selectPointList.Count > 0)
        {
            return true;
        }
        return false;
    }

	/// <summary>
	/// Only the alpha changes. The points stay in place.
	/// </summary>
	public void HideLineRender()
	{
		if (m_lineRenderer != null)
		{
			m_lineRenderer.SetColors(LineRednerHideColor, LineRednerHideColor);
		}
	}
	
	public void  ShowLineRender()
	{
		if (m_lineRenderer != null)
		{
			m_lineRenderer.SetColors(LineRednerShowColor, LineRednerShowColor);
		}
	}
	
	
	
	/// <summary>
	/// Returns INVALID_POS when there is no drawn path.
	/// </summary>
	public Vector3 GetFirstSelectPointList()
	{
		if (m_selectPointList != null && m_selectPointList.Count > 0)
		{
			return m_selectPointList[0];
		}
		return INVALID_POS;
	}
	
	public Vector3 GetLastSelectPointList()
	{
		if (m_selectPointList != null && m_selectPointList.Count > 0)
		{
			return m_selectPointList[m_selectPointList.Count - 1];
		}
		return INVALID_POS;
	}
	
	/// <summary>
	/// Callers remove the first point when it is reached, and the line is redrawn.
	/// </summary>
	public void RemoveFirstSelectPointList()
	{
		if (m_selectPointList != null && m_selectPointList.Count > 0)
		{
			m_selectPointList.RemoveAt(0);
			RefeshLineRender();
		}
	}
	
	//foot point stay owner position
	public void FixFootPoint (GameObject footEffect)
	{
		// Places the foot marker: on the actor, on the held mouse point, or on the last drawn
		// point. When the path is empty it falls back to the actor.
		if (footEffect)
		{	
			switch(m_fbFollowState)
			{
				case FootPointFollowState.CHARACTER :
					footEffect.transform.position = transform.position;
					break;
					
				case FootPointFollowState.MOUSE :
					// The mouse point takes the marker's own height. Letting go of button 0
					// switches to the last drawn point.
					if(GameInput.OnHeld(0))
					{
						m_mbPoint.y = footEffect.transform.position.y;
						footEffect.transform.position =  m_mbPoint;
					}
					else
						m_fbFollowState=FootPointFollowState.SELECT_POINT;
					break;
				case FootPointFollowState.SELECT_POINT :
					if (m_selectPointList !=null&& m_selectPointList.Count>0)
					{
						footEffect.transform.position = GetLastSelectPointList();
					}
					else
					{
						footEffect.transform.position = transform.position;
					}
					break;
					
				default :
					break;
				
			}
		}
	}
	
	//mb is abbreviations for mousePosition
	private Vector3 m_mbPoint = Vector3.zero;
	private bool m_canAddNewPoint = true;
    public enum FootPointFollowState
    {
        MOUSE = 0, CHARACTER, SELECT_POINT
	}
	private FootPointFollowState m_fbFollowState = FootPointFollowState.CHARACTER;
	
	/// <summary>
	/// Ignored unless drag movement is on. MOUSE is refused once the path list is full, and the
	/// mouse position is stored every time.
	/// </summary>
	public void SetFootPointFollowState(FootPointFollowState type,Vector3 mbPos)
	{
		if ( IsUserDragMove())
		{
			switch (type)
			{
				case FootPointFollowState.CHARACTER :
					m_fbFollowState=type;
					break;
				case FootPointFollowState.MOUSE :
					if (m_selectPointList.Count < Global.SELECT_POINT_ARRAY_MAX_SIZE)
						m_fbFollowState=type;
					else
						m_fbFollowState=FootPointFollowState.SELECT_POINT;
					break;
				case FootPointFollowState.SELECT_POINT :
					m_fbFollowState=type;
					break;
			}
			m_mbPoint = mbPos;
		}
	}
	
	/// <summary>
	/// If the user has not chosen a point yet, movement starts toward the first point of the drawn
	/// path.
	/// </summary>
	public void StartDragMove()
	{
		if (IsUserDragMove())
		{
			Vector3 userLastPos=GetUserSelectPoint();
			Vector3 firstPoint = GetFirstSelectPointList();
			if (userLastPos==INVALID_POS && firstPoint != Actor.INVALID_POS)
			{
				SetUserSelectPoint(firstPoint);
			}
		}

	}
	
	/// <summary>
	/// Whatever the value, the foot marker is switched to follow the last drawn point.
	/// </summary>
	public void SetCanAddNewPoint(bool value)
	{
		m_canAddNewPoint = value;
		m_fbFollowState=FootPointFollowState.SELECT_POINT;
	}
	
	public bool GetCanAddNewPoint()
	{
		return m_canAddNewPoint;
	}
	#endregion
	
	/// <summary>
	/// Unity calls these when any camera starts or stops seeing a renderer of this object. The mesh
	/// object is switched on and off to match.
	/// </summary>
	void OnBecameVisible()
	{
		if(MeshObject && !MeshObject.active)
		{
			MeshObject.SetActiveRecursively(true);
		}
	}
	void OnBecameInvisible()
	{
		if (MeshObject && MeshObject.active)
		{
			MeshObject.SetActiveRecursively(false);
		}
	}
}
