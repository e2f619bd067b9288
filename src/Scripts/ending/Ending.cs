/*
 * Shows an ending screen that needs two normal-attack presses. The first press swaps the localized
 * text, and the second goes to the next level or the shop according to the static m_action.
 * NeedShowEnding decides from saved player data and the last result whether the screen should
 * appear.
 */
using UnityEngine;

public class Ending : MonoBehaviour {

    public enum EndingAction
    {
        Enter_Store,
        Enter_NextWave,
    }
    public static EndingAction m_action = EndingAction.Enter_Store;

    private SpriteText m_endingText;
    /// <summary>
    /// Reset in Start, so each showing of the screen needs both presses.
    /// </summary>
    private bool m_stepToNextScene = false;

	// Use this for initialization
	void Start () {
        m_endingText = transform.FindChild("EndingText").GetComponent<SpriteText>();
        m_endingText.Text = DataTables.GetTextDataByID(282, UICharacterSelect.LanguageType);
        m_stepToNextScene = false;
	}
	
	// Update is called once per frame
	void Update () {
        if (GameInput.OnPressed(GameInput.GameInputID.SkillNormalAttack))
        {
            if (!m_stepToNextScene)
            {
                m_stepToNextScene = true;
                m_endingText.Text = DataTables.GetTextDataByID(283, UICharacterSelect.LanguageType);
            }
            else
            {
                // Any other value of m_action makes later presses do nothing.
                if(m_action == EndingAction.Enter_NextWave)
                {
                    Global.LoadNextLevel();
                }
                else if(m_action == EndingAction.Enter_Store)
                {
                    Global.LoadScene(Global.ShopSceneName);
                }
            }         
        }
	}

    public static bool NeedShowEnding()
    {
        if(!DataCache.CurrentPlayerInfo.m_endStatus)
        {
            int waveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
            // True only when the selected character's wave level is exactly 51 and the last round
            // was just won, and only while m_endStatus is false.
            if (waveLevel == 51 && Global.isJustWin)
                return true;
        }

        return false;
    }
}
