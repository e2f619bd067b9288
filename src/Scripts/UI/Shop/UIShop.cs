/*
 * Builds and runs the shop scene's user interface. Start locks UIManager input, calls Init and
 * loads the store, then creates the shop guide and, when a PlayHavenManager is active, a notifier
 * badge. Init is guarded by the static Active reference, so its setup runs only while no UIShop
 * has registered; it copies the choices made on the character select screen, builds every panel in
 * a fixed order, hides them all and registers this instance. LateUpdate keeps waiting on
 * InitCharacter and then runs the per-frame updates. The select-skill panel shows every skill in
 * an upper scroll list, two per row, and the equipped-skill slots in a lower list. The
 * select-facilities panel lists facility prefabs and three position slots.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

//The UIShop is a monobehavior script designed for mangaing the shop scene for the 
//game "Mole Cracker".
//Mole Cracker is a very small 2D shooting game for mobile platformes.

public partial class UIShop : MonoBehaviour
{
    //begin bg prefab
    public GameObject m_BeginBgPerfab = null;
    public GameObject m_levelInfoObj = null;
    public Camera m_bgCamera = null;
    /// <summary>
    /// Instance made from m_BeginBgPerfab in Init. It stays null when no prefab is assigned.
    /// </summary>
    private GameObject m_BeginBg = null;
    /// <summary>
    /// While false, LateUpdate only calls InitCharacter each frame, and escape handling and every
    /// other update wait. Init resets it to false.
    /// </summary>
    private bool m_isInitCharacter = false;

    private Vector3 m_lastPressPos = Vector3.zero;
    private GameObject m_selectCharacter = null;
    private GameObject m_selectCharacterCopy = null;
    private Vector3 m_selectCharacterStarPos = Vector3.zero;
    private Vector3 m_selectCharacterEndPos = Vector3.zero;
    public GameObject m_dummy = null;
    bool m_RotateCharacter = false;

    public Camera m_ViewScrennCamara;

    //load choose character prefab
    public static Global.CharIndex SelectCharacterType = Global.CharIndex.Gunner;
    /// <summary>
    /// Copied from UICharacterSelect in Init. Every DataTables.GetTextDataByID lookup in this file
    /// passes it to choose the language.
    /// </summary>
    public static TextDataEnum LanguageType = TextDataEnum.ENGLISH;
    /// <summary>
    /// Init runs its setup only while this is null and sets it to this instance as its last step. A
    /// later UIShop therefore skips all panel building while the first one's reference remains set.
    /// </summary>
    public static UIShop Active = null;

    //the player money panel
    public GameObject m_Money_BG = null;
    public GameObject m_Money_FG = null;
    private SpriteText m_Money_num_1 = null;
    private SpriteText m_Money_num_2 = null;

    //choose panel type function
    public GameObject m_buttonTapPanel = null;
    private UIPanelTab m_bankPanelTap = null;
    private UIPanelTab m_skillsPanelTap = null;
    private UIPanelTab m_weaponPanelTap = null;
    private UIPanelTab m_outfitsPanelTap = null;
    private UIPanelTab m_facilitiesPanelTap = null;

    private GameObject m_bankText = null;
    private GameObject m_skillsText = null;
    private GameObject m_weaponText = null;
    private GameObject m_outfitsText = null;
    private GameObject m_facilitiesText = null;

    /// <summary>
    /// A list created with the component that starts empty. Nothing in the code shown here adds to
    /// it.
    /// </summary>
    private List<GameObject> m_buttonTapTextList = new List<GameObject>();

    //want to show panels
    public GameObject m_panels = null;
    private UIPanel m_BankPanelDown = null;
    private UIPanel m_BankPanelUp = null;
    private UIPanel m_FacilitiesPanel = null;
    private UIPanel m_OutfitsPanelDown = null;
    private UIPanel m_OutfitsPanelUp = null;
    private UIPanel m_SkillsPanel = null;
    private UIPanel m_WeaponPanelDown = null;
    private UIPanel m_WeaponPanelUp = null;
    private UIPanel m_ButtonPanel = null;
    private UIPanel m_MoneyBGPanel = null;
    private UIPanel m_MoneyFGPanel = null;
    private UIPanel m_characterPanel = null;

    /// <summary>
    /// The tab being shown now, kept next to the one shown before it.
    /// </summary>
    private UIShop.TapState m_curTap;
    private UIShop.TapState m_lastTap;

    /// <summary>
    /// Panels that belonged to the previous tab and to the current tab, kept as two separate lists.
    /// </summary>
    private List<UIPanel> m_lastSelectPanels = new List<UIPanel>();
    private List<UIPanel> m_curSelectPanels = new List<UIPanel>();

    //Play panel anim
    private bool m_IsNeedPlayPanelAnim = false;
    private bool m_IsNeedPlayMoneyPanelAnim = false;

    //character level up func
    public GameObject m_CharacterLevelUpCollect = null;
    private UIButton m_CharacterLevelUpButton = null;
    private SpriteText m_CharacterLevelUpMoneyText = null;
    private SpriteText m_CharacterLevelUpUpgradText = null;
    private SpriteText m_CharacterLevelUpMaxText = null;
    private PackedSprite m_CharacterLevelUpMoneyIcon = null;
    private SpriteText m_CharacterLevelText = null;
    private SpriteText m_CharacterHpText = null;
    public GameObject m_SimpleLevelUpSubmenu = null;
    private SpriteText m_SimpleLevelUpSubmenuBankText = null;
    private PackedSprite m_SimpleLevelUpSubmenuBgLight = null;
    private SpriteText m_SimpleLevelUpSubmenuMoneyText = null;
    private SpriteText m_SimpleLevelUpSubmenuUpgradeText = null;
    private PackedSprite m_SimpleLevelUpSubmenuUpgradeIcon = null;
    private SpriteText m_SimpleLevelUpSubmenuLvText = null;
    private UIButton m_SimpleLevelUpSubmenuUpgradeButton = null;
    private GameObject m_SimpleLevelUpSubmenuRecode = null;
    private Vector3 m_SimpleLevelUpSubmenuLightStarV = Vector3.zero;
    private Vector3 m_SimpleLevelUpSubmenuLightEndV = Vector3.zero;

    //bank show panel part
    public GameObject m_bankIconCollect = null;
    public GameObject m_bankButtonPerfab = null;
    public static int HARD_TO_SOFT_RATE = 600;
    public static int MAX_EXCHANGE_NUM = 9999;
    /// <summary>
    /// MenuColorBlue and MenuColorWhite hold the same RGBA values, a light grey at 0.8235 for each
    /// colour channel with full alpha.
    /// </summary>
    public static Color MenuColorBlue = new Color(0.8235f, 0.8235f, 0.8235f, 1.0f);
    public static Color MenuColorYellow = new Color(1.0f, 0.77f, 0.0f, 1.0f);
    public static Color MenuColorRed = new Color(0.8117f, 0.0f, 0.0f, 1.0f);
    public static Color MenuColorWhite = new Color(0.8235f, 0.8235f, 0.8235f, 1.0f);

    private UIScrollList m_bankUpScroll = null;
    private UIScrollList m_bankDownScroll = null;

    //bank buy submenu
    private PackedSprite m_bankBuySubMenuBgLight = null;
    private Vector3 m_bankBuySubMenuLightStarV = Vector3.zero;
    private Vector3 m_bankBuySubMenuLightEndV = Vector3.zero;

    //exchange submenu
    public GameObject m_bankExchangeSubMenu = null;
    private PackedSprite m_bankExchangeSubMenuBgLight = null;
    private SpriteText m_bankExchangeSubMenuLeftNum = null;
    private SpriteText m_bankExchangeSubMenuRightNum = null;
    private Vector3 m_bankExchangeSubMenuLightStarV = Vector3.zero;
    private Vector3 m_bankExchangeSubMenuLightEndV = Vector3.zero;
    /// <summary>
    /// The amount currently entered in the exchange submenu.
    /// </summary>
    private int m_bankExchangeNum;

    //cur submenu
    private PackedSprite m_CurSubMenuBgLight = null;
    private Vector3 m_CurSubMenuBgLightStartV = Vector3.zero;
    private Vector3 m_CurSubMenuBgLightEndV = Vector3.zero;
    public GameObject m_bankLoading = null;
    public GameObject m_IapReslut = null;

    private BankButtonType m_curSelectBankButtonType = BankButtonType.NONE;

    /// <summary>
    /// A fixed array of 14 bank entries, allocated when the component is created.
    /// </summary>
    private BankStruct[] m_bankList = new BankStruct[14];

    //the weapon panel ui object
    public GameObject m_weaponButton = null;
    public GameObject m_GunerWeaponCollectPerfab = null;
    public GameObject m_ExplodWeaponCollectPerfab = null;
    public GameObject m_weaponTypeIconCollectPerfab = null;
    public GameObject m_weaponPrevieSubmenu = null;

    private GameObject m_weaponCollect = null;
    private GameObject m_weaponTypeIconCollect = null;
    private UIScrollList m_weaponUpScroll = null;
    private UIScrollList m_weaponDownScroll = null;

    private SpriteText m_weaponALevelText = null;
    private SpriteText m_weaponBLevelText = null;
    private SpriteText m_weaponAAtkText = null;
    private SpriteText m_weaponBAtkText = null;
    private SpriteText m_weaponAMoneyText = null;
    private SpriteText m_weaponBMoneyText = null;
    private SpriteText m_weaponAMaxText = null;
    private SpriteText m_weaponBMaxText = null;
    private SpriteText m_weaponAUpgradText = null;
    private SpriteText m_weaponBUpgradText = null;

    private EZScreenPlacement m_weaponAMoneyIconSP = null;
    private EZScreenPlacement m_weaponBMoneyIconSP = null;
    private PackedSprite m_weaponAMoneyIcon = null;
    private PackedSprite m_weaponBMoneyIcon = null;

    private UpgradeType m_curSelectUpgradeType = UpgradeType.NONE;
    private bool m_isNeedAttack = false;

    //weapon preview submenu
    private PackedSprite m_weaponPrevieSubMenuBgLight = null;
    private Vector3 m_weaponPrevieSubMenuLightStarV = Vector3.zero;
    private Vector3 m_weaponPrevieSubMenuLightEndV = Vector3.zero;
    private Global.WeaponType m_weaponPrevieType;
    /// <summary>
    /// Cool-down length in seconds, set to 0.5 here.
    /// </summary>
    private float m_equipCoolDownTime = 0.5f;
    private string m_curPreviewWeaponName;

    //the outfites panel ui object
    public GameObject m_outfitesButton = null;
    public GameObject m_GunerOutfitsCollectPerfab = null;
    public GameObject m_ExplodOutfitsCollectPerfab = null;
    public GameObject m_outfitesSubmenu = null;
    private PackedSprite m_outfitesSubMenuBgLight = null;
    private Vector3 m_outfitesSubMenuLightStarV = Vector3.zero;
    private Vector3 m_outfitesSubMenuLightEndV = Vector3.zero;

    private UIScrollList m_outfitsUpScroll = null;
    private UIScrollList m_outfitsDownScroll = null;
    private GameObject m_outfitsCollect = null;
    private string m_curEquipOutfitsName;
    private string m_curPreviewOutfitsName;

    //fadcilit show panel
    public GameObject m_facilitiesButton = null;
    public GameObject m_facilitiesIconCollectPerfab = null;
    public GameObject m_facilitiesManger = null;
    public GameObject m_facilitiesSubMenu = null;
    private PackedSprite m_facilitiesSubMenuBgLight = null;
    private Vector3 m_facilitiesSubMenuLightStarV = Vector3.zero;
    private Vector3 m_facilitiesSubMenuLightEndV = Vector3.zero;

    private UIScrollList m_facilitiesScroll = null;
    private GameObject m_facilitiesIconCollect = null;

    //skill show panel
    public GameObject m_skillButtonPanel = null;
    public GameObject m_skillCollectPerfab = null;
    public GameObject m_skillSubMenu = null;
    private GameObject m_skillCollect = null;
    private UIScrollList m_skillScroll = null;
    private PackedSprite m_skillSubMenuBgLight = null;
    private Vector3 m_skillSubMenuLightStarV = Vector3.zero;
    private Vector3 m_skillSubMenuLightEndV = Vector3.zero;

    //select skill panel
    public GameObject m_selectSkill = null;
    public GameObject m_selectFacilities = null;
    public GameObject m_selectSkillShowButton = null;
    public GameObject m_selectSkillSelectButton = null;
    public GameObject m_selectFacilitiesButton = null;
    public GameObject m_selectFacilitiesPosButton = null;

    private UIPanel m_selectSkillPanel = null;
    private UIScrollList m_selectSkillScrollListUp = null;
    private UIScrollList m_selectSkillScrollListDown = null;
    /// <summary>
    /// Skill names in the same order they were laid out in the upper select-skill list: first half
    /// of row 0, second half of row 0, first half of row 1, and so on. UpdateSelectSkillAllButton
    /// walks it with one running index to redraw each half.
    /// </summary>
    private List<string> m_selectSkillNameListUp = new List<string>();
    /// <summary>
    /// The highlighted equipped-skill slot. SetSelectSkillActiveButton changes it, and only to a
    /// value from 0 to Global.MAX_EQUIPPED_SKILL - 1.
    /// </summary>
    private int m_CurSelectSkillIndex = 0;
    private int m_CurSelectFacilitiesIndex = 0;

    private UIPanel m_selectFacilitiesPanel = null;
    private UIScrollList m_selectFacilitiesScrollList = null;
    private bool isFacilitiesUnlock = false;
    /// <summary>
    /// Created in InitSelectFacilities. It holds position buttons only for the slots whose
    /// transform was found.
    /// </summary>
    private List<GameObject> m_selectPosList = null;

    //setup menu
    public SimpleSprite m_menuBG = null;		// 2D object that serves as menu BG
    /// <summary>
    /// The menu background colour, captured in InitOther before anything else changes it.
    /// </summary>
    private Color m_menuBGColor;

    //shop bottom button
    public GameObject nextGroupButton = null;
    public GameObject returnGroupButton = null;
    public GameObject moreGamesButton = null;
    public GameObject m_badge = null;
    private PlayHavenNotifierView m_notifierView = null;
    private int NextCount = 0;

    private float m_equipOutfitsTime = 0;
    private float m_equipWeaponfitsTime = 0;
    /// <summary>
    /// Four counters, all set back to zero by Init.
    /// </summary>
    private int[] m_playAnimationStats = new int[4];

    private PanelGroupState m_panelGroupState;

    private float m_characterSelectDragMove = 0.0f;
    /// <summary>
    /// Both angles start at 130 degrees.
    /// </summary>
    private float m_characterDefaultAngles = 130.0f;
    private float m_characterSelectAngles = 130.0f;

    public GameObject m_shopGuideManager = null;
    private GameObject m_shopGuideObject = null;

    //quit game
    public GameObject m_quieGameSubmenu = null;
    private GameObject m_quieGameSubmenuObj = null;

    /// <summary>
    /// Flags that make the store content request and the ad each happen once per scene. Start
    /// resets both to false.
    /// </summary>
    private bool m_showPlayHaven = false;
    private bool m_hasShowAdMob = false;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Input is locked before Init builds any panel.
        UIManager.instance.LockInput();

        // Init runs before the store is loaded, so every panel exists when
        // PurchaseManager.LoadStore is called.
        Init();
        PurchaseManager.LoadStore();

        // The guide is instantiated at most once per component, and not at all when no prefab is
        // assigned.
        if (m_shopGuideManager != null && m_shopGuideObject == null)
        {
            m_shopGuideObject = Instantiate(m_shopGuideManager) as GameObject;
        }

        // The badge is created only when its prefab is set and a PlayHavenManager is active.
        if (m_badge != null && PlayHavenManager.Active != null)
        {
            GameObject g = Instantiate(m_badge) as GameObject;
            m_notifierView = g.GetComponent<PlayHavenNotifierView>();

            // Either screen dimension at 1024 or more selects the larger coordinates. For example,
            // 2048x1536 gives (860, 657), while 960x640 gives (828, 530).
            if (Screen.width >= 1024 ||
                  Screen.height >= 1024)
            {
                m_notifierView.xPos = 860;
                m_notifierView.yPos = 657;
            }
            else
            {
                m_notifierView.xPos = 828;
                m_notifierView.yPos = 530;
            }
        }

        // Cleared here so that LateUpdate makes the content request and shows the ad once after
        // this start.
        m_showPlayHaven = false;
        m_hasShowAdMob = false;
    }

    private void Pause(string s)
    {
    }

    public void OnApplicationPause(bool pause)
    {
    }

    /// <summary>
    /// Hides the ad that LateUpdate shows.
    /// </summary>
    private void OnExit()
    {
        AdMobManager.HideAdMob();
    }


    // Update is called once per frame
    void LateUpdate()
    {
        // Until character setup succeeds, no input or panel update runs.
        if (m_isInitCharacter == false)
        {
            InitCharacter();
        }
        else
        {
            // GetKey is true on every frame the key is held, so ShowQuitGameSubmenu is called
            // repeatedly while Escape stays down.
            if (Input.GetKey(KeyCode.Escape))
            {
                ShowQuitGameSubmenu();
            }

            // These updates run in this fixed order on every frame after character setup. The shop
            // guide check comes after them.
            UpdateCharacter();
            UpdatePanelAniamtion();
            UpdateDebug();
            UpdateSubMenuBgLigt();
            UpdateAttack();
            UpdatePanelGroup();
            UpdateCoolDown();

            // UpdateShopGuide returns whether the guide is showing. While it returns true, both
            // the content request and the ad are held back.
            bool isShowShopGuide = UpdateShopGuide();

            if (isShowShopGuide == false)
            {
                // Requests the "store_open" placement once. If PlayHavenManager.Active is null,
                // the request is retried on later frames until a manager appears.
                if (m_showPlayHaven == false && PlayHavenManager.Active != null)
                {
                    PlayHavenManager.Active.RequestContent("store_open");
                    m_showPlayHaven = true;
                }
            }

            if (isShowShopGuide == false)
            {
                // The ad is shown only once. OnExit hides it again.
                if (m_hasShowAdMob == false)
                {
                    AdMobManager.ShowAdMob();
                    m_hasShowAdMob = true;
                }
            }
        }
    }

    private void Init()
    {
        // Setup is skipped entirely once any UIShop has registered itself as Active.
        if (Active == null)
        {
            m_CurSubMenuBgLight = null;

            // Copies the character and the language chosen on the character select screen into
            // this class's statics.
            SelectCharacterType = UICharacterSelect.SelectCharacterType;
            LanguageType = UICharacterSelect.LanguageType;
            m_isInitCharacter = false;

            m_RotateCharacter = false;

            // Unity's implicit conversion treats an unassigned or destroyed prefab as false.
            if (m_BeginBgPerfab)
            {
                m_BeginBg = Instantiate(m_BeginBgPerfab) as GameObject;
            }

            for (int i = 0; i < m_playAnimationStats.Length; i++)
            {
                m_playAnimationStats[i] = 0;
            }

            // Runs before any panel is built.
            AutoAddSkillAndFacilities();

            //levelinfo
            InitLevelInfo();
            //medoney panel
            InitMoneyPanelPerfab();
            //five panels
            InitPanels();

            //weapon
            InitWeaponPanel();
            //outfites
            InitOutfits();
            //facilities
            InitFacilities();
            //skill
            InitSkill();
            //selectskill panel
            InitSelectSkill();
            //selectfacilities panel
            InitSelectFacilities();
            //character level up
            InitCharacterLevelUp();
            //panel tap
            InitButtonTapPanelPerfab();
            //bank
            InitBankPanel();
            //other
            InitOther();
            // All panels are hidden only after every Init step has created and filled them.
            DisActiveAll();

            // The quit submenu is built after DisActiveAll, so it is not part of that hiding pass.
            InitQuitGameSubMenu();

            // Set last. If any Init step throws, Active stays null and the next call runs the
            // whole setup again.
            Active = this;
        }
    }

    private void AutoAddSkillAndFacilities()
    {
    }

    //for other contorl

    /// <summary>
    /// the common other function
    /// </summary>
    private void InitOther()
    {
        //set the bg
        m_menuBGColor = m_menuBG.Color;

        // Looks up the SimpleSprite on the same GameObject as m_menuBG.
        SimpleSprite bg = m_menuBG.gameObject.GetComponent<SimpleSprite>();
        // Sizes the background to the full screen width and one pixel taller than the screen
        // height.
        bg.PixelSize = new Vector2(Screen.width, Screen.height + 1);

        //init bottom button
        SpriteText nextText = nextGroupButton.transform.FindChild("NextButton/NextButtonText").GetComponent<SpriteText>();
        // FindChild takes slash-separated paths relative to the button. Each label gets its text
        // from the text table entry with the given ID, in LanguageType.
        nextText.Text = DataTables.GetTextDataByID(66, LanguageType);

        SpriteText returnText = returnGroupButton.transform.FindChild("Button/NextButtonText").GetComponent<SpriteText>();
        returnText.Text = DataTables.GetTextDataByID(117, LanguageType);

        // The more-games button has two labels, each filled from its own text entry.
        SpriteText moreGameTextMore = moreGamesButton.transform.FindChild("Button/Text_More").GetComponent<SpriteText>();
        moreGameTextMore.Text = DataTables.GetTextDataByID(200, LanguageType);
        SpriteText moreGameTextGame = moreGamesButton.transform.FindChild("Button/Text_Games").GetComponent<SpriteText>();
        moreGameTextGame.Text = DataTables.GetTextDataByID(201, LanguageType);
    }

    /// <summary>
    /// init the select skill
    /// </summary>
    private void InitSelectSkill()
    {
        // The select-skill GameObject must carry a UIPanel, because the title, the two lists and
        // the description are all found under that panel's transform.
        m_selectSkillPanel = m_selectSkill.GetComponent<UIPanel>();

        SpriteText title = m_selectSkillPanel.transform.FindChild("Title").GetComponent<SpriteText>();
        title.Text = DataTables.GetTextDataByID(67, LanguageType);

        m_selectSkillScrollListUp
          = m_selectSkillPanel.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
        m_selectSkillScrollListDown
          = m_selectSkillPanel.transform.FindChild("ScrollListDown").GetComponent<UIScrollList>();

        UIButton bg = m_selectSkillSelectButton.transform.FindChild("BG").GetComponent<UIButton>();
        PackedSprite bgDown = m_selectSkill.transform.FindChild("BG_Down").GetComponent<PackedSprite>();
        SpriteText cfgText = m_selectSkillPanel.transform.FindChild("Description")
          .GetComponent<SpriteText>();
        cfgText.Text = DataTables.GetTextDataByID(118, LanguageType);

        // Keeps the lower background's width and gives it the height of a slot button's BG.
        bgDown.SetSize(bgDown.width, bg.height);

        SpriteText waveText = m_selectSkillPanel.transform.FindChild("WaveText").GetComponent<SpriteText>();
        // The label is the text from entry 42, a space, and the wave level of the character index
        // stored on UICharacterSelect.
        waveText.Text = DataTables.GetTextDataByID(42, LanguageType) + " " + DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);

        // The skill names for the selected character, indexed by its CharIndex value.
        List<string> skillList = DataCache.m_stringSkill[(int)SelectCharacterType];

        // Rows hold two skills each, so row is count / 2 rounded up. For example, 4 skills need 2
        // rows, 5 need 3, and 0 add no rows.
        int row = 0;
        if (skillList.Count % 2 == 0)
        {
            row = skillList.Count / 2;
        }
        else
        {
            row = skillList.Count / 2 + 1;
        }

        int index = 0;
        for (int i = 0; i < row; i++)
        {
            // Each row prefab contains an upper half and a lower half, and each half shows one
            // skill.
            GameObject collect = Instantiate(m_selectSkillShowButton) as GameObject;
            GameObject collect1 = collect.transform.FindChild("SelectSkillShowButtonUp").gameObject;
            GameObject collect2 = collect.transform.FindChild("SelectSkillShowButtonDown").gameObject;
            //row 1
            if (index < skillList.Count)
            {
                // The name is recorded in the same order it is placed, so that
                // UpdateSelectSkillAllButton can redraw the rows later.
                UpdateSelectSkillButtonUp(skillList[index], collect1);
                m_selectSkillNameListUp.Add(skillList[index]);
                index++;
            }

            //row 2
            if (index < skillList.Count)
            {
                UpdateSelectSkillButtonUp(skillList[index], collect2);
                m_selectSkillNameListUp.Add(skillList[index]);
                index++;
            }
            else
            {
                // With an odd count the last row has no second skill. For 5 skills, row 2 fills
                // its upper half with index 4, and index 5 equals the count, so the lower half is
                // hidden.
                collect2.SetActiveRecursively(false);
            }

            // The whole two-skill row is added as a single list item.
            m_selectSkillScrollListUp.AddItem(collect);
        }

        m_selectSkillScrollListUp.ScrollToItem(0, 0.0f);

        // Equipped skills are stored as short indices, which GetPerfabStrFromIndex turns back into
        // prefab names.
        List<short> skillListDown = DataCache.CurrentPlayerInfo.GetEquippedSkill(SelectCharacterType);

        // One slot is created for every possible equipped skill. Slots past the equipped count get
        // an empty name and show as empty.
        for (int i = 0; i < Global.MAX_EQUIPPED_SKILL; i++)
        {
            GameObject collect = Instantiate(m_selectSkillSelectButton) as GameObject;

            string skillName = "";
            if (i < skillListDown.Count)
            {
                skillName = DataCache.GetPerfabStrFromIndex(skillListDown[i]);
            }
            // The slot number i becomes the button's ButtonParam, which SetSelectSkillActiveButton
            // later matches against.
            UpdateSelectSkillButtonDown(skillName, collect, i);
            m_selectSkillScrollListDown.AddItem(collect);
        }

        m_selectSkillScrollListDown.ScrollToItem(0, 0.0f);

        //turn to first index
        int activeIndex = DataCache.CurrentPlayerInfo.GetEquippedSkillCount(SelectCharacterType);

        if (activeIndex < Global.MAX_EQUIPPED_SKILL)
        {
            SetSelectSkillActiveButton(activeIndex);
        }
        else if (activeIndex >= Global.MAX_EQUIPPED_SKILL)
        {
            SetSelectSkillActiveButton(Global.MAX_EQUIPPED_SKILL - 1);
        }
        else
        {
            SetSelectSkillActiveButton(0);
        }
    }

    /// <summary>
    /// update the select skill item for the down scroll list
    /// </summary>
    private void UpdateSelectSkillButtonDown(string skillName, GameObject go, int index)
    {
        // skill stays null for an empty or null name, a name with no prefab, or a prefab with no
        // Skill component. All of these draw an empty slot.
        Skill skill = null;
        if (skillName != null && skillName != string.Empty)
        {
            GameObject skillObject = Actor.GetSkillPerfabObject(skillName);

            if (skillObject)
            {
                skill = skillObject.GetComponent<Skill>();
            }
        }

        UIButton bg = go.transform.FindChild("BG").GetComponent<UIButton>();
        UIButton cancel = go.transform.FindChild("CancelButton").GetComponent<UIButton>();
        PackedSprite active = go.transform.FindChild("ACTIVE").GetComponent<PackedSprite>();
        PackedSprite iconSp = go.transform.FindChild("ICON").GetComponent<PackedSprite>();
        EZScreenPlacement iconEZ = go.transform.FindChild("ICON").GetComponent<EZScreenPlacement>();

        // Both the slot background and its cancel button carry the slot index as their parameter.
        bg.ButtonParam = index;
        cancel.ButtonParam = index;

        if (skill)
        {

            // The icon is taken from m_skillCollect by the skill's UI_NAME. InitSkill runs before
            // InitSelectSkill in Init.
            PackedSprite skillIcon = m_skillCollect.transform.FindChild(skill.UI_NAME).FindChild("SkillIcon").GetComponent<PackedSprite>();
            EZScreenPlacement skillIconPlace = m_skillCollect.transform.FindChild(skill.UI_NAME).FindChild("SkillIcon").GetComponent<EZScreenPlacement>();
            // UVs are copied, and the icon moved, only when they differ from the source icon.
            if (iconSp.GetUVs() != skillIcon.GetUVs())
            {
                iconSp.SetUVs(skillIcon.GetUVs());
                // Uses the source icon's screen x and y but keeps this icon's own depth.
                iconEZ.PositionOnScreen((int)skillIconPlace.screenPos.x, (int)skillIconPlace.screenPos.y,
                    (int)iconEZ.screenPos.z);
            }
            cancel.SetHideForScroll(false);
            iconSp.SetHideForScroll(false);
        }
        else
        {
            // An empty slot hides both its cancel button and its icon.
            cancel.SetHideForScroll(true);
            iconSp.SetHideForScroll(true);
        }
    }

    /// <summary>
    /// Update every szero button
    /// </summary>
    private void UpdateSelectSkillAllButton()
    {
        // One running index covers both halves of every row, matching the order in which
        // InitSelectSkill filled m_selectSkillNameListUp.
        int index = 0;
        for (int i = 0; i < m_selectSkillScrollListUp.Count; i++)
        {
            IUIListObject collect = m_selectSkillScrollListUp.GetItem(i);

            if (collect != null)
            {
                GameObject go1 = collect.transform.FindChild("SelectSkillShowButtonUp").gameObject;
                GameObject go2 = collect.transform.FindChild("SelectSkillShowButtonDown").gameObject;

                if (go1 && index < m_selectSkillNameListUp.Count)
                {
                    UpdateSelectSkillButtonUp(m_selectSkillNameListUp[index], go1);
                    index++;
                }

                if (go2 && index < m_selectSkillNameListUp.Count)
                {
                    UpdateSelectSkillButtonUp(m_selectSkillNameListUp[index], go2);
                    index++;
                }
            }
        }

        // Lays out the upper list again after the visibility changes.
        m_selectSkillScrollListUp.PositionItems();

        List<short> skillListDown = DataCache.CurrentPlayerInfo.GetEquippedSkill(SelectCharacterType);

        // The lower slots are redrawn from the current equipped list, with the same empty-name
        // rule that InitSelectSkill uses.
        for (int i = 0; i < Global.MAX_EQUIPPED_SKILL; i++)
        {
            string skillName = "";
            if (i < skillListDown.Count)
            {
                skillName = DataCache.GetPerfabStrFromIndex(skillListDown[i]);
            }

            // Slots missing from the list are skipped.
            IUIListObject collect = m_selectSkillScrollListDown.GetItem(i);

            if (collect != null)
            {
                UpdateSelectSkillButtonDown(skillName, collect.gameObject, i);
            }
        }
    }

    /// <summary>
    /// set the active button index
    /// </summary>
    /// <param name="index"></param>
    private void SetSelectSkillActiveButton(int index)
    {
        // An index outside the slot range leaves both the stored index and the highlights
        // unchanged.
        if (index >= 0 && index < Global.MAX_EQUIPPED_SKILL)
        {
            m_CurSelectSkillIndex = index;

            for (int i = 0; i < m_selectSkillScrollListDown.Count; i++)
            {
                IUIListObject collect = m_selectSkillScrollListDown.GetItem(i);

                if (collect != null)
                {
                    UIButton btn = collect.transform.FindChild("BG").GetComponent<UIButton>();
                    PackedSprite pk = collect.transform.FindChild("ACTIVE").GetComponent<PackedSprite>();

                    // Exactly the slot whose background parameter equals the stored index shows
                    // its ACTIVE sprite, and every other slot hides it.
                    if (btn.ButtonParam == m_CurSelectSkillIndex)
                    {
                        pk.SetHideForScroll(false);
                    }
                    else
                    {
                        pk.SetHideForScroll(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// update the select skill item for the up scroll list
    /// </summary>
    private void UpdateSelectSkillButtonUp(string skillName, GameObject go)
    {
        // If the prefab or its Skill component is missing, the half is left exactly as it was.
        GameObject skillObject = Actor.GetSkillPerfabObject(skillName);

        if (skillObject)
        {
            Skill skill = skillObject.GetComponent<Skill>();

            if (skill)
            {
                // A skill is locked when its unlock level is above the character's wave level. For
                // example, unlock level 5 at wave 4 is locked, while at wave 5 it is available.
                int skillLevel = skill.m_unlockLevel;
                bool isLocked = false;

                if (skillLevel > DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType))
                {
                    isLocked = true;
                }

                bool bHasEquip = DataCache.CurrentPlayerInfo.IsEquippedSkill(SelectCharacterType, skillName);

                UIButton bg = go.transform.FindChild("BG").GetComponent<UIButton>();
                PackedSprite active = go.transform.FindChild("ACTIVE").GetComponent<PackedSprite>();
                PackedSprite iconSp = go.transform.FindChild("ICON").GetComponent<PackedSprite>();
                EZScreenPlacement iconEZ = go.transform.FindChild("ICON").GetComponent<EZScreenPlacement>();
                SpriteText text = go.transform.FindChild("Text").GetComponent<SpriteText>();
                PackedSprite skillIcon = m_skillCollect.transform.FindChild(skill.UI_NAME).FindChild("SkillIcon").GetComponent<PackedSprite>();
                EZScreenPlacement skillIconPlace = m_skillCollect.transform.FindChild(skill.UI_NAME).FindChild("SkillIcon").GetComponent<EZScreenPlacement>();

                //locked icon
                PackedSprite lockedIcon = m_skillCollect.transform.FindChild("Skill_Locked").GetComponent<PackedSprite>();
                EZScreenPlacement lockedIconPlace = m_skillCollect.transform.FindChild("Skill_Locked").GetComponent<EZScreenPlacement>();

                // The skill's name is stored on the button as its string parameter.
                bg.ButtonStrParam = skillName;

                // Equipped takes priority over locked. An equipped skill shows its own icon and
                // the active mark and cannot be pressed, even if its unlock level is above the
                // wave level.
                if (bHasEquip == true)
                {
                    bg.controlIsEnabled = false;
                    active.SetHideForScroll(false);

                    if (iconSp.GetUVs() != skillIcon.GetUVs())
                    {
                        iconSp.SetUVs(skillIcon.GetUVs());
                        iconEZ.PositionOnScreen((int)skillIconPlace.screenPos.x, (int)skillIconPlace.screenPos.y,
                            (int)iconEZ.screenPos.z);
                    }
                    text.SetHideForScroll(true);
                    // The text from entry 69 is assigned, but the text sprite is hidden.
                    text.Text = DataTables.GetTextDataByID(69, LanguageType);
                }
                else if (isLocked == true)
                {
                    // A locked skill cannot be pressed, shows the shared locked icon, and shows
                    // the text from entry 15.
                    bg.controlIsEnabled = false;
                    active.SetHideForScroll(true);

                    if (iconSp.GetUVs() != lockedIcon.GetUVs())
                    {
                        iconSp.SetUVs(lockedIcon.GetUVs());
                        iconEZ.PositionOnScreen((int)lockedIconPlace.screenPos.x, (int)lockedIconPlace.screenPos.y,
                            (int)iconEZ.screenPos.z);
                    }
                    text.SetHideForScroll(false);
                    text.Text = DataTables.GetTextDataByID(15, LanguageType);
                }
                else
                {
                    // An available skill is the only state that can be pressed. Its text stays
                    // hidden and is not reassigned.
                    bg.controlIsEnabled = true;
                    active.SetHideForScroll(true);

                    if (iconSp.GetUVs() != skillIcon.GetUVs())
                    {
                        iconSp.SetUVs(skillIcon.GetUVs());
                        iconEZ.PositionOnScreen((int)skillIconPlace.screenPos.x, (int)skillIconPlace.screenPos.y,
                            (int)iconEZ.screenPos.z);
                    }
                    text.SetHideForScroll(true);
                }
            }
        }
    }

    /// <summary>
    /// init the select facilities panel
    /// </summary>
    private void InitSelectFacilities()
    {
        // A new list is created on every call.
        m_selectPosList = new List<GameObject>();

        m_selectFacilitiesPanel = m_selectFacilities.GetComponent<UIPanel>();

        SpriteText title = m_selectFacilities.transform.FindChild("Title").GetComponent<SpriteText>();
        SpriteText waveText = m_selectFacilities.transform.FindChild("WaveText").GetComponent<SpriteText>();
        PackedSprite rightBg = m_selectFacilities.transform.FindChild("RIGHT_BG").GetComponent<PackedSprite>();
        EZScreenPlacement rightBgPlace = m_selectFacilities.transform.FindChild("RIGHT_BG").GetComponent<EZScreenPlacement>();

        title.Text = DataTables.GetTextDataByID(68, LanguageType);
        waveText.Text = DataTables.GetTextDataByID(42, LanguageType) + " " + DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);

        m_selectFacilitiesScrollList
          = m_selectFacilities.transform.FindChild("ScrollList").GetComponent<UIScrollList>();

        SpriteText cfgText = m_selectFacilities.transform.FindChild("Description")
          .GetComponent<SpriteText>();
        cfgText.Text = DataTables.GetTextDataByID(119, LanguageType);

        // Without an active FacilitiesManager, the list and the slots stay empty and no active
        // button is chosen.
        if (FacilitiesManager.Active != null)
        {
            for (int i = 0; i < 4; i++)
            {
                // Facility index 0 is not listed, so only indices 1 to 3 are considered.
                if (i == 0)
                {
                    continue;
                }

                GameObject go = FacilitiesManager.Active.GetFacilitiesPerfab(i);

                // Indices with no prefab, or whose prefab has no FacilitiesBase, get no list item.
                if (go)
                {
                    FacilitiesBase fb = go.GetComponent<FacilitiesBase>();

                    if (fb)
                    {
                        GameObject btnGameObject = Instantiate(m_selectFacilitiesButton) as GameObject;
                        UpdateSelectFacilitiesButton(fb, btnGameObject);
                        m_selectFacilitiesScrollList.AddItem(btnGameObject);
                    }
                }
            }

            m_selectFacilitiesScrollList.ScrollToItem(0, 0.0f);

            Transform collectRoot = m_selectFacilities.transform.FindChild("FacilitiesPosCollectScene1");

            // Slot transforms are looked up by their number as a name: "0", "1" and "2".
            for (int i = 0; i < 3; i++)
            {
                GameObject posButton = Instantiate(m_selectFacilitiesPosButton) as GameObject;

                Transform tr = collectRoot.transform.FindChild(i.ToString());

                if (tr)
                {
                    FacilitiesBase fb = null;

                    // The facility type saved for this slot and character. If its prefab is
                    // missing, fb stays null and is passed as null.
                    int index = DataCache.CurrentPlayerInfo.GetFacilitiesPosType(i, (int)UICharacterSelect.SelectCharacterType);
                    GameObject go = FacilitiesManager.Active.GetFacilitiesPerfab(index);

                    if (go)
                    {
                        fb = go.GetComponent<FacilitiesBase>();
                    }

                    UpdateSelectFacilitiesPosButton(fb, posButton, i);

                    EZScreenPlacement slotPlace = tr.GetComponent<EZScreenPlacement>();
                    EZScreenPlacement posButtonPlace = posButton.GetComponent<EZScreenPlacement>();

                    // The button becomes a child of the slot. It is placed relative to RIGHT_BG,
                    // at the slot's own screen position.
                    posButton.transform.parent = tr.transform;
                    posButtonPlace.relativeObject = rightBg.transform;

                    posButtonPlace.PositionOnScreen(slotPlace.screenPos);

                    // Only slots whose transform exists are added, so a button's position in the
                    // list equals its slot number only when all three slots are found.
                    m_selectPosList.Add(posButton);
                }

            }

            // Called after every slot button is in the list.
            FindFacilitiesActiveButton();
        }
    }
}
