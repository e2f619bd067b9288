using UnityEngine;

/// <summary>
/// FacilitiesBase : A facility the player places before a wave. In the wave it strikes up to AttackNum enemies
/// in its radius every AttackInterval, with the values of its level in FacilitiesData; a mine strikes once.
/// </summary>
public class FacilitiesBase : MonoBehaviour {
	public enum FacilitiesType
	{
		Mine = 0,
		GunTurret = 1,
		TeslaCoil = 2,
		MissileTower = 3,
	}

	public FacilitiesType m_type;
	public string iconName;
	public int NameTextId;
	public int DescribeTextId;
	public int unlockLevel;

	private FacilitiesData m_data;
	private float m_attackTimer = 0;

	void Start () {
		// The level is read once at Start, so a level change reaches only facilities built after
		// it.
		int level = DataCache.CurrentPlayerInfo.GetFacilitiesLevel((int)m_type, (int)UICharacterSelect.SelectCharacterType);
		m_data = DataTables.GetFacilitiesData((int)m_type, level);
	}

	void Update () {
		if(LevelInfo.GAME_PAUSE || !LevelInfo.Active || m_data == null)
			return;

		m_attackTimer -= Time.deltaTime;
		if(m_attackTimer > 0)
			return;

		int struck = 0;
		// Iterating a copy lets the enemy list change during the SendMessage calls.
		foreach(GameObject enemy in LevelInfo.Active.m_currentEnemyObjects.ToArray())
		{
			if(struck < m_data.m_attackNum && Global.IsValidObject(enemy) && Vector3.Distance(enemy.transform.position, transform.position) <= m_data.m_radius)
			{
				enemy.SendMessage("OnApplyDamage", (float)m_data.m_attackPow);
				struck++;
			}
		}

		// With nothing in range, the timer stays at or below zero and the check runs again next
		// frame. A mine is destroyed after its first strike.
		if(struck > 0)
		{
			m_attackTimer = m_data.m_attackInterval;
			if(m_type == FacilitiesType.Mine)
			{
				Destroy(gameObject);
			}
		}
	}
}
