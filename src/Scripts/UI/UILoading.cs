/*
 * Builds a loading screen and then loads LOAD_SCENE asynchronously. For wave scenes, Awake
 * instantiates either a new-enemy preview for certain wave levels or a random character
 * background. It leaves m_isLoading false and arms a 2-second wait, after which Update reveals the
 * touch prompt and starts loading on the first press. For any other scene m_isLoading stays true,
 * so Start begins loading at once. Static fields keep the preview count and the last background
 * picks across loads, since they outlive the scene.
 */
using UnityEngine;
using System.Collections;

public class UILoading : MonoBehaviour
{
	/// <summary>
	/// Static, so it keeps its value across scene changes; LoadingScene does nothing when it is
	/// null or empty.
	/// </summary>
	public static string	LOAD_SCENE = Global.CharacterSceneName;

	public GameObject		ICON ;
	public GameObject		ICONText;

	private GameObject	m_LoadingBgObject;
	private GameObject	m_EnmeyIconObject;
	
	private bool m_isLoading;

	/// <summary>
	/// Record which wave last showed a new-enemy preview and how many times in a row, so repeats
	/// can be capped at LoadNewEnemyLevelMaxCount.
	/// </summary>
	public static int LoadNewEnemyLevel = -1;
	public static int LoadNewEnemyLevelCount = 1;
	public static int LoadNewEnemyLevelMaxCount = 2;
	
	/// <summary>
	/// Last background index picked per character kind, kept static so GetBgName avoids repeating
	/// the previous load's image; -1 means nothing picked yet.
	/// </summary>
	private static int m_lastGunner = -1, m_lastExplode = -1;
	private float WaitTimer = 2;
	AsyncOperation LoadingOperation;
	SpriteText TouchText;
	
	/// <summary>
	/// Called only after a preview is shown: a different level restarts the count at 1, and the
	/// same level adds one.
	/// </summary>
	void SetLoadNewEnemyLevel(int loadLevel)
	{
		if(LoadNewEnemyLevel != loadLevel)
		{
			LoadNewEnemyLevel = loadLevel;
			LoadNewEnemyLevelCount = 1;
		}
		else
		{
			LoadNewEnemyLevelCount++;
		}
	}
	
