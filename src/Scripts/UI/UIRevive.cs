/*
 * Runs a revive dialog. Popup prices a revive in gems and labels the OK button by whether the
 * player can afford it. TapOK and TapNo act by comparing the current button label with localized
 * table text, so the label doubles as the dialog's state. The unaffordable and result labels start
 * an in-app purchase, and ShowConnecting hides the dialog behind a loading panel with a 30-second
 * timeout. HideConnectingIAP or the timeout then shows the outcome through ShowResult.
 */
using UnityEngine;

public class UIRevive : MonoBehaviour {
	
	public GameObject		m_loadingPrefab;
	
	private GameObject		m_loadingObject;
	
	private int 			gemNum;
	private int 			reviveTime;
	
	private Transform		m_transDesc;
	private Transform		m_transButtonNo;
	private Transform		m_transButtonOk;
	private Transform		m_transTextNo;
	private Transform		m_transTextOk;
	private float timer;
	
	// Use this for initialization
	void Awake () 
	{
		// Dialog parts are looked up among the parent's children, so this component must sit
		// beside them under the same parent.
		m_transDesc			= transform.parent.FindChild("describe_TEXT");
		m_transButtonNo		= transform.parent.FindChild("Button_No");
		m_transButtonOk		= transform.parent.FindChild("Button_OK");
		m_transTextNo		= transform.parent.FindChild("Button_No/Text");
		m_transTextOk		= transform.parent.FindChild("Button_OK/Text");
		
		// One loading panel is instantiated up front with its text set, then kept hidden until
		// ShowConnecting; OnDestroy removes it.
		m_loadingObject			= Instantiate(m_loadingPrefab) as GameObject;
		SpriteText 		spriteText =  m_loadingObject.transform.FindChild("Text").		GetComponent<SpriteText>();
		spriteText.Text = DataTables.GetTextDataByID(249, UICharacterSelect.LanguageType);
		m_loadingObject.SetActiveRecursively(false);
	}
	
	
	// Update is called once per frame
	void Update () 
	{
		if(LevelInfo.GAME_PAUSE)
			return;
		
		// Counts down only while a connection is pending and the game is not paused. Reaching zero
		// treats the purchase as failed and shows that result.
		if(timer > 0)
		{
			timer -= Time.deltaTime;
			if(timer <= 0)
			{
				timer = 0;
				HideConnectingIAP(false);
			}
		}
	}
	
	void OnDestroy()
	{
		Destroy(m_loadingObject);
	}
	
	public void Popup(int revivetime)
	{
		// Kept so TapNo can rebuild this same offer after a purchase result.
		reviveTime = revivetime;
		ShowDialogButton();
		
		int waveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
		gemNum = GetGemNum(waveLevel, revivetime);
		int hasNum = DataCache.CurrentPlayerInfo.Silicon;
		SpriteText buttonOkText =  m_transTextOk.		GetComponent<SpriteText>();
		
		// Silicon is the owned gem count. The OK label chosen here is what TapOK later matches to
		// decide between reviving and buying.
		if(hasNum >= gemNum)
			buttonOkText.Text = DataTables.GetTextDataByID(239, UICharacterSelect.LanguageType);
		else
			buttonOkText.Text = DataTables.GetTextDataByID(244, UICharacterSelect.LanguageType);
		
		SpriteText buttonNoText =  m_transTextNo.		GetComponent<SpriteText>();
		buttonNoText.Text = DataTables.GetTextDataByID(240, UICharacterSelect.LanguageType);
		
		SpriteText descText =  m_transDesc.		GetComponent<SpriteText>();
		// The description joins table texts with the price and, in parentheses, the owned count.
		descText.Text = DataTables.GetTextDataByID(242, UICharacterSelect.LanguageType) + gemNum + "(" + DataTables.GetTextDataByID(247, UICharacterSelect.LanguageType)
			+ hasNum + ")" + DataTables.GetTextDataByID(199, UICharacterSelect.LanguageType) 
				+ DataTables.GetTextDataByID(243, UICharacterSelect.LanguageType);
	}
	
