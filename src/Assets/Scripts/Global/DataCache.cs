/*
 * Loads equipment, skill and prefab name lists from text assets under Resources into static
 * fields, so every scene shares one copy. LoadGameDataList reads each file, files each line under
 * a character or slot, then sorts each list by the Order value on the matching prefab. It also
 * builds the prefab name-to-number maps. InitData runs that load once, guarded by m_dataLoadReady,
 * and then creates and loads the single current PlayerInfo.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataCache : MonoBehaviour {
    /// <summary>
    /// Set only at the end of InitData, so a later Awake skips reloading; an exception during
    /// loading leaves it false, and the next call tries again.
    /// </summary>
    public static bool m_dataLoadReady = false;

    public static string m_curGCuser = Global.DefalutSaveName;  //Google Cloud文件名称 - ID

    //玩家身上的装备和技能配置
    public static PlayerInfo[] m_playerInfos;
    public static int m_currentInfo;
    /// <summary>
    /// Returns null until m_playerInfos exists; the setter has no such check, so it needs the array
    /// that InitData creates.
    /// </summary>
    public static PlayerInfo CurrentPlayerInfo {
        get {
            if (m_playerInfos != null)
                return m_playerInfos[m_currentInfo];
            return null;
        }
        set { m_playerInfos[m_currentInfo] = value; }
    }
    //检索各个装备所有选项
    public static List<string>[] m_stringWeapon = new List<string>[4];  //不同角色的武器选项
    /// <summary>
    /// Indexed by character and armor slot, where slot j matches Armor.categoryStr[j].
    /// </summary>
    public static List<string>[,] m_stringArmor = new List<string>[4, 3];  //不同角色各个部位盔甲的选项
    public static List<string>[] m_stringSkill = new List<string>[4];  //不同角色技能选项
    public static List<string> m_stringEnemyWeapon;  //Boss们的武器选项
    public static List<string> m_stringTrinket;  //饰品选项

    //Sprite的预设体
    public static Dictionary<short, string> m_perfabsIndexToStr = new Dictionary<short, string>();
    public static Dictionary<string, short> m_perfabsStrToIndex = new Dictionary<string, short>();

    /// <summary>
    /// Each file is split on '\n', exactly empty lines are skipped, and '\r' is stripped from
    /// stored entries so Windows line endings don't change the names.
    /// </summary>
    public static void LoadGameDataList()
    {
        //读取武器列表文档
        TextAsset weaponInfo = Resources.Load("ResLists/weaponlist") as TextAsset;
        if (weaponInfo)
        {
            // The weapon lists are created only when weaponlist loads; if it is missing, they keep
            // their earlier value.
            for (int i = 0; i < 4; i++)
                m_stringWeapon[i] = new List<string>();
            m_stringEnemyWeapon = new List<string>();

            string[] lines = weaponInfo.text.Split('\n');
            foreach (string str in lines)
            {
                if (str == string.Empty) continue;
                // The first '_' field names the owner: a line starting with Global.CharString[i]
                // goes to character i's list. An "enemy" line is matched only when i is 0, so it
                // is added once rather than four times.
                string[] s = str.Split('_');
                for (int i = 0; i < 4; ++i)
                {
                    if (s[0] == Global.CharString[i])
                        m_stringWeapon[i].Add(str.Replace("\r", string.Empty));
                    else if (s[0] == "enemy" && i == 0)
                        m_stringEnemyWeapon.Add(str.Replace("\r", string.Empty));
                }
            }

            //按照配置的Order排序
            for (int i = 0; i < 4; ++i)
            {
                // Exchange sort by prefab Order: each j is compared with every k from j onward and
                // swapped when its Order is larger. For example, orders [3,1,2] become [1,3,2] and
                // then [1,2,3]. A missing prefab counts as Order 0, and prefabs are looked up
                // again for every pair.
                for (int j = 0; j < m_stringWeapon[i].Count; ++j)
                {
                    for (int k = j; k < m_stringWeapon[i].Count; ++k)
                    {
                        int order1 = 0, order2 = 0;
                        GameObject go = Actor.GetEquipPerfabObject(m_stringWeapon[i][j], Actor.EquipEnum.Weapon, (Global.CharIndex)i);
                        if (go)
                        {
                            Equipment equip = go.GetComponent<Equipment>();
                            order1 = equip.m_Order;
                        }
                        go = Actor.GetEquipPerfabObject(m_stringWeapon[i][k], Actor.EquipEnum.Weapon, (Global.CharIndex)i);
                        if (go)
                        {
                            Equipment equip = go.GetComponent<Equipment>();
                            order2 = equip.m_Order;
                        }
                        if (order1 > order2)
                        {
                            string temp = m_stringWeapon[i][j];
                            m_stringWeapon[i][j] = m_stringWeapon[i][k];
                            m_stringWeapon[i][k] = temp;
                        }
                    }
                }
            }
        }

        //读取盔甲列表文档
        for (int i = 0; i < 4; ++i)
        {
            for (int j = 0; j < 3; ++j)
                m_stringArmor[i, j] = new List<string>();
            // Each character has its own armor file, named "armorlist_" plus that character's
            // string.
            TextAsset armorInfo = Resources.Load("ResLists/armorlist_" + Global.CharString[i]) as TextAsset;
            if (armorInfo)
            {
                string[] lines = armorInfo.text.Split('\n');
                foreach (string str in lines)
                {
                    if (str == string.Empty) continue;
                    string[] s = str.Split('_');
                    for (int j = 0; j < 3; ++j)
                    {
                        // The third '_' field names the slot, and it may end the line, so '\r' is
                        // removed before comparing; every line needs at least three fields.
                        if (s[2].Replace("\r", string.Empty) == Armor.categoryStr[j])
                            m_stringArmor[i, j].Add(str.Replace("\r", string.Empty));
                    }
                }
            }
        }

        //按照配置的Order排序
        for (int i = 0; i < 4; ++i)
        {
            for (int j = 0; j < 3; ++j)
            {
                // This uses the same exchange sort as the weapons, with slot j looked up as
                // EquipEnum value 1 + j.
                for (int k = 0; k < m_stringArmor[i, j].Count; ++k)
                {
                    for (int k2 = k; k2 < m_stringArmor[i, j].Count; ++k2)
                    {
                        int order1 = 0, order2 = 0;
                        GameObject go = Actor.GetEquipPerfabObject(m_stringArmor[i, j][k], (Actor.EquipEnum)(1 + j), (Global.CharIndex)i);
                        if (go)
                        {
                            Equipment equip = go.GetComponent<Equipment>();
                            order1 = equip.m_Order;
                        }
                        go = Actor.GetEquipPerfabObject(m_stringArmor[i, j][k2], (Actor.EquipEnum)(1 + j), (Global.CharIndex)i);
                        if (go)
                        {
                            Equipment equip = go.GetComponent<Equipment>();
                            order2 = equip.m_Order;
                        }
                        if (order1 > order2)
                        {
                            string temp = m_stringArmor[i, j][k];
                            m_stringArmor[i, j][k] = m_stringArmor[i, j][k2];
                            m_stringArmor[i, j][k2] = temp;
                        }
                    }
                }
            }
        }

        //读取饰品列表文档
        m_stringTrinket = new List<string>();
        TextAsset trinketInfo = Resources.Load("ResLists/trinketlist") as TextAsset;
        if (trinketInfo)
        {
            string[] lines = trinketInfo.text.Split('\n');
            foreach (string str in lines)
            {
                if (str == string.Empty) continue;
                m_stringTrinket.Add(str.Replace("\r", string.Empty));
            }
        }

        //读取技能列表文档
        for (int i = 0; i < 4; ++i)
        {
            // Created before loading, so the lists are empty rather than null when skilllist is
            // missing.
            m_stringSkill[i] = new List<string>();
        }
        TextAsset skillInfo = Resources.Load("ResLists/skilllist") as TextAsset;
        if (skillInfo)
        {
            string[] lines = skillInfo.text.Split('\n');
            foreach (string str in lines)
            {
                if (str == string.Empty) continue;
                string[] s = str.Split('_');
                for (int i = 0; i < 4; ++i)
                {
                    // A "common" skill is added to all four characters' lists.
                    if (s[0] == Global.CharString[i] || s[0] == "common")
                        m_stringSkill[i].Add(str.Replace("\r", string.Empty));
                }
            }
        }
        
        //按照配置的Order排序
        for (int i = 0; i < 4; ++i)
        {
            for (int j = 0; j < m_stringSkill[i].Count; ++j)
            {
                for (int k = j; k < m_stringSkill[i].Count; ++k)
                {
                    int order1 = 0, order2 = 0;
                    // This uses the same exchange sort by Order, read from each skill's Skill
                    // component.
                    GameObject go = Actor.GetSkillPerfabObject(m_stringSkill[i][j]);
                    if (go)
                    {
                        Skill skill = go.GetComponent<Skill>();
                        order1 = skill.m_Order;
                    }
                    go = Actor.GetSkillPerfabObject(m_stringSkill[i][k]);
                    if (go)
                    {
                        Skill skill = go.GetComponent<Skill>();
                        order2 = skill.m_Order;
                    }
                    if (order1 > order2)
                    {
                        string temp = m_stringSkill[i][j];
                        m_stringSkill[i][j] = m_stringSkill[i][k];
                        m_stringSkill[i][k] = temp;
                    }
                }
            }
        }

        //读取Perfabs列表文档
        TextAsset perfabsInfo = Resources.Load("ResLists/perfabsList") as TextAsset;
        if (perfabsInfo)
        {
            // Cleared only when the file loads, so reloading doesn't make Add throw on keys
            // already present.
            m_perfabsIndexToStr.Clear();
            m_perfabsStrToIndex.Clear();

            string[] lines = perfabsInfo.text.Split('\n');
            foreach (string str in lines)
            {
                if (str == string.Empty) continue;
                // Each line has the form name|number; "Hero|3" maps 3 to "Hero" and "Hero" to 3.
                // short.Parse accepts a trailing '\r', and a repeated name or number makes Add
                // throw.
                string[] s = str.Split('|');
                m_perfabsIndexToStr.Add(short.Parse(s[1]), s[0]);
                m_perfabsStrToIndex.Add(s[0], short.Parse(s[1]));
            }
        }
    }

    void Awake()
    {
        InitData();
    }

    /// <summary>
    /// The order matters: the one-slot array and m_currentInfo must be set before the
    /// CurrentPlayerInfo setter, which writes into that array. The flag comes last, so this work
    /// runs once per process.
    /// </summary>
    public static void InitData()
    {
        if (m_dataLoadReady == false)
        {
            LoadGameDataList();

            m_playerInfos = new PlayerInfo[1];
            m_currentInfo = 0;
            CurrentPlayerInfo = new PlayerInfo(Global.DefalutSaveName);
            CurrentPlayerInfo.SaveAllUser();
            CurrentPlayerInfo.Load();

            m_dataLoadReady = true;
        }
    }

    //通过数字取得Sprite对应的预设体的string
    public static string GetPerfabStrFromIndex(short index)
    {
        // Returns null for an index that the loaded list does not define.
        if (m_perfabsIndexToStr != null && m_perfabsIndexToStr.ContainsKey(index))
            return m_perfabsIndexToStr[index];
        return null;
    }

    //通过预设体的string取得对应数字
    public static short GetPerfabIndexFromStr(string str)
    {
        // Returns -1 for a name that the loaded list does not define.
        if (m_perfabsStrToIndex != null && m_perfabsStrToIndex.ContainsKey(str))
            return m_perfabsStrToIndex[str];
        return -1;
    }

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// 设置当前GC用户
    /// </summary>
    public static void SetCurGcUser(string GcUser)
    {
        // This only stores the name; nothing here reloads the player data.
        m_curGCuser = GcUser;
    }
}