	/// <summary>
	/// Returns false only when the same wave has already shown its preview
	/// LoadNewEnemyLevelMaxCount times. With the max at 2, wave 3 shows on its first and second
	/// load, and the third load falls back to the character background. SetLoadNewEnemyLevel is
	/// then not called, so wave 3 stays suppressed until another preview wave resets the count.
	/// </summary>
	bool IsShowNewEnemyDescribe(int loadLevel)
	{
		if(LoadNewEnemyLevel == loadLevel)
			if(LoadNewEnemyLevelCount >= LoadNewEnemyLevelMaxCount)
				return false;
		
		return true;	
	}
	// Use this for initialization
	void Awake () 
	{
		// Stays true unless a wave screen is built, which tells Start to load immediately.
		m_isLoading = true;
		
		// Check LoadScene Is WaveScene
		if(LOAD_SCENE.Contains("Wave"))
		{
			m_isLoading = true;
			int waveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
			
			string 	enemyName = "Test Name";
			string 	enemyDescribe = "Test Describe";
			
			string 	newEnemy = DataTables.GetTextDataByID(202, UICharacterSelect.LanguageType);
			string  touchToStart = DataTables.GetTextDataByID(237, UICharacterSelect.LanguageType);
			string resPath = "Loading_Android";
			// Only the wave levels listed below have a preview. Any other level leaves m_isLoading
			// true and drops to the character background further down.
			if(IsShowNewEnemyDescribe(waveLevel))
			{
				// Check Enemy ID
				switch(waveLevel)
				{
				case 22:
					m_EnmeyIconObject = Resources.Load(resPath + "/Alien_Cannon") 	as GameObject; 
					enemyName = DataTables.GetTextDataByID(203, UICharacterSelect.LanguageType); 
					enemyDescribe = DataTables.GetTextDataByID(220, UICharacterSelect.LanguageType); 
					m_isLoading = false;
					break;
				case 3:
					m_EnmeyIconObject = Resources.Load(resPath + "/Alien_Gun") 		as GameObject; 
					enemyName = DataTables.GetTextDataByID(204, UICharacterSelect.LanguageType);
					enemyDescribe = DataTables.GetTextDataByID(221, UICharacterSelect.LanguageType);
					m_isLoading = false;
					break;
				case 26:
					m_EnmeyIconObject = Resources.Load(resPath + "/Alien_Random") 	as GameObject; 
					enemyName = DataTables.GetTextDataByID(205, UICharacterSelect.LanguageType);
					enemyDescribe = DataTables.GetTextDataByID(222, UICharacterSelect.LanguageType);
					m_isLoading = false;
					break;
				case 17:
					m_EnmeyIconObject = Resources.Load(resPath + "/BadRobot") 		as GameObject; 
					enemyName = DataTables.GetTextDataByID(206, UICharacterSelect.LanguageType);
					enemyDescribe = DataTables.GetTextDataByID(223, UICharacterSelect.LanguageType);
					m_isLoading = false;
					break;
				case 24:
					m_EnmeyIconObject = Resources.Load(resPath + "/Buff_Seal") 		as GameObject; 
					enemyName = DataTables.GetTextDataByID(207, UICharacterSelect.LanguageType);
					enemyDescribe = DataTables.GetTextDataByID(224, UICharacterSelect.LanguageType);
					m_isLoading = false;
					break;
				case 12:
					m_EnmeyIconObject = Resources.Load(resPath + "/Buff_Slow") 		as GameObject; 
					enemyName = DataTables.GetTextDataByID(208, UICharacterSelect.LanguageType);
					enemyDescribe = DataTables.GetTextDataByID(225, UICharacterSelect.LanguageType);
					m_isLoading = false;
					break;
				case 32:
					m_EnmeyIconObject = Resources.Load(resPath + "/Buff_Vampire") 	as GameObject; 
					enemyName = DataTables.GetTextDataByID(209, UICharacterSelect.LanguageType);
					enemyDescribe = DataTables.GetTextDataByID(226, UICharacterSelect.LanguageType);
					m_isLoading = false;
					break;
				case 6:
					m_EnmeyIconObject = Resources.Load(resPath + "/Domo_Boss") 		as GameObject; 
					enemyName = DataTables.GetTextDataByID(210, UICharacterSelect.LanguageType);
					enemyDescribe = DataTables.GetTextDataByID(227, UICharacterSelect.LanguageType);
					m_isLoading = false;
					break;
				case 8:
					m_EnmeyIconObject = Resources.Load(resPath + "/Domo_Poision") 	as GameObject; 
					enemyName = DataTables.GetTextDataByID(211, UICharacterSelect.LanguageType);
					enemyDescribe = DataTables.GetTextDataByID(228, UICharacterSelect.LanguageType);
					m_isLoading = false;
					break;
				case 14:
					m_EnmeyIconObject = Resources.Load(resPath + "/Giant_Rush") 	as GameObject; 
					enemyName = DataTables.GetTextDataByID(212, UICharacterSelect.LanguageType);
					enemyDescribe = DataTables.GetTextDataByID(229, UICharacterSelect.LanguageType);
					m_isLoading = false;
					break;
				case 9:
					m_EnmeyIconObject = Resources.Load(resPath + "/Giant_Slam")		as GameObject; 
					enemyName = DataTables.GetTextDataByID(213, UICharacterSelect.LanguageType);
					enemyDescribe = DataTables.GetTextDataByID(230, UICharacterSelect.LanguageType);
					m_isLoading = false;
					break;
				case 29:
					m_EnmeyIconObject = Resources.Load(resPath + "/Giant_Spin") 	as GameObject; 
					enemyName = DataTables.GetTextDataByID(214, UICharacterSelect.LanguageType);
					enemyDescribe = DataTables.GetTextDataByID(231, UICharacterSelect.LanguageType);
					m_isLoading = false;
					break;
				case 11:
					m_EnmeyIconObject = Resources.Load(resPath + "/LaserLauncher") as GameObject; 
					enemyName = DataTables.GetTextDataByID(215, UICharacterSelect.LanguageType);
					enemyDescribe = DataTables.GetTextDataByID(232, UICharacterSelect.LanguageType);
					m_isLoading = false;
					break;
				case 35:
					m_EnmeyIconObject = Resources.Load(resPath + "/MissileLauncher") as GameObject; 
					enemyName = DataTables.GetTextDataByID(216, UICharacterSelect.LanguageType);
					enemyDescribe = DataTables.GetTextDataByID(233, UICharacterSelect.LanguageType);
					m_isLoading = false;
					break;
				case 27:
					m_EnmeyIconObject = Resources.Load(resPath + "/Plant_Boss") 	as GameObject; 
					enemyName = DataTables.GetTextDataByID(217, UICharacterSelect.LanguageType);
					enemyDescribe = DataTables.GetTextDataByID(234, UICharacterSelect.LanguageType);
					m_isLoading = false;
					break;
				case 5:
					m_EnmeyIconObject = Resources.Load(resPath + "/Plant_Paralysis")as GameObject; 
					enemyName = DataTables.GetTextDataByID(218, UICharacterSelect.LanguageType);
					enemyDescribe = DataTables.GetTextDataByID(235, UICharacterSelect.LanguageType);
					m_isLoading = false;
					break;
				case 20:
					m_EnmeyIconObject = Resources.Load(resPath + "/Plant_Poison") 	as GameObject; 
					enemyName = DataTables.GetTextDataByID(219, UICharacterSelect.LanguageType);
					enemyDescribe = DataTables.GetTextDataByID(236, UICharacterSelect.LanguageType);
					m_isLoading = false;
					break;
				}
			}
			
			
			// New Enemy
			if(m_isLoading == false)
			{
				
				// New Enemy Preview
				SetLoadNewEnemyLevel(waveLevel);
				// The preview prefab reference is replaced by its instance, whose child texts are
				// then filled with the values picked in the switch.
				m_LoadingBgObject = Resources.Load(resPath + "/LoadingBG")		as GameObject;
				m_LoadingBgObject = Instantiate(m_LoadingBgObject) 				as GameObject;
				
				SimpleSprite 	spriteBG =  m_LoadingBgObject.transform.FindChild("BG").					GetComponent<SimpleSprite>();
				// Start is run by hand because Unity would not call it on the just-instantiated
				// object until later. This happens before PixelSize stretches the background to
				// the screen.
				spriteBG.Start();
				spriteBG.PixelSize = new Vector2(Screen.width, Screen.height+1);
				
				SpriteText 		newEnemyText =  m_LoadingBgObject.transform.FindChild("Text_NewEnemy").		GetComponent<SpriteText>();
				SpriteText 		enemyNameText =  m_LoadingBgObject.transform.FindChild("Text_EnemyName").		GetComponent<SpriteText>();
				SpriteText 		enemyDescText =  m_LoadingBgObject.transform.FindChild("Text_description").		GetComponent<SpriteText>();
				TouchText =  m_LoadingBgObject.transform.FindChild("Text_Touch").		GetComponent<SpriteText>();
				
				
				newEnemyText.Text = newEnemy;
				enemyNameText.Text = enemyName;
				enemyDescText.Text = enemyDescribe;
				TouchText.Text = touchToStart;
				// The prompt stays hidden until Update finds WaitTimer below zero.
				TouchText.Hide(true);
				
				// The enemy icon chosen in the switch is instantiated. The scene's loading icon
				// and its text stay hidden until a press starts loading.
				m_EnmeyIconObject = Instantiate(m_EnmeyIconObject) 		as GameObject;
				
				ICON.SetActiveRecursively(false);
				ICONText.SetActiveRecursively(false);
				
				WaitTimer = 2.0f;
				
			} 
			
			if(m_isLoading)
			{
				// Character path: the language picks the Chinese or English background, and
				// GetBgName appends a random image name such as "/G_4" for the gunner.
				resPath = "Loading_Character_Android";
				
				if(UICharacterSelect.LanguageType == TextDataEnum.CHINESE)
					m_LoadingBgObject = Resources.Load(resPath + "/LoadingBG_CN")	as GameObject;
				else
					m_LoadingBgObject = Resources.Load(resPath + "/LoadingBG_EN")	as GameObject;
				
				m_LoadingBgObject = Instantiate(m_LoadingBgObject) 				as GameObject;
				
				SimpleSprite 	spriteBG =  m_LoadingBgObject.transform.FindChild("BG").					GetComponent<SimpleSprite>();
				spriteBG.Start();
				spriteBG.PixelSize = new Vector2(Screen.width, Screen.height+1);
				
				TouchText =  m_LoadingBgObject.transform.FindChild("Text_Touch").		GetComponent<SpriteText>();
				TouchText.Text = touchToStart;
				TouchText.Hide(true);
				
				m_EnmeyIconObject = Resources.Load(resPath + GetBgName()) 	as GameObject;
				m_EnmeyIconObject = Instantiate(m_EnmeyIconObject) 		as GameObject;
				
				ICON.SetActiveRecursively(false);
				ICONText.SetActiveRecursively(false);
				
				WaitTimer = 2.0f;
				
				// Cleared so Start does not load yet; as on the preview path, loading waits for a
				// press.
				m_isLoading = false;
			}
		}
	}
	
	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so gunners get 1 to 11 and other
	/// characters 1 to 10. The loop rerolls until the value differs from the previous pick.
	/// </summary>
	string GetBgName()
	{
		if(UICharacterSelect.SelectCharacterType == Global.CharIndex.Gunner)
		{
			int iRandom = Random.Range(1,12);
			
			while(m_lastGunner == iRandom)
				iRandom = Random.Range(1,12);
			
			m_lastGunner = iRandom;
			
			return "/G_" + iRandom;
		}
		else
		{
			int iRandom = Random.Range(1,11);
			while(m_lastExplode == iRandom)
				iRandom = Random.Range(1,11);
			
			m_lastExplode = iRandom;
			
			return "/E_" + iRandom;
		}
	}
	// Use this for initialization
	void Start () {
		
		// ICONText is filled even while hidden, so it already reads correctly when Update
		// reactivates it.
		SpriteText text = ICONText.GetComponent<SpriteText>();
		text.Text = DataTables.GetTextDataByID(250, UICharacterSelect.LanguageType);
		
		if(m_isLoading)
		{
			LoadingScene();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The checks below need m_isLoading false, and only the wave paths of Awake produce that,
		// so TouchText has been assigned whenever it is used here.
		WaitTimer -= Time.deltaTime;
		
		if(WaitTimer < 0 && m_isLoading == false)
			TouchText.Hide(false);
		if(WaitTimer < 0 && m_isLoading == false)
		if(GameInput.OnPressed(0))
		{
			LoadingScene();

			TouchText.gameObject.SetActiveRecursively(false);
			ICON.SetActiveRecursively(true);
			ICONText.SetActiveRecursively(true);
			
			// Setting m_isLoading stops later presses from starting a second load.
			m_isLoading = true;
		}
	}
	
	
	void LoadingScene()
	{
		if(LOAD_SCENE != null && LOAD_SCENE != string.Empty)
		{
			
			// Raised before the coroutine starts, so the async load runs at high background
			// priority.
			Application.backgroundLoadingPriority = ThreadPriority.High;
			
			StartCoroutine(StartLoading());
		}
	}
	
	
	/// <summary>
	/// Starts the asynchronous scene load and yields once per frame until it reports done. Unity
	/// activates the new scene by itself when loading completes, so nothing follows the loop.
	/// </summary>
	System.Collections.IEnumerator StartLoading()
	{
		
		LoadingOperation = Application.LoadLevelAsync(LOAD_SCENE);
	
		if(LoadingOperation != null)
			while (!LoadingOperation.isDone) 
			{
				yield return 0;
			}
	}
	

}
