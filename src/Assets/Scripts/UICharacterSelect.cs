/*
 * Drives the character selection menu: it positions the character models in the scene, shows a
 * profile card for each character, and routes the player into the first wave or the shop. Start
 * runs once for the first instance and builds every menu from the localized text tables. Update
 * then waits until the level has created its character objects, places them and plays the fade-in
 * overlay, and after that keeps their idle animations looping each frame. The Explode character
 * stays locked, with its models swapped to hide materials, until the Gunner reaches the unlock
 * wave or the player spends silicon on it. Every submenu (operation, about, quit) hides the main
 * UI through HideGameUI and brings it back through ShowGameUI, and a language change re-runs every
 * text updater.
 */
using UnityEngine;
using System.Collections.Generic;
public class UICharacterSelect : MonoBehaviour {
	/// <summary>
	/// Silicon cost to unlock the Explode character; InitBuyExpoladerButton shows it on the buy
	/// button and BuyExploader charges it.
	/// </summary>
	private const int m_BuyExploadPrice = 50;
	public static TextDataEnum LanguageType = TextDataEnum.ENGLISH;
	/// <summary>
	/// Read by AddSkill, so SelectGun and SelectExplode set it before they call AddSkill.
	/// </summary>
	public static Global.CharIndex SelectCharacterType = Global.CharIndex.Gunner;
	/// <summary>
	/// Idle animation state per character, indexed by (int)CharIndex: 0 means the breath/release
	/// sequence must be started, 1 means it is running.
	/// </summary>
	private int[] m_playAnimationStats = new int[4];
	/// <summary>
	/// Set at the end of Start and cleared in OnDestroy; while it is non-null, a later instance's
	/// Start skips all setup.
	/// </summary>
	public static UICharacterSelect Active;
	public static float LastPlayTime;
	/// <summary>
	/// Stays false until InitCharacter finds a character with both CharacterAi and Actor; Update
	/// does not run character updates or input handling before that.
	/// </summary>
	private bool m_isInitCharacter = false;
	public GameObject m_selectGunBunton;
	public GameObject m_selectExplodeBunton;
	public GameObject m_BeginBgPerfab;
	private GameObject m_BeginBg;
	/// <summary>
	/// Replacement materials for the locked Explode model; HideExplod swaps them in and keeps the
	/// originals in the Show fields below.
	/// </summary>
	public Material[] m_hideDownMaterials = new Material[2];
	public Material[] m_hideUpMaterials = new Material[4];
	/// <summary>
	/// Originals saved by HideExplod; ShowExplod puts them back, so it gives correct results only
	/// after HideExplod has run.
	/// </summary>
	private Material[] m_ShowDownMaterials = null;
	private Material[] m_ShowUpMaterials = null;
	private Material m_WeaponMaterials = null;
	public GameObject BG = null;
	public GameObject FG = null;
	public GameObject FGLightUp = null;
	public GameObject FGLightDown = null;
	public GameObject TitelText = null;
	public GameObject m_buttonList = null;
	public GameObject m_ProfileUnlockPerfab = null;
	public GameObject m_ProfileLockedPerfab = null;
	public GameObject m_OperationSubmenu = null;
	public GameObject m_AboutSubmenu = null;
	public GameObject m_AboutScollList = null;
	GameObject m_ProfileUnlockGuner = null;
	GameObject m_ProfileUnlockExpload = null;
	GameObject m_Profilelocked = null;

	EZScreenPlacement	m_ThankPlaySp = null;
	EZScreenPlacement	m_AboutManger = null;

	/// <summary>
	/// Start and end of the credits scroll; InitAbout sets both, and UpdateAboutPos stops when
	/// SpecialThanks rises above the end y.
	/// </summary>
	Vector3 m_AboutStarPos;
	Vector3 m_AboutEndPos;
	/// <summary>
	/// When true, UpdateAboutPos stops moving the about panel; ShowAbout clears it, and reaching
	/// the end or a press sets it.
	/// </summary>
	bool m_AboutStop = true;
	bool m_AboutIsShow;
	Vector3		m_PressMousPoint;
	GameObject	m_AboutBg;
	GameObject	m_AboutReturn;
	public GameObject m_moreGames = null;
	public GameObject m_badge = null;
	PlayHavenNotifierView m_notifierView = null;
	public GameObject m_buyExploadButton = null;
	public GameObject m_quieGameSubmenu = null;

	private GameObject m_quieGameSubmenuObj = null;

	/// <summary>
	/// Makes the PlayHaven request at most once per menu instance, whether or not the request was
	/// made.
	/// </summary>
	private bool m_showPlayHaven = false;

	private float AboutHeight;

	private float CreditsHeight;

	private float SpecialThanksHeight;
	void Start () {
		// Only the first instance initializes; the static Active guard makes any later copy inert.
		if(Active == null)
		{
			// The native cost check is skipped when running inside the Unity editor on either OS.
			if(Application.platform != RuntimePlatform.OSXEditor 
				&& Application.platform != RuntimePlatform.WindowsEditor)
			{
				NativeCodeListener.CheckAllUserCost();
			}
			
			int language = DataCache.CurrentPlayerInfo.GetLanguage();
			// A stored value of -1 means no language has been saved yet, so one is picked from the
			// device language and persisted.
			if( language == -1)
			{
				if(Language.GetLanguage() == Language.LanguageId.Chinese)
				{
					LanguageType = TextDataEnum.CHINESE;
				}
				else
				{
					LanguageType = TextDataEnum.ENGLISH;
				}
				DataCache.CurrentPlayerInfo.SetLanguage((int)LanguageType);
			}
			else
			{
				LanguageType = (TextDataEnum)language;
			}
			DataCache.CurrentPlayerInfo.SetLanguage((int)TextDataEnum.CHINESE);
			LanguageType = TextDataEnum.CHINESE;
			InitTitle();
			if(m_BeginBgPerfab)
			{
				m_BeginBg = (GameObject)Instantiate(m_BeginBgPerfab);
			}
			
			// Reset so that Update keeps calling InitCharacter until the scene characters exist.
			m_isInitCharacter = false;
			for(int i = 0; i< m_playAnimationStats.Length; ++i)
			{
				m_playAnimationStats[i] = 0;
			}
			UpdateSelectButtonText();
			UpdateButtonList();
			
			// InitMusic sets the radio button on first; UpdateOperationSubMenu then sets it from
			// the actual listener volume.
			InitMusic();
			UpdateOperationSubMenu();
			m_OperationSubmenu.SetActiveRecursively(false);

			InitAbout();
			InitMoreGames();
			InitBuyExpoladerButton();
			InitQuitGameSubMenu();

			m_showPlayHaven = false;
			Active = this;
		}
	}

