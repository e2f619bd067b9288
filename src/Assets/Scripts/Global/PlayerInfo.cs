/*
 * Holds one profile's progress in memory and mirrors it to PlayerPrefs. The constructor fills a
 * new save through Init, Load reads stored values over it, and each setter changes its field and
 * then calls Save. Save and Load share one routine, Sync. Its helpers read the m_saving flag to
 * either write and read back, or only read, so each key is handled the same way in both
 * directions. Per-character data lives in arrays indexed by Global.CharIndex up to CHAR_NUM, and
 * equipment is a map from item name to EquipmentStatus. Each Save rewrites every key of the
 * profile, not only the changed one.
 */
using UnityEngine;
using System.Collections.Generic;

// The whole save of one profile, kept in PlayerPrefs under the keys "<save name>_<value name>".
public class PlayerInfo
{
    /// <summary>
    /// The order matters: SetStatus tests s &gt; Owned to mean Prepared or Equipped, and Sync
    /// stores the numbers, so None is saved as -1 and renumbering would misread existing saves.
    /// </summary>
    public enum EquipmentStatus { None = -1, Owned, Prepared, Equipped }

    /// <summary>
    /// Every per-character array has this length, so CharIndex values at or past CharNum have no
    /// slot here.
    /// </summary>
    const int CHAR_NUM = (int)Global.CharIndex.CharNum;
    const int FACILITIES_NUM = 4;
    const int FACILITIES_POS_NUM = 3;

    private string m_name;
    /// <summary>
    /// Set at the start of each Sync and read by SyncInt, SyncFloat and SyncList instead of being
    /// passed to them; outside Sync it only holds the last direction used.
    /// </summary>
    private bool m_saving;

    private int m_gold, m_silicon, m_historyGold, m_language, m_bonusWalnutriumLevel, m_combos;
    private bool m_firstToGame, m_canSelectExpload, m_rateStatus;
    /// <summary>
    /// This field, m_totalKilledNum and the public arrays can be changed from outside without a
    /// Save; such changes reach PlayerPrefs with the next call that saves.
    /// </summary>
    public bool m_endStatus;
    public int m_totalKilledNum;

    private int[] m_waveLevel;
    public int[] m_charLevel;
    public float[] m_charExp;
    private float[] m_playTime;
    /// <summary>
    /// Indexed [character, weapon type]; the skill, facility level and facility position tables
    /// also put the character first.
    /// </summary>
    private int[,] m_weaponLevel;
    private int[,] m_skillLevel;
    private int[,] m_facilitiesLevel;
    private int[,] m_facilitiesPos;
    /// <summary>
    /// Entries stored as shorts; each list is saved as one comma-separated string.
    /// </summary>
    private List<short>[] m_equippedSkill, m_newSkill, m_newFacilities;
    /// <summary>
    /// Keyed by item name alone; names missing from the map read as None through GetEquipStatus.
    /// </summary>
    private Dictionary<string, EquipmentStatus> m_equipStatus;

    public bool[] m_tutorialStatus, m_shopGuideStatus, m_achievementStatus, m_achievementSendStatus;

    /// <summary>
    /// Init reads DataCache's weapon and armor name lists, so they must be filled before a
    /// PlayerInfo is made.
    /// </summary>
    public PlayerInfo(string name)
    {
        m_name = name;
        Init();
    }