	public void ShowResult(bool succeeded)
	{
		ShowDialogButton();
		
		SpriteText descText =  m_transDesc.		GetComponent<SpriteText>();
		SpriteText buttonOkText =  m_transTextOk.		GetComponent<SpriteText>();
		if(succeeded)
		{
			descText.Text = DataTables.GetTextDataByID(194, UICharacterSelect.LanguageType);
			buttonOkText.Text = DataTables.GetTextDataByID(248, UICharacterSelect.LanguageType);
		}
		else
		{
			descText.Text = DataTables.GetTextDataByID(195, UICharacterSelect.LanguageType);
			buttonOkText.Text = DataTables.GetTextDataByID(133, UICharacterSelect.LanguageType);
		}
		
		SpriteText buttonNoText =  m_transTextNo.		GetComponent<SpriteText>();
		buttonNoText.Text = DataTables.GetTextDataByID(117, UICharacterSelect.LanguageType);
	}
	
	/// <summary>
	/// Labels are compared with table text in the current language, so a label set under another
	/// language matches no branch and the tap does nothing.
	/// </summary>
	void TapOK()
	{
		SpriteText buttonOkText =  m_transTextOk.		GetComponent<SpriteText>();
		
		if(buttonOkText.Text == DataTables.GetTextDataByID(239, UICharacterSelect.LanguageType))
		{
			if(UIGameManager.Active)
			{
				GameObject go = GameObject.FindGameObjectWithTag(Global.CHARACTER_TAG);
				if(go)
				{
					Actor actor = go.GetComponent<Actor>();
					// The revive restores full HP, returns the actor to Idle, makes its collider
					// solid again and grants 2 seconds of immortality. It then charges gemNum and
					// re-adds the character to the level's current list.
					actor.Hitpoint = actor.GetActorAttr(Attribute.AttributeEnum.MaxHP);
					actor.ActorState = Actor.State.Idle;
					actor.collider.isTrigger = false;
					
					actor.ShortImmortal(2);
					DataCache.CurrentPlayerInfo.SubSilicon(gemNum);
					FlurryManager.LogEventWithPara("SpendGems", "" + gemNum, "Revive");
					
					if(LevelInfo.Active)
						LevelInfo.Active.m_currentCharObjects.Add(go);
				}
				
				UIGameManager.Active.EnableAllSkillAndItem();
				UIGameManager.Active.EndReviveMenu();
				UIGameManager.Active.ShowPauseButton(false);
				
				int waveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
				FlurryManager.LogEventWithPara("Revive", "Cost " + gemNum, "Wave_" + waveLevel);
			}
			
			if(MissionManager.Active)
			{
				// The mission manager's ending state is cleared alongside the revive, so the level
				// is no longer treated as ending.
				MissionManager.Active.IsEnding = false;
				MissionManager.Active.ResetLoseMissions();
			}
		}
		else if(buttonOkText.Text == DataTables.GetTextDataByID(244, UICharacterSelect.LanguageType)
			|| buttonOkText.Text == DataTables.GetTextDataByID(248, UICharacterSelect.LanguageType)
			||buttonOkText.Text == DataTables.GetTextDataByID(133, UICharacterSelect.LanguageType))
		{
			// The unaffordable label and both result labels all lead to the same purchase request.
			WiGameWrapper.BuyItem("hard_1", 1);
		}
	}
	
	public void ShowConnecting()
	{
		PlayShowSubMenuAnimation(m_loadingObject);
		m_loadingObject.SetActiveRecursively(true);
		HideDialogButton();
		// Gives the purchase 30 seconds before Update gives up and reports failure.
		timer = 30;
	}
	