	private void SetMainCameraBlur(bool value)
	{
		// Turns the BlurEffect on the main camera on or off; if the camera has none, nothing
		// happens.
		BlurEffect be = Camera.main.GetComponent<BlurEffect>();
		if(be)
		{
			be.enabled = value;
		}
	}

	private void InitTitle()
	{
		// Stretches the background to the full screen; the extra pixel in height is added to
		// whatever Screen.height is.
		BG.GetComponent<PackedSprite>().PixelSize = new Vector2 (Screen.width,Screen.height+1);
		TitelText.GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(90,LanguageType);
	}

	private void UpdateTitleText()
	{
		TitelText.GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(90,LanguageType);
	}

	/// <summary>
	/// Creates a profile card from the prefab; Explode goes at screen x 130 and any other type at x
	/// -130, keeping the prefab's y and z.
	/// </summary>
	private void InitUnlockProfile(Global.CharIndex type)
	{
		GameObject go = (GameObject)Instantiate(m_ProfileUnlockPerfab);
		EZScreenPlacement ezp = go.GetComponent<EZScreenPlacement>();
		if(type == Global.CharIndex.Explode)
		{
			ezp.PositionOnScreen(130,(int)ezp.screenPos.y,(int)ezp.screenPos.z);
			m_ProfileUnlockExpload = go;
			UpdateUnlockProfileText(m_ProfileUnlockExpload,type);
		}
		else
		{
			ezp.PositionOnScreen(-130,(int)ezp.screenPos.y,(int)ezp.screenPos.z);
			m_ProfileUnlockGuner = go;
			UpdateUnlockProfileText(m_ProfileUnlockGuner,type);
		}
	}

	/// <summary>
	/// The locked card takes the Explode slot at x 130, so it and the Explode unlocked card are
	/// never built together in InitCharacter.
	/// </summary>
	private void InitProfileLocked()
	{
		m_Profilelocked = (GameObject)Instantiate(m_ProfileLockedPerfab);
		EZScreenPlacement ezp = m_Profilelocked.GetComponent<EZScreenPlacement>();
		ezp.PositionOnScreen(130,(int)ezp.screenPos.y,(int)ezp.screenPos.z);
		UpdateLockProfileText();
	}


	private void UpdateLockProfileText()
	{
		if(m_Profilelocked)
		{
			SpriteText describeText =	m_Profilelocked.transform.FindChild("DescribeText").GetComponent<SpriteText>();
			SpriteText titleText =	m_Profilelocked.transform.FindChild("TitleText").GetComponent<SpriteText>();
			titleText.Text = DataTables.GetTextDataByID(15,LanguageType);
			describeText.Text = DataTables.GetTextDataByID(98,LanguageType);
		}
	}

	/// <summary>
	/// Fills one profile card from the Actor whose character type matches; a null card (the
	/// character has not been built yet) is skipped.
	/// </summary>
	private void UpdateUnlockProfileText(GameObject ui,Global.CharIndex type)
	{
		if(ui == null )
		{
			return;
		}

		Actor actor = null;
		GameObject[] obs = LevelInfo.Active.m_currentCharObjects.ToArray();
		foreach(GameObject go in obs)
		{
			actor = go.GetComponent<Actor>();
			if(actor.m_characterType == type)
			{
				break;
			}
		}
		if(actor)
		{
			SpriteText nameText =	ui.transform.FindChild("NameText").GetComponent<SpriteText>();
			SpriteText levelText =	ui.transform.FindChild("LevelText").GetComponent<SpriteText>();
			SpriteText timeText =	ui.transform.FindChild("TimeText").GetComponent<SpriteText>();
			SpriteText hpText =	ui.transform.FindChild("HpText").GetComponent<SpriteText>();
			SpriteText atkText =	ui.transform.FindChild("AtkText").GetComponent<SpriteText>();
			SpriteText WaveText =	ui.transform.FindChild("WaveText").GetComponent<SpriteText>();
			if(type == Global.CharIndex.Explode)
			{
				nameText.Text = DataTables.GetTextDataByID(91,LanguageType);
			}
			else
			{
				nameText.Text = DataTables.GetTextDataByID(92,LanguageType);
			}
			// Level comes from m_charLevel indexed by character type, appended to the localized
			// label with no separator.
			levelText.Text = DataTables.GetTextDataByID(93,LanguageType)+DataCache.CurrentPlayerInfo.m_charLevel[(int)type].ToString();
			
			float time = DataCache.CurrentPlayerInfo.GetPlayTime((int)type);
			// Splits seconds into h:m:s without zero padding; for example 3725 s gives hour 1, min
			// (3725-3600)/60 = 2, ss 3725%60 = 5, shown as "1:2:5".
			int hour = (int)(time/3600);
			int min = (int)((time-hour*3600)/60);
			int ss = (int)(time%60);
			timeText.Text = DataTables.GetTextDataByID(99,LanguageType)+hour + ":"+min+":"+ss;
			
			hpText.Text = DataTables.GetTextDataByID((int)TextDataEnum.HP,LanguageType)+ actor.GetActorAttr(Attribute.AttributeEnum.MaxHP).ToString();
			atkText.Text = DataTables.GetTextDataByID((int)TextDataEnum.ATTACK,LanguageType)+actor.GetActorAttr(Attribute.AttributeEnum.ATTACK_POW).ToString();
			WaveText.Text = DataTables.GetTextDataByID(42,LanguageType)+DataCache.CurrentPlayerInfo.GetWaveLevel((int)type).ToString();
		}
	}

	
	/// <summary>
	/// Both select buttons share the same text entry; a button with no MenuText child is left as it
	/// is.
	/// </summary>
	private void UpdateSelectButtonText()
	{
		Transform textTransform = m_selectGunBunton.transform.FindChild("MenuText");
		if(textTransform)
		{
			SpriteText maintext = textTransform.GetComponent<SpriteText>();
			maintext.Text = DataTables.GetTextDataByID(0,LanguageType);
		}
		textTransform = m_selectExplodeBunton.transform.FindChild("MenuText");
		if(textTransform)
		{
			SpriteText maintext = textTransform.GetComponent<SpriteText>();
			maintext.Text = DataTables.GetTextDataByID(0,LanguageType);
		}
	}

