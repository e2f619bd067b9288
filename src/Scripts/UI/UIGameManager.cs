using UnityEngine;
using System.Collections.Generic;

//主UI管理类
public class UIGameManager : MonoBehaviour
{
    //放置四个小玩家头像UI的perfab
	public GameObject m_playerHpPerfab;
    //敌人头像perfab
	public GameObject m_enmeyHpPerfab;
    //玩家濒死状态提示效果Perfab
	public GameObject m_playerDiyingPerfab;
    /// <summary>
    /// Instance of m_playerDiyingPerfab, created inactive in InitPlayerDiying. StarPlayerDiying
    /// activates it and StopPlayerDiying deactivates it, while the dying state machine fades the
    /// PackedSprite found on each of its direct children.
    /// </summary>
    private GameObject m_playerDiying;
    //换装按钮perfab
	public GameObject m_changeEquipPerfab;
    /// <summary>
    /// Instantiated weapon-switch button whose UIButton calls ChangeEquip by name; the intro and
    /// tutorial paths hide it while the switch tutorial is still needed.
    /// </summary>
    private GameObject m_changeEquip;
    /// <summary>
    /// The child named "Active" of the switch button, shown by processChangeEquip while the button
    /// is in the OVER state and hidden otherwise; it stays null if the prefab has no such child,
    /// and processChangeEquip then does nothing.
    /// </summary>
    private GameObject m_changeEquipActive;
    //敌人图标perfab
    public GameObject m_enemyIconPerfab;
    /// <summary>
    /// Kept inactive and never shown. processEnemyCharHpFollow finds a child here by the enemy's
    /// CharacterHpIcon name and copies that sprite's UVs onto the off-screen marker, so this object
    /// serves as an icon lookup.
    /// </summary>
    private GameObject m_enemyIconList;
    public GameObject m_robotPerfab;
    public GameObject m_ItemCollectPerfab;
    /// <summary>
    /// Set by InitItemCollect; the item animation helpers return without effect while it is null.
    /// </summary>
    private GameObject m_ItemCollect;
    public GameObject m_SkillCollectPerfab;
    /// <summary>
    /// Inactive container whose children are named by Skill.UI_NAME. InitSkillCollect activates and
    /// positions the children of the player's skills, and InitUnlock reads skill icon UVs from it
    /// even while the container itself stays inactive.
    /// </summary>
    private GameObject m_SkillCollect;
    public GameObject m_FacilitiesCollectPerfab;
    /// <summary>
    /// Inactive container whose children, named by a facility's iconName, supply the icon UVs for
    /// the unlock popup.
    /// </summary>
    private GameObject m_FacilitiesCollect;
    //技能相关结构体
    struct SkillTemp
    {
        /// <summary>
        /// Cached parts of one skill button, indexed like Actor.GetSkill. InitSkillCollect fills
        /// some fields and processSkillUpdate fills the rest on first use, so FindChild runs once
        /// per part instead of every frame.
        /// </summary>
        public Transform skillTR;
        public UIButton button;
        public PackedSprite SkillActive;
        public PackedSprite SkillNoActive;
        public SpriteText SkillText;
        public PackedSprite SkillIcon;
        public string StringText;
    }
    //物品相关结构体
    struct ItemTemp
    {
        public Transform itemTR;
        public UIButton button;
        public PackedSprite ItemActive;
        public PackedSprite ItemNoActive;
        public SpriteText ItemText;
        public SpriteText ItemText1;
        public PackedSprite ItemIcon;
        public string StringText;
        public string StringText1;
    }
    /// <summary>
    /// Set once the skill bar is built, or as soon as the first player found has no skills. Until
    /// then Update calls InitSkillCollect again each frame, processSkillUpdate returns at once and
    /// PauseGame refuses to pause.
    /// </summary>
    private bool m_InitSkill = false;
    /// <summary>
    /// Allocated in InitSkillCollect with the player's skill count at that moment, while
    /// processSkillUpdate indexes it with the current count, so that count is expected not to grow
    /// during the wave. It stays null when the player has no skills, which is why the show and hide
    /// helpers test it before use.
    /// </summary>
    private SkillTemp[] m_skillTemp;
    /// <summary>
    /// True when a tutorial manager exists and the saved skill tutorial status is still false. The
    /// skill buttons are then built but deactivated, HideTutorial leaves them hidden, and
    /// EnableSkillAfterTutorial clears the flag and shows them.
    /// </summary>
    private bool m_skillTutorialHanging = false;
    /// <summary>
    /// Ten flags indexed by skill index; while an entry is true and that skill is ready,
    /// processSkillUpdate restarts the ready pulse on the skill's icon.
    /// </summary>
    private bool[] m_playSkillCoolDown = new bool[10];
    public GameObject UI_PLAYER_HEADPerfab;
    private GameObject UI_PLAYER_HEAD;
    public GameObject m_pausePerfab;
    private GameObject m_pause;
    /// <summary>
    /// Optional "Active" child of the pause button, shown by processPause while the button is in
    /// the OVER state.
    /// </summary>
    private GameObject m_pauseActive;
    public GameObject m_gameMenuPerfab;
    /// <summary>
    /// Pause menu with the music toggle and its labels; processGameMenu keeps its active state
    /// equal to LevelInfo.GAME_PAUSE.
    /// </summary>
    private GameObject m_gameMenu;
    /// <summary>
    /// Music label and radio button, both rewritten by InitGameMenu and ChangeMusic from
    /// AudioListener.volume so they match the global mute state.
    /// </summary>
    private SpriteText MusicText;
    private UIRadioBtn MusicButton;

    //技能使用相关逻辑控制
    bool m_enableAllSkill = false;
    /// <summary>
    /// Gate checked by UseItem; it is set true together with m_enableAllSkill by
    /// EnableAllSkillAndItem in Start and cleared by DisableAllSkillAndItem.
    /// </summary>
    bool m_enableAllItem = false;
    public GameObject m_CombosCollectPerfab;
    /// <summary>
    /// Instance holding the three combo tiers and the two new-record badges; InitCombosCollect
    /// fills m_CombosTemp from its children named small, middle, big, NewRecod_C and NewRecod_E.
    /// </summary>
    private GameObject m_CombosCollect;
    /// <summary>
    /// Combo tier indices into m_CombosTemp; MAX_NUM is the tier count, 3, and sizes that array.
    /// </summary>
    public enum COMBOS : int
    {
        SMALL = 0,
        MIDDLE,
        BIG,
        MAX_NUM,
    }
    /// <summary>
    /// New-record badges, both placed at the same spot. processComBos flickers NewRecodeC when
    /// UICharacterSelect.LanguageType is CHINESE and NewRecodeE for any other language.
    /// </summary>
    private PackedSprite m_CombosNewRecodeE;
    private PackedSprite m_CombosNewRecodeC;
    /// <summary>
    /// Placement and text of one combo tier; NumString holds the last count written to NumText, so
    /// the slide-in restarts only when the count text changes.
    /// </summary>
    struct CombosTemp
    {
        public EZScreenPlacement Title;
        public SpriteText TitleText;
        public EZScreenPlacement Num;
        public SpriteText NumText;
        public string NumString;
    }
    CombosTemp[] m_CombosTemp = new CombosTemp[(int)COMBOS.MAX_NUM];
    /// <summary>
    /// True while a tier's number slides in. It is shared by all tiers, and while it is true
    /// processComBos moves the number without changing its text.
    /// </summary>
    bool m_isPlayAnimation = false;

    //摇杆相关逻辑
    public GameObject m_joyStickPerfab;
    /// <summary>
    /// Joystick instance from InitJoyStick; its children named Joystick and BG are placed through
    /// their EZScreenPlacement components.
    /// </summary>
    private GameObject m_joyStick;
    //磨人小方
    private EZScreenPlacement m_joyStickSP;
    //摇杆背景
    private EZScreenPlacement m_joyStickBGSP;
    /// <summary>
    /// Screen positions of the BG and Joystick children captured in InitJoyStick; ResetJoyStick
    /// puts both parts back there.
    /// </summary>
    private Vector3 m_JoystickBgInitPos;
    private Vector3 m_JoystickInitPos;
    /// <summary>
    /// Background sprite whose width and height the getters report; half its width is the value of
    /// GetMaxJoyStickOffset.
    /// </summary>
    private PackedSprite m_joyStickBGPS;
    /// <summary>
    /// Reported by IsJoystickEnabled. EnableJoystick and DisableJoystick change it together with
    /// the joystick's active state, while ShowJoyStick and the pause helpers toggle only the
    /// object.
    /// </summary>
    bool m_enableJoystick = true;

    //游戏场地逻辑
    public GameObject m_gameBgPerfab;
    /// <summary>
    /// Background sprite sized in InitGameBg to 40 pixels more than the screen in each dimension.
    /// </summary>
    private GameObject m_gameBg;
    //玩家头像相关
    struct MainPlayerTemp
    {
        /// <summary>
        /// Cached parts of one player's HP widget. lastHpScal and lastHpDyingScal hold the ratio
        /// last applied to the normal and the small bar, so TruncateRight runs only when the ratio
        /// changes; both start at 0.
        /// </summary>
        public Vector3 lastPos;
        public Vector3 lastScreenPos;
        public float lastHpScal;
        public float lastHpDyingScal;
        public PackedSprite Hp;
        public PackedSprite HpBg;
        public PackedSprite HpHurtBg;
        public PackedSprite HpLittle;
        public EZScreenPlacement HpscrenPlace;
        public EZScreenPlacement HpLittlescrenPlace;
        public EZScreenPlacement screnPlace;
    }
    //敌人头像
    struct EnemyTemp
    {
        /// <summary>
        /// Cached parts of one enemy HP slot. Slots are handed out in list order every frame, so
        /// the enemy behind a slot can change; iconChild and icon are looked up again when the
        /// enemy's icon name differs from iconName.
        /// </summary>
        public Vector3 lastPos;
        public Vector3 lastScreenPos;
        public float lastHpScal;
        public EZScreenPlacement screnPlace;
        public PackedSprite EnmeyBg;
        public PackedSprite EnmeyHp;
        public PackedSprite EnmeyIcon;
        public Transform iconChild;
        public PackedSprite icon;
        public string iconName;
    }

    /// <summary>
    /// Pixel margin kept between a clamped player bar and the screen edge in
    /// processMainCharHpFollow.
    /// </summary>
    private const float  HpOffset = 20f;
    /// <summary>
    /// Added to the right-hand clamp bound of player bars; at 0 it changes nothing.
    /// </summary>
    static float RightHpXfix = 0f;
    //玩家头像数组
    private GameObject[] m_playerHpList = new GameObject[4];
    /// <summary>
    /// Parallel to m_playerHpList and indexed by the player index passed to
    /// UserControlPlay.GetPlayerByIndex, 0 to 3.
    /// </summary>
    MainPlayerTemp[] m_mainPlayerTemp = new MainPlayerTemp[4];
    //敌人头像数组
    private GameObject[] m_enmeyHpList = new GameObject[Global.MAX_ENEMY_NUM];
    /// <summary>
    /// Parallel to m_enmeyHpList; enemies past the first Global.MAX_ENEMY_NUM shown ones get no
    /// bar.
    /// </summary>
    EnemyTemp[] m_enemyTemp = new EnemyTemp[Global.MAX_ENEMY_NUM];

    /// <summary>
    /// The registered instance, set at the end of Start and cleared in OnDestroy; a second instance
    /// started while it is set builds nothing.
    /// </summary>
    public static UIGameManager Active;
    //HP显示是否放生左右变化
    private static float m_DyingHpScale = 0.3f;

    //开始场到关卡ui相关逻辑
    public GameObject m_startWavePerfab;
    /// <summary>
    /// Intro overlay instance from m_startWavePerfab. When no prefab is assigned it stays null,
    /// PlayWaveStarAnimation is never invoked and the intro state stays at 0.
    /// </summary>
    private GameObject m_startWave;
    /// <summary>
    /// Horizontal pixel offset for the intro light bars: they slide in to -80 and +80, then cross
    /// to +80 and -80.
    /// </summary>
    private int m_waveStartXfix = 80;
    /// <summary>
    /// Intro parts found under m_startWave in InitWaveStart. StartBg carries the two light bars and
    /// both texts as children, and GameBeginBg is a full-screen sprite destroyed after its last
    /// fade.
    /// </summary>
    PackedSprite StartBg;
    PackedSprite LightLeft;
    PackedSprite LightRight;
    SpriteText WaveText;
    SpriteText StartText;
    PackedSprite GameBeginBg;
	BlurEffect m_blurEffect;
	PostEffectsBase m_colorCorrectionCurves;
    /// <summary>
    /// Screen placements of the two light bars; their y and z are reused for every animation
    /// target, so the bars move only horizontally.
    /// </summary>
    EZScreenPlacement LightLeftSp;
    EZScreenPlacement LightRightSp;

    //关卡结束总结相关逻辑
    public GameObject m_WaveEndPerfab;
    /// <summary>
    /// The wave-end summary prefab that InitWaveEnd instantiates.
    /// </summary>
    public GameObject m_WaveEndPerfabAndroid;
    /// <summary>
    /// Screens that LeaveWave instantiates instead of loading a scene when Ending.NeedShowEnding or
    /// RateApp.NeedShowRateApp asks for one.
    /// </summary>
    public GameObject m_endingPerfab;
    public GameObject m_rateAppPerfab;
    GameObject m_WaveEnd;
    /// <summary>
    /// Label and number texts of the summary. StartWaveEnd fills and hides them all, then
    /// UpdateWaveEnd reveals the labels together and the numbers one after another.
    /// </summary>
    SpriteText WaveAwardText;
    SpriteText WaveAwardNumText;
    SpriteText CollectedText;
    SpriteText CollectedNumText;
    SpriteText ComboBonusText;
    SpriteText ComboBonusNumText;
    SpriteText WaveTotalText;
    SpriteText WaveTotalNumText;
    SpriteText CurTotalText;
    SpriteText CurTotalNumText;
    SpriteText StoreButtonText;
    SpriteText NextRetrtButtonText;
    SpriteText Unlock1Text;
    /// <summary>
    /// Panels used for BringIn transitions; UpdateWaveEnd waits for IsTransitioning to turn false
    /// before starting the following step.
    /// </summary>
    UIPanel Unlock1Panel;
    SpriteText Unlock2Text;
    UIPanel Unlock2Panel;
    SpriteText Unlock3Text;
    UIPanel Unlock3Panel;
    SpriteText UnlockBonusText;
    PackedSprite UnlockBonusIcon;
    UIPanel UnlockBonusPanel;
    SpriteText WaveEndText;
    UIPanel WaveEndPanel;
    UIButton StoreButton;
    UIButton NextRetryButton;
    PackedSprite LockIcon;
    PackedSprite DownLight;
    PackedSprite UpLight;
    //波次结束状态
    bool m_waveIsEnd = false;
    /// <summary>
    /// Win or loss passed to StartWaveEnd; it picks the finished music and decides whether bonus
    /// and unlock lines are considered.
    /// </summary>
    bool m_waveEndResult = false;
    /// <summary>
    /// Step of the wave-end state machine in UpdateWaveEnd; 0 is the entry, 23 the unlock popup,
    /// and 100 an idle end state that has no case.
    /// </summary>
    int m_waveEndState = 0;
    /// <summary>
    /// Countdown in seconds, decremented by UpdateWaveEnd each frame; a step treats the wait as
    /// over once it drops below zero.
    /// </summary>
    float m_waveEndTime = 0f;
    /// <summary>
    /// Unlock details recorded by StartWaveEnd from the matched skill or facility prefab and passed
    /// to InitUnlock.
    /// </summary>
    string m_unlockIconName = string.Empty;
    /// <summary>
    /// Row counter for the bonus and unlock lines. It is reset to 1 when the title appears and
    /// raised after each line, so the next line lands 30 pixels higher.
    /// </summary>
    int m_unlockCount = 1;
    int m_unlockType = 0;   //0 skill 1.facilities
    int m_unlockNameId = 0;
    int m_unlockDescribeId = 0;
    /// <summary>
    /// Offsets for those lines: x shifts the centred text 60 pixels left, and y is multiplied by
    /// the row counter to step 30 pixels per row.
    /// </summary>
    float m_unlockFixX = -60;
    float m_unlockFixY = -30;
    /// <summary>
    /// Set by StartWaveEnd when a skill or facility, or the Exploader character, unlocks. State 0
    /// of UpdateWaveEnd shows a popup while one is set, and a tap in state 23 clears both.
    /// </summary>
    private bool m_isHaveUnlockSkillOrFacilities = false;
    private bool m_isHaveUnlockExploader = false;
    /// <summary>
    /// Source used by PlaySfx, taken from this object or added in Start when missing.
    /// </summary>
    private AudioSource m_sfxSource;
    public AudioClip WaveFinishedMusic;
    public AudioClip WaveFailedMusic;

    //玩家濒死状态管理
    public enum PLAYER_DIYING_SATET : int
    {
        NONE = 0,
        INIT,
        FADE,
        WAIT_FADE,
        SHOW,
        WAIT_SHOW,
    }
    /// <summary>
    /// Current step of the dying overlay loop run by UpdatePlayerDiying.
    /// </summary>
    PLAYER_DIYING_SATET m_palyerDiyingState = PLAYER_DIYING_SATET.NONE;

    //点击复活逻辑
    public GameObject m_reviveMenu;
    /// <summary>
    /// Revive menu instance, created once by InitRevive and kept inactive; PauseGame refuses while
    /// it is active.
    /// </summary>
    private GameObject m_reviveObject;
    /// <summary>
    /// Count passed to UIRevive.Popup: 0 on the first revive menu of this HUD, and one more each
    /// time StartReviveMenu shows the menu.
    /// </summary>
    private int m_reviveTime = 0;

    //新技能和解锁弹出相关逻辑
    public GameObject m_UnlockPerfab;
    public GameObject m_UnlockExploaderPerfab;
    public GameObject m_UnlockPerfabAndroid;
    public GameObject m_UnlockExploaderPerfabAndroid; 
    /// <summary>
    /// Current unlock popup instance; InitUnlock and InitUnlockExploader replace it, and state 23
    /// deactivates it after a tap.
    /// </summary>
    private GameObject m_UnlockObject;
    /// <summary>
    /// Tap-to-continue text of the current popup, hidden at creation and activated by state 23 once
    /// the wait has run out.
    /// </summary>
    private GameObject m_UnlockTapContinue;
    private GameObject m_UnlockExploader;

    public GameObject m_pauseBgPerfab;
    public GameObject m_finishedBgPerfab;
    public GameObject m_failBgPerfab;
    /// <summary>
    /// Full-screen backgrounds from InitEffect, all inactive at first. The pause one follows
    /// PauseGame and UnPauseGame, and StartWaveEnd switches on the finished one or the fail one.
    /// </summary>
    private GameObject m_pauseBg;
    private GameObject m_finishedBg;
    private GameObject m_failBg;

    public int frameFreq = 30;
    /// <summary>
    /// Seconds left before the next SavePlayTime; reset to m_saveTimeInterval at start and after
    /// each save.
    /// </summary>
    float m_saveTimeCoolDonw = 0;
    float m_saveTimeInterval = 60;  //save play time interval