    // A new save.
    private void Init()
    {
        m_gold = m_silicon = m_historyGold = m_bonusWalnutriumLevel = m_combos = m_totalKilledNum = 0;
        // Stays -1 until a language is set or loaded.
        m_language = -1;
        m_firstToGame = true;
        m_canSelectExpload = m_rateStatus = m_endStatus = false;

        // One level slot per value of Skill.SKILL_TYPE, so the table follows that enum's size.
        int skillTypeNum = System.Enum.GetValues(typeof(Skill.SKILL_TYPE)).Length;
        m_waveLevel = new int[CHAR_NUM];
        m_charLevel = new int[CHAR_NUM];
        m_charExp = new float[CHAR_NUM];
        m_playTime = new float[CHAR_NUM];
        m_weaponLevel = new int[CHAR_NUM, (int)Global.WeaponType.WeaponTypeNum];
        m_skillLevel = new int[CHAR_NUM, skillTypeNum];
        m_facilitiesLevel = new int[CHAR_NUM, FACILITIES_NUM];
        m_facilitiesPos = new int[CHAR_NUM, FACILITIES_POS_NUM];
        // Calling Init again, as ResetSaveData does, makes new lists and arrays, so references
        // taken earlier through GetEquippedSkill, GetNewSkill or GetNewFacilities no longer follow
        // the profile.
        m_equippedSkill = new List<short>[CHAR_NUM];
        m_newSkill = new List<short>[CHAR_NUM];
        m_newFacilities = new List<short>[CHAR_NUM];
        // A new empty map, so after Init only the starting items set below are above None.
        m_equipStatus = new Dictionary<string, EquipmentStatus>();
        for (int c = 0; c < CHAR_NUM; ++c)
        {
            // Wave, character, weapon, skill and facility levels start at 1; facility positions
            // start at -1, meaning empty.
            m_waveLevel[c] = m_charLevel[c] = 1;
            for (int i = 0; i < m_weaponLevel.GetLength(1); ++i) m_weaponLevel[c, i] = 1;
            for (int i = 0; i < skillTypeNum; ++i) m_skillLevel[c, i] = 1;
            for (int i = 0; i < FACILITIES_NUM; ++i) m_facilitiesLevel[c, i] = 1;
            for (int i = 0; i < FACILITIES_POS_NUM; ++i) m_facilitiesPos[c, i] = -1;
            m_equippedSkill[c] = new List<short>();
            m_newSkill[c] = new List<short>();
            m_newFacilities[c] = new List<short>();

            // Starting equipment: the first weapon A in hand, the first weapon B prepared, the first outfit of each part.
            InitEquip(DataCache.m_stringWeapon[c], "_A_", EquipmentStatus.Equipped);
            InitEquip(DataCache.m_stringWeapon[c], "_B_", EquipmentStatus.Prepared);
            // k runs over the three armor parts, matching the second index of
            // DataCache.m_stringArmor and the loop in EquipNames.
            for (int k = 0; k < 3; ++k)
                InitEquip(DataCache.m_stringArmor[c, k], "", EquipmentStatus.Equipped);
        }

        // Flags sized by the managers' step and achievement counts; all start false.
        m_tutorialStatus = new bool[(int)TutorialManager.TutorialIndex.Tutorial_Step_Num];
        m_shopGuideStatus = new bool[(int)ShopGuideManager.ShopGuideIndex.ShopGuide_Step_Num];
        m_achievementStatus = new bool[(int)AchievementManager.Achievement.ACHIEVEMENT_NUMBER];
        m_achievementSendStatus = new bool[(int)AchievementManager.Achievement.ACHIEVEMENT_NUMBER];
    }

    private void InitEquip(List<string> names, string part, EquipmentStatus status)
    {
        // Marks the first name containing part, and an empty part matches the first name of the
        // list; when nothing matches the map is left as is, so a weapon list with no "_A_" name
        // gives no weapon in hand.
        string name = names.Find(delegate(string n) { return n.Contains(part); });
        if (name != null)
            m_equipStatus[name] = status;
    }