	/// <summary>
	/// Localizes the button bar and lays out the five visible buttons 175 units apart, centred on x
	/// 0.
	/// </summary>
	private void UpdateButtonList()
	{
		SpriteText aboutText =	m_buttonList.transform.FindChild("About/Text").GetComponent<SpriteText>();
		SpriteText achievementText =	m_buttonList.transform.FindChild("Achievement/Text").GetComponent<SpriteText>();
		SpriteText leaderBoardText =	m_buttonList.transform.FindChild("LeaderBoard/Text").GetComponent<SpriteText>();
		SpriteText operationText =	m_buttonList.transform.FindChild("Operation/Text").GetComponent<SpriteText>();

		SpriteText wiGamesTex =	m_buttonList.transform.FindChild("WiGames/Text").GetComponent<SpriteText>();
		SpriteText wiHomeText =	m_buttonList.transform.FindChild("WiHome/Text").GetComponent<SpriteText>();
		aboutText.Text = DataTables.GetTextDataByID(97,LanguageType);
		achievementText.Text = DataTables.GetTextDataByID(96,LanguageType);
		leaderBoardText.Text = DataTables.GetTextDataByID(95,LanguageType);
		operationText.Text = DataTables.GetTextDataByID(94,LanguageType);

		wiGamesTex.Text = DataTables.GetTextDataByID(285,LanguageType);
		wiHomeText.Text = DataTables.GetTextDataByID(284,LanguageType);
		

		EZScreenPlacement aboutEzp = m_buttonList.transform.FindChild("About").GetComponent<EZScreenPlacement>();
		EZScreenPlacement achEzp = m_buttonList.transform.FindChild("Achievement").GetComponent<EZScreenPlacement>();
		EZScreenPlacement ledEzp = m_buttonList.transform.FindChild("LeaderBoard").GetComponent<EZScreenPlacement>();
		EZScreenPlacement operationEzp = m_buttonList.transform.FindChild("Operation").GetComponent<EZScreenPlacement>();
		EZScreenPlacement wiGamesEzp = m_buttonList.transform.FindChild("WiGames").GetComponent<EZScreenPlacement>();
		EZScreenPlacement wiHomeEzp = m_buttonList.transform.FindChild("WiHome").GetComponent<EZScreenPlacement>();
		EZScreenPlacement moreGamesEzp = m_buttonList.transform.FindChild("MoreGames").GetComponent<EZScreenPlacement>();

		// MoreGames and Operation stay hidden; ShowGameUI hides them again after it reactivates
		// the whole list.
		moreGamesEzp.gameObject.SetActiveRecursively(false);
		operationEzp.gameObject.SetActiveRecursively(false);

		achEzp.PositionOnScreen(-350,0,1);
		ledEzp.PositionOnScreen(-175,0,1);
		aboutEzp.PositionOnScreen(0,0,1);

		wiHomeEzp.PositionOnScreen(175,0,1);
		wiGamesEzp.PositionOnScreen(350,0,1);

	}
	// Update is called once per frame
	void Update () {
		// Until the characters are placed, only InitCharacter runs, so Escape and the idle
		// animations are ignored during loading.
		if(!m_isInitCharacter)
 		{
			InitCharacter();
		}
		else
		{
			// GetKey is true on every frame the key is held, but ShowQuitGameSubmenu only acts
			// while the dialog is inactive, so its text is set once.
			if(Input.GetKey(KeyCode.Escape))
			{
				ShowQuitGameSubmenu();
			}
			UpdateCharacter();
			if(m_showPlayHaven == false)
			{
				// Content is requested only when PlayHaven is present and the general shop guide
				// flag is set; either way the flag below stops any retry.
				if(PlayHavenManager.Active&&DataCache.CurrentPlayerInfo.m_shopGuideStatus[(int)ShopGuideManager.ShopGuideIndex.ShopGuide_General] == true)
				{
					PlayHavenManager.Active.RequestContent("main_menu");
				}
				m_showPlayHaven = true;
			}
		}
	}

	void InitCharacter()
	{
		// Waits for the level to report its character creation as done; until then Update calls
		// this again each frame.
		if(LevelInfo.Active && LevelInfo.m_createDone == true)
		{
			GameObject[] obs = LevelInfo.Active.m_currentCharObjects.ToArray();
			foreach(GameObject go in obs)
			{
				CharacterAi cha = go.GetComponent<CharacterAi>();
				Actor mActor = go.GetComponent<Actor>();
				// Objects without both components are skipped and do not count toward
				// initialization.
				if(cha && mActor)
				{
					GameObject bunton = null;
					switch(mActor.m_characterType)
	 				{
					case Global.CharIndex.Gunner:
						{
							bunton = m_selectGunBunton;
							go.transform.eulerAngles = new Vector3(0,165,0);
							// Screen point (100, 70) at depth 3.6 is turned into a world position,
							// then the model's own z is restored so only x and y follow the
							// screen.
							Vector3 p = new Vector3(100, 70, 3.6f);
							Vector3 pw = Camera.mainCamera.ScreenToWorldPoint(p);
							pw.z = go.transform.position.z;
							go.transform.position = pw;
							InitUnlockProfile(Global.CharIndex.Gunner);
							break;
						}
					case Global.CharIndex.Explode:
						{
							// If Explode is unlocked, its select button and unlocked card are
							// shown; otherwise its model is shown with hide materials, a locked
							// card is made and its button is hidden.
							if(DataCache.CurrentPlayerInfo.IsCanSelectExpload())
							{
								bunton = m_selectExplodeBunton;
								InitUnlockProfile(Global.CharIndex.Explode);
								if(m_selectExplodeBunton)
								{
									m_selectExplodeBunton.SetActiveRecursively(true);
								}
							}
							else
							{
								HideExplod(go);
								InitProfileLocked();
								if(m_selectExplodeBunton)
								{
									m_selectExplodeBunton.SetActiveRecursively(false);
								}
							}
							go.transform.eulerAngles = new Vector3(0,190,0);
							Vector3 p = new Vector3(700, 80, 3.6f);
							Vector3 pw = Camera.mainCamera.ScreenToWorldPoint(p);
							pw.z = go.transform.position.z;
							go.transform.position = pw;
							break;
						}
					}
					if(bunton)
					{
						UpdateSelectButtonText();
						bunton.SetActiveRecursively(true);
					}
					// Checked before the flag is set, so the overlay fade starts only for the
					// first character placed.
					if(!m_isInitCharacter)
						PlayBeginBGAnimation();
					m_isInitCharacter = true;
				}
			}
		}
	}

