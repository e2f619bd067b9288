/*
 * Runs in-game tutorial steps one at a time, with completion saved in
 * DataCache.CurrentPlayerInfo.m_tutorialStatus. StartTutorial skips steps already saved as done,
 * then StartTutorialSub shows the step's localized dialog, tells the HUD, starts m_actionTimer and
 * sets Index. Update counts that timer down and, when it reaches zero, shows the step's hand
 * pointer or dismiss dialog. EndTutorial accepts only the matching step after that delay, saves
 * it, hides the UI and may arm a delay for a follow-up step. While no step runs, Update advances
 * those delays to start the switch step and to re-allow the select-enemy step.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Values are used as indexes into m_tutorialStatus through (int) casts, so Tutorial_Invalid
    /// must not be passed to StartTutorial or IsNeedTutorial. Tutorial_Step_Num equals the count of
    /// real steps, seven.
    /// </summary>
    public enum TutorialIndex
    {
        Tutorial_Invalid = -1,

        Tutorial_Move,

        Tutorial_Attack,
        Tutorial_Attacked,
        Tutorial_Skill,
        Tutorial_Combo,
        Tutorial_Switch,

        Tutorial_SelectEnemy,

        Tutorial_Step_Num,
    }

    public TextDataEnum LanguageType = TextDataEnum.ENGLISH;
    /// <summary>
    /// Tutorial_Invalid means no step is running. StartTutorialSub tests this through IsActive, so
    /// only one step shows at a time.
    /// </summary>
    private TutorialIndex m_index = TutorialIndex.Tutorial_Invalid;
    public TutorialIndex Index
    {
        get { return m_index; }
        set { m_index = value; }
    }
    //last 1.5 seconds
    public float m_actionTime = 1.5f;
    /// <summary>
    /// Counts down from m_actionTime after a step starts. While it is above zero the pointer stays
    /// hidden and EndTutorial refuses the step. Update clamps it to exactly 0, so the == 0 test in
    /// the attack cases holds.
    /// </summary>
    private float m_actionTimer;

    // dialog
    public GameObject m_dialog;
    private GameObject m_dialogObject;

    // hand
    public GameObject m_handJoystick;
    private GameObject m_handJoystickObject;
    public GameObject m_handSkill;
    private GameObject m_handSkillObject;
    public GameObject m_handCombo;
    private GameObject m_handComboObject;
    public GameObject m_handSwitch;
    private GameObject m_handSwitchObject;
    public GameObject m_handSelectEnemy;
    private GameObject m_handSelectEnemyObject;
    /// <summary>
    /// Last enemy given to InitSelectEnmeyHand, read back by GetSelectEnemy.
    /// </summary>
    private GameObject m_selectEnemy;

    // dialog dismiss
    public GameObject m_dialogDismiss;
    private GameObject m_dialogDismissObject;

    public float m_switchTime = 6.0f;
    /// <summary>
    /// Starts at zero, so if combo is saved and switch is not, Update starts the switch step on its
    /// first idle frame. After the combo step ends it is reset to m_switchTime, e.g. 6 seconds of
    /// idle frames before the switch step.
    /// </summary>
    private float m_switchTimer = 0.0f;

    public float m_SelectEnemyTime = 6.0f;
    private float m_SelectEnemyTimer = 0.0f;
    /// <summary>
    /// Cleared when the skill step ends while select-enemy is still unsaved, and set again once
    /// m_SelectEnemyTimer runs out. While it is false, InitSelectEnmeyHand and the select-enemy
    /// step do nothing.
    /// </summary>
    private bool m_CanSelectEnemy = true;

	/// <summary>
	/// Latch for StartTutorialTest: only the first call per instance gets through, and saved status
	/// is ignored.
	/// </summary>
	private bool hasDone;

    /// <summary>
    /// Set in Start and cleared in OnDestroy. IsActive and GetActiveType read it rather than this
    /// instance.
    /// </summary>
    public static TutorialManager Active = null;

    void Start()
    {
        LanguageType = UICharacterSelect.LanguageType;

        Active = this;
    }

    void OnDestroy()
    {
        Active = null;
    }

    public bool IsActive()
    {
        return (Active.Index != TutorialIndex.Tutorial_Invalid);
    }

    public TutorialIndex GetActiveType()
    {
        return Active.Index;
    }

    /// <summary>
    /// Steps already saved as completed are skipped. Others go to StartTutorialSub, which still
    /// refuses while another step runs.
    /// </summary>
    public void StartTutorial(TutorialIndex ti)
    {
        if (DataCache.CurrentPlayerInfo.m_tutorialStatus[(int)ti])
            return;

        StartTutorialSub(ti);
    }

    public bool IsNeedTutorial(TutorialIndex ti)
    {
        if (DataCache.CurrentPlayerInfo.m_tutorialStatus[(int)ti])
            return false;

        return true;
    }

    /// <summary>
    /// Places the select-enemy hand over the given enemy, but only when no step is running and the
    /// post-skill block has passed. The hand object is created once and reused, including by the
    /// select-enemy step itself.
    /// </summary>
    public void InitSelectEnmeyHand(GameObject selectEnemy)
    {
        if (IsActive() || selectEnemy == null)
            return;

        if (!m_CanSelectEnemy)
            return;

        if (m_handSelectEnemyObject == null)
            m_handSelectEnemyObject = (GameObject)Instantiate(m_handSelectEnemy);

        // WorldToScreenPoint measures y up from the bottom, and the next two lines turn that into
        // a negative offset from the top. For example, with Screen.height 640 and y 500: 640 - 500
        // = 140, then -140.
        Vector3 pos = Camera.main.WorldToScreenPoint(selectEnemy.transform.position);
        pos.y = Screen.height - pos.y;
        pos.y = -pos.y;

        EZScreenPlacement ezPos = m_handSelectEnemyObject.transform.FindChild("TutorialHandSelectEnmey").GetComponent<EZScreenPlacement>();
        // The hand sits 70 pixels left of the enemy, and its placement keeps its current z.
        ezPos.PositionOnScreen((int)(pos.x - 70), (int)(pos.y), ezPos.screenPos.z);

        m_selectEnemy = selectEnemy;
    }

    public GameObject GetSelectEnemy()
    {
        return m_selectEnemy;
    }

	public void StartTutorialTest(TutorialIndex ti)
	{
		if (hasDone) {
            return;
        }
		
		hasDone = true;
        
        StartTutorialSub(ti);
    }

    /// <summary>
    /// Shows the step without checking saved status, so callers that must respect that status go
    /// through StartTutorial.
    /// </summary>
    public void StartTutorialSub(TutorialIndex ti)
    {
        if (IsActive())
            return;

        switch (ti)
        {
            case TutorialIndex.Tutorial_Move:
                EnableDialog(DataTables.GetTextDataByID(124, LanguageType));
                break;
            case TutorialIndex.Tutorial_Attack:
                EnableDialog(DataTables.GetTextDataByID(139, LanguageType));
                break;
            case TutorialIndex.Tutorial_Attacked:
                EnableDialog(DataTables.GetTextDataByID(141, LanguageType));
                break;
            case TutorialIndex.Tutorial_Skill:
                EnableDialog(DataTables.GetTextDataByID(142, LanguageType));
                break;
            case TutorialIndex.Tutorial_Combo:
                EnableDialog(DataTables.GetTextDataByID(178, LanguageType));
                EnablePointer(m_handCombo, ref m_handComboObject);
                break;
            case TutorialIndex.Tutorial_Switch:
                EnableDialog(DataTables.GetTextDataByID(193, LanguageType));
                break;
            case TutorialIndex.Tutorial_SelectEnemy:
                // Returns before the HUD call and before Index is set. During the post-skill block
                // the request is dropped, not queued.
                if (!m_CanSelectEnemy)
                    return;
                EnableDialog(DataTables.GetTextDataByID(197, LanguageType));
                break;
        }

        // disable / enable HUD
        if(UIGameManager.Active)
            UIGameManager.Active.ShowTutorial(ti);

        // Starting the delay here makes the pointer and any ending input wait m_actionTime
        // seconds, 1.5 by default.
        m_actionTimer = m_actionTime;

        Index = ti;
    }

    public void EndTutorial(TutorialIndex ti)
    {
        // Ignores a different step and any call while the action delay runs. For example, an
        // attack press in the first 1.5 seconds does not close the dialog.
        if (Index != ti || m_actionTimer > 0.0f)
            return;

        DataCache.CurrentPlayerInfo.SetTutorialStatus((int)Index, true);

        // Clearing Index makes IsActive false, so the next Update runs the idle timers and a new
        // step may start.
        Index = TutorialIndex.Tutorial_Invalid;

        DisableDialog();

        switch (ti)
        {
            case TutorialIndex.Tutorial_Move:
                DisablePointer(ref m_handJoystickObject);
                break;
            case TutorialIndex.Tutorial_Skill:
                DisablePointer(ref m_handSkillObject);
                // If select-enemy is still unsaved, it is blocked for m_SelectEnemyTime seconds so
                // it cannot follow the skill step at once.
                if (!DataCache.CurrentPlayerInfo.m_tutorialStatus[(int)TutorialIndex.Tutorial_SelectEnemy])
                {
                    m_SelectEnemyTimer = m_SelectEnemyTime;
                    m_CanSelectEnemy = false;
                }
                break;
            case TutorialIndex.Tutorial_Combo:
                DisabledialogDismiss();
                DisablePointer(ref m_handComboObject);
                // Arms the idle countdown that Update uses to start the switch step, but only if
                // switch is still unsaved.
                if (!DataCache.CurrentPlayerInfo.m_tutorialStatus[(int)TutorialIndex.Tutorial_Switch])
                    m_switchTimer = m_switchTime;
                break;
            case TutorialIndex.Tutorial_Attack:
            case TutorialIndex.Tutorial_Attacked:
                DisabledialogDismiss();
                break;
            case TutorialIndex.Tutorial_Switch:
                DisablePointer(ref m_handSwitchObject);
                break;
            case TutorialIndex.Tutorial_SelectEnemy:
                DisablePointer(ref m_handSelectEnemyObject);
                break;
        }

        // disable / enable HUD
        if (UIGameManager.Active)
            UIGameManager.Active.HideTutorial(ti);

        return;
    }

    void Update()
    {
        // With no step running, only the follow-up timers advance, and the action delay is left
        // untouched.
        if (!IsActive())
        {
            // The switch step waits for the combo step to be saved as done. StartTutorial then
            // rechecks the switch status itself.
            if (!IsNeedTutorial(TutorialIndex.Tutorial_Combo))
            {
                if (IsNeedTutorial(TutorialIndex.Tutorial_Switch))
                {
                    m_switchTimer -= Time.deltaTime;
                    if (m_switchTimer <= 0.0f)
                    {
                        m_switchTimer = 0.0f;
                        StartTutorial(TutorialIndex.Tutorial_Switch);
                    }
                }
            }

            // Counts the post-skill block down. m_CanSelectEnemy comes back only once the timer
            // drops below zero, e.g. on the first idle frame after 6 seconds.
            if (m_SelectEnemyTimer > 0.0f)
            {
                m_SelectEnemyTimer -= Time.deltaTime;
                if (m_SelectEnemyTimer < 0.0f)
                    m_CanSelectEnemy = true;
            }

            return;
        }

        // True only on the one frame the action timer crosses zero, so each pointer or dismiss
        // dialog is enabled once per step.
        bool needShowPointer = false;
        if (m_actionTimer > 0.0f)
        {
            m_actionTimer -= Time.deltaTime;
            if (m_actionTimer <= 0.0f)
            {
                m_actionTimer = 0.0f;
                needShowPointer = true;
            }
        }

        switch (Index)
        {
            case TutorialIndex.Tutorial_Move:
                {
                    if(needShowPointer)
                    {
                        if(UIGameManager.Active)
                        {
                            EnablePointer(m_handJoystick, ref m_handJoystickObject);
                            UIGameManager.Active.EnableJoystick();
                        }
                        else
                        {
                            // Without a HUD there is no joystick to point at, so the move step
                            // ends here. The timer is already 0, so EndTutorial accepts it.
                            EndTutorial(Index);
                        }
                    }                    
                }
                break;
            case TutorialIndex.Tutorial_Attack:
            case TutorialIndex.Tutorial_Attacked:
            case TutorialIndex.Tutorial_Combo:
                {
                    if (needShowPointer)
                        EnableDialogDismiss(DataTables.GetTextDataByID(140, LanguageType));
                    // Attack-type steps end on a normal or special attack press, but only after
                    // the delay. The exact 0 comparison works because the timer is clamped above.
                    if (m_actionTimer == 0.0f)
                    {
                        if (GameInput.OnPressed(GameInput.GameInputID.SkillNormalAttack) || GameInput.OnPressed(GameInput.GameInputID.SkillSpecialAttack))
                            EndTutorial(Index);
                    }
                } 
                break;  
            case TutorialIndex.Tutorial_Skill:
                {
                    if (needShowPointer)
                    {
                        EnablePointer(m_handSkill, ref m_handSkillObject);
                        // Precondition: UIGameManager.Active is set while the skill step runs.
                        UIGameManager.Active.EnableSkillAfterTutorial();
                    }
                }
                break;
            case TutorialIndex.Tutorial_Switch:
                {
                    if (needShowPointer)
                        EnablePointer(m_handSwitch, ref m_handSwitchObject);
                }
                break;
            case TutorialIndex.Tutorial_SelectEnemy:
                {
                    if (needShowPointer)
                        EnablePointer(m_handSelectEnemy, ref m_handSelectEnemyObject);
                }
                break;
        }
    }

    #region dialog
    private void EnableDialog(string text)
    {
        // The dialog is instantiated on first use and afterwards only toggled, so one object
        // serves every step. Without a prefab there is no dialog, and the text is not set.
        if(m_dialog && m_dialogObject == null)
            m_dialogObject = (GameObject)Instantiate(m_dialog);

        if (m_dialogObject)
        {
            m_dialogObject.SetActiveRecursively(true);
            SpriteText textObj = m_dialogObject.transform.FindChild("String").GetComponent<SpriteText>();
            textObj.Text = text;
        }
    }

    private void DisableDialog()
    {
        if (m_dialogObject)
        {
            m_dialogObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// obj is passed by ref so the new instance is stored in the caller's field and reused on later
    /// calls. DisablePointer hides it but keeps it.
    /// </summary>
    private void EnablePointer(GameObject prefab, ref GameObject obj)
    {
        if(prefab && obj == null)
            obj = (GameObject)Instantiate(prefab);

        if (obj)
            obj.SetActiveRecursively(true);
    }

    private void DisablePointer(ref GameObject obj)
    {
        if (obj)
            obj.SetActiveRecursively(false);
    }

    private void EnableDialogDismiss(string text)
    {
        if (m_dialogDismiss && m_dialogDismissObject == null)
            m_dialogDismissObject = (GameObject)Instantiate(m_dialogDismiss);

        if (m_dialogDismissObject)
        {
            m_dialogDismissObject.SetActiveRecursively(true);
            SpriteText textObj = m_dialogDismissObject.transform.FindChild("String").GetComponent<SpriteText>();
            textObj.Text = text;
        }
    }

    private void DisabledialogDismiss()
    {
        if (m_dialogDismissObject)
        {
            m_dialogDismissObject.SetActiveRecursively(false);
        }
    }

    #endregion
}
