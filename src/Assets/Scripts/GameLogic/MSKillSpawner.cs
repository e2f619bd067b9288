using UnityEngine;

/// <summary>
/// MSKillSpawner : A mission done when every listed spawner is closed (all its enemies spawned and killed).
/// Global.InitMissionManger finds the spawners by name in the wave's spawner object.
/// </summary>
public class MSKillSpawner : MonoBehaviour {
	public string[] m_spawnersStr;
	[HideInInspector] public GameObject[] m_spawners;

	public bool IsFinished () {
		foreach(GameObject go in m_spawners)
		{
			if(go.GetComponent<Spawner>().State != Spawner.SpawnerState.Close)
				return false;
		}
		return true;
	}
}