	private void PlayBeginBGAnimation()
	{
		if(m_BeginBg)
		{
			SimpleSprite ss = m_BeginBg.GetComponent<SimpleSprite>();
			if(ss)
			{
				Color from = ss.Color;
				Color to = ss.Color;
				from.a = 1;
				to.a = 0;
				// Fades the start overlay alpha from 1 to 0 over 2 seconds with no delay, then
				// calls DistroyBeginBg.
				FadeSprite.Do(ss,EZAnimation.ANIM_MODE.FromTo,from,to,EZAnimation.GetInterpolator( EZAnimation.EASING_TYPE.Linear),2.0f,0.0f,null, DistroyBeginBg );
			}
		}
	}

	/// <summary>
	/// Fade callback: removes the overlay, then reports achievements and leaderboards; within this
	/// class that is the only path to SendGameCenter.
	/// </summary>
	private void DistroyBeginBg(EZAnimation anim)
	{
		Destroy(m_BeginBg);
		SendGameCenter();
	}
	/// <summary>
	/// Swaps the Explode leg and torso meshes, and the weapon's Missile_1 renderer, to the hide
	/// materials, saving each original first so ShowExplod can restore it.
	/// </summary>
	private void HideExplod(GameObject go)
	{
		if(go)
		{
			Transform child = go.transform.FindChild(Global.MESH_CHILD_NAME);
			if(child && m_hideDownMaterials != null)
			{
				SkinnedMeshRenderer smr = child.GetComponent<SkinnedMeshRenderer>();
				if(smr)
				{
					m_ShowDownMaterials = smr.materials;
					smr.materials = m_hideDownMaterials;
				}
			}

			Transform childTorso = go.transform.FindChild(Global.MESH_CHILD_TORSO_NAME);
			if(childTorso && m_hideUpMaterials != null)
			{
				SkinnedMeshRenderer smr = childTorso.GetComponent<SkinnedMeshRenderer>();
				if(smr)
				{
					m_ShowUpMaterials = smr.materials;
					smr.materials = m_hideUpMaterials;
				}
			}

			Actor actor = go.GetComponent<Actor>();
			if(actor)
			{
				GameObject weapon = actor.GetEquipObject(Actor.EquipEnum.Weapon);
				Transform weaponChild = weapon.transform.Find("child/Missile_1");
				if(weaponChild)
				{
					Renderer rend = weaponChild.GetComponent<Renderer>();
					if(rend)
					{
						m_WeaponMaterials = rend.material;
						// The weapon gets the first torso hide material, so m_hideUpMaterials
						// needs at least one entry here.
						rend.material = m_hideUpMaterials[0];
					}
				}
			}
		}
	}

	/// <summary>
	/// Reverses HideExplod using the materials it saved; BuyExploader calls this after the unlock.
	/// </summary>
	private void ShowExplod(GameObject go)
	{
		if(go)
		{
			Transform child = go.transform.FindChild(Global.MESH_CHILD_NAME);
			if(child && m_hideDownMaterials != null)
			{
				SkinnedMeshRenderer smr = child.GetComponent<SkinnedMeshRenderer>();
				if(smr)
				{
					smr.materials = m_ShowDownMaterials ;
				}
			}
			
			Transform childTorso = go.transform.FindChild(Global.MESH_CHILD_TORSO_NAME);
			if(childTorso && m_hideUpMaterials != null)
			{
				SkinnedMeshRenderer smr = childTorso.GetComponent<SkinnedMeshRenderer>();
				if(smr)
				{
					smr.materials = m_ShowUpMaterials ;
				}
			}
			Actor actor = go.GetComponent<Actor>();
			if(actor)
			{
				GameObject weapon = actor.GetEquipObject(Actor.EquipEnum.Weapon);
				Transform weaponChild = weapon.transform.Find("child/Missile_1");
				if(weaponChild)
				{
					Renderer rend = weaponChild.GetComponent<Renderer>();
					if(rend)
					{
						rend.material =m_WeaponMaterials;
					}
				}
			}
		}
	}

	void UpdateCharacter()
	{
		GameObject[] obs = LevelInfo.Active.m_currentCharObjects.ToArray();
		foreach(GameObject go in obs)
		{
			Actor mActor = go.GetComponent<Actor>();
			if(mActor)
			{
				// State 0 with breath not playing: breath is played, then the calls with true are
				// made for breath and release, and the state becomes 1.
				if(m_playAnimationStats[(int)mActor.m_characterType] == 0
				 && !AnimationManager.IsPlaying(go.transform,Global.Animation_Breath))
				{
					AnimationManager.PlayAnimation(go.transform,Global.Animation_Breath);
					AnimationManager.PlayAnimation(go.transform,Global.Animation_Breath,true);
					AnimationManager.PlayAnimation(go.transform,Global.Animation_Release,true);
					m_playAnimationStats[(int)mActor.m_characterType] = 1;
				}
				// Once neither breath nor release is playing, the state goes back to 0 so the next
				// frame starts the sequence again, making the idle loop continuous.
				if(m_playAnimationStats[(int)mActor.m_characterType] == 1
				 && !AnimationManager.IsPlaying(go.transform,Global.Animation_Breath)
				 && !AnimationManager.IsPlaying(go.transform,Global.Animation_Release))
				{
					m_playAnimationStats[(int)mActor.m_characterType] = 0;
				}
			}
		}
	}

