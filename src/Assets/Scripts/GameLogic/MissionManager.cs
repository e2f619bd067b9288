using UnityEngine;

/// <summary>
/// MissionManager : The root of a wave's mission prefab (WaveMissionMangerPrefab/MissionN).
/// The wave is won when its kill mission (MS_KillSpawner) is done, and lost when the heroes are dead and no revive is taken.
/// </summary>
public class MissionManager : MonoBehaviour {
	public static MissionManager Active = null;

	[HideInInspector] public bool IsEnding = false;

	private bool m_heroesDead = false;	// the lose mission
	private bool m_isWin = false;
	private MSKillSpawner m_killSpawner;

	void Awake () {
		Active = this;
	}

	void Start () {
		m_killSpawner = GetComponentInChildren<MSKillSpawner>();
	}

	void OnDestroy () {
		if(Active == this)
		{
			Active = null;
		}
	}

	void Update () {
		if(IsEnding || LevelInfo.GAME_PAUSE || !LevelInfo.Active || !LevelInfo.m_createDone)
			return;

		if(!m_heroesDead && LevelInfo.Active.m_currentCharObjects.Count == 0)
		{
			m_heroesDead = true;
			IsEnding = true;
			// the revive menu takes a revive (UIRevive.TapOK) or ends the wave (UIRevive.TapNo)
			if(UIGameManager.Active)
				UIGameManager.Active.StartReviveMenu();
			else
				End(false, 0);
		}
		else if(m_killSpawner.IsFinished())
		{
			End(true, 1.0f);
		}
	}

	public void ResetLoseMissions () {
		m_heroesDead = false;
	}

	public void End (bool win, float delay) {
		IsEnding = true;
		m_isWin = win;
		Invoke("Finish", delay);
	}

	void Finish () {
		Global.ProcessMissionFinished(m_isWin);
		if(UIGameManager.Active)
		{
			UIGameManager.Active.StartWaveEnd(m_isWin);
		}
	}
}
