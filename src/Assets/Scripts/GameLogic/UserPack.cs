/*
 * Owns the item mana pool and the item objects used during play. Awake clones the item prefabs
 * into a static list indexed by the Item.ItemType value and publishes itself through Active.
 * Update then regenerates mana at the current level's rate, capped at that level's maximum. Once
 * SetCurUseingItem has selected an item type, LateUpdate turns a press on the background layer
 * into a PutRobotInScene call. The static lookups read the shared list, so they need no reference
 * to the component.
 */
using UnityEngine;

public class UserPack : MonoBehaviour
{
	public const int MpLevelNum = 4;

	public GameObject[] m_ItemListPerfab = new GameObject[9];
	private static GameObject[] m_ItemList = new GameObject[9];	  
	
	public static UserPack Active = null;
	private static Item.ItemType UseingItemType = Item.ItemType.NONE;
	private static GameObject ItemCreateGoPerfab = null;

	public GameObject m_mpPerfab;
	public GameObject m_coinPrefab;
	public int m_initItemMp = 10;
	private int m_currentMpLevel = 0;
	private int m_itemMp = 10;
	/// <summary>
	/// The three arrays are read at m_currentMpLevel, so each needs MpLevelNum entries: the
	/// maximum, the seconds per point, and the cost charged when leaving that level.
	/// </summary>
	public int[] m_maxMp = new int[MpLevelNum]{500, 70, 105, 155};
	public float[] m_timePerMpIncrease = new float[MpLevelNum]{2, 1.5f, 1, 0.5f};
	public int[] m_upgradeMp = new int[MpLevelNum]{501, 50, 80, 100};

	private float m_mpTimer = 0;

	void Awake()
	{
		m_itemMp = m_initItemMp;

		for(int i = 0; i < 4; ++i)
		{
			DataCache.CurrentPlayerInfo.LoadItemLevel(i);
		}

		for(int i = 0; i < m_ItemListPerfab.Length; ++i)
		{
			if(m_ItemListPerfab[i])
			{
				Item item = (m_ItemListPerfab[i].GetComponent(typeof(Item))) as Item;
				if(item)
				{
					// Only prefabs that carry an Item component get a clone, parented under this
					// object and stored at the same slot index. Other slots keep whatever the
					// static list already held.
					GameObject go = (GameObject)Instantiate(m_ItemListPerfab[i]);
					go.transform.parent = this.transform;
					m_ItemList[i] = go;
				}
			}
		}

		Active = this;
	}

	void Start()
	{

	}

	void Update()
	{
		if (LevelInfo.GAME_PAUSE)
			return;

		m_mpTimer += Time.deltaTime;

		// At most one point is added per frame, and the leftover time carries over: at level 0, a
		// timer of 2.1 s adds one point and keeps 0.1 s.
		if(m_mpTimer > m_timePerMpIncrease[m_currentMpLevel])
		{
			m_mpTimer -= m_timePerMpIncrease[m_currentMpLevel];
			m_itemMp++;
			if(m_itemMp > m_maxMp[m_currentMpLevel])
				m_itemMp = m_maxMp[m_currentMpLevel];
		}
	}

	public static void SetCurUseingItem(Item.ItemType type, GameObject robotPerfab)
	{
		// Choosing the current type again clears the selection. The prefab reference stays, but
		// IsCurUseingItem ignores it once the type is NONE.
		if(UseingItemType == type)
		{
			UseingItemType = Item.ItemType.NONE;
		}
		else
		{
			UseingItemType = type;
			ItemCreateGoPerfab = robotPerfab;
		}
	}

	public static bool IsCurUseingItem()
	{
		if(UseingItemType == Item.ItemType.NONE || ItemCreateGoPerfab == null)
			return false;

		return true;
	}

	public static Item.ItemType GetUseingItemType()
	{
		return UseingItemType;
	}

	public void PutRobotInScene(Vector3 pos)
	{
		if(UseingItemType != Item.ItemType.NONE && ItemCreateGoPerfab != null)
		{
			// The enum value of the selected type is used directly as the slot index into the
			// shared item list.
			int index = ((int)UseingItemType);
			if(index >= 0 && index < m_ItemList.Length)
			{
				if(m_ItemList[index])
				{
					Item item = (m_ItemList[index].GetComponent(typeof(Item))) as Item;
					if(item)
					{
					}
				}
			}
		}
	}

	public void UpgradeMp()
	{
		// The cost is read at the level being left, and then the level is raised: at level 0 this
		// subtracts 501 and moves to level 1. At the top level nothing changes.
		if(m_currentMpLevel == MpLevelNum - 1)
			return;
		else
			m_itemMp -= m_upgradeMp[m_currentMpLevel ++];
	}

	public int GetMpLevel()
	{
		return m_currentMpLevel;
	}

	public int GetItemMp()
	{
		return m_itemMp;
	}

