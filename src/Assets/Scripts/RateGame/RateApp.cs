/*
 * Shows a rate prompt whose labels come from the localized text table, and on either button sends
 * the player on according to the shared static m_action. The OK path first opens the store link
 * and records the rating status.
 */
using UnityEngine;

public class RateApp : MonoBehaviour {

    public enum RateAppAction
    {
        Enter_Store,
        Enter_NextWave,
    }
    /// <summary>
    /// Static, so whoever opens the prompt can set the destination first. It keeps its value across
    /// prompts until it is reassigned.
    /// </summary>
    public static RateAppAction m_action = RateAppAction.Enter_Store;
    
    private string url = "http://appstore.example/app/rate";

	// Use this for initialization
	void Start () 
    {
        // Labels are looked up under the parent, so the text and both buttons must be siblings of
        // this object.
        SpriteText describe = transform.parent.FindChild("describe_TEXT").GetComponent<SpriteText>();
        describe.Text = DataTables.GetTextDataByID(238, UICharacterSelect.LanguageType);

        SpriteText OKButton = transform.parent.FindChild("Button_OK/Text").GetComponent<SpriteText>();
        OKButton.Text = DataTables.GetTextDataByID(239, UICharacterSelect.LanguageType);

        SpriteText NoButton = transform.parent.FindChild("Button_No/Text").GetComponent<SpriteText>();
        NoButton.Text = DataTables.GetTextDataByID(240, UICharacterSelect.LanguageType);   
	}

    void TapOK()
    {
        Application.OpenURL(url);

        DataCache.CurrentPlayerInfo.SetRateStatus();

        Action();
    }

    void TapNo()
    {
        Action();
    }

    /// <summary>
    /// Any other value of m_action leaves the scene unchanged.
    /// </summary>
    void Action()
    {
        if (m_action == RateAppAction.Enter_NextWave)
        {
            Global.LoadNextLevel();
        }
        else if (m_action == RateAppAction.Enter_Store)
        {
            Global.LoadScene(Global.ShopSceneName);
        }
    }

    public static bool NeedShowRateApp()
    {
        return false;
    }
}