	public void HideConnectingIAP(bool succeeded)
	{
		m_loadingObject.SetActiveRecursively(false);
		ShowResult(succeeded);
	}
	
	public void ShowDialogButton()
	{
		m_transDesc.gameObject.SetActiveRecursively(true);
		
		m_transButtonNo.gameObject.SetActiveRecursively(true);
		m_transButtonOk.gameObject.SetActiveRecursively(true);
	}
	
	public void HideDialogButton()
	{
		m_transDesc.gameObject.SetActiveRecursively(false);
		
		m_transButtonNo.gameObject.SetActiveRecursively(false);
		m_transButtonOk.gameObject.SetActiveRecursively(false);
	}
	
	private void PlayShowSubMenuAnimation(GameObject subMenu)
	{
		if(subMenu)
		{
			// Play SubMenu Animation.
			UIPanel panel = subMenu.GetComponent<UIPanel>() ;
			if (panel){
		        panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		    }
		}	
	}
	
	void TapNo()
	{
		SpriteText buttonNoText =  m_transTextNo.		GetComponent<SpriteText>();

		// The label set by Popup ends the mission as lost. The label set by ShowResult instead
		// returns to the revive offer, using the saved revive count and a freshly computed price.
		if(buttonNoText.Text == DataTables.GetTextDataByID(240, UICharacterSelect.LanguageType))
		{
			if(MissionManager.Active)
			{
				MissionManager.Active.End(false, 0.1f);
				if(UIGameManager.Active)
				{
					UIGameManager.Active.EndReviveMenu();
					
					int waveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
					FlurryManager.LogEventWithPara("ReviveRejected", "Wave_" + waveLevel, "Rejected");
				}
			}
		}
		else if(buttonNoText.Text == DataTables.GetTextDataByID(117, UICharacterSelect.LanguageType))
		{
			Popup(reviveTime);
		}
	}
	
	/// <summary>
	/// The price comes from the wave's tier, waveLevel/5 with integer division, and from
	/// revivetime, where values of 2 or more share the top price. Wave 17 is tier 3, so revivetime
	/// 1 costs 5. Tiers 10 and above, and tiers 0 and 1, fall to 25. A negative revivetime in tiers
	/// 2 to 9 leaves 0.
	/// </summary>
	private int GetGemNum(int waveLevel, int revivetime)
	{
		int tier = waveLevel/5;

		int num = 0;
		switch(tier)
		{
			case 2:
				if(revivetime == 0)
					num = 2;
				else if(revivetime == 1)
					num = 3;
				else if(revivetime >= 2)
					num = 4;
				break;
			case 3:
				if(revivetime == 0)
					num = 3;
				else if(revivetime == 1)
					num = 5;
				else if(revivetime >= 2)
					num = 7;
				break;
			case 4:
				if(revivetime == 0)
					num = 5;
				else if(revivetime == 1)
					num = 7;
				else if(revivetime >= 2)
					num = 9;
				break;
			case 5:
				if(revivetime == 0)
					num = 11;
				else if(revivetime == 1)
					num = 12;
				else if(revivetime >= 2)
					num = 13;
				break;		
			case 6:
				if(revivetime == 0)
					num = 12;
				else if(revivetime == 1)
					num = 13;
				else if(revivetime >= 2)
					num = 14;
				break;	
			case 7:
				if(revivetime == 0)
					num = 15;
				else if(revivetime == 1)
					num = 17;
				else if(revivetime >= 2)
					num = 19;
				break;
			case 8:
				if(revivetime == 0)
					num = 15;
				else if(revivetime == 1)
					num = 17;
				else if(revivetime >= 2)
					num = 19;
				break;		
			case 9:
				if(revivetime == 0)
					num = 19;
				else if(revivetime == 1)
					num = 21;
				else if(revivetime >= 2)
					num = 25;
				break;		
			case 10:
				num = 25;
				break;	
			default:
				num = 25;
				break;
		}
		
		return num;
	}
}