	/// <summary>
	/// The selected type is stored statically before any scene load; a first-time player gets
	/// starting skills and the first wave, and everyone else goes to the shop.
	/// </summary>
	public void SelectGun()
	{
		SelectCharacterType = 	Global.CharIndex.Gunner;
		
		// The first-game flag is cleared before loading, so the first-wave path is taken only once
		// per player.
		if(DataCache.CurrentPlayerInfo.IsFirstToGame())
		{
			DataCache.CurrentPlayerInfo.SetFirstToGame(false);
			AddSkill();
			Global.LoadScene(Global.FisrtWaveSceneName);
		}
		else
		{
			Global.LoadScene(Global.ShopSceneName);
		}
	}

	public void SelectExplode()
	{
		SelectCharacterType = 	Global.CharIndex.Explode;
		if(DataCache.CurrentPlayerInfo.IsFirstToGame())
		{
			DataCache.CurrentPlayerInfo.SetFirstToGame(false);
			AddSkill();
			Global.LoadScene(Global.FisrtWaveSceneName);
		}
		else
		{
			Global.LoadScene(Global.ShopSceneName);
		}
		
	}

	public void SendGameCenter()
	{
		AchievementManager.ReportAllAchievements();
		LeaderboardManager.ReportAllLeaderboards();
	}

	/// <summary>
	/// Equips every skill in the selected character's list whose unlock level is at or below that
	/// character's wave level; for example, at wave level 3 a skill unlocking at 5 is skipped.
	/// </summary>
	public void AddSkill()
	{
		if(DataCache.CurrentPlayerInfo != null)
		{
			int level = DataCache.CurrentPlayerInfo.GetWaveLevel((int)SelectCharacterType);
			List<string> list = DataCache.m_stringSkill[(int)SelectCharacterType];
			for(int i=0; i<list.Count; ++i)
			{
				// Names whose prefab or Skill component cannot be found are skipped without error.
				GameObject go = Actor.GetSkillPerfabObject(list[i]);
				if(go)
				{
					Skill skill = go.GetComponent<Skill>();
					if(skill && skill.m_unlockLevel <= level)
					{
						DataCache.CurrentPlayerInfo.AddEquippedSkill(SelectCharacterType,list[i]);
					}
				}
			}
		}
	}

	public void ShowLeadborad()
	{
		WiGameWrapper.onLeaderboards();
	}

	public void ShowAchievements()
	{
		WiGameWrapper.onAchievements();
	}


	/// <summary>
	/// Hides the PlayHaven badge and the main UI, then shows the settings panel; HideOperation
	/// undoes each step.
	/// </summary>
	public void ShowOperation()
	{
		if(m_notifierView)
		{
			m_notifierView.Hide();
		}
		HideGameUI();
		if(m_OperationSubmenu)
		{
			m_OperationSubmenu.SetActiveRecursively(true);
		}
		
	}

	/// <summary>
	/// Hides every main-menu element that exists; the unlocked and locked cards are null-checked
	/// because only some of them are built.
	/// </summary>
	public void HideGameUI()
	{
		if(m_ProfileUnlockGuner)
		{
			m_ProfileUnlockGuner.SetActiveRecursively(false);
		}
		if(m_ProfileUnlockExpload)
		{
			m_ProfileUnlockExpload.SetActiveRecursively(false);
		}
		if(m_Profilelocked)
		{
			m_Profilelocked.SetActiveRecursively(false);
		}
		if(m_selectGunBunton)
		{
			m_selectGunBunton.SetActiveRecursively(false);
		}
		if(m_selectExplodeBunton)
		{
			m_selectExplodeBunton.SetActiveRecursively(false);
		}
		if(m_buttonList)
		{
			m_buttonList.SetActiveRecursively(false);
		}
		if(m_buyExploadButton)
		{
			m_buyExploadButton.SetActiveRecursively(false);
		}
	}

	public void ShowGameUI()
	{
		if(m_ProfileUnlockGuner)
		{
			m_ProfileUnlockGuner.SetActiveRecursively(true);
		}
		if(m_ProfileUnlockExpload)
		{
			m_ProfileUnlockExpload.SetActiveRecursively(true);
		}
		if(m_Profilelocked)
		{
			m_Profilelocked.SetActiveRecursively(true);
		}
		if(m_selectGunBunton)
		{
			m_selectGunBunton.SetActiveRecursively(true);
		}
		// The Explode select button comes back only once Explode is unlocked, and the buy button
		// only while it is still locked.
		if(m_selectExplodeBunton && DataCache.CurrentPlayerInfo.IsCanSelectExpload())
		{
			m_selectExplodeBunton.SetActiveRecursively(true);
		}
		if(m_buttonList)
		{
			// Activating the list recursively also reactivates the More Games and Operation
			// entries, so both are hidden again right after.
			m_buttonList.SetActiveRecursively(true);
			EZScreenPlacement operationEzp = m_buttonList.transform.FindChild("Operation").GetComponent<EZScreenPlacement>();
			m_moreGames.SetActiveRecursively(false);
			operationEzp.gameObject.SetActiveRecursively(false);
		}
		if(DataCache.CurrentPlayerInfo.IsCanSelectExpload() == false && m_buyExploadButton)
		{
			m_buyExploadButton.SetActiveRecursively(true);
		}
	}

	public void HideOperation()
	{
		if(m_notifierView)
		{
			m_notifierView.Show();
		}
		ShowGameUI();
		if(m_OperationSubmenu)
		{
			m_OperationSubmenu.SetActiveRecursively(false);
		}
		
	}

	public void InitMusic()
	{
		UIRadioBtn btn = m_OperationSubmenu.transform.FindChild("MusicButton").GetComponent<UIRadioBtn>();

		btn.Value = true;
	}

	/// <summary>
	/// Does nothing when English is already saved; otherwise it saves English and refreshes every
	/// localized element.
	/// </summary>
	private void ChangeLanguageEn()
	{
		int language = DataCache.CurrentPlayerInfo.GetLanguage();
		if( language != (int)TextDataEnum.ENGLISH)
		{
			LanguageType = TextDataEnum.ENGLISH;
			DataCache.CurrentPlayerInfo.SetLanguage((int)LanguageType);
			ChangeLanguageUpdate();
		}
	}

