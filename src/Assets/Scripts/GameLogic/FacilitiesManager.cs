using UnityEngine;

/// <summary>
/// FacilitiesManager : Holds the facility prefabs by type (the shop shows them); in a wave it builds the
/// facilities the player placed in the 3 positions.
/// </summary>
public class FacilitiesManager : MonoBehaviour {
	public static FacilitiesManager Active = null;

	// Resources/Facilities/<name>, by FacilitiesBase.FacilitiesType
	public string[] m_perfabNames = { "Mine", "GunTurret", "TeslaCoil", "MissileTower" };
	/// <summary>
	/// One entry per placement slot. The slot index is what GetFacilitiesPosType is asked for.
	/// </summary>
	public Vector3[] m_positions = { new Vector3(-4, 0, -3), new Vector3(0, 0, -5), new Vector3(4, 0, -3) };

	private GameObject[] m_perfabs;

	public void Start () {
		Active = this;
		m_perfabs = new GameObject[m_perfabNames.Length];
		for(int i = 0; i < m_perfabs.Length; ++i)
		{
			// A missing resource leaves a null entry, and that type is then never built.
			m_perfabs[i] = Resources.Load("Facilities/" + m_perfabNames[i], typeof(GameObject)) as GameObject;
		}

		// Facilities are built only in wave scenes. Elsewhere the prefabs are only loaded.
		if(Application.loadedLevelName.StartsWith(Global.WaveSceneName))
		{
			for(int pos = 0; pos < m_positions.Length; ++pos)
			{
				GameObject perfab = GetFacilitiesPerfab(DataCache.CurrentPlayerInfo.GetFacilitiesPosType(pos, (int)UICharacterSelect.SelectCharacterType));
				if(perfab)
				{
					Instantiate(perfab, m_positions[pos], Quaternion.identity);
				}
			}
		}
	}

	void OnDestroy () {
		if(Active == this)
		{
			Active = null;
		}
	}

	// the prefab of a facility type, null for an empty position (-1)
	public GameObject GetFacilitiesPerfab (int type) {
		return (type >= 0 && type < m_perfabs.Length) ? m_perfabs[type] : null;
	}
}