    /// <summary>
    /// Bit positions in RadarScan's lastOutFlag, recording which screen sides a point lies beyond.
    /// </summary>
    public enum DirectionFlag
    {
        LEFT = 0,
        RIGHT,
        TOP,
        BOTTOM,
    }


    //改变js位置
    public void ChangeJoyStickPos(Vector2 newPos)
    {
        // Places the Joystick child at the given screen position, truncated to whole pixels and
        // keeping its current depth; does nothing before InitJoyStick.
        if (null != m_joyStickSP)
        {
            m_joyStickSP.PositionOnScreen((int)newPos.x, (int)newPos.y, m_joyStickSP.screenPos.z);
        }
    }

    //改变状态条位置
    public void ChangeJoyStickBGPos(Vector3 newPos)
    {
        // Same for the BG child; the z of the passed vector is ignored in favour of the current
        // depth.
        if (null != m_joyStickBGSP)
        {
            m_joyStickBGSP.PositionOnScreen((int)newPos.x, (int)newPos.y, m_joyStickBGSP.screenPos.z);
        }
    }

    /// <summary>
    /// Returns both joystick parts to the positions captured in InitJoyStick; it needs both
    /// placements present.
    /// </summary>
    public void ResetJoyStick()
    {
        if (null != m_joyStickBGSP && null != m_joyStickSP)
        {
            m_joyStickBGSP.PositionOnScreen(m_JoystickBgInitPos);
            m_joyStickSP.ForcePositionOnScreen(m_JoystickInitPos);
        }
    }

    /// <summary>
    /// 显示摇杆
    /// </summary>
    public void ShowJoyStick()
    {
        // Activates the joystick object without touching m_enableJoystick, so IsJoystickEnabled
        // can still report false afterwards.
        if (m_joyStick)
        {
            m_joyStick.SetActiveRecursively(true);
        }
    }

    /// <summary>
    /// 获得状态位置移动的最大偏移
    /// </summary>
    /// <returns></returns>
    public Vector2 GetJoyStickBGPos()
    {
        // Screen x and y of the BG placement, or zero before InitJoyStick.
        if (null != m_joyStickBGSP)
	    {
            return new Vector2(m_joyStickBGSP.screenPos.x, m_joyStickBGSP.screenPos.y);
	    }
        return Vector2.zero;
    }

    /// <summary>
    /// 获得状态条背景宽
    /// </summary>
    /// <returns></returns>
    public float GetJoyStickBGWidth()
    {
        // The background width cut to whole pixels, so 127.6 becomes 127, or 0 when there is no
        // sprite.
        if (m_joyStickBGPS)
	    {
            return (int)m_joyStickBGPS.width;
	    }
        return 0;
    }

    /// <summary>
    /// 获得状态条背景高
    /// </summary>
    /// <returns></returns>
    public float GetJoyStickBGHight()
    {
        // The height, cut to whole pixels the same way.
        if (m_joyStickBGPS)
        {
            return (int)m_joyStickBGPS.height;
        }
        return 0;
    }

    /// <summary>
    /// 获得状态条可移动最大偏移
    /// </summary>
    /// <returns></returns>
    public float GetMaxJoyStickOffset()
    {
        // Half the background width, so 128 gives 64; it is 0 before the joystick exists.
        return GetJoyStickBGWidth() * 0.5f;
    }

    // Use this for initialization
    void Start()
    {
        // The order is mostly free because nothing reads the animated parts yet.
        // PlayWaveStarAnimation is invoked one second after InitWaveStart, so intro state 1 can
        // already use m_changeEquip and the joystick created further down, and InitSkillCollect
        // runs from Update after m_SkillCollect exists.
        if (null == Active)
        {
            InitEffect();
            InitWaveStart();
            InitWaveEnd();
            InitMainCharacterHp();
            InitEnemyHp();
            InitPlayerDiying();
            InitEnemyIcon();
            InitPause();
            InitGameMenu();
            InitChangeEquip();
            InitCombosCollect();
            InitJoyStick();
            InitGameBg();
            // Skills and items start usable; DisableAllSkillAndItem can switch them off later.
            EnableAllSkillAndItem();
            InitSavePlayTime();
            InitRevive();
            InitSkillAndFacilitiesCollect();

            // PlaySfx needs a source, so one is added when the object has none.
            m_sfxSource = GetComponent<AudioSource>();
            if (null == m_sfxSource)
            {
                m_sfxSource = gameObject.AddComponent<AudioSource>();
            }

            // Registered last, so PauseGame's Active check fails until the HUD is fully built.
            Active = this;
        }
    }

	/// <summary>
	/// Plays a clip through AudioManager on the source set up in Start.
	/// </summary>
	public void PlaySfx(AudioClip sound)
	{
        AudioManager.PlaySfx(m_sfxSource, sound);
	}

    public void OnDestroy()
    {
        // Clears the static registration when the object is destroyed.
        Active = null;
    }

    // Update is called once per frame
    void Update()
    {
        // Player objects may not exist yet when Start runs, so the skill bar is built lazily and
        // retried each frame until InitSkillCollect sets m_InitSkill.
        if (!m_InitSkill)
        {
            InitSkillCollect();
        }
        // The intro runs from Update, so it proceeds while a tutorial blocks LateUpdate and while
        // the game is paused.
        UpdateWaveStartAnimation();
    }

    void LateUpdate()
    {
        // While a tutorial is active no HUD processor runs, and the save countdown is not advanced
        // either.
        if (TutorialManager.Active && TutorialManager.Active.IsActive())
        {
            return;
        }

        if (!m_waveIsEnd)
        {
            // GetKey reports a held key, so PauseGame is called every frame while Escape is down;
            // its GAME_PAUSE check makes the repeated calls do nothing.
            if (Input.GetKey(KeyCode.Escape))
                PauseGame();

            // While paused, only the menu visibility is maintained; HP bars, combos and skills
            // stay as they were.
            if (LevelInfo.GAME_PAUSE == true)
            {
                processGameMenu();
            }
            else
            {
                // processMainCharHpFollow calls StarPlayerDiying or StopPlayerDiying before
                // UpdatePlayerDiying runs, so the overlay reacts to an HP change in the same
                // frame.
                processComBos();
                processMainCharHpFollow();
                processEnemyCharHpFollow();
                processSkillUpdate();
                UpdatePlayerDiying();
                processChangeEquip();
                processPause();
                processGameMenu();
            }
        }
        else
        {
            // Once StartWaveEnd has run, the summary state machine replaces all HUD processing.
            UpdateWaveEnd();
        }

        // Play time is saved every m_saveTimeInterval seconds of frame time, including while
        // paused or on the summary.
        UpdateSavePlayTime();
    }

    /// <summary>
    /// Starts the countdown at the full interval, so the first save happens 60 seconds in.
    /// </summary>
    public void InitSavePlayTime()
    {
        m_saveTimeCoolDonw = m_saveTimeInterval;
    }

    public void UpdateSavePlayTime()
    {
        // With the interval at 60, the value falls below zero after just over 60 seconds of frame
        // time, is reset to 60 and SavePlayTime runs; any overshoot is dropped.
        m_saveTimeCoolDonw -= Time.deltaTime;
        if (m_saveTimeCoolDonw < 0)
        {
            m_saveTimeCoolDonw = m_saveTimeInterval;
            SavePlayTime();
        }
    }