	private void ChangeLanguageCh()
	{
		int language = DataCache.CurrentPlayerInfo.GetLanguage();
		if( language != (int)TextDataEnum.CHINESE)
		{
			LanguageType = TextDataEnum.CHINESE;
			DataCache.CurrentPlayerInfo.SetLanguage((int)LanguageType);
			ChangeLanguageUpdate();
		}
	}

	/// <summary>
	/// Re-runs every text updater, so new localized UI elements need their updater added here to
	/// follow a language change.
	/// </summary>
	void ChangeLanguageUpdate()
	{
		UpdateUnlockProfileText(m_ProfileUnlockGuner,Global.CharIndex.Gunner);
		UpdateUnlockProfileText(m_ProfileUnlockExpload,Global.CharIndex.Explode);
		UpdateLockProfileText();
		UpdateTitleText();
		UpdateSelectButtonText();
		UpdateButtonList();
		UpdateOperationSubMenu();
		UpdateAboutText();
		UpdateMoreGames();
	}
	public void UpdateOperationSubMenu()
	{
		SpriteText language = m_OperationSubmenu.transform.FindChild("LanguageText").GetComponent<SpriteText>();
		SpriteText music = m_OperationSubmenu.transform.FindChild("MusicText").GetComponent<SpriteText>();

		UIRadioBtn btn = m_OperationSubmenu.transform.FindChild("MusicButton").GetComponent<UIRadioBtn>();

		UIScrollList scrollList = m_OperationSubmenu.transform.FindChild("LanguageList/ScrollList").GetComponent<UIScrollList>();

		PackedSprite Bg = m_OperationSubmenu.transform.FindChild("Bg").GetComponent<PackedSprite>();

		PackedSprite blackMiddel = m_OperationSubmenu.transform.FindChild("LanguageList/BlackMiddel").GetComponent<PackedSprite>();
		// The music label and radio button follow the listener volume: exactly 0 counts as off,
		// and any other value as on.
		if(AudioListener.volume == 0)
		{
			music.Text = DataTables.GetTextDataByID(101,LanguageType);
			btn.Value = false;
		}
		else
		{
			music.Text = DataTables.GetTextDataByID(100,LanguageType);
			btn.Value = true;
		}

		language.Text = DataTables.GetTextDataByID(102,LanguageType);
		// Language list items are matched by GameObject name, "EN" or "CH"; any other language
		// falls back to highlighting "EN".
		string select = "EN";
		switch(LanguageType)
		{
			case TextDataEnum.ENGLISH:
			   select = "EN";
			   break;
		     case TextDataEnum.CHINESE:
			   select = "CH";
			   break;
		}
		for(int i = 0; i < scrollList.Count; ++i)
		{
			IUIListObject o = scrollList.GetItem(i);
			if(o != null)
			{
				PackedSprite selectActive =	o.transform.FindChild("SelectActive").GetComponent<PackedSprite>();
				if(o.name == select)
				{
					// Only the matching item shows its SelectActive highlight; all others are
					// hidden.
					selectActive.SetHideForScroll(false);
				}
				else
				{
					selectActive.SetHideForScroll(true);
				}
			}
		}
	}

	/// <summary>
	/// Toggles between mute and full volume; any non-zero volume, not just 1, is muted.
	/// </summary>
	public void ChangeMusic()
	{

		if(AudioListener.volume == 0)
		{
			AudioListener.volume = 1.0f;
		}
		else
		{
					AudioListener.volume = 0;
		}

		UpdateOperationSubMenu();
	}

	public void InitAbout()
	{
		PackedSprite bg = m_AboutSubmenu.transform.FindChild("Bg").GetComponent<PackedSprite>();

		// Start is called by hand so the sprite is set up before PixelSize is applied, letting the
		// background cover the screen.
		bg.Start();
		bg.PixelSize = new Vector2(Screen.width,Screen.height);
		m_AboutBg = bg.gameObject;
		m_AboutReturn = m_AboutSubmenu.transform.FindChild("ReturnButton").gameObject;
		
		// Background and return button are detached from the submenu, so the submenu's recursive
		// activation no longer reaches them; ShowAbout and HideAbout therefore toggle them on
		// their own.
		m_AboutBg.transform.parent = null;
		m_AboutReturn.transform.parent = null;
		m_ThankPlaySp = m_AboutSubmenu.transform.FindChild("SpecialThanks").GetComponent<EZScreenPlacement>();
		m_AboutManger = m_AboutSubmenu.transform.GetComponent<EZScreenPlacement>();
		m_AboutStarPos = new Vector3(0,-500,50);
		// The scroll end keeps the SpecialThanks x and z, truncated to whole numbers, with y fixed
		// at -75.
		m_AboutEndPos = new Vector3((int)m_ThankPlaySp.screenPos.x,-75,(int)m_ThankPlaySp.screenPos.z);
		UpdateAboutText();
		m_AboutScollList.SetActiveRecursively(true);
		EZScreenPlacement placement =  m_AboutScollList.GetComponent<EZScreenPlacement>();

		UIScrollList scrollList = m_AboutScollList.GetComponent<UIScrollList>();
		scrollList.viewableArea = new Vector2(Screen.width,Screen.height);
		// The whole about submenu becomes the only item of a full-screen scroll list, which then
		// scrolls back to that item.
		scrollList.AddItem(m_AboutSubmenu);
		scrollList.ScrollToItem(0,0);
		m_AboutSubmenu.SetActiveRecursively(false);
		m_AboutBg.SetActiveRecursively(false);
		m_AboutReturn.SetActiveRecursively(false);
	}

