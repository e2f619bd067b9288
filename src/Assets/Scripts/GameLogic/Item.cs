using UnityEngine;

/// <summary>
/// An item of the UserPack (a child of it), used from its HUD button for m_mpCost MP; its values
/// are ItemDatabase's row of its type (level 1): Recovery heals the user; with a Radius, the enemies
/// within it take Attack and get m_buffPrefab; without one, the user gets m_buffPrefab
/// (for Duration, a ShieldBuff holding ShieldHP). CD is the cool down after a use.
/// </summary>
public class Item : MonoBehaviour
{
	public enum ItemType
	{
		NONE = -1,
		POTION = 0,
		SHIELD,
		BOMB,
		FREEZE,
		POISON,
		SMALL_POTION,
		GOD,
		THUNDER,
		HASTE
	}
	
	public enum ItemCareEnum
	{
		AUTO_PICKUP		// param[0]: pick-up radius
	}
	
	public ItemType m_itemType = ItemType.NONE;
	public string UI_NAME;
	public bool m_isPassive = false;
	public int m_mpCost = 10;
	public GameObject m_buffPrefab;
	
	private float m_coolDownTimer = 0f;
	
	public ItemType GetItemType()
	{
		return m_itemType;
	}
	
	public bool IsPassive()
	{
		return m_isPassive;
	}
	
	// how many uses the pack's MP pays for
	public int GetItemNum()
	{
		// Integer division: 25 MP at a cost of 10 gives 2 uses. An m_mpCost of 0 throws.
		return UserPack.Active ? UserPack.Active.GetItemMp() / m_mpCost : 0;
	}
	
	ItemData GetItemData()
	{
		return DataTables.GetItemData((int)m_itemType, 1);
	}
	
	public bool ItemCare(ItemCareEnum careType, ref float[] param)
	{
		ItemData data = GetItemData();
		if (!m_isPassive || careType != ItemCareEnum.AUTO_PICKUP || data == null)
			return false;
		
		param[0] = data.m_Radius;
		return true;
	}
	
	public bool UseItem(GameObject user)
	{
		ItemData data = GetItemData();
		// Passive items are never used from here; they only answer ItemCare.
		if (m_isPassive || user == null || data == null || m_coolDownTimer > 0f || GetItemNum() <= 0)
			return false;
		
		// MP and cool down are spent before the effect, so they are spent even when no enemy is in
		// range.
		UserPack.Active.SubItemMp(m_mpCost);
		m_coolDownTimer = data.m_skillCd;
		
		if (data.m_Recovery > 0)
		{
			user.SendMessage("OnApplyHeal", (float)data.m_Recovery);
		}
		
		if (data.m_Radius > 0f)
		{
			if (LevelInfo.Active)
			{
				foreach (GameObject enemy in LevelInfo.Active.m_currentEnemyObjects.ToArray())
				{
					if (Global.IsValidObject(enemy) && Vector3.Distance(enemy.transform.position, user.transform.position) <= data.m_Radius)
					{
						if (data.m_attackPower > 0)
						{
							enemy.SendMessage("PlayHurtEffect", enemy.collider.bounds.center);
							enemy.SendMessage("SetAttacker", user);
							enemy.SendMessage("OnApplyDamage", (float)data.m_attackPower);
						}
						AddBuff(enemy, user, data);
					}
				}
			}
		}
		else
		{
			AddBuff(user, user, data);
		}
		return true;
	}
	
	void AddBuff(GameObject target, GameObject user, ItemData data)
	{
		Buff buff = Buff.AddBuff(m_buffPrefab, user, target);
		if (buff)
		{
			// A zero Duration keeps the prefab's own buff time.
			if (data.m_Duration > 0f)
				buff.m_buffTime = data.m_Duration;
			if (buff is ShieldBuff)
				((ShieldBuff)buff).m_shieldHp = data.m_shieldHp;
		}
	}
	
	void Update()
	{
		// The cool down does not run while the game is paused.
		if (LevelInfo.GAME_PAUSE)
			return;
		
		if (m_coolDownTimer > 0f)
			m_coolDownTimer -= Time.deltaTime;
	}
}
