using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// LevelInfo : The scene's level object. Creates the heroes the scene asks for, keeps what is in play
/// (heroes, enemies, pick-ups), the combos and the gold picked up. In a wave it loads the wave's mission and spawners.
/// </summary>
public class LevelInfo : MonoBehaviour {
	public static LevelInfo Active = null;
	public static bool GAME_PAUSE = false;
	public static bool m_createDone = false;
	public static bool m_showGUI = false;
	public static Dictionary<int, Animation> BaseAnimationPool = new Dictionary<int, Animation>();
	public static Dictionary<int, Animation> TorsoAnimationPool = new Dictionary<int, Animation>();

	private static int m_combos = 0;
	private static int m_curLevelMaxCombos = 0;
	private static int m_gainGold = 0;

	public bool m_isCreateWarrior = false;
	public bool m_isCreateGunner = false;
	public bool m_isCreateMedic = false;
	public bool m_isCreateExplode = false;

	// the ground the heroes may walk on
	public float CharMinX = -12f;
	public float CharMaxX = 12f;
	public float CharMinZ = -8f;
	public float CharMaxZ = 8f;

	[HideInInspector] public GameObject[] m_charObject = new GameObject[(int)Global.CharIndex.CharNum];
	[HideInInspector] public int m_charNum = 0;
	[HideInInspector] public List<GameObject> m_currentCharObjects = new List<GameObject>();
	[HideInInspector] public List<GameObject> m_currentEnemyObjects = new List<GameObject>();
	[HideInInspector] public List<GameObject> m_currentCollectableObjects = new List<GameObject>();
	[HideInInspector] public Robot ActiveTimeFreeze = null;
	[HideInInspector] public Robot ActiveBlackHole = null;
	[HideInInspector] public int m_killNumberDuringTimeFreeze = 0;
	[HideInInspector] public int m_selectEnemyTime = 0;
	[HideInInspector] public int m_switchWeaponTime = 0;

	/// <summary>
	/// The statics outlive the scene, so every new level resets pause, creation state, combos, gold
	/// and the animation pools here.
	/// </summary>
	void Awake () {
		Active = this;
		GAME_PAUSE = false;
		m_createDone = false;
		BaseAnimationPool.Clear();
		TorsoAnimationPool.Clear();
		ClearCombos();
		m_curLevelMaxCombos = 0;
		ClearGainGlod();

		bool isWave = Application.loadedLevelName.StartsWith(Global.WaveSceneName);
		bool[] create = { m_isCreateWarrior, m_isCreateGunner, m_isCreateMedic, m_isCreateExplode };
		for(int i = 0; i < create.Length; ++i)
		{
			// a wave creates the hero the player chose
			if(isWave ? i == (int)UICharacterSelect.SelectCharacterType : create[i])
			{
				GameObject perfab = Resources.Load("Character/" + Global.CharString[i], typeof(GameObject)) as GameObject;
				m_charObject[i] = Instantiate(perfab, transform.position, transform.rotation) as GameObject;
				m_currentCharObjects.Add(m_charObject[i]);
				m_charNum++;
			}
		}

		if(isWave)
		{
			Global.LoadNewMissionAndSpawner();
		}
	}

	IEnumerator Start () {
		// the heroes start in this frame and their weapons in the next: look at them once both have
		yield return null;
		// m_createDone stays false through the first frame, so readers must wait for it before
		// using the heroes' weapons.
		m_createDone = true;
	}

	void OnDestroy () {
		if(Active == this)
		{
			Active = null;
		}
	}

	public void RefreshBoss () {	// nothing reads the boss: none is kept
	}

	public AudioSource GetAudioSource () {
		AudioSource source = GetComponent<AudioSource>();
		// Adds an AudioSource on first use when the object has none, so later calls get the same
		// one.
		return source ? source : gameObject.AddComponent<AudioSource>();
	}

	public static void AddCombos () {
		m_combos++;
		if(TutorialManager.Active)
			TutorialManager.Active.StartTutorial(TutorialManager.TutorialIndex.Tutorial_Combo);
	}

	public static void ClearCombos () {
		m_combos = 0;
	}

	public static int GetCombos () {
		return m_combos;
	}

	public static int GetCurLevelMaxCombos () {
		return m_curLevelMaxCombos;
	}

	public static bool IsCombosNewRecord () {
		// A combo count equal to the saved record is not a new record.
		return m_combos > DataCache.CurrentPlayerInfo.GetCombos();
	}

	// keeps the level's best combos, and the player's record in the save
	public static void SaveCombos () {
		// Call this before ClearCombos, or the count is lost. The level's best and the saved
		// record are kept apart.
		if(m_combos > m_curLevelMaxCombos)
		{
			m_curLevelMaxCombos = m_combos;
		}
		if(IsCombosNewRecord())
		{
			DataCache.CurrentPlayerInfo.SetCombos(m_combos);
		}
	}

	public static void AddGainGlod (int gold) {
		m_gainGold += gold;
	}

	public static int GetGainGlod () {
		return m_gainGold;
	}

	public static void ClearGainGlod () {
		m_gainGold = 0;
	}
}