    public void InitRevive()
    {
        // Creates the revive menu once, and only when a prefab is set; it stays inactive until
        // StartReviveMenu.
        if (m_reviveMenu && null == m_reviveObject)
        {
            m_reviveObject = Instantiate(m_reviveMenu) as GameObject;
            m_reviveObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Builds the popup for an unlocked skill (type 0) or facility (any other type). The icon comes
    /// from the hidden collect containers by copying UVs: for a skill, the SkillIcon child under
    /// the child named iconName in m_SkillCollect; for a facility, the child named iconName in
    /// m_FacilitiesCollect. The icon of the other kind is hidden. All texts come from DataTables in
    /// UICharacterSelect.LanguageType, and the tap-to-continue line is stored and hidden so that
    /// UpdateWaveEnd state 23 can show it after its wait.
    /// </summary>
    public void InitUnlock(int type,string iconName,int nameId,int DescripttionId)
    {
        if (m_UnlockPerfab)
        {
            m_UnlockObject = Instantiate(m_UnlockPerfabAndroid) as GameObject;
            SpriteText unlock = m_UnlockObject.transform.FindChild("Text_Unlock").GetComponent<SpriteText>();
            SpriteText skillName = m_UnlockObject.transform.FindChild("Text_Name").GetComponent<SpriteText>();
            SpriteText goToStore = m_UnlockObject.transform.FindChild("Text_GoToStore").GetComponent<SpriteText>();
            SpriteText describe = m_UnlockObject.transform.FindChild("Text_Description").GetComponent<SpriteText>();
            SpriteText tapToContinue = m_UnlockObject.transform.FindChild("Text_TapToContinue").GetComponent<SpriteText>();
            PackedSprite skillIcon = m_UnlockObject.transform.FindChild("ICON_Skill").GetComponent<PackedSprite>();
            PackedSprite towerIcon = m_UnlockObject.transform.FindChild("ICON_Turret").GetComponent<PackedSprite>();

            //根据类型执行操作
            if (type == 0)//skill
            {
                unlock.Text = DataTables.GetTextDataByID(135,UICharacterSelect.LanguageType);
                PackedSprite frame = m_SkillCollect.transform.FindChild(""+iconName+"/SkillIcon").GetComponent<PackedSprite>();
                skillIcon.SetUVs(frame.GetUVs());
                towerIcon.Hide(true);
            }
            else
            {
                unlock.Text = DataTables.GetTextDataByID(137,UICharacterSelect.LanguageType);
                PackedSprite frame = m_FacilitiesCollect.transform.FindChild(iconName).GetComponent<PackedSprite>();
                towerIcon.SetUVs(frame.GetUVs());
                skillIcon.Hide(true);
            }

            skillName.Text = DataTables.GetTextDataByID(nameId,UICharacterSelect.LanguageType);
            describe.Text = DataTables.GetTextDataByID(DescripttionId,UICharacterSelect.LanguageType);
            goToStore.Text = DataTables.GetTextDataByID(253,UICharacterSelect.LanguageType);
            tapToContinue.Text = DataTables.GetTextDataByID(237,UICharacterSelect.LanguageType);

            m_UnlockTapContinue = tapToContinue.gameObject;
            m_UnlockTapContinue.SetActiveRecursively(false);
        }

    }

    /// <summary>
    /// Same popup flow for the Exploader character unlock, with texts only and no icon copying.
    /// </summary>
    public void InitUnlockExploader()
    {
        if (m_UnlockExploaderPerfab)
        {
            m_UnlockObject = Instantiate(m_UnlockExploaderPerfabAndroid) as GameObject;
            SpriteText unlock = m_UnlockObject.transform.FindChild("Text_Unlock").GetComponent<SpriteText>();
            SpriteText tapToContinue = m_UnlockObject.transform.FindChild("Text_TapToContinue").GetComponent<SpriteText>();
            SpriteText goToStore = m_UnlockObject.transform.FindChild("Text_GoToStore").GetComponent<SpriteText>();

            unlock.Text = DataTables.GetTextDataByID(138,UICharacterSelect.LanguageType);
            tapToContinue.Text = DataTables.GetTextDataByID(237,UICharacterSelect.LanguageType);
            goToStore.Text = DataTables.GetTextDataByID(255,UICharacterSelect.LanguageType);

            m_UnlockTapContinue = tapToContinue.gameObject;
            m_UnlockTapContinue.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// PixelSize becomes the screen size plus 40 pixels each way, so 1280 by 720 gives 1320 by 760;
    /// the sprite's Start runs first, before its size is set.
    /// </summary>
    public void InitGameBg()
    {
        m_gameBg = Instantiate(m_gameBgPerfab) as GameObject;
        PackedSprite ps = m_gameBg.GetComponent<PackedSprite>();
        ps.Start();
        ps.PixelSize = new Vector2(Screen.width+40,Screen.height+40);
    }

    /// <summary>
    /// 加载摇杆
    /// </summary>
    public void InitJoyStick()
    {
        // Needs children named Joystick and BG carrying these components; their starting screen
        // positions are recorded for ResetJoyStick.
        m_joyStick = Instantiate(m_joyStickPerfab) as GameObject;
        m_joyStickSP = m_joyStick.transform.FindChild("Joystick").GetComponent<EZScreenPlacement>();
        m_joyStickBGSP = m_joyStick.transform.FindChild("BG").GetComponent<EZScreenPlacement>();
        m_joyStickBGPS = m_joyStick.transform.FindChild("BG").GetComponent<PackedSprite>();
        m_JoystickBgInitPos = m_joyStickBGSP.screenPos;
        m_JoystickInitPos = m_joyStickSP.screenPos;
    }

    /// <summary>
    /// 加载敌人头像
    /// </summary>
    public void InitEnemyHp()
    {
        // Pre-creates Global.MAX_ENEMY_NUM bar objects that processEnemyCharHpFollow reuses as
        // slots; slots it does not fill in a frame are deactivated at the end of that call.
        for (int i = 0; i < Global.MAX_ENEMY_NUM; i++)
        {
            m_enmeyHpList[i] = Instantiate(m_enmeyHpPerfab) as GameObject;
        }
    }

    /// <summary>
    /// 玩家濒死状态提示初始化
    /// </summary>
    public void InitPlayerDiying()
    {
        // Created inactive; StarPlayerDiying activates it.
        m_playerDiying = Instantiate(m_playerDiyingPerfab) as GameObject;
        m_playerDiying.SetActiveRecursively(false);
    }

    public void InitEnemyIcon()
    {
        // Stays inactive; it is only read as an icon lookup.
        m_enemyIconList = Instantiate(m_enemyIconPerfab) as GameObject;
        m_enemyIconList.SetActiveRecursively(false);
    }

    public void InitRobot()
    {
        if (m_robotPerfab)
        { }
    }

    public void InitPause()
    {
        // The "Active" child is optional; without it processPause has nothing to toggle.
        m_pause = Instantiate(m_pausePerfab) as GameObject;
        if (m_pause)
        {
            Transform ts = m_pause.transform.FindChild("Active");
            if (ts)
            {
                m_pauseActive = ts.gameObject;
                m_pauseActive.SetActiveRecursively(false);
            }
        }
    }

    public void InitGameMenu()
    {
        // The menu needs children named MusicText, PauseText, StoreText, ResumeText and
        // MusicButton; the three label texts are set once from DataTables.
        m_gameMenu = Instantiate(m_gameMenuPerfab) as GameObject;
        MusicText = m_gameMenu.transform.FindChild("MusicText").GetComponent<SpriteText>();

        SpriteText pauseText = m_gameMenu.transform.FindChild("PauseText").GetComponent<SpriteText>();
        SpriteText storeText = m_gameMenu.transform.FindChild("StoreText").GetComponent<SpriteText>();
        SpriteText resumeText = m_gameMenu.transform.FindChild("ResumeText").GetComponent<SpriteText>();

        pauseText.Text = DataTables.GetTextDataByID(123,UICharacterSelect.LanguageType);
        storeText.Text = DataTables.GetTextDataByID(121,UICharacterSelect.LanguageType);
        resumeText.Text = DataTables.GetTextDataByID(122,UICharacterSelect.LanguageType);

        MusicButton = m_gameMenu.transform.FindChild("MusicButton").GetComponent<UIRadioBtn>();
        // Only a volume of exactly 0 counts as muted; the label and radio value mirror the global
        // listener volume at the time the menu is built.
        if (AudioListener.volume == 0)
        {
            MusicText.Text = DataTables.GetTextDataByID(101,UICharacterSelect.LanguageType);
            MusicButton.Value = false;
        }
        else
        {
            MusicText.Text = DataTables.GetTextDataByID(100,UICharacterSelect.LanguageType);
            MusicButton.Value = true;
        }
        // The radio button calls this object's ChangeMusic by its name string, so renaming that
        // method breaks the toggle.
        MusicButton.scriptWithMethodToInvoke = this;
        MusicButton.methodToInvoke = "ChangeMusic";
        // Built inactive; processGameMenu activates it while the game is paused.
        m_gameMenu.SetActiveRecursively(false);
    }

    /// <summary>
    /// ingame ChangeMusic function invoke when music radio button pressed
    /// </summary>
    public void ChangeMusic()
    {
        // Toggles the global listener volume between 0 and 1 and updates the label and radio
        // value; a partial volume such as 0.5 counts as on and becomes 0.
        if (AudioListener.volume == 0)
        {
            MusicText.Text = DataTables.GetTextDataByID(100, UICharacterSelect.LanguageType);
            MusicButton.Value = true;
            AudioListener.volume = 1;
        }
        else
        {
            MusicText.Text = DataTables.GetTextDataByID(101, UICharacterSelect.LanguageType);
            MusicButton.Value = false;
            AudioListener.volume = 0;
        }
    }

    public void InitChangeEquip()
    {
        m_changeEquip = Instantiate(m_changeEquipPerfab) as GameObject;
        if (m_changeEquip)
        {
            // The button invokes ChangeEquip on this object by name.
            m_changeEquip.GetComponent<UIButton>().scriptWithMethodToInvoke = this;
            m_changeEquip.GetComponent<UIButton>().methodToInvoke = "ChangeEquip";
            Transform ts = m_changeEquip.transform.FindChild("Active");
            if (ts)
            {
                m_changeEquipActive = ts.gameObject;
                m_changeEquipActive.SetActiveRecursively(false);
            }
        }
    }

    /// <summary>
    /// Both containers stay inactive; skill children are activated one by one in InitSkillCollect,
    /// and facility children are only read for UVs.
    /// </summary>
    public void InitSkillAndFacilitiesCollect()
    {
        m_SkillCollect = Instantiate(m_SkillCollectPerfab) as GameObject;
        m_SkillCollect.SetActiveRecursively(false);

        m_FacilitiesCollect = Instantiate(m_FacilitiesCollectPerfab) as GameObject;
        m_FacilitiesCollect.SetActiveRecursively(false);
    }

    /// <summary>
    /// Places the icons of item types 0 to 8 that the player holds at least one of, using posX =
    /// -(width*index + 190 + 45*(index-1)). With a 64-pixel background, the first item gets -254
    /// and the second -(128+190+45) = -363. Missing children and zero counts do not advance the
    /// index, so shown icons stay packed without gaps. posY is the background height, since the
    /// height offset is 0.
    /// </summary>
    public void InitItemCollect()
    {
        m_ItemCollect = Instantiate(m_ItemCollectPerfab) as GameObject;
        m_ItemCollect.SetActiveRecursively(false);
        //最左侧偏移量
        int indexX = 1;
        //当前放置物品的间隔
        int initItemOffset = 45;
        //物品顶点偏移量
        int initHeightOffset = 0;

        for (int i = 0; i < 9; i++)
        {
            Item item = UserPack.GetItemByType((Item.ItemType)i);
            if (item.GetItemNum() > 0)
            {
                Transform ts = m_ItemCollect.transform.FindChild(item.UI_NAME);
                if (ts)
                {
                    ts.gameObject.SetActiveRecursively(true);
                    //首先初始化每个子物品自己的位置
                    EZScreenPlacement ezsp = ts.GetComponent<EZScreenPlacement>();
                    //有子物品的背景可以获得屏幕高宽
                    PackedSprite backGround = ts.FindChild("ItemActive").GetComponent<PackedSprite>();
                    //屏幕离右侧距离
                    float posX = -(backGround.width * indexX + 190f + initItemOffset * (indexX - 1));
                    //屏幕离顶部距离
                    float posY = backGround.height + initHeightOffset;
                    Vector3 newPos = new Vector3(posX,posY, ezsp.screenPos.z);
                    ezsp.PositionOnScreen(newPos);
                    indexX++;
                }
            }
        }
    }

    /// <summary>
    /// The three tiers get the same title text from DataTables; a tier whose child or subchildren
    /// are missing leaves its fields null.
    /// </summary>
    public void InitCombosCollect()
    {
        if (m_CombosCollectPerfab)
        {
            m_CombosCollect = Instantiate(m_CombosCollectPerfab) as GameObject;
            Transform ts;
            //Small
            ts = m_CombosCollect.transform.Find("small");
            if (ts)
            {
                Transform title = ts.Find("TitleText");
                if (title)
                {
                    m_CombosTemp[(int)COMBOS.SMALL].Title = title.GetComponent<EZScreenPlacement>();
                    m_CombosTemp[(int)COMBOS.SMALL].TitleText = title.GetComponent<SpriteText>();
                    m_CombosTemp[(int)COMBOS.SMALL].TitleText.Text = DataTables.GetTextDataByID(241,UICharacterSelect.LanguageType);
                }
                Transform num = ts.Find("NumText");
                if (num)
                {
                    m_CombosTemp[(int)COMBOS.SMALL].Num = num.GetComponent<EZScreenPlacement>();
                    m_CombosTemp[(int)COMBOS.SMALL].NumText = num.GetComponent<SpriteText>();
                }
            }
            //Middle
            ts = m_CombosCollect.transform.Find("middle");
            if (ts)
            {
                Transform title = ts.Find("TitleText");
                if (title)
                {
                    m_CombosTemp[(int)COMBOS.MIDDLE].Title = title.GetComponent<EZScreenPlacement>();
                    m_CombosTemp[(int)COMBOS.MIDDLE].TitleText = title.GetComponent<SpriteText>();
                    m_CombosTemp[(int)COMBOS.MIDDLE].TitleText.Text = DataTables.GetTextDataByID(241,UICharacterSelect.LanguageType);
                }
                Transform num = ts.Find("NumText");
                if (num)
                {
                    m_CombosTemp[(int)COMBOS.MIDDLE].Num = num.GetComponent<EZScreenPlacement>();
                    m_CombosTemp[(int)COMBOS.MIDDLE].NumText = num.GetComponent<SpriteText>();
                }
            }
            //Big
            Vector3 newPos = Vector3.zero;
            ts = m_CombosCollect.transform.Find("big");
            if (ts)
            {
                Transform title = ts.Find("TitleText");
                if (title)
                {
                    m_CombosTemp[(int)COMBOS.BIG].Title = title.GetComponent<EZScreenPlacement>();
                    m_CombosTemp[(int)COMBOS.BIG].TitleText = title.GetComponent<SpriteText>();
                    m_CombosTemp[(int)COMBOS.BIG].TitleText.Text = DataTables.GetTextDataByID(241,UICharacterSelect.LanguageType);
                    // The big title is started before GetScreenWidth so the width is measured on
                    // an initialized text. That width becomes the x of both new-record badges,
                    // with the title's y and a z of 0; without a big title the badges go to zero.
                    m_CombosTemp[(int)COMBOS.BIG].TitleText.Start();
                    newPos = m_CombosTemp[(int)COMBOS.BIG].Title.screenPos;
                    newPos.x = m_CombosTemp[(int)COMBOS.BIG].TitleText.GetScreenWidth(m_CombosTemp[(int)COMBOS.BIG].TitleText.Text);
                    newPos.z = 0;
                }
                Transform num = ts.Find("NumText");
                if (num)
                {
                    m_CombosTemp[(int)COMBOS.BIG].Num = num.GetComponent<EZScreenPlacement>();
                    m_CombosTemp[(int)COMBOS.BIG].NumText = num.GetComponent<SpriteText>();
                }
            }

            //new Record Big
            ts = m_CombosCollect.transform.Find("NewRecod_C");
            if (ts)
            {
                m_CombosNewRecodeC = ts.GetComponent<PackedSprite>();
                ts.GetComponent<EZScreenPlacement>().PositionOnScreen(newPos);
                m_CombosNewRecodeC.Hide(true);
            }
            //new record ENGLISH
            ts = m_CombosCollect.transform.Find("NewRecod_E");
            if (ts)
            {
                m_CombosNewRecodeE = ts.GetComponent<PackedSprite>();
                ts.GetComponent<EZScreenPlacement>().PositionOnScreen(newPos);
                m_CombosNewRecodeE.Hide(true);
            }
        }
        // Reset even without a prefab, so processComBos starts with no slide in progress.
        m_isPlayAnimation = false;
    }

    /// <summary>
    /// Builds the skill bar from the first player index that has an object, then sets m_InitSkill
    /// and stops, either at once when that player has no skills or after laying out the buttons.
    /// Buttons go right to left: posX = Screen.width - 20 - width*index - 75*(index-1) and posY =
    /// height + 5. On a 960-wide screen with 64-pixel buttons, the first lands at 876 and the
    /// second at 960-20-128-75 = 737, both at y 69. Skills whose object or UI child is missing take
    /// no slot and leave no gap.
    /// </summary>
    public void InitSkillCollect()
    {
        for (int i = 0; i < 4; i++)
        {
            GameObject currPlayObj = UserControlPlay.GetPlayerByIndex(i);
            //有对应玩家对象
            if (currPlayObj)
            {
                Actor currPlayActor = currPlayObj.GetComponent<Actor>();
                
                int playSkillNum = currPlayActor.GetSkillNum(false);
                //没有技能就不显示
                if (playSkillNum <= 0)
                {
                    m_InitSkill = true;
                    break;
                }
                // With a tutorial manager present and the skill tutorial unfinished, the buttons
                // are hidden after layout until EnableSkillAfterTutorial.
                if(TutorialManager.Active && DataCache.CurrentPlayerInfo.m_tutorialStatus[(int)TutorialManager.TutorialIndex.Tutorial_Skill] == false)
                {
                    m_skillTutorialHanging = true;
                }
                
                int indexX = 1;
                int initSkillOffset = 75;
                int initHeightOffset = -5;
                int initDisOffset = 20;

                // The array length follows the skill count, and index j matches GetSkill(j), which
                // processSkillUpdate relies on.
                m_skillTemp = new SkillTemp[playSkillNum];
                int currLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);

                for (int j = 0; j < playSkillNum; j++)
                {
                    Skill sk = currPlayActor.GetSkill(j);

                    if(sk )
                    {
                        Transform ts = m_SkillCollect.transform.FindChild(sk.UI_NAME);
                        // Stored even when null, so processSkillUpdate tries FindChild again
                        // later.
                        m_skillTemp[j].skillTR = ts;
                        if (ts)
                        {
                            ts.gameObject.SetActiveRecursively(true);
                            //初始化技能可用时的相关类
                            EZScreenPlacement ezsp = ts.GetComponent<EZScreenPlacement>();

                            PackedSprite backGround = ts.FindChild("SkillActive").GetComponent<PackedSprite>();
                            //初始化SkillShow相对部件并获取相关类
                            m_skillTemp[j].SkillNoActive = ts.FindChild("SkillNoActive").GetComponent<PackedSprite>();
                            m_skillTemp[j].SkillText = ts.FindChild("SkillText").GetComponent<SpriteText>();
                            m_skillTemp[j].SkillActive = backGround;

                            //屏幕离右侧距离
                            float posX = Screen.width - initDisOffset - backGround.width * indexX - initSkillOffset * (indexX - 1);
                            //屏幕离顶部距离
                            float posY = backGround.height - initHeightOffset;
                            Vector3 newPos = new Vector3(posX, posY, ezsp.screenPos.z);
                            ezsp.PositionOnScreen(newPos);

                            indexX++;//用来控制关卡上面上面不同技能不能重叠显示

                            // Logs the event EquippedSkill with the skill object's name, with the
                            // text "Clone" removed, and the current wave level.
                            FlurryManager.LogEventWithPara("EquippedSkill", sk.gameObject.name.Replace("Clone",string.Empty),"Wave_" + currLevel);
                            if(m_skillTutorialHanging)
                            {
                                m_skillTemp[j].skillTR.gameObject.SetActiveRecursively(false);
                            }
                            // Passive skills show a fixed label and hide both state sprites;
                            // processSkillUpdate skips them after its icon check.
                            if (sk.m_isPassiveSkill)
                            {
                                m_skillTemp[j].SkillText.Text = DataTables.GetTextDataByID(196,UICharacterSelect.LanguageType);
                                m_skillTemp[j].SkillNoActive.Hide(true);
                                m_skillTemp[j].SkillActive.Hide(true);
                            }

                        }
                    }
                }
                // Logged once per build, with the wave level and the player's character name from
                // Global.CharString.
                FlurryManager.LogEventWithPara("WaveStart", "Wave_" + currLevel, Global.CharString[(int)currPlayActor.m_characterType]);
                m_InitSkill = true;
                break;
            }
        }
    }



    /// <summary>
    /// 加载玩家头像
    /// </summary>
    public void InitMainCharacterHp()
    {
    }

    /// <summary>
    /// All three backgrounds start inactive.
    /// </summary>
    public void InitEffect()
    {
        m_pauseBg = Instantiate(m_pauseBgPerfab) as GameObject;
        m_finishedBg = Instantiate(m_finishedBgPerfab) as GameObject;
        m_failBg = Instantiate(m_failBgPerfab) as GameObject;
        m_pauseBg.SetActiveRecursively(false);
        m_finishedBg.SetActiveRecursively(false);
        m_failBg.SetActiveRecursively(false);
    }

    /// <summary>
    /// Builds the intro overlay only when a prefab is set. It consists of a full-screen dim sprite,
    /// a banner sized from the light-bar sprite (twice its width, 35 times its height), a wave
    /// label made of a text plus the wave level, and a start label. InitWaveStarAnimation resets
    /// alphas and scales, and the state machine starts one second later when PlayWaveStarAnimation
    /// is invoked by name.
    /// </summary>
    public void InitWaveStart()
    {
        if (m_startWavePerfab)
        {
            m_startWave = Instantiate(m_startWavePerfab) as GameObject;
            GameBeginBg = m_startWave.transform.FindChild("GameBeginBg").GetComponent<PackedSprite>();
            GameBeginBg.Start();
            GameBeginBg.SetSize(Screen.width,Screen.height);

            StartBg = m_startWave.transform.FindChild("StartBg").GetComponent<PackedSprite>();
            LightLeft = StartBg.gameObject.transform.FindChild("LightLeft").GetComponent<PackedSprite>();
            LightRight = StartBg.gameObject.transform.FindChild("LightRight").GetComponent<PackedSprite>();
            LightLeftSp = m_startWave.transform.FindChild("StartBg/LightLeft").GetComponent<EZScreenPlacement>();
            LightRightSp = m_startWave.transform.FindChild("StartBg/LightRight").GetComponent<EZScreenPlacement>();

            // LightLeft is started so its width and height are valid before they size StartBg;
            // both bars stay hidden until state 1.
            LightLeft.Start();
            LightLeft.Hide(true);
            LightRight.Hide(true);

            //避免播放动画前显示了效果
            StartBg.Start();
            StartBg.SetSize(LightLeft.width * 2, LightLeft.height*35);

            WaveText = StartBg.gameObject.transform.FindChild("WaveText").GetComponent<SpriteText>();
            WaveText.Text = DataTables.GetTextDataByID(42,UICharacterSelect.LanguageType) + DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
            StartText = StartBg.gameObject.transform.FindChild("StartText").GetComponent<SpriteText>();
            StartText.Text = DataTables.GetTextDataByID(120,UICharacterSelect.LanguageType);

            InitWaveStarAnimation();

            Invoke("PlayWaveStarAnimation", 1.0f);
        }
    }

    /// <summary>
    /// Looks up the summary's named children, wires the two buttons to GoStore and GoNextRetry by
    /// name, clears the end state and deactivates the whole summary until StartWaveEnd.
    /// </summary>
    public void InitWaveEnd()
    {
        m_WaveEnd = Instantiate(m_WaveEndPerfabAndroid) as GameObject;
        WaveEndText = m_WaveEnd.transform.FindChild("WaveEndText").GetComponent<SpriteText>();
        WaveEndPanel = m_WaveEnd.transform.FindChild("WaveEndText").GetComponent<UIPanel>();

        WaveAwardText = m_WaveEnd.transform.FindChild("WaveAwardText").GetComponent<SpriteText>();
        WaveAwardNumText = m_WaveEnd.transform.FindChild("WaveAwardNumText").GetComponent<SpriteText>();

        CollectedText = m_WaveEnd.transform.FindChild("CollectedText").GetComponent<SpriteText>();
        CollectedNumText = m_WaveEnd.transform.FindChild("CollectedNumText").GetComponent<SpriteText>();

        ComboBonusText = m_WaveEnd.transform.FindChild("ComboBonusText").GetComponent<SpriteText>();
        ComboBonusNumText = m_WaveEnd.transform.FindChild("ComboBonusNumText").GetComponent<SpriteText>();

        WaveTotalText = m_WaveEnd.transform.FindChild("WaveTotalText").GetComponent<SpriteText>();
        WaveTotalNumText = m_WaveEnd.transform.FindChild("WaveTotalNumText").GetComponent<SpriteText>();

        CurTotalText = m_WaveEnd.transform.FindChild("CurTotalText").GetComponent<SpriteText>();
        CurTotalNumText = m_WaveEnd.transform.FindChild("CurTotalNumText").GetComponent<SpriteText>();

        StoreButtonText = m_WaveEnd.transform.FindChild("StoreButton/Text").GetComponent<SpriteText>();

        NextRetrtButtonText = m_WaveEnd.transform.FindChild("NextRetryButton/Text").GetComponent<SpriteText>();

        Unlock1Text = m_WaveEnd.transform.FindChild("Unlock1Text").GetComponent<SpriteText>();
        Unlock1Panel = m_WaveEnd.transform.FindChild("Unlock1Text").GetComponent<UIPanel>();

        Unlock2Text = m_WaveEnd.transform.FindChild("Unlock2Text").GetComponent<SpriteText>();
        Unlock2Panel = m_WaveEnd.transform.FindChild("Unlock2Text").GetComponent<UIPanel>();

        Unlock3Text = m_WaveEnd.transform.FindChild("Unlock3Text").GetComponent<SpriteText>();
        Unlock3Panel = m_WaveEnd.transform.FindChild("Unlock3Text").GetComponent<UIPanel>();

        UnlockBonusPanel = m_WaveEnd.transform.FindChild("UnlockBonus").GetComponent<UIPanel>();
        UnlockBonusIcon = m_WaveEnd.transform.FindChild("UnlockBonus/UnlockBonusIcon").GetComponent<PackedSprite>();
        UnlockBonusText = m_WaveEnd.transform.FindChild("UnlockBonus/UnlockBonusText").GetComponent<SpriteText>();


        StoreButton = m_WaveEnd.transform.FindChild("StoreButton").GetComponent<UIButton>();
        NextRetryButton = m_WaveEnd.transform.FindChild("NextRetryButton").GetComponent<UIButton>();
        StoreButton.scriptWithMethodToInvoke = this;
        StoreButton.methodToInvoke = "GoStore";
        NextRetryButton.scriptWithMethodToInvoke = this;
        NextRetryButton.methodToInvoke = "GoNextRetry";
        LockIcon = m_WaveEnd.transform.FindChild("LockIcon").GetComponent<PackedSprite>();
        DownLight = m_WaveEnd.transform.FindChild("DownLight").GetComponent<PackedSprite>();
        UpLight = m_WaveEnd.transform.FindChild("UpLight").GetComponent<PackedSprite>();

        ClearWaveEnd();
        m_WaveEnd.SetActiveRecursively(false);
    }

    /// <summary>
    /// Returns the summary flags to their start values; LateUpdate then runs the normal HUD again.
    /// </summary>
    public void ClearWaveEnd()
    {
        m_waveIsEnd = false;
        m_waveEndResult = false;
        m_waveEndState = 0;
    }

    /// <summary>
    /// wave end buttons: the store, or the next wave (the same wave again after a loss); the ending or rate screen first when due
    /// </summary>
    public void GoStore()
    {
        LeaveWave(false);
    }

    public void GoNextRetry()
    {
        LeaveWave(true);
    }

    /// <summary>
    /// Records the chosen destination in Ending.m_action and RateApp.m_action first, then decides
    /// what to show. The ending screen takes precedence over the rate prompt when both are due, and
    /// choosing it also calls SetEndStatus on the player data. When a screen is chosen, the summary
    /// is hidden and the screen instantiated; otherwise the next level or the shop scene is loaded
    /// at once.
    /// </summary>
    private void LeaveWave(bool next)
    {
        Ending.m_action = next ? Ending.EndingAction.Enter_NextWave : Ending.EndingAction.Enter_Store;
        RateApp.m_action = next ? RateApp.RateAppAction.Enter_NextWave : RateApp.RateAppAction.Enter_Store;
        GameObject screen = RateApp.NeedShowRateApp() ? m_rateAppPerfab : null;
        if (Ending.NeedShowEnding())
        {
            screen = m_endingPerfab;
            DataCache.CurrentPlayerInfo.SetEndStatus();
        }

        if (screen)
        {
            m_WaveEnd.SetActiveRecursively(false);
            Instantiate(screen);
        }
        else if (next)
        {
            Global.LoadNextLevel();
        }
        else
        {
            Global.LoadScene(Global.ShopSceneName);
        }
    }

    /// <summary>
    /// Restores full alpha on the four intro parts and sets the starting scales 1.5 and 2.0 that
    /// state 3 animates from.
    /// </summary>
    public void InitWaveStarAnimation()
    {
        Color color = StartBg.Color;
        color.a = 1;
        StartBg.Color = color;

        color = StartText.Color;
        color.a = 1;
        StartText.Color = color;

        color = WaveText.Color;
        color.a = 1;
        WaveText.Color = color;

        color = GameBeginBg.Color;
        color.a = 1;
        GameBeginBg.Color = color;

        StartText.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        WaveText.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
    }

    /// <summary>
    /// Invoked by name from InitWaveStart; the next Update picks up state 1.
    /// </summary>
    public void PlayWaveStarAnimation()
    {
        m_startWaveState = 1;
    }

    /// <summary>
    /// Completion callback of the last GameBeginBg fade; the check covers a sprite that is already
    /// gone.
    /// </summary>
    public void DestroyGameBeginBg(EZAnimation ani)
    {
        if (GameBeginBg)
        {
            Destroy(GameBeginBg.gameObject);
        }
    }

    /// <summary>
    /// Intro step: 0 waits for the invoke, 1 slides the bars in, 2 and 3 wait for both bars and
    /// then start the next move, 4 waits for the banner fade, and 5 means finished, which PauseGame
    /// requires.
    /// </summary>
    int m_startWaveState = 0;

    public void UpdateWaveStartAnimation()
    {
        switch (m_startWaveState)
        {
            case 0:
                break;
                
            case 1: 
                {
                    // Start and end points of the first slide. On a 960-wide screen with a
                    // 200-pixel bar, the left bar goes from -(200+480) = -680 to -80 and the right
                    // bar from 1160 to 80, both in 0.5 seconds.
                    Vector3 p1 = new Vector3(-(LightLeft.width + Screen.width / 2), LightLeftSp.screenPos.y, LightLeftSp.screenPos.z);
                    Vector3 p2 = new Vector3(-m_waveStartXfix, LightLeftSp.screenPos.y, LightLeftSp.screenPos.z);

                    Vector3 p3 = new Vector3(Screen.width + LightLeft.width, LightRightSp.screenPos.y, LightRightSp.screenPos.z);
                    Vector3 p4 = new Vector3(m_waveStartXfix, LightRightSp.screenPos.y, LightRightSp.screenPos.z);

                    LightLeft.Hide(false);
                    LightRight.Hide(false);

                    AnimateScreenPosition.Do(LightLeft.gameObject, EZAnimation.ANIM_MODE.FromTo, p1, p2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null, LightLeft.PositionFinish);
                    // The finish flags are cleared right after each move starts, and the next step
                    // waits until both are true again.
                    LightLeft.AnimatePositionFinish = false;
                    AnimateScreenPosition.Do(LightRight.gameObject, EZAnimation.ANIM_MODE.FromTo, p3, p4, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null, LightRight.PositionFinish);
                    LightRight.AnimatePositionFinish = false;

                    m_startWaveState = 2;

                    // The dim background fades from 1 to 0.5 over the same half second.
                    Color c1 = GameBeginBg.Color;
                    Color c2 = GameBeginBg.Color;

                    c1.a = 1;
                    c2.a = 0.5f;

                    FadeSprite.Do(GameBeginBg, EZAnimation.ANIM_MODE.FromTo,
                        c1,
                        c2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f);

                    // Hides the joystick when the move tutorial is still needed, and hides the
                    // switch button when the switch tutorial is needed but is not the one running.
                    if(TutorialManager.Active)
                    {
                        if(TutorialManager.Active.IsNeedTutorial(TutorialManager.TutorialIndex.Tutorial_Move))
                        {
                            DisableJoystick();
                        }
                        if(TutorialManager.Active.IsNeedTutorial(TutorialManager.TutorialIndex.Tutorial_Switch))
                        {
                            if(TutorialManager.Active.GetActiveType() != TutorialManager.TutorialIndex.Tutorial_Switch)
                            {
                                m_changeEquip.SetActiveRecursively(false);
                            }
                        }
                    }

                    break;
                }
            case 2:
                {
                    if (LightLeft.AnimatePositionFinish && LightRight.AnimatePositionFinish)
                    {
                        // The second move takes 1.5 seconds and crosses the bars to the opposite
                        // offsets: +80 for the left bar and -80 for the right.
                        Vector3 p1 = new Vector3(m_waveStartXfix, LightLeftSp.screenPos.y, LightLeftSp.screenPos.z);
                        Vector3 p2 = new Vector3(-m_waveStartXfix, LightRightSp.screenPos.y, LightRightSp.screenPos.z);
                        AnimateScreenPosition.Do(LightLeft.gameObject, EZAnimation.ANIM_MODE.FromTo,p1, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 1.5f, 0.0f, null, LightLeft.PositionFinish);
                        LightLeft.AnimatePositionFinish = false;
                        AnimateScreenPosition.Do(LightRight.gameObject, EZAnimation.ANIM_MODE.FromTo,p2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 1.5f, 0.0f, null, LightRight.PositionFinish);
                        LightRight.AnimatePositionFinish = false;
                        m_startWaveState = 3;
                    }
                    break;
                }
            case 3:
                {
                    if (LightLeft.AnimatePositionFinish && LightRight.AnimatePositionFinish)
                    {
                        // The third move sends the bars off the opposite sides in 0.5 seconds, the
                        // left one to 960+200 = 1160 on a 960-wide screen. At the same time the
                        // banner fades out over 1 second, and its finish flag is what state 4
                        // waits on.
                        Vector3 p1 = new Vector3(Screen.width + LightLeft.width, LightLeftSp.screenPos.y, LightLeftSp.screenPos.z);
                        Vector3 p2 = new Vector3(-(Screen.width + LightLeft.width), LightRightSp.screenPos.y, LightRightSp.screenPos.z);
                        AnimateScreenPosition.Do(LightLeft.gameObject, EZAnimation.ANIM_MODE.FromTo, p1, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null, LightLeft.PositionFinish);
                        LightLeft.AnimatePositionFinish = false;
                        AnimateScreenPosition.Do(LightRight.gameObject, EZAnimation.ANIM_MODE.FromTo, p2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null, LightRight.PositionFinish);
                        LightRight.AnimatePositionFinish = false;

                        Color c1 = StartBg.Color;
                        Color c2 = StartBg.Color;

                        c1.a = 1;
                        c2.a = 0;

                        FadeSprite.Do(StartBg, EZAnimation.ANIM_MODE.FromTo,
                            c1,
                            c2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 1.0f, 0.0f, null, StartBg.AlphaFinish);
                        StartBg.AnimateAlphaFinish = false;
                        
                        c1 = WaveText.Color;
                        c2 = WaveText.Color;

                        c1.a = 1;
                        c2.a = 0;

                        FadeText.Do(WaveText, EZAnimation.ANIM_MODE.FromTo,
                            c1,
                            c2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.3f, 0.0f);

                        // Both labels fade out in 0.3 seconds while doubling from their reset
                        // scales, 2 to 4 and 1.5 to 3.
                        Vector3 s1 = new Vector3(2.0f, 2.0f, 2.0f);
                        Vector3 s2 = new Vector3(4.0f, 4.0f, 4.0f);

                        AnimateScale.Do(WaveText.gameObject, EZAnimation.ANIM_MODE.FromTo,
                           s1,
                           s2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.3f, 0.0f);
                        
                        c1 = StartText.Color;
                        c2 = StartText.Color;

                        c1.a = 1;
                        c2.a = 0;

                        FadeText.Do(StartText, EZAnimation.ANIM_MODE.FromTo,
                            c1,
                            c2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.3f, 0.0f);

                        s1.x = 1.5f;
                        s1.y = 1.5f;
                        s1.z = 1.5f;

                        s2.x = 3.0f;
                        s2.y = 3.0f;
                        s2.z = 3.0f;

                        AnimateScale.Do(StartText.gameObject, EZAnimation.ANIM_MODE.FromTo,
                           s1,
                           s2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.3f, 0.0f);

                        c1 = GameBeginBg.Color;
                        c2 = GameBeginBg.Color;
                        // The dim background continues from the 0.5 it reached in state 1 down to
                        // 0, and DestroyGameBeginBg then removes it.
                        c1.a = 0.5f;
                        c2.a = 0;
                        FadeSprite.Do(GameBeginBg, EZAnimation.ANIM_MODE.FromTo,
                            c1,
                            c2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.3f, 0.0f, null,DestroyGameBeginBg);

                        m_startWaveState = 4;
                    }
                    break;
                }
            case 4:
                {
                    // When the banner has faded the intro is over, and the move tutorial starts if
                    // a tutorial manager exists.
                    if (StartBg.AnimateAlphaFinish)
                    {
                        m_startWaveState = 5;
                        if(TutorialManager.Active)
                        {
                            TutorialManager.Active.StartTutorial(TutorialManager.TutorialIndex.Tutorial_Move);
                        }
                    }
                    break;
                }
            case 5:
                {
                    // Final state; nothing more happens.
                    break;
                }
        }
    }

    //………………………………………………………………………………………………………………………………
    //处理玩家头像
    private void processMainCharHpFollow()
    {
        // Runs for player indices 0 to 3. A visible player gets a widget, created on first need,
        // placed above its collider and clamped to the screen edge, with its bar cut to the HP
        // ratio. Widgets of players that are teleporting, vanishing or hiding the bar are
        // deactivated.
        for (int i = 0; i < 4; i++)
        {
            GameObject currPlayObj = UserControlPlay.GetPlayerByIndex(i);
            //有对应玩家对象
            if (currPlayObj)
            {
                Actor currPlayActor = currPlayObj.GetComponent<Actor>();
                if (currPlayActor)
                {
                    if (!currPlayActor.IsTeleporting() && !currPlayActor.IsVanishing() && !currPlayActor.IsHidingHpBar())
                    {
                        //结合头像组件主缓存
                        if (null == m_playerHpList[i])
                        {
                            m_playerHpList[i] = Instantiate(m_playerHpPerfab) as GameObject;

                        }
                        else if (!m_playerHpList[i].active)
                        {
                            m_playerHpList[i].SetActiveRecursively(true);
                        }

                        if (m_mainPlayerTemp[i].screnPlace == null)
                        {
                            m_mainPlayerTemp[i].screnPlace = m_playerHpList[i].GetComponent<EZScreenPlacement>();
                        }
                        EZScreenPlacement ezsp = m_mainPlayerTemp[i].screnPlace;
                        //玩家头像对象坐标位置为对象位置加其包围盒的高度（Y）
                        Vector3 pos = currPlayObj.transform.position;
                        // The position is the transform raised by the collider's bounds height,
                        // then projected to screen. Screen y counts up from the bottom, so it is
                        // converted to the HUD convention of 0 at the top and negative downwards:
                        // on a 720-pixel screen, y 600 becomes -120. x is then nudged 8 pixels
                        // right.
                        pos.y = pos.y + currPlayObj.collider.bounds.size.y;
                        pos = Camera.main.WorldToScreenPoint(pos);
						pos.y = Screen.height - pos.y;
						pos.y = -pos.y;
						pos.x += 8;

                        float maxHp = (currPlayActor.GetActorAttr(Attribute.AttributeEnum.MaxHP));
                        float currHp = (currPlayActor.Hitpoint);
                        float hpScale = 1;
                        if (m_mainPlayerTemp[i].Hp == null)
                        {
                            m_mainPlayerTemp[i].Hp = m_playerHpList[i].transform.FindChild("Hp").GetComponent<PackedSprite>();
                        }
                        PackedSprite hpSprite = m_mainPlayerTemp[i].Hp;
                        if (m_mainPlayerTemp[i].HpBg == null)
                        {
                            m_mainPlayerTemp[i].HpBg = m_playerHpList[i].transform.FindChild("HpBg").GetComponent<PackedSprite>();
                        }
                        PackedSprite HpBg = m_mainPlayerTemp[i].HpBg;

                        if (m_mainPlayerTemp[i].HpHurtBg == null)
                        {
                            m_mainPlayerTemp[i].HpHurtBg = m_playerHpList[i].transform.FindChild("HpHurtBg").GetComponent<PackedSprite>();
                        }
                        PackedSprite HpHurtBg = m_mainPlayerTemp[i].HpHurtBg;

                        if (m_mainPlayerTemp[i].HpLittle == null)
                        {
                            m_mainPlayerTemp[i].HpLittle = m_playerHpList[i].transform.FindChild("HpLittle").GetComponent<PackedSprite>();
                        }
                        PackedSprite hpLittleSprite = m_mainPlayerTemp[i].HpLittle;
                        if (m_mainPlayerTemp[i].HpscrenPlace == null)
                        {
                            m_mainPlayerTemp[i].HpscrenPlace = m_playerHpList[i].transform.FindChild("Hp").GetComponent<EZScreenPlacement>();
                        }
                        EZScreenPlacement curscrenPlace = m_mainPlayerTemp[i].HpscrenPlace;

                        if (m_mainPlayerTemp[i].HpLittlescrenPlace == null)
                        {
                            m_mainPlayerTemp[i].HpLittlescrenPlace = m_playerHpList[i].transform.FindChild("HpLittle").GetComponent<EZScreenPlacement>();
                        }
                        EZScreenPlacement curLimitscrenPlace = m_mainPlayerTemp[i].HpLittlescrenPlace;

                        // The widget is shifted left by half the hurt background's width and up by
                        // its height, keeping the placement's own depth.
                        pos.z = ezsp.screenPos.z;
                        pos.x -= (HpHurtBg.width)/2;
                        pos.y += HpHurtBg.height;

                        // Clamp bounds for a bar pushed to the edge. With a 100 by 20 hurt
                        // background on a 960 by 640 screen, they are left 70, right 840, top -30
                        // and bottom -610.
                        float left = (HpHurtBg.width)/2 + HpOffset;
                        float right = Screen.width - ((HpHurtBg.width)+ HpOffset - RightHpXfix);
                        float top = -((HpHurtBg.height)/2 + HpOffset);
                        float bottom = -Screen.height + (HpHurtBg.height)/2 + HpOffset;

                        Vector2 interPos = pos;
                        // RadarScan replaces the point only when it lies off screen, and its
                        // result has no depth, so z is restored.
                        if (RadarScan(ref interPos, left, right, top, bottom))
                        {
                            pos = interPos;
                            pos.z = ezsp.screenPos.z;
                        }

                        ezsp.PositionOnScreen(pos);
                        // Without a positive max HP the ratio stays 1.
                        if (maxHp > 0)
                        {
                            hpScale = currHp / maxHp;
                        }

                        // Truncation is skipped on a hidden bar and when the ratio is unchanged;
                        // the little bar keeps its own last value because it may be hidden when
                        // the big one changes.
                        if (!hpSprite.IsHidden() && m_mainPlayerTemp[i].lastHpScal != hpScale)
                        {
                            m_mainPlayerTemp[i].lastHpScal = hpScale;
                            hpSprite.TruncateRight(hpScale);
                        }

                        if (!hpLittleSprite.IsHidden() && m_mainPlayerTemp[i].lastHpDyingScal != hpScale)
                        {
                            m_mainPlayerTemp[i].lastHpDyingScal = hpScale;
                            hpLittleSprite.TruncateRight(hpScale);
                        }

                        // At 0 HP the widget is hidden. Above a ratio of 0.3 the normal bar shows
                        // and the dying overlay stops; at or below it the little bar shows and the
                        // overlay starts. For example, 50 of 200 HP is 0.25, so the dying state
                        // begins.
                        if (currHp <= 0)
                        {
                            if (m_playerHpList[i].active)
                            {
                                m_playerHpList[i].SetActiveRecursively(false);
                            }
                        }
                        else if (hpScale > m_DyingHpScale)
                        {
                            hpLittleSprite.Hide(true);
                            hpSprite.Hide(false);
                            StopPlayerDiying();
                        }
                        else
                        {
                            hpSprite.Hide(true);
                            hpLittleSprite.Hide(false);
                            StarPlayerDiying();
                        }
                    }//玩家挂了头像消失
                    else
                    {
                        if (null != m_playerHpList[i])
                        {
                            m_playerHpList[i].SetActiveRecursively(false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirrors the switch button's OVER state on its "Active" child, changing the active state only
    /// when it differs.
    /// </summary>
    private void processChangeEquip()
    {
        if (m_changeEquipActive)
        {
            UIButton button = m_changeEquip.GetComponent<UIButton>();
            if (button)
            {
                if (button.controlState == UIButton.CONTROL_STATE.OVER)
                {
                    if (!m_changeEquipActive.active)
                    {
                        m_changeEquipActive.SetActiveRecursively(true);
                    }
                }
                else
                {
                    if (m_changeEquipActive.active)
                    {
                        m_changeEquipActive.SetActiveRecursively(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same hover mirroring for the pause button and its "Active" child.
    /// </summary>
    private void processPause()
    {
        if (m_pause)
        {
            UIButton button = m_pause.GetComponent<UIButton>();
            if (button)
            {
                if (button.controlState == UIButton.CONTROL_STATE.OVER)
                {
                    if (!m_pauseActive.active)
                    {
                        m_pauseActive.SetActiveRecursively(true);
                    }
                }
                else
                {
                    if (m_pauseActive.active)
                    {
                        m_pauseActive.SetActiveRecursively(false);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Unity calls this with true on pause and with false on resume; either way PauseGame runs, and
    /// its own checks decide.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        PauseGame();
    }

    //---------------------------------------
    //暂停ingame某一些事件
    //-------------------
    void Pause(string s)
    {
        //暂停
    }

    /// <summary>
    /// Pauses only from the running state, when no revive menu is showing, this instance is
    /// registered, the skill bar is built, a LevelInfo exists and the intro has finished. It hides
    /// the HUD with blur, calls AdMobManager.ShowAdMob and activates the pause background;
    /// processGameMenu in LateUpdate shows the menu itself.
    /// </summary>
    public void PauseGame()
    {
        if(false == LevelInfo.GAME_PAUSE)
        {
            if ((m_reviveObject == null || m_reviveObject.active == false) )
            {
                if (null != Active && m_InitSkill && null != LevelInfo.Active && m_startWaveState == 5) 
                {
                    LevelInfo.GAME_PAUSE = true;
                    HidePauseButton(true);
                    AdMobManager.ShowAdMob();
                    m_pauseBg.SetActiveRecursively(true);
                }
            }
        }
    }

    /// <summary>
    /// Reverses PauseGame: restores the HUD with blur off, hides the ad and deactivates the
    /// background. It needs LevelInfo.Active.
    /// </summary>
    public void UnPauseGame()
    {
        if (LevelInfo.GAME_PAUSE && null != LevelInfo.Active)
        {
            LevelInfo.GAME_PAUSE = false;
            ShowPauseButton(true);
            AdMobManager.HideAdMob();
            m_pauseBg.SetActiveRecursively(false);
        }
    }

    private void processEnemyCharHpFollow()
    {
        //获得关卡当前敌人列表
        List<GameObject> currEnemyObjListTemp = LevelInfo.Active.m_currentEnemyObjects;
        //显示当前界面可以显示的敌人血条
        GameObject[] showEnemyObjs = currEnemyObjListTemp.ToArray();

        // enemyCount is the next free slot. Enemies get slots in list order, skipping missing
        // objects, missing actors, teleporting or vanishing enemies and those at 0 HP.
        int enemyCount = 0;
        foreach (GameObject enemyObj in showEnemyObjs)
        {
            if (enemyObj)
            {
                Actor enemyActor = enemyObj.GetComponent<Actor>();

                if (null != enemyActor && !enemyActor.IsTeleporting() && !enemyActor.IsVanishing()) 
                {
                    Vector3 pos = enemyObj.transform.position;
                    pos.y = pos.y + enemyObj.collider.bounds.size.y;
                    // Same projection and y conversion as for players, without the x nudge;
                    // lastEnemyPos keeps the unclamped point for the icon fade below.
                    pos = Camera.main.WorldToScreenPoint(pos);
                    pos.y = Screen.height - pos.y;
                    pos.y = -pos.y;
                    Vector3 lastEnemyPos = pos;

                    float maxHp = (enemyActor.GetActorAttr(Attribute.AttributeEnum.MaxHP));
                    float currHp = (enemyActor.Hitpoint);
                    float hpScale = 1;

                    if (maxHp > 0)
                    {
                        hpScale = currHp / maxHp;
                    }

                    if (hpScale > 0)
                    {
                        // Once every slot is taken, the remaining enemies are passed over without
                        // a bar.
                        if (enemyCount < 0 || enemyCount >= Global.MAX_ENEMY_NUM)
                        {
                            continue;
                        }
                        
                        if (!m_enmeyHpList[enemyCount].active)
                        {
                            m_enmeyHpList[enemyCount].SetActiveRecursively(true);
                        }

                        if(null == m_enemyTemp[enemyCount].screnPlace)
                        {
                            m_enemyTemp[enemyCount].screnPlace = m_enmeyHpList[enemyCount].GetComponent<EZScreenPlacement>();
                        }
                        EZScreenPlacement ezsp = m_enemyTemp[enemyCount].screnPlace;

                        if (null == m_enemyTemp[enemyCount].EnmeyBg)
                        {
                            m_enemyTemp[enemyCount].EnmeyBg = m_enmeyHpList[enemyCount].transform.FindChild("EnmeyBg").GetComponent<PackedSprite>();
                        }
                        PackedSprite EnmeyBg = m_enemyTemp[enemyCount].EnmeyBg;
                        if (null == m_enemyTemp[enemyCount].EnmeyHp)
                        {
                            m_enemyTemp[enemyCount].EnmeyHp = m_enmeyHpList[enemyCount].transform.FindChild("EnmeyHp").GetComponent<PackedSprite>();
                        }
                        PackedSprite EnmeyHp = m_enemyTemp[enemyCount].EnmeyHp;
                        if (null == m_enemyTemp[enemyCount].EnmeyIcon)
                        {
                            m_enemyTemp[enemyCount].EnmeyIcon = m_enmeyHpList[enemyCount].transform.FindChild("EnmeyIcon").GetComponent<PackedSprite>();
                        }
                        PackedSprite EnmeyIcon = m_enemyTemp[enemyCount].EnmeyIcon;

                        pos.z = ezsp.screenPos.z;

                        // Compared with the slot's last ratio, which starts at 0; only ratios
                        // above 0 reach here, so a slot's first use always applies a cut.
                        if (m_enemyTemp[enemyCount].lastHpScal != hpScale)
                        {
                            m_enemyTemp[enemyCount].lastHpScal = hpScale;
                            EnmeyHp.TruncateRight(hpScale);
                        }

                        // Edge bounds lie one icon size in from each side.
                        float left = EnmeyIcon.width;
                        float right = (Screen.width) - EnmeyIcon.width;
                        float top = -EnmeyIcon.height;
                        float bottom = -(Screen.height) + EnmeyIcon.height;

                        Vector2 interPos = pos;

                        // Off screen, the bar gives way to the icon at the clamped edge point.
                        if (RadarScan(ref interPos, left, right, top, bottom))
                        {
                            EnmeyBg.Hide(true);
                            EnmeyHp.Hide(true);
                            EnmeyIcon.Hide(false);
                            pos = interPos;
                            pos.z = ezsp.screenPos.z;

                            if (m_enemyIconList)
                            {
                                string currIconStr = enemyActor.CharacterHpIcon;

                                // Cached per slot and looked up again when the enemy in the slot
                                // has a different icon name; a name with no matching child leaves
                                // the icon as it was.
                                if(null == m_enemyTemp[enemyCount].iconChild || m_enemyTemp[enemyCount].iconName != currIconStr)
                                {
                                    m_enemyTemp[enemyCount].iconChild = m_enemyIconList.transform.FindChild(currIconStr);
                                }
                                Transform childTf = m_enemyTemp[enemyCount].iconChild;

                                if (childTf)
                                {
                                    if (null == m_enemyTemp[enemyCount].icon || m_enemyTemp[enemyCount].iconName != currIconStr)
                                    {
                                        m_enemyTemp[enemyCount].icon = childTf.GetComponent<PackedSprite>();
                                        m_enemyTemp[enemyCount].iconName = currIconStr;
                                    }

                                    PackedSprite iconPSP = m_enemyTemp[enemyCount].icon;
                                    // UVs are copied only when they differ.
                                    if (EnmeyIcon.GetUVs() != iconPSP.GetUVs())
                                    {
                                        EnmeyIcon.SetUVs(iconPSP.GetUVs());
                                    }
                                    //处理敌人距离远近 透明度随远近变化 如果出生点的敌人和现在一样透明度为1 与人物中心越近
                                    //透明度越接近1 反之越接近0

                                    Vector3 bornPos = enemyActor.GetBornScreenPos();
                                    // The born position gets the same y conversion. The icon's
                                    // alpha is the enemy's distance from its born point divided by
                                    // the edge point's distance from it: with the edge point 400
                                    // pixels from the born point and the enemy 200 away, alpha is
                                    // 0.5; a zero edge distance keeps alpha 1.
                                    bornPos.y = Screen.height - bornPos.y;
                                    bornPos.y = -bornPos.y;
                                    float disMDIcon = Vector3.Distance(interPos, bornPos);
                                    float disMDMain = Vector3.Distance(lastEnemyPos, bornPos);
                                    Color aC = EnmeyIcon.Color;
                                    aC.a = 1;
                                    if (disMDIcon > 0)
                                    {
                                        aC.a = (disMDMain) / (disMDIcon);
                                    }
                                    EnmeyIcon.Color = aC;
                                }
                            }
                            ezsp.PositionOnScreen(pos);
                        }
                        else
                        {
                            EnmeyBg.Hide(false);
                            EnmeyHp.Hide(false);
                            EnmeyIcon.Hide(true);
                            ezsp.PositionOnScreen(pos);
                        }

                        enemyCount++;
                    }
                }
            }
        }

        // Slots not filled this frame are deactivated.
        for (int i = enemyCount; i < Global.MAX_ENEMY_NUM; i++)
        {
            if (m_enmeyHpList[i].active)
            {
                m_enmeyHpList[i].SetActiveRecursively(false);
            }
        }
    }

    /// <summary>
    /// Flashes the hurt background of player 0 to 3 from alpha 1 to 0 over half a second, starting
    /// only when its AnimateAlphaFinish is true; other indexes and players without a widget are
    /// ignored.
    /// </summary>
    public void CharacterHurt(Global.CharIndex type)
    {
        int index = ((int)type);
        if (index >= 0 && index < 4)
        {
            if (m_playerHpList[index])
            {
                PackedSprite hpHurtBg = m_playerHpList[index].transform.FindChild("HpHurtBg").GetComponent<PackedSprite>();

                if (hpHurtBg.AnimateAlphaFinish)
                {
                    Color c1 = hpHurtBg.Color;
                    Color c2 = hpHurtBg.Color;
                    c1.a = 1;
                    c2.a = 0;
                    hpHurtBg.Hide(false);
                    FadeSprite.Do(hpHurtBg, EZAnimation.ANIM_MODE.FromTo,
                        c1,
                       c2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null,
                       hpHurtBg.AlphaFinish);
                }
            }
        }
    }

    /// <summary>
    /// 开始主角濒死状态提示
    /// </summary>
    public void StarPlayerDiying()
    {
        // Starts only from NONE, so the per-frame calls from processMainCharHpFollow do not
        // restart the loop.
        if (PLAYER_DIYING_SATET.NONE == m_palyerDiyingState && m_playerDiying)
        {
            m_palyerDiyingState = PLAYER_DIYING_SATET.INIT;
            m_playerDiying.SetActiveRecursively(true);
        }
    }

    /// <summary>
    /// Sets each direct child sprite to half alpha; the next frame's step then starts fading from
    /// there.
    /// </summary>
    public void processInitPlayerDiying()
    {
        if (m_playerDiying)
        {
            int childCount = m_playerDiying.transform.GetChildCount();
            for (int i = 0; i < childCount; i++)
            {
                PackedSprite aPackedSprite = m_playerDiying.transform.GetChild(i).GetComponent<PackedSprite>();
                if (aPackedSprite && m_playerDiying)
                {
                    Color c = aPackedSprite.Color;
                    c.a = 0.5f;
                    aPackedSprite.Color = c;
                }
            }
            m_palyerDiyingState = PLAYER_DIYING_SATET.FADE;
        }
    }

    /// <summary>
    /// Starts a half-second fade from 0.5 to 0 on each child sprite and clears its finish flag;
    /// WAIT_FADE then waits for the fades.
    /// </summary>
    public void processFadePlayerDiying()
    {
        if (m_playerDiying)
        {
            int childCount = m_playerDiying.transform.GetChildCount();
            for (int i = 0; i < childCount; i++)
            {
                PackedSprite aPackedSprite = m_playerDiying.transform.GetChild(i).GetComponent<PackedSprite>();
                if (aPackedSprite && m_playerDiying)
                {
                    Color c1 = aPackedSprite.Color;
                    Color c2 = aPackedSprite.Color;
                    c1.a = 0.5f;
                    c2.a = 0;
                    FadeSprite.Do(aPackedSprite, EZAnimation.ANIM_MODE.FromTo,
                        c1,
                       c2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null,
                       aPackedSprite.AlphaFinish);
                    aPackedSprite.AnimateAlphaFinish = false;
                }
            }
            m_palyerDiyingState = PLAYER_DIYING_SATET.WAIT_FADE;
        }
    }

    /// <summary>
    /// Moves to SHOW once no child sprite reports an unfinished fade; children without a
    /// PackedSprite do not count.
    /// </summary>
    public void processFadeWaitPlayerDiying()
    {
        if (m_playerDiying)
        {
            bool isFinish = true;
            int childCount = m_playerDiying.transform.GetChildCount();
            for (int i = 0; i < childCount; i++)
            {
                PackedSprite aPackedSprite = m_playerDiying.transform.GetChild(i).GetComponent<PackedSprite>();
                if (aPackedSprite && m_playerDiying)
                {
                    if (!aPackedSprite.AnimateAlphaFinish)
                    {
                        isFinish = false;
                        break;
                    }
                }
            }

            if (isFinish)
            {
                m_palyerDiyingState = PLAYER_DIYING_SATET.SHOW;
            }
        }
    }

    /// <summary>
    /// Fades back from 0 to 0.5 over half a second, on the children whose previous fade has
    /// finished.
    /// </summary>
    public void processShowPlayerDiying()
    {
        if (m_playerDiying)
        {
            int childCount = m_playerDiying.transform.GetChildCount();
            for (int i = 0; i < childCount; i++)
            {
                PackedSprite aPackedSprite = m_playerDiying.transform.GetChild(i).GetComponent<PackedSprite>();
                if (aPackedSprite && m_playerDiying && aPackedSprite.AnimateAlphaFinish)
                {
                    Color c1 = aPackedSprite.Color;
                    Color c2 = aPackedSprite.Color;


                    c1.a = 0;
                    c2.a = 0.5f;
                    FadeSprite.Do(aPackedSprite, EZAnimation.ANIM_MODE.FromTo,
                        c1,
                       c2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null,
                       aPackedSprite.AlphaFinish);
                    aPackedSprite.AnimateAlphaFinish = false;
                }
            }
            m_palyerDiyingState = PLAYER_DIYING_SATET.WAIT_SHOW;
        }
    }

    /// <summary>
    /// Goes back to FADE, so the overlay pulses between 0.5 and 0 about once a second until
    /// StopPlayerDiying.
    /// </summary>
    public void processShowWaitPlayerDiying()
    {
        if (m_playerDiying)
        {
            bool isFinish = true;
            int childCount = m_playerDiying.transform.GetChildCount();
            for (int i = 0; i < childCount; i++)
            {
                PackedSprite aPackedSprite = m_playerDiying.transform.GetChild(i).GetComponent<PackedSprite>();
                if (aPackedSprite && m_playerDiying)
                {
                    if (!aPackedSprite.AnimateAlphaFinish)
                    {
                        isFinish = false;
                        break;
                    }
                }
            }

            if (isFinish)
            {
                m_palyerDiyingState = PLAYER_DIYING_SATET.FADE;
            }
        }
    }

    /// <summary>
    ///  更新主角濒死状态提示
    /// </summary>
    public void UpdatePlayerDiying()
    {
        // Runs one step per LateUpdate frame; NONE does nothing.
        switch (m_palyerDiyingState)
        {
            case PLAYER_DIYING_SATET.NONE:
                {
                    break;
                }
            case PLAYER_DIYING_SATET.INIT:
                {
                    processInitPlayerDiying();
                    break;
                }
            case PLAYER_DIYING_SATET.FADE:
                {
                    processFadePlayerDiying();
                    break;
                }
            case PLAYER_DIYING_SATET.WAIT_FADE:
                {
                    processFadeWaitPlayerDiying();
                    break;
                }
            case PLAYER_DIYING_SATET.SHOW:
                {
                    processShowPlayerDiying();
                    break;
                }
            case PLAYER_DIYING_SATET.WAIT_SHOW:
                {
                    processShowWaitPlayerDiying();
                    break;
                }
        }
    }

    /// <summary>
    /// 结束主角濒死状态叫停
    /// </summary>
    public void StopPlayerDiying()
    {
        // Returns to NONE and hides the overlay; alphas stay as they are until the INIT step
        // resets them next time.
        if (m_playerDiying)
        {
            m_palyerDiyingState = PLAYER_DIYING_SATET.NONE;
            m_playerDiying.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// 雷达扫描 计算交点
    /// </summary>
    /// <param name='pos'></param>
    /// <param name='left'></param>
    /// <param name='right'></param>
    /// <param name='top'></param>
    /// <param name='bottom'></param>
    private bool RadarScan(ref Vector2 pos, float left, float right, float top, float bottom)
    {
        // Pulls a point lying off screen back to the border along the line from the screen centre,
        // in HUD coordinates with y 0 at the top and -Screen.height at the bottom. Each axis that
        // is out is first set to its bound and its side recorded. The centre-to-point ray is then
        // tested against the recorded sides in the order top, right, bottom, left, and the first
        // hit inside its side sets the other coordinate before a final clamp. On 800 by 600,
        // (1000,-300) becomes (right,-300); on-screen points return false unchanged.
        Vector2 rootPoint = new Vector2(Screen.width / 2, -Screen.height / 2);
        Vector2 checkPoint = new Vector2(pos.x, pos.y);
        Vector2 ulPoint = new Vector2(0, 0);
        Vector2 urPoint = new Vector2(Screen.width, 0);
        Vector2 llPoint = new Vector2(0, -Screen.height);
        Vector2 lrPoint = new Vector2(Screen.width, -Screen.height);

        // Points are made relative to the centre so the ray starts at the origin; a real edge hit
        // can never be the origin, which lets zero mean "no hit" below.
        Vector2 adjCheckPoint = checkPoint - rootPoint;
        Vector2 adjULPoint = ulPoint - rootPoint;
        Vector2 adjURPoint = urPoint - rootPoint;
        Vector2 adjLLPoint = llPoint - rootPoint;
        Vector2 adjLRPoint = lrPoint - rootPoint;

        // Debug drawing only; it does not affect the result.
        Debug.DrawLine(checkPoint, rootPoint, Color.red);

        bool isOut = false;
        int lastOutFlag = 0;


        // A point can be out on one horizontal side and one vertical side at most, hence the else
        // branches.
        if (pos.x < 0)
        {
            pos.x = left; //LEFT
            isOut = true;
            lastOutFlag |= (1 << (int)DirectionFlag.LEFT);
        }

        else if (pos.x > Screen.width)
        {
            pos.x = right; //RIGHT
            isOut = true;
            lastOutFlag |= (1 << (int)DirectionFlag.RIGHT);
        }

        if (pos.y > 0)
        {
            pos.y = top;//UP
            isOut = true;
            lastOutFlag |= (1 << (int)DirectionFlag.TOP);
        }

        else if (pos.y < -Screen.height)
        {
            pos.y = bottom;//DOWN
            isOut = true;
            lastOutFlag |= (1 << (int)DirectionFlag.BOTTOM);
        }

        if (isOut)
        {
            Vector2 interPoint = Vector2.zero;
            DirectionFlag aFlag = DirectionFlag.LEFT;
            for (int i = 0; i < 4; i++)
            {
                switch (i)
                {
                    case 0:  //verify up position 
                        {
                            if ((lastOutFlag & (1 << (int)DirectionFlag.TOP)) != 0)
                            {
                                interPoint = Global.GetPointIntersection(Vector2.zero, adjCheckPoint, adjULPoint, adjURPoint);

                                // A hit outside the side's extent is discarded. For a point beyond
                                // a corner, the ray may cross the top line past the right edge,
                                // and the right side is then tried next.
                                if (interPoint.x < adjULPoint.x || interPoint.x > adjURPoint.x)
                                {
                                    interPoint = Vector2.zero;
                                }
                                aFlag = DirectionFlag.TOP;
                            }
                        }
                        break;
                    case 1:
                        {
                            if ((lastOutFlag & (1 << (int)DirectionFlag.RIGHT)) != 0)
                            {
                                interPoint = Global.GetPointIntersection(Vector2.zero, adjCheckPoint, adjURPoint, adjLRPoint);

                                if (interPoint.y > adjURPoint.y || interPoint.y < adjLRPoint.y)
                                {
                                    interPoint = Vector2.zero;
                                }
                                aFlag = DirectionFlag.RIGHT;
                            }
                        }

                        break;
                    case 2:
                        {
                            if ((lastOutFlag & (1 << (int)DirectionFlag.BOTTOM)) != 0)
                            {
                                interPoint = Global.GetPointIntersection(Vector2.zero, adjCheckPoint, adjLRPoint, adjLLPoint);
                                if (interPoint.x < adjLLPoint.x || interPoint.x > adjLRPoint.x)
                                {
                                    interPoint = Vector2.zero;
                                }
                                aFlag = DirectionFlag.BOTTOM;
                            }
                        }
                        break;
                    case 3:
                        {
                            if ((lastOutFlag & (1 << (int)DirectionFlag.LEFT)) != 0)
                            {
                                interPoint = Global.GetPointIntersection(Vector2.zero, adjCheckPoint, adjLLPoint, adjULPoint);

                                if (interPoint.y > adjULPoint.y || interPoint.y < adjLLPoint.y)
                                {
                                    interPoint = Vector2.zero;
                                }
                                aFlag = DirectionFlag.LEFT;
                            }
                        }
                        break;
                }
                if (interPoint != Vector2.zero)
                {
                    // A top or bottom hit sets x from the ray, and a left or right hit sets y; the
                    // other coordinate keeps the bound set above.
                    if (aFlag == DirectionFlag.TOP || aFlag == DirectionFlag.BOTTOM)
                    {
                        pos.x = (rootPoint + interPoint).x;
                    }
                    else
                    {
                        pos.y = (rootPoint + interPoint).y;
                    }

                    // The final clamp keeps the marker within the margins the caller passed in.
                    if (pos.x < left)
                    {
                        pos.x = left;
                    }
                    else if (pos.x > right)
                    {
                        pos.x = right;
                    }

                    if (pos.y > top)
                    {
                        pos.y = top;
                    }
                    else if (pos.y < bottom)
                    {
                        pos.y = bottom;
                    }
                    break;
                }
            }
        }
        return isOut;
    }

    //技能条Update
    private void processSkillUpdate()
    {
        // Refreshes the skill buttons of the first player index that has an Actor: cooldown
        // number, dimmed state and highlight. It does nothing before the bar is built.
        if (!m_InitSkill)
        {
        	return ;
        }
        
        Actor playerActor = null;
        for (int i = 0; i < 4; i++)
        {
            GameObject currPlayObj = UserControlPlay.GetPlayerByIndex(i);
            //有对应玩家对象
            if (currPlayObj)
            {
                playerActor = currPlayObj.GetComponent<Actor>();
                if (playerActor)
                {
                    break;
                }
            }
        }

        if (playerActor)
        {
            for (int i = 0; i < playerActor.GetSkillNum(false); i++)
            {
                Skill skill = playerActor.GetSkill(i);
                
                if (skill)
                {
                    //初始化技能面板上对象及相关对象组件
                    if (null == m_skillTemp[i].skillTR)
                    {
                        // Parts are looked up on first need and cached in m_skillTemp.
                        m_skillTemp[i].skillTR = m_SkillCollect.transform.FindChild(skill.UI_NAME);
                    }
                    Transform ts = m_skillTemp[i].skillTR;
                    
                    if (ts)
                    {
                        if (null == m_skillTemp[i].button)
                        {
                            m_skillTemp[i].button = ts.FindChild("SkillBg").GetComponent<UIButton>();
                        }
                        UIButton button = m_skillTemp[i].button;
                        
                        if (null == m_skillTemp[i].SkillActive)
                        {
                            m_skillTemp[i].SkillActive = ts.FindChild("SkillActive").GetComponent<PackedSprite>();
                        }
                        PackedSprite SkillActive = m_skillTemp[i].SkillActive;
                        
                        if (null == m_skillTemp[i].SkillNoActive)
                        {
                            m_skillTemp[i].SkillNoActive = ts.FindChild("SkillNoActive").GetComponent<PackedSprite>();
                        }
                        PackedSprite SkillNoActive = m_skillTemp[i].SkillNoActive;
                        
                        if (null == m_skillTemp[i].SkillText)
                        {
                            m_skillTemp[i].SkillText = ts.FindChild("SkillText").GetComponent<SpriteText>();
                        }
                        SpriteText SkillText = m_skillTemp[i].SkillText;
                        
                        if (null == m_skillTemp[i].SkillIcon)
                        {
                            m_skillTemp[i].SkillIcon = ts.FindChild("SkillIcon").GetComponent<PackedSprite>();
                        }

                        PackedSprite SkillIcon = m_skillTemp[i].SkillIcon;
                        // When the ready pulse has scaled the icon and both of its animations have
                        // ended, the icon is scaled back to 1 over 0.1 seconds.
                        if (SkillIcon.transform.localScale != Vector3.one && SkillIcon.AnimateAlphaFinish && SkillIcon.AnimateScaleFinish)
                        {
                            //恢复为1,播放恢复效果
                            playSkillCoolDownBackAnim(skill.UI_NAME);
                        }

                        //被动技能不处理其他逻辑
                        if (skill.m_isPassiveSkill)
                        { 
                            continue;
                        }

                        //该技能正在使用(不止是VFX使用时间正在使用）;技能没有冷却;技能可能不能使用（粒子使用时间没到
                        if (skill.IsUsing() || !skill.IsCoolDown() || !m_enableAllSkill)
                        {
                            //初始化技能剩余冷却时间
                            int timeCooldown = 0;
                            //计算技能剩余冷却时间
                            if (skill.IsUsing())
                            { 
                                // The cooldown is shown in whole seconds: the current cooldown
                                // truncated while the skill is in use, otherwise the remaining
                                // cooldown, so 4.7 shows "4".
                                timeCooldown = (int)(skill.GetCurrentCoolDown());
                            }
                            else
                            {
                                timeCooldown = skill.GetLeftCoolDown();
                            }

                            // With skills disabled the dimmed look stays, but no number is shown.
                            if (m_enableAllSkill)
                            {
                                if (SkillText.Text != timeCooldown.ToString())
                                {
                                    SkillText.Text = timeCooldown.ToString();
                                }
                                SkillText.Hide(false);
                            }
                            else
                            {
                                SkillText.Hide(true);
                            }
                            
                            SkillNoActive.Hide(false);

                            //如果不能使用;现在不在冷却时间;技能UI还在动画中。恢复技能应该有动画
                            if (SkillActive.AnimateAlphaFinish && SkillActive.AnimateScaleFinish)
                            {
                                // The highlight is hidden only after its use animation has ended,
                                // so the flash started by playUseSkillAnim plays out.
                                SkillActive.Hide(true);
                            }
                        }
                            //技能没有使用(粒子使用时间到:技能可以补启动)
                        else
                        {
                            // The ready pulse restarts every frame while its flag is set.
                            if (m_playSkillCoolDown[i])
                            {
                                playSkillCoolDonwAnim(skill.UI_NAME);
                            }

                            //技能已经停止;显示效果不在动画中，可以显示数字
                            SkillText.Hide(true);
                            SkillNoActive.Hide(true);

                            // With the button idle or disabled the highlight is hidden; while
                            // pressed or hovered it shows, reset to scale 1 and full alpha once
                            // any animation on it has ended.
                            if (button.controlState == UIButton.CONTROL_STATE.NORMAL || button.controlState == UIButton.CONTROL_STATE.DISABLED)
                            {
                                SkillActive.Hide(true);
                            }
                            else
                            {
                                if (SkillActive.AnimateAlphaFinish && SkillActive.AnimateScaleFinish)
                                {
                                    if (SkillActive.transform.localScale != Vector3.one)
                                    {
                                        SkillActive.transform.localScale = Vector3.one;
                                    }
                                    Color color = SkillActive.Color;
                                    if (color.a != 1.0f)
                                    {
                                        color.a = 1.0f;
                                        SkillActive.Color = color;
                                    }
                                }
                                SkillActive.Hide(false);
                            }
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Pulses an item icon from alpha 0.5 to 1 and scale 1 to 1.5 over 0.2 seconds; the item's
    /// child must be present and active under m_ItemCollect.
    /// </summary>
    private void playMpEnoughItemAnim(string name)
    {
        if (m_ItemCollect)
        {
            Transform ts = m_ItemCollect.transform.FindChild(name);
            if (ts && ts.gameObject.active)
            {
                PackedSprite ItemIcon = ts.FindChild("ItemIcon").GetComponent<PackedSprite>();
                ItemIcon.Hide(false);
                Color c1 = ItemIcon.Color;
                Color c2 = ItemIcon.Color;
                
                c1.a = 0.5f;
                c2.a = 1;
                
                FadeSprite.Do(ItemIcon, EZAnimation.ANIM_MODE.FromTo,
                              c1, 
                              c2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.2f, 0.0f, null,
                              ItemIcon.AlphaFinish);
                
                Vector3 s1 = Vector3.one;
                Vector3 s2 = Vector3.one*1.5f;
                AnimateScale.Do(ItemIcon.gameObject, EZAnimation.ANIM_MODE.FromTo,
                                s1,
                                s2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.2f, 0.0f, null,
                                ItemIcon.ScaleFinish);
                ItemIcon.AnimateAlphaFinish = false;
                ItemIcon.AnimateScaleFinish = false;
            }
        }
    }

    /// <summary>
    /// Scales the item icon back to 1 over 0.1 seconds; only the scale flag is cleared.
    /// </summary>
    private void playMpEnoughItemBackAnim(string name)
    {
        if (m_ItemCollect)
        {
            Transform ts = m_ItemCollect.transform.FindChild(name);
            if (ts && ts.gameObject.active)
            {
                PackedSprite ItemIcon = ts.FindChild("ItemIcon").GetComponent<PackedSprite>();
                ItemIcon.Hide(false);

                AnimateScale.Do(ItemIcon.gameObject, EZAnimation.ANIM_MODE.To,
                                 Vector3.one, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.1f, 0.0f, null,
                                ItemIcon.ScaleFinish);
                ItemIcon.AnimateScaleFinish = false;
            }
        }
    }
    
    /// <summary>
    /// Flashes the item highlight from alpha 1 to 0 and scale 1 to 1.5 over half a second; UseItem
    /// calls it after a successful use.
    /// </summary>
    private void playUseItemAnim(string name)
    {
        if (m_ItemCollect)
        {
            Transform ts = m_ItemCollect.transform.FindChild(name);
            if (ts && ts.gameObject.active)
            {
                PackedSprite ItemActive = ts.FindChild("ItemActive").GetComponent<PackedSprite>();
                ItemActive.Hide(false);
                Color c1 = ItemActive.Color;
                Color c2 = ItemActive.Color;
                
                c1.a = 1;
                c2.a = 0;
                
                FadeSprite.Do(ItemActive, EZAnimation.ANIM_MODE.FromTo,
                              c1, 
                              c2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null,
                              ItemActive.AlphaFinish);
                
                Vector3 s1 = Vector3.one;
                Vector3 s2 = Vector3.one*1.5f;
                AnimateScale.Do(ItemActive.gameObject, EZAnimation.ANIM_MODE.FromTo,
                                s1, 
                                s2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null,
                                ItemActive.ScaleFinish);
                ItemActive.AnimateAlphaFinish = false;
                ItemActive.AnimateScaleFinish = false;
            }
        }    
    }
    
    /// <summary>
    /// Same flash on a skill's SkillActive sprite; processSkillUpdate waits for both of its flags
    /// before hiding or resetting it.
    /// </summary>
    private void playUseSkillAnim(string name)
    {
        if (m_SkillCollect)
        {
            Transform ts = m_SkillCollect.transform.FindChild(name);
            if (ts&& ts.gameObject.active)
            {
                PackedSprite SkillActive = ts.FindChild("SkillActive").GetComponent<PackedSprite>();
                SkillActive.Hide(false);
                Color c1 = SkillActive.Color;
                Color c2 = SkillActive.Color;
                
                c1.a = 1;
                c2.a = 0;
                
                FadeSprite.Do(SkillActive, EZAnimation.ANIM_MODE.FromTo,
                              c1, 
                              c2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null,
                              SkillActive.AlphaFinish);
                
                Vector3 s1 = Vector3.one;
                Vector3 s2 = Vector3.one*1.5f;
                AnimateScale.Do(SkillActive.gameObject, EZAnimation.ANIM_MODE.FromTo,
                                s1,
                                s2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null,
                                SkillActive.ScaleFinish);
                SkillActive.AnimateAlphaFinish = false;
                SkillActive.AnimateScaleFinish = false;
            }
        }
    }
    
    /// <summary>
    /// Ready pulse on a skill icon over 0.2 seconds, alpha 0.5 to 1 and scale 1 to 1.5;
    /// processSkillUpdate later scales it back through playSkillCoolDownBackAnim.
    /// </summary>
    private void playSkillCoolDonwAnim(string name)
    {
        if (m_SkillCollect)
        {
            Transform ts = m_SkillCollect.transform.FindChild(name);
            if (ts && ts.gameObject.active)
            {
                PackedSprite SkillIcon = ts.FindChild("SkillIcon").GetComponent<PackedSprite>();
                Color c1 = SkillIcon.Color;
                Color c2 = SkillIcon.Color;
                
                c1.a = 0.5f;
                c2.a = 1;
                
                FadeSprite.Do(SkillIcon, EZAnimation.ANIM_MODE.FromTo,
                              c1, 
                              c2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.2f, 0.0f, null,
                              SkillIcon.AlphaFinish);
                
                Vector3 s1 = Vector3.one;
                Vector3 s2 = Vector3.one * 1.5f;
                AnimateScale.Do(SkillIcon.gameObject, EZAnimation.ANIM_MODE.FromTo,
                                s1,
                                s2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.2f, 0.0f, null,
                                SkillIcon.ScaleFinish);
                SkillIcon.AnimateAlphaFinish = false;
                SkillIcon.AnimateScaleFinish = false;
            }
        }
    }
    
    /// <summary>
    /// Scales the skill icon back to 1 over 0.1 seconds; only the scale flag is cleared.
    /// </summary>
    private void playSkillCoolDownBackAnim(string name)
    {
        if (m_SkillCollect)
        {
            Transform ts = m_SkillCollect.transform.FindChild(name);
            if (ts && ts.gameObject.active)
            {
                PackedSprite SkillIcon = ts.FindChild("SkillIcon").GetComponent<PackedSprite>();
                
                AnimateScale.Do(SkillIcon.gameObject, EZAnimation.ANIM_MODE.To, Vector3.one,
                                EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.1f, 0.0f, null,
                                SkillIcon.ScaleFinish);

                SkillIcon.AnimateScaleFinish = false;
            }
        }
    }
    
    /// <summary>
    /// Half-second fade from 1 to 0; together with playFadeInAnim it drives the new-record flicker.
    /// </summary>
    private void playFadeOutAnim(PackedSprite sprite)
    {
        if (sprite != null)
        {
            Color c1 = sprite.Color;
            Color c2 = sprite.Color;
            
            c1.a = 1;
            c2.a = 0;
            
            FadeSprite.Do(sprite, EZAnimation.ANIM_MODE.FromTo,
                  c1,
                  c2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null,
                  sprite.AlphaFinish);
            sprite.AnimateAlphaFinish = false;
        }
    }
    
    /// <summary>
    /// Half-second fade from 0 to 1.
    /// </summary>
    private void playFadeInAnim(PackedSprite sprite)
    {
        if (sprite != null)
        {
            Color c1 = sprite.Color;
            Color c2 = sprite.Color;
            
            c1.a = 0;
            c2.a = 1;

            FadeSprite.Do(sprite, EZAnimation.ANIM_MODE.FromTo,
                  c1,
                  c2, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null,
                  sprite.AlphaFinish);
            sprite.AnimateAlphaFinish = false;
        }
    }
        
    /// <summary>
    /// Called with a skill's UI name. It tries the skill on the first player index that has an
    /// Actor and stops there whether or not the skill was used; on success the button flashes and
    /// the skill tutorial ends.
    /// </summary>
    public void UseSkill(string skillUiName)
    {
        if (! m_enableAllSkill)
        {
            return;
        }
        
        for(int i=0;i<4;i++)
        {
            GameObject currPlayObj = UserControlPlay.GetPlayerByIndex(i);
            if(currPlayObj)
            {
                Actor currPlayActor = currPlayObj.GetComponent<Actor>();
                if(currPlayActor)
                {
                    if(currPlayActor.UseSkill(skillUiName))
                    {
                        playUseSkillAnim(skillUiName);
                        if(TutorialManager.Active)
                        {
                            TutorialManager.Active.EndTutorial(TutorialManager.TutorialIndex.Tutorial_Skill);
                        }
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Swaps in the first weapon name of the selected character whose saved status is Prepared, on
    /// the character object indexed by that character type. It then counts the switch in LevelInfo
    /// and ends the switch tutorial.
    /// </summary>
    public void ChangeEquip()
    {
        int type = (int)UICharacterSelect.SelectCharacterType;
        string prepared = DataCache.m_stringWeapon[type].Find(delegate(string n) { return DataCache.CurrentPlayerInfo.GetEquipStatus(n) == PlayerInfo.EquipmentStatus.Prepared; });
        LevelInfo.Active.m_charObject[type].GetComponent<Actor>().ChangeEquip(prepared, Actor.EquipEnum.Weapon); // the save's Equipped and Prepared swap with it
        LevelInfo.Active.m_switchWeaponTime++;
        if (TutorialManager.Active)
            TutorialManager.Active.EndTutorial(TutorialManager.TutorialIndex.Tutorial_Switch);
    }

    /// <summary>
    /// Uses an item by its UI name for the first player object found; self stays null when none
    /// exists and is passed as is. Passive items are ignored, and the flash plays only when
    /// UserPack reports the use succeeded.
    /// </summary>
    public void UseItem(string ItemUiName)
    {
        if (! m_enableAllItem)
        {
            return;
        }
        
        Item item = UserPack.GetItem(ItemUiName);
        
        GameObject self = null;
        for (int i = 0; i < 4; i++)
        {
            self = UserControlPlay.GetPlayerByIndex(i);
            //有对应玩家对象
            if (self)
            {
                break;
            }
        }
        
        if (item)
        {
            if (item.IsPassive())
            {
                return;
            }
            
            if(UserPack.UserItem(item.GetItemType(), self))
            {
                playUseItemAnim(ItemUiName);
            }
        }
    }
    
    //在Update中调用这个函数完成菜单显示和隐藏
    public void processGameMenu()
    {
        // The menu is activated or deactivated only when its state differs from GAME_PAUSE.
        if (LevelInfo.GAME_PAUSE == true)
        {
            if (!m_gameMenu.active)
            {
                m_gameMenu.SetActiveRecursively(true);
            }
        }
        
        else if (m_gameMenu.active == true)
        {
            m_gameMenu.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Blocks UseSkill and UseItem; processSkillUpdate also shows skills dimmed and without
    /// numbers.
    /// </summary>
    public void DisableAllSkillAndItem()
    {
        m_enableAllSkill = false;
        m_enableAllItem = false;
    }

    /// <summary>
    /// Re-enables skills and items.
    /// </summary>
    public void EnableAllSkillAndItem()
    {
        m_enableAllSkill = true;
        m_enableAllItem = true;
    }

    /// <summary>
    /// Updates the combo display from LevelInfo.GetCombos, showing only the active tier: small
    /// below 20, middle from 20 to 49, big from 50, so 35 combos shows the middle tier. When the
    /// count text changes, the number jumps to x -20 and moves 4 pixels per frame; it reaches 20
    /// after 10 frames, and the slide ends on the 11th. During the slide the text is not updated,
    /// so a count reached mid-slide is shown after the number lands.
    /// </summary>
    public void processComBos()
    {
        int comBosNum = LevelInfo.GetCombos();
        string strNum = comBosNum.ToString();
        int screenOut = -20;
        int screenEnd = 20;
        int animSpeed = 4;

        // At zero the tiers hide and their cached strings clear, so the next combo slides in even
        // if it repeats an earlier number.
        if (comBosNum <= 0)
        {
            for (int i = 0; i < (int)COMBOS.MAX_NUM; i++)
            {
                m_CombosTemp[i].NumText.Hide(true);
                m_CombosTemp[i].TitleText.Hide(true);
                m_CombosTemp[i].NumString = string.Empty;
            }

            m_isPlayAnimation = false;

            m_CombosNewRecodeC.Hide(true);
            m_CombosNewRecodeE.Hide(true);
        }
        else
        {
            //check is new record ;play the flicker animation;
            if (LevelInfo.IsCombosNewRecord())
            {
                // The badge flickers by starting the opposite fade each time the previous one
                // ends: a fade in from alpha 0, otherwise a fade out.
                if (UICharacterSelect.LanguageType == TextDataEnum.CHINESE)
                {
                    if (m_CombosNewRecodeC.AnimateAlphaFinish)
                    {
                        if (m_CombosNewRecodeC.Color.a == 0)
                        {
                            playFadeInAnim(m_CombosNewRecodeC);
                        }
                        else
                        {
                            playFadeOutAnim(m_CombosNewRecodeC);
                        }
                    }
                    m_CombosNewRecodeC.Hide(false);
                }
                else
                {
                    if (m_CombosNewRecodeE.AnimateAlphaFinish)
                    {
                        if (m_CombosNewRecodeE.Color.a == 0)
                        {
                            playFadeInAnim(m_CombosNewRecodeE);
                        }
                        else
                        {
                            playFadeOutAnim(m_CombosNewRecodeE);
                        }
                    }
                    m_CombosNewRecodeE.Hide(false);
                }
            }
            else
            {
                m_CombosNewRecodeC.Hide(true);
                m_CombosNewRecodeE.Hide(true);
            }


            int blastType = 0;
            if (comBosNum < 20)
            {
                blastType = (int)COMBOS.SMALL;
            }
            else if (comBosNum < 50)
            {
                blastType = (int)COMBOS.MIDDLE;
            }
            else
            {
                blastType = (int)COMBOS.BIG;
            }
            for (int i = 0; i < m_CombosTemp.Length; i++)
            {
                if (i == blastType)
                {
                    m_CombosTemp[i].NumText.Hide(false);
                    m_CombosTemp[i].TitleText.Hide(false);
                    //如果正在动画效果 表明还没有出结果
                    if (m_isPlayAnimation)
                    {
                        Vector3 nowPos = m_CombosTemp[i].Num.screenPos;
                        nowPos.x += animSpeed;
                        if (nowPos.x > screenEnd)
                        {
                            nowPos.x = screenEnd;
                            m_isPlayAnimation = false;
                        }

                        m_CombosTemp[i].Num.PositionOnScreen(nowPos);
                    }
                    else//未开始下一轮
                    {
                        if (m_CombosTemp[i].NumString != strNum)
                        {
                            m_CombosTemp[i].NumString = strNum;
                            m_CombosTemp[i].NumText.Text = strNum;
                            Vector3 nowPos = m_CombosTemp[i].Num.screenPos;
                            nowPos.x = screenOut;
                            m_CombosTemp[i].Num.PositionOnScreen(nowPos);
                            m_isPlayAnimation = true;
                        }
                    }
                }
                else
                {
                    m_CombosTemp[i].NumText.Hide(true);
                    m_CombosTemp[i].TitleText.Hide(true);
                }
            }
        }
    }

    /// <summary>
    /// Hides the in-play HUD: skill buttons, all enemy and player bars, joystick, combos, switch
    /// and pause buttons and the menu, and enables the blur when asked. PauseGame, StartReviveMenu
    /// and StartWaveEnd use it.
    /// </summary>
    public void HidePauseButton(bool blur)
    {
        if (m_skillTemp != null)
        {
            for (int i = 0; i < m_skillTemp.Length; i++)
            {
                if (m_skillTemp[i].skillTR)
                {
                    m_skillTemp[i].skillTR.gameObject.SetActiveRecursively(false);
                }
            }
        }
        for (int i = 0; i < m_enmeyHpList.Length; i++)
        {
            if (m_enmeyHpList[i])
            {
                m_enmeyHpList[i].SetActiveRecursively(false);
            }
        }
        for (int i = 0; i < m_playerHpList.Length; i++)
        {
            if (m_playerHpList[i])
            {
                m_playerHpList[i].SetActiveRecursively(false);
            }
        }
        if (m_joyStick)
        {
            m_joyStick.SetActiveRecursively(false);
        }
        if (m_CombosCollect)
        {
            m_CombosCollect.SetActiveRecursively(false);
        }
        if (m_changeEquip)
        {
            m_changeEquip.SetActiveRecursively(false);
        }
        if (m_pause)
        {
            m_pause.SetActiveRecursively(false);
        }
        if (m_gameMenu)
        {
            m_gameMenu.SetActiveRecursively(false);
        }
        if (blur)
        {
            EnableBlurEffect();
        }
    }

    /// <summary>
    /// Reverses HidePauseButton. All enemy slots are activated, and processEnemyCharHpFollow hides
    /// the unused ones on its next run. The switch button stays hidden while the switch tutorial is
    /// needed, and the menu activated here is hidden again by processGameMenu when the game is not
    /// paused.
    /// </summary>
    public void ShowPauseButton(bool blur)
    {
        if (m_skillTemp != null)
        {
            for (int i = 0; i < m_skillTemp.Length; i++)
            {
                if (m_skillTemp[i].skillTR)
                {
                    m_skillTemp[i].skillTR.gameObject.SetActiveRecursively(true);
                }
            }
        }
        for (int i = 0; i < m_enmeyHpList.Length; i++)
        {
            // Enemy bars are created in InitEnemyHp, so these entries are set by the time this
            // runs.
            m_enmeyHpList[i].SetActiveRecursively(true);
        }
        for (int i = 0; i < m_playerHpList.Length; i++)
        {
            if (m_playerHpList[i])
            {
                m_playerHpList[i].SetActiveRecursively(true);
            }
        }
        if (m_joyStick)
        {
            m_joyStick.SetActiveRecursively(true);
        }
        if (m_CombosCollect)
        {
            m_CombosCollect.SetActiveRecursively(true);
        }
        if (m_changeEquip)
        {
            if (TutorialManager.Active)
            {
                if (TutorialManager.Active.IsNeedTutorial(TutorialManager.TutorialIndex.Tutorial_Switch))
                {
                    m_changeEquip.SetActiveRecursively(false);
                }
                else
                {
                    m_changeEquip.SetActiveRecursively(true);
                }
            }
            else
            {
                m_changeEquip.SetActiveRecursively(true);
            }
        }
        if (m_pause)
        {
            m_pause.SetActiveRecursively(true);
        }
        if (m_gameMenu)
        {
            m_gameMenu.SetActiveRecursively(true);
        }
        if (blur)
        {
            DisableBlurEffect();
        }
    }

    /// <summary>
    /// Reports the flag kept by EnableJoystick and DisableJoystick.
    /// </summary>
    public bool IsJoystickEnabled()
    {
        return m_enableJoystick;
    }

    /// <summary>
    /// Sets the flag and activates the joystick object.
    /// </summary>
    public void EnableJoystick()
    {
        m_enableJoystick = true;
        if (m_joyStick)
        {
            m_joyStick.SetActiveRecursively(true);
        }
    }

    /// <summary>
    /// Clears the flag and deactivates the joystick object; the intro and ShowTutorial use it.
    /// </summary>
    public void DisableJoystick()
    {
        m_enableJoystick = false;
        if (m_joyStick)
        {
            m_joyStick.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Within this class the flag changes only in ShowTutorial and HideTutorial.
    /// </summary>
    public bool IsEnemySelectEnabled()
    {
        return m_enableEnemySelect;
    }

    public void EnableEnemySelect()
    {
        m_enableEnemySelect = true;
    }

    public void DisableEnemySelect()
    {
        m_enableEnemySelect = false;
    }

    /// <summary>
    /// Starts enabled.
    /// </summary>
    bool m_enableEnemySelect = true;

    public bool IsSkillTutorialHanging()
    {
        return m_skillTutorialHanging;
    }

    /// <summary>
    /// Called by the countdown in UpdateSavePlayTime; the saving itself is done in Global.
    /// </summary>
    public void SavePlayTime()
    {
        Global.SavePlayTime();
    }

    /// <summary>
    /// Ends the skill-tutorial hold and shows all skill buttons that were built.
    /// </summary>
    public void EnableSkillAfterTutorial()
    {
        m_skillTutorialHanging = false;
        if (m_skillTemp != null)
        {
            for (int i = 0; i < m_skillTemp.Length; i++)
            {
                if (m_skillTemp[i].skillTR)
                {
                    m_skillTemp[i].skillTR.gameObject.SetActiveRecursively(true);
                }
            }
        }
    }

    /// <summary>
    /// Hides the in-play controls for a tutorial, then brings back the one it is about: the combo
    /// counter for the combo tutorial, or the switch button for the switch tutorial.
    /// </summary>
    public void ShowTutorial(TutorialManager.TutorialIndex ti)
    {
        if (m_skillTemp != null)
        {
            for (int i = 0; i < m_skillTemp.Length; i++)
            {
                if (m_skillTemp[i].skillTR)
                {
                    m_skillTemp[i].skillTR.gameObject.SetActiveRecursively(false);
                }
            }
        }
        DisableJoystick();
        DisableEnemySelect();
        m_CombosCollect.SetActiveRecursively(false);
        m_changeEquip.SetActiveRecursively(false);
        m_pause.SetActiveRecursively(false);
        if(ti == TutorialManager.TutorialIndex.Tutorial_Combo)
        {
            m_CombosCollect.SetActiveRecursively(true);
        }else if(ti == TutorialManager.TutorialIndex.Tutorial_Switch)
        {
            m_changeEquip.SetActiveRecursively(true);
        }
    }

    /// <summary>
    /// Restores the controls after a tutorial. Skill buttons stay hidden during the skill hold, and
    /// the switch button stays hidden while its tutorial is still needed.
    /// </summary>
    public void HideTutorial(TutorialManager.TutorialIndex ti)
    {
        if (m_skillTemp != null && !m_skillTutorialHanging)
        {
            for (int i = 0; i < m_skillTemp.Length; i++)
            {
                if (m_skillTemp[i].skillTR)
                {
                    m_skillTemp[i].skillTR.gameObject.SetActiveRecursively(true);
                }
            }
        }
        EnableJoystick();
        EnableEnemySelect();
        m_CombosCollect.SetActiveRecursively(true);
        if(TutorialManager.Active)
        {
            if(TutorialManager.Active.IsNeedTutorial(TutorialManager.TutorialIndex.Tutorial_Switch))
            {
                m_changeEquip.SetActiveRecursively(false);
            }
            else
            {
                m_changeEquip.SetActiveRecursively(true);
            }
        }else
        {
            m_changeEquip.SetActiveRecursively(true);
        }
        m_pause.SetActiveRecursively(true);
    }

    /// <summary>
    /// Does nothing while no blur component is set.
    /// </summary>
    public void EnableBlurEffect()
    {
        if (m_blurEffect)
        {
            m_blurEffect.enabled = true;
        }
    }

    public void DisableBlurEffect()
    {
        if (m_blurEffect)
        {
            m_blurEffect.enabled = false;
        }
    }

    /// <summary>
    /// Turns on the colour correction effect; StartWaveEnd calls it for a lost wave, and nothing
    /// happens while the component is not set.
    /// </summary>
    public void EnableBooldEffect()
    {
        if (m_colorCorrectionCurves)
        {
            m_colorCorrectionCurves.TurnEnable();
        }
    }

    public void UpdateBlurEffect()
    {
    }

    /// <summary>
    /// Shows the revive menu with the HUD hidden and no blur. The count handed to Popup starts at 0
    /// and rises with each call. The child for the other character is deactivated: Explode for a
    /// Gunner, Gunner for an Explode character.
    /// </summary>
    public void StartReviveMenu()
    {
        if (m_reviveMenu)
        {
            HidePauseButton(false);
            if (m_reviveObject)
            {
                m_reviveObject.SetActiveRecursively(true);
                UIRevive reviveAndriod = m_reviveObject.GetComponentInChildren<UIRevive>();
                if (reviveAndriod)
                {
                    reviveAndriod.Popup(m_reviveTime++);
                }

                if (UICharacterSelect.SelectCharacterType == Global.CharIndex.Gunner)
                {
                    m_reviveObject.transform.FindChild("Explode").gameObject.active = false;
                }
                else if (UICharacterSelect.SelectCharacterType == Global.CharIndex.Explode)
                {
                    m_reviveObject.transform.FindChild("Gunner").gameObject.active = false;
                }
            }
        }
    }

    //---------------------------------------------------------------------------------

    public void EndReviveMenu()
    {
        // Hides the revive menu and restores the HUD without touching the blur.
        if (null != m_reviveObject)
        {
            m_reviveObject.SetActiveRecursively(false);
        }
        ShowPauseButton(false);
    }

    /// <summary>
    /// Forwards the purchase result to the revive menu's UIRevive; InitRevive must have created the
    /// menu.
    /// </summary>
    public void ReviveBuySuccess(bool succeeded)
    {
        UIRevive reviveAndriod = m_reviveObject.GetComponentInChildren<UIRevive>();
        if (reviveAndriod)
        {
            reviveAndriod.HideConnectingIAP(succeeded);
        }
    }

    /// <summary>
    /// Settles the wave. Collected gold is read and cleared, the wave award is paid only on a win,
    /// and the combo bonus uses the standard award either way. The total is added to the player's
    /// gold before the balance is displayed. On a win the wave level rises first, so the unlock and
    /// bonus checks see the new level. All summary parts are then hidden for UpdateWaveEnd to
    /// reveal, the HUD is hidden with blur, a one-second wait is set, the game is paused, and
    /// m_waveIsEnd switches LateUpdate over to the summary.
    /// </summary>
    public void StartWaveEnd(bool resultValue)
    {
        //获得关卡内收集到得所有金币
        int InGotMoney = LevelInfo.GetGainGlod();
        // Cleared right after reading, so the same gold is not counted twice.
        LevelInfo.ClearGainGlod();
        int waveMoney = 0;
        int standedWaveMoney = 0;
        int curLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
        int lastLevel = curLevel;
        WaveData waveData = DataTables.GetWaveData(curLevel);
        if (null != waveData)
        {
            //增加关卡返还金币
            if (resultValue)
            {
                waveMoney = waveData.m_GainMoney;
            }
            else
            {
                waveMoney = 0;
            }

            standedWaveMoney = waveData.m_GainMoney;

            // Beyond Global.MAX_LEVEL, collected gold is scaled by this wave's award over the
            // award of wave curLevel - MAX_LEVEL, then halved, in integer steps: 300 collected
            // with awards 400 and 200 gives 300*400 = 120000, then /200 = 600, then /2 = 300.
            if(curLevel > Global.MAX_LEVEL)
            {
                WaveData arcWaveData = DataTables.GetWaveData(curLevel - Global.MAX_LEVEL);
                InGotMoney = InGotMoney * waveData.m_GainMoney / arcWaveData.m_GainMoney / 2;
            }
        }

        //获得关卡coombo倍数
        int comBosBonus = 0;
        int comBoGet = LevelInfo.GetCurLevelMaxCombos();
        // Uses the best combo of the wave; GetComboBonus holds the tiers.
        comBosBonus = GetComboBonus(standedWaveMoney, resultValue, comBoGet);
        TextDataEnum langID = UICharacterSelect.LanguageType;
        if (resultValue)
        {
            WaveEndText.Text = DataTables.GetTextDataByID(261,langID) + " " + lastLevel + " " + DataTables.GetTextDataByID(262,langID);
            WaveEndText.SetColor(UIShop.MenuColorYellow);
            m_finishedBg.SetActiveRecursively(true);
        }
        else
        {
            WaveEndText.Text = DataTables.GetTextDataByID(261,langID) + " " + lastLevel + " " + DataTables.GetTextDataByID(263,langID);
            WaveEndText.SetColor(UIShop.MenuColorWhite);
            m_failBg.SetActiveRecursively(true);
        }

        WaveAwardText.Text = DataTables.GetTextDataByID(127,langID);
        WaveAwardNumText.Text = waveMoney.ToString();

        CollectedText.Text = DataTables.GetTextDataByID(128,langID);
        CollectedNumText.Text = InGotMoney.ToString();

        ComboBonusText.Text = DataTables.GetTextDataByID(129,langID);
        ComboBonusNumText.Text = comBosBonus.ToString();

        WaveTotalText.Text = DataTables.GetTextDataByID(130,langID);
        // For a win with award 500, collected 120 and bonus 25, the total is 645.
        WaveTotalNumText.Text = string.Empty + (waveMoney + InGotMoney + comBosBonus);

        DataCache.CurrentPlayerInfo.AddGold(waveMoney + InGotMoney + comBosBonus);

        CurTotalText.Text = DataTables.GetTextDataByID(131,langID);
        CurTotalNumText.Text = (DataCache.CurrentPlayerInfo.Gold).ToString();

        StoreButtonText.Text = DataTables.GetTextDataByID(132,langID);

        if (resultValue)
        {
            NextRetrtButtonText.Text = DataTables.GetTextDataByID(66,langID);
        }
        else
        {
            NextRetrtButtonText.Text = DataTables.GetTextDataByID(133,langID);
            EnableBooldEffect();
        }

        Unlock1Text.Text = string.Empty;
        Unlock2Text.Text = string.Empty;
        Unlock3Text.Text = string.Empty;
        UnlockBonusText.Text = string.Empty;
        if (resultValue) //level up; 
        {
            DataCache.CurrentPlayerInfo.WaveLevelUp((int)UICharacterSelect.SelectCharacterType);

            List<string> ls = new List<string>();
            ls.Clear();

            GameObject perfab = null;
            // The skill check runs first, then the facility check; when both unlock at this level
            // the facility's details overwrite the skill's, and each check has already written its
            // unlock to the save.
            if(IsSkillUnlock(ref perfab)) //check Skill unlock
            {
                Skill skill = perfab.GetComponent<Skill>();
                if(skill)
                {
                    m_unlockType = 0;
                    m_unlockIconName = skill.UI_NAME;
                    m_unlockNameId = skill.m_nameTextId;
                    m_unlockDescribeId = skill.m_describeId;
                    m_isHaveUnlockSkillOrFacilities = true;
                }
            }
            if (IsFacilitiesUnlock(ref perfab)) //check Facilities unlock
            {
                FacilitiesBase facilitiesBase = perfab.GetComponent<FacilitiesBase>();
                if(facilitiesBase)
                {
                    m_unlockType = 1;
                    m_unlockIconName = facilitiesBase.iconName;
                    m_unlockNameId = facilitiesBase.NameTextId;
                    m_unlockDescribeId = facilitiesBase.DescribeTextId;
                    m_isHaveUnlockSkillOrFacilities = true;
                }
            }

            if(IsCharacterUnlcok()) //check character unlock
            {
                m_isHaveUnlockExploader = true;
            }

            // Milestone bonus paid into silicon; the icon is moved left by half the text width so
            // it sits before the centred text.
            int num = 0;
            bool result = IsGotWalnutrium(ref num);

            if (result && num > 0)
            {
                DataCache.CurrentPlayerInfo.AddSilicon(num);
                UnlockBonusText.Text = DataTables.GetTextDataByID(198,langID) + " " + num
                    + DataTables.GetTextDataByID(199,langID);
                int textWidth = (int)UnlockBonusText.GetScreenWidth(UnlockBonusText.Text);
                EZScreenPlacement ezsp = UnlockBonusIcon.GetComponent<EZScreenPlacement>();
                ezsp.PositionOnScreen(-textWidth / 2,0,0);
            }

            for (int i = 0; i < ls.Count; i++)
            {
                switch (i)
                {
                    case 0:
                        Unlock3Text.Text = ls[i];
                        break;

                    case 1:
                        Unlock2Text.Text = ls[i];
                        break;

                    case 2:
                        Unlock1Text.Text = ls[i];
                        break;
                }

            }
        }

        // The summary is activated and then each part hidden, so everything starts invisible and
        // UpdateWaveEnd reveals it step by step.
        m_WaveEnd.SetActiveRecursively(true);

        WaveEndText.Hide(true);

        WaveAwardText.Hide(true);
        WaveAwardNumText.Hide(true);

        CollectedText.Hide(true);
        CollectedNumText.Hide(true);

        ComboBonusText.Hide(true);
        ComboBonusNumText.Hide(true);

        WaveTotalText.Hide(true);
        WaveTotalNumText.Hide(true);

        CurTotalText.Hide(true);
        CurTotalNumText.Hide(true);

        StoreButtonText.Hide(true);
        NextRetrtButtonText.Hide(true);

        Unlock1Text.Hide(true);
        Unlock2Text.Hide(true);
        Unlock3Text.Hide(true);
        UnlockBonusText.Hide(true);

        UnlockBonusIcon.Hide(true);

        StoreButton.Hide(true);
        NextRetryButton.Hide(true);
        LockIcon.Hide(true);

        DownLight.Hide(true);
        UpLight.Hide(true);

        // The summary starts at step 0 after the one-second wait set below.
        m_waveEndState = 0;
        m_waveIsEnd = true;
        m_waveEndResult = resultValue;
        HidePauseButton(true);
        AdMobManager.HideAdMob();
        SetWaveEndWaitTime(1.0f);
        LevelInfo.GAME_PAUSE = true;
        if (LevelInfo.Active != null)
        {
            if (!resultValue)
            {
                // Fail music plays at once; finished music waits until the title appears in step
                // 0.
                AudioManager.PlayMusicOneShot(LevelInfo.Active.GetAudioSource(), WaveFailedMusic);
            }
            
            if (LevelInfo.Active.m_currentCharObjects.Count > 0)
            {
                // The first current character is put into a looping idle animation.
                AnimationManager.PlayAnimation(LevelInfo.Active.m_currentCharObjects[0].transform, Global.Animation_Idle, WrapMode.Loop);
            }
        }
    }

    /// <summary>
    /// True once the countdown is below zero; exactly 0 needs one more frame.
    /// </summary>
    public bool CheckWaveEndWaitOk()
    {
        if (m_waveEndTime < 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Restarts the countdown, in seconds, that CheckWaveEndWaitOk tests.
    /// </summary>
    public void SetWaveEndWaitTime(float time)
    {
        m_waveEndTime = time;
    }

    /// <summary>
    /// Called once per UpdateWaveEnd frame.
    /// </summary>
    public void UpdateWaveEndWaitTime()
    {
        m_waveEndTime -= Time.deltaTime;
    }

    /// <summary>
    /// Reveals the summary, changing state at most once per frame. Step 0 waits, then shows an
    /// unlock popup (23) or the title (1). After the title slides in, step 12 chooses the bonus
    /// line (13 to 15), an unlock line (22, then 16 to 19) or neither, and all routes meet in 2,
    /// which shows the labels and lights. Steps 3 to 11 reveal the five numbers 0.3 seconds apart,
    /// 20 and 21 show the buttons, and 100 idles.
    /// </summary>
    public void UpdateWaveEnd()
    {
        float waveTime = 0.3f;

        if (m_waveIsEnd)
        {
            // Decremented every frame before the switch, so a wait set in one step is already
            // counting down on the next frame.
            UpdateWaveEndWaitTime();
            switch (m_waveEndState)
            {
                case 0:
                    {
                        if (CheckWaveEndWaitOk())
                        {
                            // An unlock popup comes before the title and is held for 2 seconds
                            // before taps count.
                            if(m_isHaveUnlockSkillOrFacilities)
                            {
                                InitUnlock(m_unlockType, m_unlockIconName, m_unlockNameId, m_unlockDescribeId);
                                m_waveEndState = 23;

                                SetWaveEndWaitTime(2.0f);
                            }else if(m_isHaveUnlockExploader)
                            {
                                InitUnlockExploader();
                                m_waveEndState = 23;

                                SetWaveEndWaitTime(2.0f);
                            }else
                            {
                                if (m_waveEndResult)
                                {
                                    AudioManager.PlayMusicOneShot(LevelInfo.Active.GetAudioSource(), WaveFinishedMusic);
                                }
                                WaveEndText.Hide(false);
                                WaveEndPanel.BringIn();
                                m_waveEndState = 1;
                                m_unlockCount = 1;
                            }
                        }
                        break;
                    }
                case 1:
                    {
                        // The title panel must finish its BringIn before the 0.3-second wait
                        // starts.
                        if (!WaveEndPanel.IsTransitioning)
                        {
                            SetWaveEndWaitTime(waveTime);
                            m_waveEndState = 12;
                        }
                        break;
                    }
                case 2:
                    {
                        if (CheckWaveEndWaitOk())
                        {
                            WaveAwardText.Hide(false);
                            CollectedText.Hide(false);
                            ComboBonusText.Hide(false);
                            WaveTotalText.Hide(false);
                            CurTotalText.Hide(false);
                            DownLight.Hide(false);
                            UpLight.Hide(false);
                            m_waveEndState = 3;
                        }
                        break;
                    }
                case 3:
                    {
                        WaveAwardNumText.Hide(false);
                        SetWaveEndWaitTime(waveTime);
                        m_waveEndState = 4;
                        break;
                    }
                case 4:
                    {
                        if (CheckWaveEndWaitOk())
                        {
                            m_waveEndState = 5;
                        }
                        break;
                    }
                case 5:
                    {
                        CollectedNumText.Hide(false);
                        SetWaveEndWaitTime(waveTime);
                        m_waveEndState = 6;
                        break;
                    }
                case 6:
                    {
                        if (CheckWaveEndWaitOk())
                        {
                            m_waveEndState = 7;
                        }
                        break;
                    }
                case 7:
                    {
                        ComboBonusNumText.Hide(false);
                        SetWaveEndWaitTime(waveTime);
                        m_waveEndState = 8;
                        break;
                    }
                case 8:
                    {
                        if (CheckWaveEndWaitOk())
                        {
                            m_waveEndState = 9;
                        }
                        break;
                    }
                case 9:
                    {
                        WaveTotalNumText.Hide(false);
                        SetWaveEndWaitTime(waveTime);
                        m_waveEndState = 10;
                        break;
                    }
                case 10:
                    {
                        if (CheckWaveEndWaitOk())
                        {
                            m_waveEndState = 11;
                        }
                        break;
                    }
                case 11:
                    {
                        CurTotalNumText.Hide(false);
                        SetWaveEndWaitTime(waveTime);
                        m_waveEndState = 20;
                        break;
                    }
                case 12:
                    {
                        if (CheckWaveEndWaitOk())
                        {
                            // Only a win considers the bonus and unlock lines.
                            if (m_waveEndResult)
                            {
                                if (UnlockBonusText.Text != string.Empty)
                                {
                                    m_waveEndState = 13;
                                }
                                else if (Unlock3Text.Text != string.Empty)
                                {
                                    m_waveEndState = 22;
                                }
                                else
                                {
                                    SetWaveEndWaitTime(waveTime);
                                    m_waveEndState = 2;
                                }
                            }
                            else
                            {
                                SetWaveEndWaitTime(waveTime);
                                m_waveEndState = 2;
                            }
                        }
                        break;
                    }
                case 13:
                    {
                        LockIcon.Hide(false);
                        SetWaveEndWaitTime(waveTime);

                        UnlockBonusIcon.Hide(false);

                        UnlockBonusText.Hide(false);
                        UnlockBonusPanel.BringIn();
                        m_waveEndState = 14;
                        break;
                    }
                case 14:
                    {
                        if (!UnlockBonusPanel.IsTransitioning)
                        {
                            int textWidth = (int)UnlockBonusText.GetScreenWidth(UnlockBonusText.Text);
                            // Lines are centred horizontally, moved 60 pixels left, and stacked
                            // from the screen middle. On 960 by 720 with a 200-pixel text, x =
                            // 480-100-60 = 320, and y is -(360-30) = -330 for row 1 and -300 for
                            // row 2.
                            Vector3 pos = new Vector3(Screen.width / 2 - textWidth / 2 + m_unlockFixX, -(Screen.height / 2 + m_unlockFixY * m_unlockCount), -1.0f);
                            AnimateScreenPosition.Do(UnlockBonusText.gameObject, EZAnimation.ANIM_MODE.To,
                                   pos, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null, UnlockBonusText.AnimationFinish);
                            // The icon goes half a text width further left than the text.
                            pos.x -= textWidth / 2;
                            AnimateScreenPosition.Do(UnlockBonusIcon.gameObject, EZAnimation.ANIM_MODE.To,
                                   pos,
                                   EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null, null);
                            UnlockBonusText.m_AnimateFinish = false;
                            m_waveEndState = 15;
                            m_unlockCount++;
                        }
                        break;
                    }
                case 15:
                    {
                        if (UnlockBonusText.m_AnimateFinish)
                        {
                            if (Unlock3Text.Text != string.Empty)
                            {
                                Unlock3Text.Hide(false);
                                Unlock3Panel.BringIn();
                                m_waveEndState = 16;
                            }
                            else
                            {
                                SetWaveEndWaitTime(waveTime);
                                m_waveEndState = 2;
                            }
                        }
                        break;
                    }
                case 16:
                    {
                        if (!Unlock3Panel.IsTransitioning)
                        {
                            int textWidth = (int)Unlock3Text.GetScreenWidth(Unlock3Text.Text);
                            Vector3 pos = new Vector3(Screen.width / 2 - textWidth / 2 + m_unlockFixX, -(Screen.height / 2 + m_unlockFixY * m_unlockCount), -1.0f);
                            AnimateScreenPosition.Do(Unlock3Text.gameObject, EZAnimation.ANIM_MODE.To,
                                   pos, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null, Unlock3Text.AnimationFinish);
                            Unlock3Text.m_AnimateFinish = false;
                            m_waveEndState = 17;
                            m_unlockCount++;
                        }
                        break;
                    }
                case 17:
                    {
                        if (Unlock3Text.m_AnimateFinish)
                        {
                            if (Unlock2Text.Text != string.Empty)
                            {
                                Unlock2Text.Hide(false);
                                Unlock2Panel.BringIn();
                                m_waveEndState = 18;
                            }
                            else
                            {
                                SetWaveEndWaitTime(waveTime);
                                m_waveEndState = 2;
                            }
                        }
                        break;
                    }
                case 18:
                    {
                        if (!Unlock2Panel.IsTransitioning)
                        {
                            int textWidth = (int)Unlock2Text.GetScreenWidth(Unlock2Text.Text);
                            Vector3 pos = new Vector3(Screen.width / 2 - textWidth / 2 + m_unlockFixX, -(Screen.height / 2 + m_unlockFixY * m_unlockCount), -1.0f);
                            AnimateScreenPosition.Do(Unlock2Text.gameObject, EZAnimation.ANIM_MODE.To,
                                   pos, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null, Unlock2Text.AnimationFinish);
                            Unlock2Text.m_AnimateFinish = false;
                            m_waveEndState = 19;
                            m_unlockCount++;
                        }
                        break;
                    }
                case 19:
                    {
                        if (Unlock2Text.m_AnimateFinish)
                        {
                            SetWaveEndWaitTime(waveTime);
                            m_waveEndState = 2;
                        }
                        break;
                    }
                case 20:
                    {
                        if (CheckWaveEndWaitOk())
                        {
                            m_waveEndState = 21;
                        }
                        break;
                    }
                case 21:
                    {
                        StoreButton.Hide(false);
                        StoreButtonText.Hide(false);
                        NextRetryButton.Hide(false);
                        NextRetrtButtonText.Hide(false);
                        // State 100 has no case, so the summary idles until a button calls GoStore
                        // or GoNextRetry.
                        m_waveEndState = 100;
                        break;
                    }
                case 22:
                    {
                        if (Unlock3Text.Text != string.Empty)
                        {
                            LockIcon.Hide(false);
                            Unlock3Text.Hide(false);
                            Unlock3Panel.BringIn();
                            m_waveEndState = 16;
                        }
                        else
                        {
                            SetWaveEndWaitTime(waveTime);
                            m_waveEndState = 2;
                        }
                        break;
                    }
                case 23:
                    {
                        if (CheckWaveEndWaitOk())
                        {
                            // The prompt appears once the wait ends, and the machine then waits
                            // for a press on input 0.
                            if(!m_UnlockTapContinue.active)
                            {
                                m_UnlockTapContinue.SetActiveRecursively(true);
                            }

                            if (GameInput.OnPressed(0))
                            {
                                // A tap clears both unlock flags and returns to step 0, which then
                                // shows the title.
                                m_isHaveUnlockSkillOrFacilities = false;
                                m_isHaveUnlockExploader = false;
                                m_waveEndState = 0;
                                m_UnlockObject.SetActiveRecursively(false);
                            }
                        }
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Finds the first skill in the selected character's list whose unlock level equals the current
    /// wave level. It returns the skill's object through perfab and records the skill as equipped
    /// and new in the save; because of these writes it should run once per level-up.
    /// </summary>
    public bool IsSkillUnlock(ref GameObject perfab)
    {
        int curLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
        List<string> skillList = DataCache.m_stringSkill[(int)UICharacterSelect.SelectCharacterType];
        for (int i = 0; i < skillList.Count; i++)
        {
            GameObject obj = Actor.GetSkillPerfabObject(skillList[i]);
            if(obj)
            {
                Skill sk = obj.GetComponent<Skill>();
                if (sk && sk.m_unlockLevel == curLevel)
                {
                    perfab = obj;
                    DataCache.CurrentPlayerInfo.AddEquippedSkill(UICharacterSelect.SelectCharacterType, skillList[i]);
                    DataCache.CurrentPlayerInfo.AddNewSkill(UICharacterSelect.SelectCharacterType, (short)sk.m_skillType);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Checks facility slots 1 to 3 for one unlocking at the current level; on a match it returns
    /// the object through perfab and records the facility in the save.
    /// </summary>
    public bool IsFacilitiesUnlock(ref GameObject perfab)
    {
        int curLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
        
        if (null != FacilitiesManager.Active)
        {
            for (int i = 0; i < 4; i++)
            {
                //i != 0 mark the mine can not build as unlock facilities
                if (i == 0) 
                {
                    continue;
                }

                GameObject obj = FacilitiesManager.Active.GetFacilitiesPerfab(i);
                if(obj)
                {
                    FacilitiesBase fb = obj.GetComponent<FacilitiesBase>();
                    if (fb && fb.unlockLevel == curLevel)
                    {
                        perfab = obj;
                        DataCache.CurrentPlayerInfo.AddFacilitiesPosType((int)fb.m_type, (int)UICharacterSelect.SelectCharacterType);
                        DataCache.CurrentPlayerInfo.AddNewFacilities(UICharacterSelect.SelectCharacterType, (short)fb.m_type);
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Reports whether any weapon of the selected character unlocks at the current level; no data
    /// is changed.
    /// </summary>
    public bool IsWeaponUnlock()
    {
        int curLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
        List<string> weaponList = DataCache.m_stringWeapon[(int)UICharacterSelect.SelectCharacterType];
        for (int i = 0; i < weaponList.Count; i++)
        {
            string weaponPrefabStr = weaponList[i];
            GameObject obj = Actor.GetEquipPerfabObject(weaponPrefabStr, Actor.EquipEnum.Weapon, UICharacterSelect.SelectCharacterType);
            if(obj)
            {
                Equipment eq = obj.GetComponent<Equipment>();
                if (eq && eq.m_unlockLevel == curLevel)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same check across the character's three armour lists, with the equip slot taken as the list
    /// index plus one.
    /// </summary>
    public bool IsOutfitUnlcok()
    {
        int curLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
        int currCharType = (int)UICharacterSelect.SelectCharacterType;
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < DataCache.m_stringArmor[currCharType,i].Count; j++)
            {
                GameObject obj = Actor.GetEquipPerfabObject(DataCache.m_stringArmor[currCharType, i][j], (Actor.EquipEnum)(i+1), (Global.CharIndex)currCharType);
                if(obj)
                {
                    Equipment eq = obj.GetComponent<Equipment>();
                    if (eq && eq.m_unlockLevel == curLevel)
                    {
                        return true;
                    }
                }
            }        
        }
        return false;
    }

    /// <summary>
    /// Returns true at Global.EXPLODE_UNLOCK_LEVEL while IsCanSelectExpload is false, and sets it
    /// true in the same call, so later calls return false.
    /// </summary>
    public bool IsCharacterUnlcok()
    {
        int curLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);

        if (curLevel == Global.EXPLODE_UNLOCK_LEVEL && !DataCache.CurrentPlayerInfo.IsCanSelectExpload())
        {  
            DataCache.CurrentPlayerInfo.SetCanSelectExpload(true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Looks at the level below the current one, which after WaveLevelUp is the wave just won. Each
    /// milestone pays once, because a payment records its level and no level at or below the
    /// recorded one pays again. Level 1 gives 3, level 5 gives 5, and multiples of 5 from 10 to 50
    /// give 2. Winning wave 10 with 5 recorded gives 2 and records 10; any other level returns
    /// false with num 0.
    /// </summary>
    public bool IsGotWalnutrium(ref int num)
    {
        int curLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
        curLevel--;
        int bonusLevel = DataCache.CurrentPlayerInfo.GetBonusWalnutriumLevel();
        bool result = false; 
        num = 0;
        if (bonusLevel < curLevel)
        {
            switch (curLevel)
            {
                case 1:
                    result = true;
                    num = 3;
                    DataCache.CurrentPlayerInfo.SetBonusWalnutriumLevel(curLevel);
                    break;
                case 5:
                    result = true;
                    num = 5;
                    DataCache.CurrentPlayerInfo.SetBonusWalnutriumLevel(curLevel);
                    break;
                case 10:
                case 15:
                case 20:
                case 25:
                case 30:
                case 35:
                case 40:
                case 45:
                case 50:
                    result = true;
                    num = 2;
                    DataCache.CurrentPlayerInfo.SetBonusWalnutriumLevel(curLevel);
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Share of the wave award by best combo: up to 50 gives 5%, up to 100 gives 10%, up to 300
    /// gives 20%, up to 500 gives 30%, up to 1000 gives 45%, up to 1500 gives 50%, and above that
    /// 55%. A loss keeps 60% of it, and the result is truncated. An award of 400 with 120 combos
    /// gives 80, or 48 after a loss; 333 with 10 combos gives 16.65, returned as 16.
    /// </summary>
    public int GetComboBonus(int waveMoney, bool resultValue, int comboNum)
    {
        float gold = 0;
        if (comboNum <= 50)
        {
            gold = waveMoney * 0.05f;
        }
        else if (comboNum <= 100)
        {
            gold = waveMoney * 0.1f;
        }
        else if (comboNum <= 300)
        {
            gold = waveMoney * 0.2f;
        }
        else if (comboNum <= 500)
        {
            gold = waveMoney * 0.3f;
        }
        else if (comboNum <= 1000)
        {
            gold = waveMoney * 0.45f;
        }
        else if (comboNum <= 1500)
        {
            gold = waveMoney * 0.5f;
        }
        else if(comboNum > 1500)
        {
            gold = waveMoney * 0.55f;
        }

        if (!resultValue)
        {
            gold *= 0.6f;
        }

        return (int)gold;
    }
}
