/*
 * Runs a one-time, step-by-step shop tutorial that shows a dialog, and for some steps a pointer,
 * then waits for a press to dismiss each step. Start registers the component as the static Active
 * instance and begins the general step. StartShopGuide skips a step that the player's saved status
 * marks as done, or any step requested while another is running; otherwise it sets a special UI
 * check layer and hides ads before showing the step. Update runs the step's delay timer, shows a
 * dismiss hint when it expires, and then passes a press to EndShopGuide, which hides the step's
 * objects, records progress and may start the next step in the chain.
 */
using UnityEngine;

public class ShopGuideManager
    : MonoBehaviour
{
    // Enums
    public enum ShopGuideIndex
        : int
    {
        ShopGuide_Invalid = -1,
        ShopGuide_General,
        ShopGuide_Tabs,
        ShopGuide_CharacterUpgrade,
        ShopGuide_WeaponUpgrade,
        ShopGuide_WeaponSystem,
        ShopGuide_Bank,
        ShopGuide_Outfit,
        ShopGuide_Skill,
        ShopGuide_Facilities,
        ShopGuide_Step_Num,
    };

    // Properties
    public static ShopGuideManager Active = null;
    public ShopGuideIndex Index
    {
        get { return _index; }
        set { _index = value; }
    }

    // Methods
    void Start()
    {
        // The language for every text lookup is copied once here, so later changes in
        // UICharacterSelect do not reach this component.
        LanguageType = UICharacterSelect.LanguageType;

        // Set before the first step starts, because IsActive reads the static Active instance
        // rather than this one.
        Active = this;

        StartShopGuide(ShopGuideIndex.ShopGuide_General);
    }
    void OnDestroy()
    {
        Active = null;
    }

    /// <summary>
    /// Reports whether a step is in progress, judged from the static Active instance's Index.
    /// </summary>
    public bool IsActive()
    {
        // 開始過的
        return (Active.Index != ShopGuideIndex.ShopGuide_Invalid);
    }

    /// <summary>
    /// Does nothing when the step is already recorded as done or another step is running, so
    /// callers may request a step repeatedly without side effects.
    /// </summary>
    public void StartShopGuide(ShopGuideIndex sgi)
    {
        // 已經完成
        if (DataCache.CurrentPlayerInfo.m_shopGuideStatus[(int)sgi] == true)
        {
            return;
        }
        // 進行中
        if (IsActive() == true)
        {
            return;
        }

        // 整個遊戲沒有滑動
        if (UIManager.instance)
        {
            // Paired with UnSetSpecialCheckLayer in EndShopGuide.
            UIManager.instance.SetSpecialCheckLayer(Global.UIFG_Layer);
        }
        // 隱藏
        AdMobManager.HideAdMob();
        if (PlayHavenNotifierView.Active)
        {
            PlayHavenNotifierView.Active.Hide();
        }

        switch (sgi)
        {
            case ShopGuideIndex.ShopGuide_General:
                {
                    // Text IDs are row positions in DataTables' text table. General uses the large
                    // dialog, and every other step shares the small one.
                    EnableDialog(DataTables.GetTextDataByID(179,LanguageType), m_dialogAndroid, ref dialogObject);
                }
                break;

            case ShopGuideIndex.ShopGuide_Tabs:
                {
                    EnableDialog(DataTables.GetTextDataByID(180, LanguageType), m_dialogSmallAndroid, ref dialogSmallObject);
                    // Only Tabs, CharacterUpgrade, WeaponSystem and WeaponUpgrade also show a
                    // pointer.
                    EnablePointer(m_pointerTabsAndroid, ref pointerTabsObject);
                }
                break;

            case ShopGuideIndex.ShopGuide_CharacterUpgrade:
                {
                    EnableDialog(DataTables.GetTextDataByID(181, LanguageType), m_dialogSmallAndroid, ref dialogSmallObject);
                    EnablePointer(m_pointerCharacterAndroid, ref pointerCharacterObject);
                }
                break;

            case ShopGuideIndex.ShopGuide_WeaponSystem:
                {
                    EnableDialog(DataTables.GetTextDataByID(182, LanguageType), m_dialogSmallAndroid, ref dialogSmallObject);
                    EnablePointer(m_pointerNewWeaponAndroid, ref pointerNewWeaponObject);
                }
                break;

            case ShopGuideIndex.ShopGuide_WeaponUpgrade:
                {
                    EnableDialog(DataTables.GetTextDataByID(183, LanguageType), m_dialogSmallAndroid, ref dialogSmallObject);
                    EnablePointer(m_pointerWeaponUpgradeAndroid, ref pointerWeaponUpgradeObject);
                }
                break;

            case ShopGuideIndex.ShopGuide_Bank:
                {
                    EnableDialog(DataTables.GetTextDataByID(189, LanguageType), m_dialogSmallAndroid, ref dialogSmallObject);
                }
                break;

            case ShopGuideIndex.ShopGuide_Outfit:
                {
                    EnableDialog(DataTables.GetTextDataByID(190, LanguageType), m_dialogSmallAndroid, ref dialogSmallObject);
                }
                break;

            case ShopGuideIndex.ShopGuide_Skill:
                {
                    EnableDialog(DataTables.GetTextDataByID(191, LanguageType), m_dialogSmallAndroid, ref dialogSmallObject);
                }
                break;

            case ShopGuideIndex.ShopGuide_Facilities:
                {
                    EnableDialog(DataTables.GetTextDataByID(192, LanguageType), m_dialogSmallAndroid, ref dialogSmallObject);
                }
                break;
        }

        // Starting the timer blocks dismissal for m_actionTime seconds (1.5 by default). Index is
        // set last, so the IsActive check above still saw the earlier state.
        m_actionTimer = m_actionTime;
        Index = sgi;
    }
    /// <summary>
    /// Ignored unless sgi is the running step and its delay has expired, so an early or mismatched
    /// call leaves the guide on screen.
    /// </summary>
    public void EndShopGuide(ShopGuideIndex sgi)
    {
        // 與現在做的做的引導不相同                 // 還在動作中
        if (Index != sgi || m_actionTimer > 0.0f)
        {
            return;
        }

        if (UIManager.instance)
        {
            UIManager.instance.UnSetSpecialCheckLayer();
        }

        // Cleared before the chained StartShopGuide calls below; otherwise they would return early
        // because a step would still look active.
        Index = ShopGuideIndex.ShopGuide_Invalid;

        if (PlayHavenNotifierView.Active)
        {
            // Shown again here; if a chained step starts, StartShopGuide hides it once more.
            PlayHavenNotifierView.Active.Show();
        }

        switch (sgi)
        {
            case ShopGuideIndex.ShopGuide_General:
                {
                    DisableDialog(ref dialogObject);
                    DisableDialog(ref dialogDismissObject);
                    // General and Tabs are not marked as done on their own; the chain records them
                    // only when CharacterUpgrade ends, so leaving midway restarts from General.
                    StartShopGuide(ShopGuideIndex.ShopGuide_Tabs);
                }
                break;

            case ShopGuideIndex.ShopGuide_Tabs:
                {
                    DisableDialog(ref dialogSmallObject);
                    DisableDialog(ref dialogDismissObject);
                    DisablePointer(ref pointerTabsObject);
                    StartShopGuide(ShopGuideIndex.ShopGuide_CharacterUpgrade);
                }
                break;

            case ShopGuideIndex.ShopGuide_CharacterUpgrade:
                {
                    DisableDialog(ref dialogSmallObject);
                    DisableDialog(ref dialogDismissObject);
                    DisablePointer(ref pointerCharacterObject);
                    for (int i = (int)ShopGuideIndex.ShopGuide_General;
                        i <= (int)ShopGuideIndex.ShopGuide_CharacterUpgrade;
                        ++i)
                    {
                        // Marks steps 0 to 2 (General, Tabs and CharacterUpgrade) as done.
                        DataCache.CurrentPlayerInfo.SetShopGuideStatus(i, true);
                    }
                }
                break;

            case ShopGuideIndex.ShopGuide_WeaponSystem:
                {
                    DisableDialog(ref dialogSmallObject);
                    DisableDialog(ref dialogDismissObject);
                    DisablePointer(ref pointerNewWeaponObject);
                    // 不要再執行武器系統教學對話
                    for (int i = (int)ShopGuideIndex.ShopGuide_WeaponUpgrade;
                        i <= (int)ShopGuideIndex.ShopGuide_WeaponSystem;
                        ++i)
                    {
                        // Marks WeaponUpgrade (3) and WeaponSystem (4) together, so finishing
                        // WeaponSystem also keeps WeaponUpgrade from being shown again.
                        DataCache.CurrentPlayerInfo.SetShopGuideStatus(i, true);
                    }
                }
                break;

            case ShopGuideIndex.ShopGuide_WeaponUpgrade:
                {
                    DisableDialog(ref dialogSmallObject);
                    DisableDialog(ref dialogDismissObject);
                    DisablePointer(ref pointerWeaponUpgradeObject);
                    // WeaponUpgrade chains into WeaponSystem, and the end of WeaponSystem records
                    // both steps.
                    StartShopGuide(ShopGuideIndex.ShopGuide_WeaponSystem);
                }
                break;

            case ShopGuideIndex.ShopGuide_Bank:
            case ShopGuideIndex.ShopGuide_Outfit:
            case ShopGuideIndex.ShopGuide_Skill:
            case ShopGuideIndex.ShopGuide_Facilities:
                {
                    DisableDialog(ref dialogSmallObject);
                    DisableDialog(ref dialogDismissObject);
                    // These steps stand alone: each records only itself and starts nothing after
                    // it.
                    DataCache.CurrentPlayerInfo.SetShopGuideStatus((int)sgi, true);
                }
                break;
        }
    }

    private void Update()
    {
        // 關閉
        if (IsActive() == false)
        {
            return;
        }

        // 時間到
        bool bActionTimeTried = false;
        // The timer counts down by frame time and is clamped to exactly zero, which the equality
        // check below relies on. bActionTimeTried is true only on the frame the timer expires, so
        // the dismiss hint is enabled once per step.
        if (m_actionTimer > 0.0f)
        {
            m_actionTimer -= Time.deltaTime;
            if (m_actionTimer <= 0.0f)
            {
                m_actionTimer = 0.0f;
                bActionTimeTried = true;
            }
        }

        switch (Index)
        {
            case ShopGuideIndex.ShopGuide_General:
            case ShopGuideIndex.ShopGuide_Tabs:
            case ShopGuideIndex.ShopGuide_CharacterUpgrade:
            case ShopGuideIndex.ShopGuide_WeaponUpgrade:
            case ShopGuideIndex.ShopGuide_WeaponSystem:
            case ShopGuideIndex.ShopGuide_Bank:
            case ShopGuideIndex.ShopGuide_Outfit:
            case ShopGuideIndex.ShopGuide_Skill:
            case ShopGuideIndex.ShopGuide_Facilities:
                {
                    if (bActionTimeTried == true)    // 等待中
                    {
                        EnableDialog(DataTables.GetTextDataByID(140,LanguageType), m_dialogDismissAndroid, ref dialogDismissObject);
                    }
                    if (m_actionTimer == 0.0f)   // 動作延遲時間已過,可以關掉
                    {
                        // A press on input 0 or 1 ends the current step. On the frame the timer
                        // expires, this can happen right after the hint appears.
                        if (GameInput.OnPressed(0) == true ||
                            GameInput.OnPressed(1) == true)
                        {
                            EndShopGuide(Index);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Instantiates the prefab only the first time and reuses that instance through the ref field
    /// afterwards. The prefab must have a child named String with a SpriteText, whose text is
    /// replaced on each call.
    /// </summary>
    private void EnableDialog(string text, GameObject prefab, ref GameObject obj)
    {
        if (prefab && (obj == null))
        {
            obj = (GameObject)Instantiate(prefab);
        }
        if (obj)
        {
            obj.SetActiveRecursively(true);
            SpriteText str = obj.transform.FindChild("String").GetComponent<SpriteText>();
            str.Text = text;
        }
    }
    /// <summary>
    /// Deactivates the instance but keeps it, so the next EnableDialog reuses it.
    /// </summary>
    private void DisableDialog(ref GameObject obj)
    {
        if (obj)
        {
            obj.SetActiveRecursively(false);
        }
    }
    /// <summary>
    /// Same create-once-and-reuse behavior as EnableDialog, but without setting any text.
    /// </summary>
    private void EnablePointer(GameObject prefab, ref GameObject obj)
    {
        if (prefab && (obj == null))
        {
            obj = (GameObject)Instantiate(prefab);
        }
        if (obj)
        {
            obj.SetActiveRecursively(true);
        }
    }
    private void DisablePointer(ref GameObject obj)
    {
        if (obj)
        {
            obj.SetActiveRecursively(false);
        }
    }

    // Fields
    private ShopGuideIndex _index = ShopGuideIndex.ShopGuide_Invalid;
    public TextDataEnum LanguageType = TextDataEnum.ENGLISH;
    /// <summary>
    /// Seconds a step must stay on screen before it can be dismissed.
    /// </summary>
    public float m_actionTime = 1.5f;
    /// <summary>
    /// Counts down from m_actionTime; zero means dismissal is allowed.
    /// </summary>
    private float m_actionTimer = 0.0f;

    public GameObject m_dialog;
    public GameObject m_dialogAndroid;
    /// <summary>
    /// Instance of the Android dialog prefab, created on first use.
    /// </summary>
    private GameObject dialogObject;

    public GameObject m_dialogSmall;
    public GameObject m_dialogSmallAndroid;
    private GameObject dialogSmallObject;

    public GameObject m_dialogDismiss;
    public GameObject m_dialogDismissAndroid;
    private GameObject dialogDismissObject;

    public GameObject m_pointerTabs;
    public GameObject m_pointerTabsAndroid;
    private GameObject pointerTabsObject;

    public GameObject m_pointerCharacter;
    public GameObject m_pointerCharacterAndroid;
    private GameObject pointerCharacterObject;

    public GameObject m_pointerNewWeapon;
    public GameObject m_pointerNewWeaponAndroid;
    private GameObject pointerNewWeaponObject;

    public GameObject m_pointerWeaponUpgrade;
    public GameObject m_pointerWeaponUpgradeAndroid;
    private GameObject pointerWeaponUpgradeObject;
}