	bool IsMpFull()
	{
		return m_itemMp >= m_maxMp[m_currentMpLevel];
	}

	public void InitItemMp(Vector3 pos, int num)
	{
		// The amount is cut to what still fits: with 495 held and a maximum of 500, a request of
		// 10 spawns a pickup worth 5. The pickup comes from the Active instance's prefab, not this
		// one's.
		if(m_itemMp + num > m_maxMp[m_currentMpLevel])
			num = m_maxMp[m_currentMpLevel] - m_itemMp;
		if(Active && Active.m_mpPerfab)
		{
			GameObject go = (GameObject)Instantiate(Active.m_mpPerfab, pos, Quaternion.identity);
			if(go)
			{
				CollectAi AI = go.GetComponent<CollectAi>();
				if(AI)
				{
					AI.Init(CollectAi.CollectType.MP, num);
				}
			}
		}
	}
	
	public void InitCoin(Vector3 pos, int num)
	{
		if(Active && Active.m_coinPrefab)
		{
			GameObject go = (GameObject)Instantiate(Active.m_coinPrefab, pos, Quaternion.identity);
			
			if(go)
			{
				CollectAi AI = go.GetComponent<CollectAi>();
				
				if(AI)
				{
					AI.Init(CollectAi.CollectType.MONEY, num);
				}
			}
		}
	}

	public bool AddItemMp(int num)
	{
		// Zero or negative amounts are rejected with false. Accepted amounts are applied, and the
		// pool is then kept between zero and the current level's maximum.
		if(num > 0)
		{
			m_itemMp += num;

			if(m_itemMp < 0)
				m_itemMp = 0;

			if(m_itemMp > m_maxMp[m_currentMpLevel])
				m_itemMp = m_maxMp[m_currentMpLevel];
			
			return true;
		}
		return false;
	}

	public bool SubItemMp(int num)
	{
		if(num > 0)
		{
			m_itemMp -= num;
			
			if(m_itemMp < 0)
				m_itemMp = 0;
			
			if(m_itemMp > m_maxMp[m_currentMpLevel])
				m_itemMp = m_maxMp[m_currentMpLevel];
			
			return true;
		}
		return false;
	}
	
	void LateUpdate()
	{
		if(GameInput.OnPressed(0) && IsCurUseingItem())
		{
			Ray Ray2D = Camera.main.ScreenPointToRay(GameInput.GetMousePoint(0));
			RaycastHit hit;

			// The ray runs from the main camera through touch or mouse 0, limited to 1000 units
			// and to the background layer, so only presses on the ground place an item.
			if(Physics.Raycast(Ray2D, out hit, 1000f, 1 << LayerMask.NameToLayer(Global.Bg_Layer)))
			{
				PutRobotInScene(hit.point);
			}	
		}
	}

	public static int GetItemListSize()
	{
		return m_ItemList.Length;
	}

	public static Item GetItemByType(Item.ItemType type)
	{
		int index = ((int)type);

		if(m_ItemList == null)
		{
			return null;
		}

		if(index >= 0 && index < m_ItemList.Length)
		{
			if(m_ItemList[index])
			{
				return m_ItemList[index].GetComponent(typeof(Item)) as Item;
			}
		}

		return null;
	}

	public static Item GetItem(Item.ItemType type)
	{
		int index = ((int)type);
		
		if(index >= 0 && index < m_ItemList.Length && m_ItemList[index])
		{
			Item item = (m_ItemList[index].GetComponent(typeof(Item))) as Item;
			if(item)
			{
				return item;
			}
		}
		
		return null;
	}

	public static Item GetItem(string UIname)
	{
		for(int i = 0; i < m_ItemList.Length; ++i)
		{
			if(!m_ItemList[i]) continue;
			Item item = (m_ItemList[i].GetComponent(typeof(Item))) as Item;
			if(item && item.UI_NAME == UIname)
			{
				return item;
			}
		}
		return null;
	}
	
	public static bool UserItem(Item.ItemType type, GameObject user)
	{
		int index = ((int)type);
		
		if(m_ItemList == null)
		{
			return false;
		}
		
		if(index >= 0 && index < m_ItemList.Length)
		{
			if(m_ItemList[index])
			{
				Item item = (m_ItemList[index].GetComponent(typeof(Item))) as Item;

				if(item)
				{
				    return item.UseItem(user);
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Stops at the first item whose ItemCare returns true. param is passed by reference, so items
	/// checked earlier may already have changed it.
	/// </summary>
	public static bool IsItemCare(Item.ItemCareEnum careType, ref float[] param)
	{
		for(int i = 0; i < m_ItemList.Length; ++i)
		{
			if(m_ItemList[i])
			{
				Item item = m_ItemList[i].GetComponent(typeof(Item)) as Item;

				if(item)
				{
					if(item.ItemCare(careType, ref param))
						return true;
				}
			}
		}
		return false;
	}

	public void OnDestroy()
	{
		Active = null;
	}
}