    #region Save and Load
    /// <summary>
    /// Stores this profile's name under the unprefixed key "AllUser" and writes PlayerPrefs out.
    /// </summary>
    public void SaveAllUser()
    {
        PlayerPrefs.SetString("AllUser", m_name);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Meant after construction: stored values overwrite Init's, and keys never written keep Init's
    /// defaults.
    /// </summary>
    public void Load()
    {
        Sync(false);
    }

    private void Save()
    {
        Sync(true);
    }

    /// <summary>
    /// The name is kept, and the save writes every key back, including -1 (None) for each equipment
    /// name not among the starting items, so old statuses are overwritten.
    /// </summary>
    public void ResetSaveData()
    {
        Init();
        Save();
    }

    // Reads (saving == false) or writes (saving == true) every value; a missing key keeps the value held.
    private void Sync(bool saving)
    {
        m_saving = saving;
        // Each line serves both directions: SyncInt returns the stored value, which when saving is
        // the value just written.
        m_gold = SyncInt("Gold", m_gold);
        m_silicon = SyncInt("Silicon", m_silicon);
        m_historyGold = SyncInt("HistoryGold", m_historyGold);
        m_language = SyncInt("Language", m_language);
        m_bonusWalnutriumLevel = SyncInt("BonusWalnutriumLevel", m_bonusWalnutriumLevel);
        m_combos = SyncInt("Combos", m_combos);
        m_totalKilledNum = SyncInt("TotalKilledNum", m_totalKilledNum);
        m_firstToGame = SyncBool("FirstToGame", m_firstToGame);
        m_canSelectExpload = SyncBool("CanSelectExpload", m_canSelectExpload);
        m_rateStatus = SyncBool("RateStatus", m_rateStatus);
        m_endStatus = SyncBool("EndStatus", m_endStatus);

        for (int c = 0; c < CHAR_NUM; ++c)
        {
            // With profile name "P1" and character 2 this key is "P1_WaveLevel2"; weapon entries
            // add the type, as "P1_WeaponLevel2_1".
            m_waveLevel[c] = SyncInt("WaveLevel" + c, m_waveLevel[c]);
            m_charLevel[c] = SyncInt("CharLevel" + c, m_charLevel[c]);
            m_charExp[c] = SyncFloat("CharExp" + c, m_charExp[c]);
            m_playTime[c] = SyncFloat("PlayTime" + c, m_playTime[c]);
            for (int i = 0; i < m_weaponLevel.GetLength(1); ++i)
                m_weaponLevel[c, i] = SyncInt("WeaponLevel" + c + "_" + i, m_weaponLevel[c, i]);
            for (int i = 0; i < m_skillLevel.GetLength(1); ++i)
                m_skillLevel[c, i] = SyncInt("SkillLevel" + c + "_" + i, m_skillLevel[c, i]);
            for (int i = 0; i < FACILITIES_NUM; ++i)
                m_facilitiesLevel[c, i] = SyncInt("FacilitiesLevel" + c + "_" + i, m_facilitiesLevel[c, i]);
            for (int i = 0; i < FACILITIES_POS_NUM; ++i)
                m_facilitiesPos[c, i] = SyncInt("FacilitiesPos" + c + "_" + i, m_facilitiesPos[c, i]);
            m_equippedSkill[c] = SyncList("EquippedSkill" + c, m_equippedSkill[c]);
            m_newSkill[c] = SyncList("NewSkill" + c, m_newSkill[c]);
            m_newFacilities[c] = SyncList("NewFacilities" + c, m_newFacilities[c]);
        }

        // Runs over every known item name, not only those in the map: on load each name gets an
        // entry holding the stored status, or its current one (None for items not yet seen) when
        // nothing is stored.
        foreach (string name in EquipNames())
            m_equipStatus[name] = (EquipmentStatus)SyncInt("Equip_" + name, (int)GetEquipStatus(name));

        // One key per index, as "Tutorial0", "Tutorial1"; SyncBools writes into the array in
        // place.
        SyncBools("Tutorial", m_tutorialStatus);
        SyncBools("ShopGuide", m_shopGuideStatus);
        SyncBools("Achievement", m_achievementStatus);
        SyncBools("AchievementSend", m_achievementSendStatus);

        // Loading does not flush; only saving calls PlayerPrefs.Save.
        if (saving)
            PlayerPrefs.Save();
    }

    /// <summary>
    /// Yields each character's weapon names, then the names of its three armor parts, and after all
    /// characters the trinket names once.
    /// </summary>
    private IEnumerable<string> EquipNames()
    {
        for (int c = 0; c < CHAR_NUM; ++c)
        {
            foreach (string name in DataCache.m_stringWeapon[c])
                yield return name;
            for (int k = 0; k < 3; ++k)
                foreach (string name in DataCache.m_stringArmor[c, k])
                    yield return name;
        }
        foreach (string name in DataCache.m_stringTrinket)
            yield return name;
    }

    private int SyncInt(string key, int value)
    {
        // The profile name prefix keeps profiles apart; when saving, the value is set and then
        // read back, so the same value returns.
        key = m_name + "_" + key;
        if (m_saving)
            PlayerPrefs.SetInt(key, value);
        return PlayerPrefs.GetInt(key, value);
    }

    private float SyncFloat(string key, float value)
    {
        key = m_name + "_" + key;
        if (m_saving)
            PlayerPrefs.SetFloat(key, value);
        return PlayerPrefs.GetFloat(key, value);
    }

    private bool SyncBool(string key, bool value)
    {
        // Stored as 1 or 0; on load any nonzero int reads as true.
        return SyncInt(key, value ? 1 : 0) != 0;
    }

    private void SyncBools(string key, bool[] values)
    {
        for (int i = 0; i < values.Length; ++i)
            values[i] = SyncBool(key + i, values[i]);
    }

    // A list is kept as "1,5,2".
    private List<short> SyncList(string key, List<short> value)
    {
        // An empty list saves as an empty string; on load that splits into one empty piece, which
        // is skipped, giving an empty list, while a piece that is not a short makes short.Parse
        // throw.
        key = m_name + "_" + key;
        if (m_saving)
        {
            PlayerPrefs.SetString(key, string.Join(",", value));
            // Saving returns the same list object, so references held elsewhere stay the profile's
            // lists.
            return value;
        }
        // Loading builds a new list, so lists handed out before Load are no longer the held ones.
        List<short> list = new List<short>();
        foreach (string s in PlayerPrefs.GetString(key, string.Join(",", value)).Split(','))
        {
            if (s != string.Empty)
                list.Add(short.Parse(s));
        }
        return list;
    }
    #endregion

    #region Money
    public int Gold
    {
        get { return m_gold; }
    }

    public int Silicon
    {
        get { return m_silicon; }
    }

    public void AddGold(int num)
    {
        // History gold only grows here; SubGold does not lower it, so it counts all gold ever
        // added.
        m_gold += num;
        m_historyGold += num;
        Save();
    }

    public bool SubGold(int num)
    {
        // Refuses with no change when the cost exceeds the balance; paying the whole balance, as
        // 100 of 100, is allowed and leaves 0.
        if (num > m_gold)
            return false;
        m_gold -= num;
        Save();
        return true;
    }

    public void AddSilicon(int num)
    {
        m_silicon += num;
        Save();
    }

    public bool SubSilicon(int num)
    {
        // Same rule as SubGold, for silicon.
        if (num > m_silicon)
            return false;
        m_silicon -= num;
        Save();
        return true;
    }

    public int GetHistoryGold()
    {
        return m_historyGold;
    }
    #endregion

    #region Character
    public int GetWaveLevel(int charIndex)
    {
        return m_waveLevel[charIndex];
    }

    public void SetWaveLevel(int charIndex, int level)
    {
        m_waveLevel[charIndex] = level;
        Save();
    }

    public void WaveLevelUp(int charIndex)
    {
        // Goes through SetWaveLevel, so the raise is saved.
        SetWaveLevel(charIndex, m_waveLevel[charIndex] + 1);
    }

    // Takes the level and experience of the scene's character of this type.
    public void CopyLevelExp(Global.CharIndex type)
    {
        // LevelInfo.Active must exist. If several actors share the type the last one in the list
        // wins, and if none does the held values stay. Nothing is saved here: SaveLevelExp does
        // that.
        foreach (GameObject go in LevelInfo.Active.m_currentCharObjects)
        {
            Actor actor = go.GetComponent<Actor>();
            if (actor && actor.m_characterType == type)
            {
                m_charLevel[(int)type] = actor.m_level;
                m_charExp[(int)type] = actor.m_exp;
            }
        }
    }

    public void SaveLevelExp()
    {
        Save();
    }

    public float GetPlayTime(int charIndex)
    {
        return m_playTime[charIndex];
    }

    public void AddPlayTime(int charIndex, float time)
    {
        m_playTime[charIndex] += time;
        Save();
    }

    public bool IsFirstToGame()
    {
        return m_firstToGame;
    }

    public void SetFirstToGame(bool value)
    {
        m_firstToGame = value;
        Save();
    }

    public bool IsCanSelectExpload()
    {
        return m_canSelectExpload;
    }

    public void SetCanSelectExpload(bool value)
    {
        m_canSelectExpload = value;
        Save();
    }

    public int GetLanguage()
    {
        return m_language;
    }

    public void SetLanguage(int language)
    {
        m_language = language;
        Save();
    }
    #endregion

    #region Equipment
    public int GetWeaponLevel(Global.CharIndex type, Global.WeaponType weaponType)
    {
        return m_weaponLevel[(int)type, (int)weaponType];
    }

    public void LevelUpWeaponLevel(Global.CharIndex type, Global.WeaponType weaponType)
    {
        m_weaponLevel[(int)type, (int)weaponType]++;
        Save();
    }

    /// <summary>
    /// Missing names read as None rather than throwing.
    /// </summary>
    public EquipmentStatus GetEquipStatus(string name)
    {
        EquipmentStatus status;
        if (m_equipStatus.TryGetValue(name, out status))
            return status;
        return EquipmentStatus.None;
    }

    // The weapon in hand is Equipped, the other weapon slot's one Prepared.
    public string GetCurrentWeapon(Global.CharIndex type)
    {
        // Returns the first Equipped name in the character's weapon list, or null when none is
        // Equipped.
        foreach (string name in DataCache.m_stringWeapon[(int)type])
        {
            if (GetEquipStatus(name) == EquipmentStatus.Equipped)
                return name;
        }
        return null;
    }

    // Equipping a weapon: the slot's (_A_ or _B_) old one becomes Owned, the other slot's weapon in hand Prepared.
    public void SetWeaponStatus(Global.CharIndex type, string name, EquipmentStatus status)
    {
        // Any name without "_A_" counts as slot B.
        SetStatus(DataCache.m_stringWeapon[(int)type], name.Contains("_A_") ? "_A_" : "_B_", name, status);
    }

    public void SetArmorStatus(Global.CharIndex type, Armor.Category category, string name, EquipmentStatus status)
    {
        // An empty part matches every name, so all Prepared or Equipped armor of this category
        // drops to Owned before the named piece gets its status, leaving at most one per category
        // above Owned.
        SetStatus(DataCache.m_stringArmor[(int)type, (int)category], "", name, status);
    }

    public void SetTrinketStatus(Global.CharIndex type, string name, EquipmentStatus status)
    {
        // The trinket list and the map are keyed by name alone, so a trinket's status is the same
        // for every character.
        SetStatus(DataCache.m_stringTrinket, "", name, status);
    }

    private void SetStatus(List<string> names, string part, string name, EquipmentStatus status)
    {
        // Example: A1 Prepared, B1 Equipped, A2 Owned; equipping A2 with part "_A_" turns A1 Owned
        // (above Owned, has "_A_") and B1 Prepared (Equipped while Equipped is asked), and A2 is
        // left alone in the loop.
        foreach (string n in names)
        {
            EquipmentStatus s = GetEquipStatus(n);
            if (s > EquipmentStatus.Owned && n.Contains(part))
                m_equipStatus[n] = EquipmentStatus.Owned;
            else if (s == EquipmentStatus.Equipped && status == EquipmentStatus.Equipped)
                m_equipStatus[n] = EquipmentStatus.Prepared;
        }
        // The named item is set last, so any change the loop made to it is overwritten; it need
        // not already be in the map.
        m_equipStatus[name] = status;
        Save();
    }
    #endregion

    #region Skill
    // Skills are kept as DataCache's prefab indices.
    public List<short> GetEquippedSkill(Global.CharIndex type)
    {
        // enemies have no equipped skills (Actor.LoadSkills runs for every actor)
        return (uint)type < m_equippedSkill.Length ? m_equippedSkill[(int)type] : null;
    }

    public int GetEquippedSkillCount(Global.CharIndex type)
    {
        // Unlike GetEquippedSkill this indexes directly, so a type past the characters throws.
        return m_equippedSkill[(int)type].Count;
    }

    public bool IsEquippedSkill(Global.CharIndex type, string name)
    {
        // Compares DataCache prefab indices, so two names with the same index count as the same
        // skill.
        return m_equippedSkill[(int)type].Contains(DataCache.GetPerfabIndexFromStr(name));
    }

    public bool AddEquippedSkill(Global.CharIndex type, string name)
    {
        List<short> list = m_equippedSkill[(int)type];
        // Refuses a full list or a skill already equipped, and saves only when something was
        // added.
        if (list.Count >= Global.MAX_EQUIPPED_SKILL || IsEquippedSkill(type, name))
            return false;
        list.Add(DataCache.GetPerfabIndexFromStr(name));
        Save();
        return true;
    }

    public void SetEquippedSkill(Global.CharIndex type, int index, string name)
    {
        // The index must already exist, or the list indexer throws; no duplicate check is made
        // here, unlike AddEquippedSkill.
        m_equippedSkill[(int)type][index] = DataCache.GetPerfabIndexFromStr(name);
        Save();
    }

    public void DelEquippedSkill(Global.CharIndex type, int index)
    {
        // Indices at or past Count are ignored, but the profile is still saved.
        if (index < m_equippedSkill[(int)type].Count)
            m_equippedSkill[(int)type].RemoveAt(index);
        Save();
    }

    public void DelEquippedSkill(Global.CharIndex type, string name)
    {
        // Removes the first matching entry; when the skill is absent nothing changes.
        m_equippedSkill[(int)type].Remove(DataCache.GetPerfabIndexFromStr(name));
        Save();
    }

    public int GetSkillLevel(int skillType, int charIndex)
    {
        // The arguments give the skill type first, but the table is indexed character first.
        return m_skillLevel[charIndex, skillType];
    }

    public void SkillLevelUp(int skillType, int charIndex)
    {
        m_skillLevel[charIndex, skillType]++;
        Save();
    }

    // Skill types unlocked since the last visit to the shop (shown as new).
    public void AddNewSkill(Global.CharIndex type, short skillType)
    {
        // AddNew keeps the list free of duplicates; entries stay until ClearNewSkill.
        AddNew(m_newSkill[(int)type], skillType);
    }

    public List<short> GetNewSkill(Global.CharIndex type)
    {
        return m_newSkill[(int)type];
    }

    public void ClearNewSkill(Global.CharIndex type)
    {
        m_newSkill[(int)type].Clear();
        Save();
    }

    private void AddNew(List<short> list, short value)
    {
        // Adds only absent values, but saves either way.
        if (!list.Contains(value))
            list.Add(value);
        Save();
    }
    #endregion

    #region Facilities
    public int GetFacilitiesLevel(int facType, int charIndex)
    {
        // As with skills, the facility type comes first in the arguments and second in the table.
        return m_facilitiesLevel[charIndex, facType];
    }

    public void FacilitiesUpLevel(int facType, int charIndex)
    {
        m_facilitiesLevel[charIndex, facType]++;
        Save();
    }

    // The facility type at each of the three positions, -1 for none.
    public int GetFacilitiesPosType(int pos, int charIndex)
    {
        return m_facilitiesPos[charIndex, pos];
    }

    public void SetFacilitiesPosType(int pos, int facType, int charIndex)
    {
        m_facilitiesPos[charIndex, pos] = facType;
        Save();
    }

    // Into the first free position.
    public void AddFacilitiesPosType(int facType, int charIndex)
    {
        // A type already placed is not placed twice; for positions [2, -1, -1], adding 5 gives [2,
        // 5, -1], and with all three taken nothing is added or saved.
        if (IsFacilitiesEquip(facType, charIndex))
            return;
        for (int i = 0; i < FACILITIES_POS_NUM; ++i)
        {
            if (m_facilitiesPos[charIndex, i] == -1)
            {
                SetFacilitiesPosType(i, facType, charIndex);
                return;
            }
        }
    }

    public bool IsFacilitiesEquip(int facType, int charIndex)
    {
        for (int i = 0; i < FACILITIES_POS_NUM; ++i)
        {
            // A facType of -1 matches any empty position.
            if (m_facilitiesPos[charIndex, i] == facType)
                return true;
        }
        return false;
    }

    public void AddNewFacilities(Global.CharIndex type, short facType)
    {
        AddNew(m_newFacilities[(int)type], facType);
    }

    public List<short> GetNewFacilities(Global.CharIndex type)
    {
        return m_newFacilities[(int)type];
    }

    public void ClearNewFacilities(Global.CharIndex type)
    {
        m_newFacilities[(int)type].Clear();
        Save();
    }
    #endregion

    #region Others
    // Items are never upgraded: there is no item level to load.
    public void LoadItemLevel(int index)
    {
    }

    public void SetTutorialStatus(int index, bool value)
    {
        // Index bounds come from the flag arrays' sizes set in Init.
        m_tutorialStatus[index] = value;
        Save();
    }

    public void SetShopGuideStatus(int index, bool value)
    {
        m_shopGuideStatus[index] = value;
        Save();
    }

    public void SetAchievementStatus(int index, bool value)
    {
        m_achievementStatus[index] = value;
        Save();
    }

    public void SetAchievementSendStatus(int index, bool value)
    {
        m_achievementSendStatus[index] = value;
        Save();
    }

    public int GetCombos()
    {
        return m_combos;
    }

    public void SetCombos(int combos)
    {
        m_combos = combos;
        Save();
    }

    public void AddEnemyKillNum(Global.CharIndex charType, Global.CharIndex enemyType, int num)
    {
        // Only the running total is kept; the character and enemy types do not change what is
        // stored.
        m_totalKilledNum += num;
        Save();
    }

    public int GetBonusWalnutriumLevel()
    {
        return m_bonusWalnutriumLevel;
    }

    public void SetBonusWalnutriumLevel(int level)
    {
        m_bonusWalnutriumLevel = level;
        Save();
    }

    public void SetRateStatus()
    {
        // One-way here: within this class only Init sets it back to false.
        m_rateStatus = true;
        Save();
    }

    public void SetEndStatus()
    {
        m_endStatus = true;
        Save();
    }
    #endregion
}