	public void InitBuyExpoladerButton()
	{
		if(m_buyExploadButton)
		{
			// Auto-unlock: once the Gunner's wave level reaches Global.EXPLODE_UNLOCK_LEVEL,
			// Explode is marked selectable and the buy button is hidden.
			int level = DataCache.CurrentPlayerInfo.GetWaveLevel((int)Global.CharIndex.Gunner);
			if(level >= Global.EXPLODE_UNLOCK_LEVEL && DataCache.CurrentPlayerInfo.IsCanSelectExpload() == false)
			{
				DataCache.CurrentPlayerInfo.SetCanSelectExpload(true);
			}

			if(DataCache.CurrentPlayerInfo.IsCanSelectExpload() == false)
			{
				SpriteText buyText = m_buyExploadButton.transform.FindChild("BuyText").GetComponent<SpriteText>();
				SpriteText numText = m_buyExploadButton.transform.FindChild("MoneyNumText").GetComponent<SpriteText>();
				
				buyText.Text = DataTables.GetTextDataByID(11,LanguageType);
				numText.Text = m_BuyExploadPrice.ToString();

				// The price is white when the player can afford it and red otherwise; for example,
				// 40 silicon against the price of 50 shows red.
				if(DataCache.CurrentPlayerInfo.Silicon >= m_BuyExploadPrice)
				{
					numText.SetColor(Color.white);
				}
				else
				{
					numText.SetColor(Color.red);
				}
			}
			else
			{
				m_buyExploadButton.SetActiveRecursively(false);
			}
		}

	}

	/// <summary>
	/// Fills the about and credits texts from fixed text table IDs; ShowAbout calls it again, so a
	/// language change also shows up there.
	/// </summary>
	public void UpdateAboutText()
	{
		SpriteText aboutTitle = m_AboutSubmenu.transform.FindChild("AboutManger/AboutTitle").GetComponent<SpriteText>();
		SpriteText aboutText = m_AboutSubmenu.transform.FindChild("AboutManger/AboutText").GetComponent<SpriteText>();
		EZScreenPlacement aboutEzp = m_AboutSubmenu.transform.FindChild("AboutManger").GetComponent<EZScreenPlacement>();
		EZScreenPlacement creditsEzp = m_AboutSubmenu.transform.FindChild("Credits").GetComponent<EZScreenPlacement>();
		EZScreenPlacement epecialEzp = m_AboutSubmenu.transform.FindChild("SpecialThanks").GetComponent<EZScreenPlacement>();
		EZScreenPlacement thankPlayerEzp = m_AboutSubmenu.transform.FindChild("ThankPlayer").GetComponent<EZScreenPlacement>();

		aboutTitle.Text = DataTables.GetTextDataByID(254,LanguageType);
		aboutText.Text = DataTables.GetTextDataByID(103,LanguageType);


		SpriteText creditsTitle = m_AboutSubmenu.transform.FindChild("Credits/CreditsTitle").GetComponent<SpriteText>();
		SpriteText artW = m_AboutSubmenu.transform.FindChild("Credits/ArtWork").GetComponent<SpriteText>();
		SpriteText artWName = m_AboutSubmenu.transform.FindChild("Credits/ArtWorkName").GetComponent<SpriteText>();
		SpriteText gameD = m_AboutSubmenu.transform.FindChild("Credits/GameDesigner").GetComponent<SpriteText>();
		SpriteText gameDName = m_AboutSubmenu.transform.FindChild("Credits/GameDesignerName").GetComponent<SpriteText>();
		SpriteText program = m_AboutSubmenu.transform.FindChild("Credits/Program").GetComponent<SpriteText>();
		SpriteText programName1 = m_AboutSubmenu.transform.FindChild("Credits/ProgramName1").GetComponent<SpriteText>();
		SpriteText programName2 = m_AboutSubmenu.transform.FindChild("Credits/ProgramName2").GetComponent<SpriteText>();
		SpriteText sound = m_AboutSubmenu.transform.FindChild("Credits/Sound").GetComponent<SpriteText>();
		SpriteText soundName = m_AboutSubmenu.transform.FindChild("Credits/SoundName").GetComponent<SpriteText>();

		SpriteText SpecialThanksName1 = m_AboutSubmenu.transform.FindChild("SpecialThanks/Name1").GetComponent<SpriteText>();
		SpriteText SpecialThanksName2 = m_AboutSubmenu.transform.FindChild("SpecialThanks/Name2").GetComponent<SpriteText>();
		SpriteText SpecialThanksName3 = m_AboutSubmenu.transform.FindChild("SpecialThanks/Name3").GetComponent<SpriteText>();

		SpriteText ThankPlayerText = m_AboutSubmenu.transform.FindChild("ThankPlayer").GetComponent<SpriteText>();
		SpriteText SpecialThanksText = m_AboutSubmenu.transform.FindChild("SpecialThanks/SpecialThanksTitle").GetComponent<SpriteText>();
		SpecialThanksText.Text = DataTables.GetTextDataByID(257,LanguageType);
		creditsTitle.Text = DataTables.GetTextDataByID(105,LanguageType);
		artW.Text = DataTables.GetTextDataByID(106,LanguageType);
		artWName.Text = DataTables.GetTextDataByID(107,LanguageType);
		gameD.Text = DataTables.GetTextDataByID(108,LanguageType);
		gameDName.Text = DataTables.GetTextDataByID(109,LanguageType);
		program.Text = DataTables.GetTextDataByID(110,LanguageType);
		programName1.Text = DataTables.GetTextDataByID(111,LanguageType);
		programName2.Text = DataTables.GetTextDataByID(112,LanguageType);
		sound.Text = DataTables.GetTextDataByID(113,LanguageType);
		soundName.Text = DataTables.GetTextDataByID(114,LanguageType);

		SpecialThanksName1.Text = DataTables.GetTextDataByID(259,LanguageType);
		SpecialThanksName2.Text = DataTables.GetTextDataByID(258,LanguageType);
		SpecialThanksName3.Text = DataTables.GetTextDataByID(260,LanguageType);

		// Three newline breaks are added after the thank-you text.
		ThankPlayerText.Text = DataTables.GetTextDataByID(116,LanguageType)+"\n \n \n"
		;
	}

	/// <summary>
	/// Refreshes the text, scrolls back to the top, hides the main UI and starts the auto-scroll by
	/// clearing m_AboutStop.
	/// </summary>
	public void ShowAbout()
	{
		if(m_notifierView)
		{
			m_notifierView.Hide();
		}
		UIScrollList scrollList = m_AboutScollList.GetComponent<UIScrollList>();
		UpdateAboutText();
		scrollList.ScrollToItem(0,0);
		HideGameUI();
		m_AboutStop = false;
		m_AboutIsShow = true;
		m_AboutSubmenu.SetActiveRecursively(true);
		m_AboutBg.SetActiveRecursively(true);
		m_AboutReturn.SetActiveRecursively(true);
	}
	
	public void HideAbout()
	{
		if(m_notifierView)
		{
			m_notifierView.Show();
		}
		ShowGameUI();
		m_AboutStop = true;
		m_AboutIsShow = false;
		m_AboutSubmenu.SetActiveRecursively(false);
		m_AboutBg.SetActiveRecursively(false);
		m_AboutReturn.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Each call raises the about panel's screen y by 2 until the SpecialThanks world y passes the
	/// end y; a press while the about panel is shown stops the scroll and records the press point.
	/// </summary>
	public void UpdateAboutPos()
	{
		if(!m_AboutStop)
		{
			Vector3 p = m_AboutManger.screenPos;
			p.y =p.y+2;
			m_AboutManger.PositionOnScreen(p);

			p = m_ThankPlaySp.transform.position;

			if(p.y > m_AboutEndPos.y)
			{
				m_AboutStop = true;
			}
		}

		if(m_AboutIsShow && GameInput.OnPressed(0))
		{
			m_AboutStop = true;
			m_PressMousPoint = GameInput.GetMousePoint(0);
		}
	}

	public void InitMoreGames()
	{
		UpdateMoreGames();
		// The badge is created only when both the prefab and an active PlayHaven manager exist;
		// otherwise m_notifierView stays null and the Show and Hide calls are skipped.
		if(m_badge && PlayHavenManager.Active)
		{
			GameObject go = (GameObject)Instantiate(m_badge);
			m_notifierView = go.GetComponent<PlayHavenNotifierView>();
			if(m_notifierView)
			{
				// If either screen side is at least 1024 pixels, the badge is placed at (895,
				// 660); otherwise it is placed at (865, 535).
				if(Screen.width >= 1024 || Screen.height >= 1024)
				{
					m_notifierView.xPos = 895;
					m_notifierView.yPos = 660;
				}
				else
				{
					m_notifierView.xPos = 865;
					m_notifierView.yPos = 535;
				}
			}
		}
	}

	public void UpdateMoreGames()
	{
		SpriteText moreGamesText = m_moreGames.transform.FindChild("Text").GetComponent<SpriteText>();
		string str = DataTables.GetTextDataByID(256,LanguageType);
		
		moreGamesText.Text = str;
	}

	public void ShowMoreGames()
	{
		WiGameWrapper.onWiyun();
	}

	public void OpenWiHome()
	{
		WiGameWrapper.onWiyun();
	}

	public void OpenWiGames()
	{
		WiGameWrapper.onDiscussions();
	}


	/// <summary>
	/// Unlocks Explode only if the balance covers the price and SubSilicon reports success;
	/// otherwise nothing changes.
	/// </summary>
	public void BuyExploader()
	{
		if(DataCache.CurrentPlayerInfo.Silicon >= m_BuyExploadPrice)
		{
			if(DataCache.CurrentPlayerInfo.SubSilicon(m_BuyExploadPrice))
			{
				DataCache.CurrentPlayerInfo.SetCanSelectExpload(true);
				// Replaces the locked card with an unlocked card in the same x 130 slot.
				Destroy(m_Profilelocked);
				InitUnlockProfile(Global.CharIndex.Explode);
				
				// Restores the real materials on each scene character of the Explode type.
				for(int i = 0; i < LevelInfo.Active.m_currentCharObjects.Count; ++i)
				{
					Actor actor = LevelInfo.Active.m_currentCharObjects[i].GetComponent<Actor>();
					if (actor && actor.m_characterType == Global.CharIndex.Explode )
					{
						ShowExplod(LevelInfo.Active.m_currentCharObjects[i]);
					}
				}
				// The buy button is destroyed, not just hidden, so ShowGameUI's null check leaves
				// it out from now on.
				Destroy(m_buyExploadButton);
				m_selectExplodeBunton.SetActiveRecursively(true);
				FlurryManager.LogEventWithPara("SpendGems",""+m_BuyExploadPrice,"UnlockExploder");
			}
		}
	}

	/// <summary>
	/// Clears the static reference so a later character-select scene can initialize again.
	/// </summary>
	public void OnDestroy()
	{
		Active = null;
	}

	void InitQuitGameSubMenu()
	{
		// The quit dialog is created once and kept inactive; ShowQuitGameSubmenu and
		// QuitGameCancell only toggle it.
		m_quieGameSubmenuObj = (GameObject)Instantiate(m_quieGameSubmenu);
		m_quieGameSubmenuObj.SetActiveRecursively(false);
	}
	public void QuitGameCancell()
	{
		// Undoes the special check layer set by ShowQuitGameSubmenu before the dialog is hidden.
		UIManager.instance.UnSetSpecialCheckLayer();
		m_quieGameSubmenuObj.SetActiveRecursively(false);
	}

	public void ShowQuitGameSubmenu()
	{
		if(m_quieGameSubmenuObj.active == false)
		{
			m_quieGameSubmenuObj.SetActiveRecursively(true);
			// Sets UIManager's special check layer to the foreground UI layer while the dialog is
			// open; QuitGameCancell unsets it.
			UIManager.instance.SetSpecialCheckLayer(Global.UIFG_Layer);
			
			SpriteText text = m_quieGameSubmenuObj.transform.FindChild("BG/Text").GetComponent<SpriteText>();
			
			SpriteText yesText = m_quieGameSubmenuObj.transform.FindChild("Yes/Text").GetComponent<SpriteText>();
			
			SpriteText noText = m_quieGameSubmenuObj.transform.FindChild("No/Text").GetComponent<SpriteText>();
			
			text.Text = DataTables.GetTextDataByID((int)TextDataEnum.QUIT_MSG,LanguageType);
			
			yesText.Text = DataTables.GetTextDataByID((int)TextDataEnum.YES,LanguageType);
			
			noText.Text = DataTables.GetTextDataByID((int)TextDataEnum.NO,LanguageType);
		}
	}
}
