/*
 * Loads tab-separated game data tables from text resources into static arrays once, then answers
 * lookups from them through static getters. Awake reads each table whose array is still null, so
 * later DataTables instances skip the work, and the component survives scene changes. Every reader
 * drops the first two lines of a file as headers, splits rows on tabs, and maps columns by fixed
 * position into a plain data class. Most getters scan for the first row whose type and level
 * match, while the text and buffer getters index by array position. Getters return null or an
 * empty string when a table is not loaded or nothing matches.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Globalization;

public class DataTables : MonoBehaviour
{
    //Global Table----------------------------------------------
    static CharacterData[] CharacterTable = null;
    /// <summary>
    /// Like the other table arrays, this is static, so it outlives any DataTables instance and is
    /// shared by every caller of the static getters; null means the table has not been loaded.
    /// </summary>
    static WeaponData[] WeaponTable = null;
    static DirectorData[] TextTable = null;
    static DirectorData[] OtherTextTable = null;
    static SkillData[] SkillTable = null;
    static BufferData[] BufferTable = null;
    static ItemData[] ItemTable = null;
    static WaveData[] WaveTable = null;
    static FacilitiesData[] FacilitiesTable = null;

    //TableDataPath--------------------------------------------
    private string CharacterTablePath = "Txt/CharacterDatabase";
    /// <summary>
    /// Paths passed to Resources.Load are relative to a Resources folder and leave out the file
    /// extension.
    /// </summary>
    private string WeaponTablePath = "Txt/WeaponDatabase";
    private string TextTablePath = "Txt/TextDatabase";
    /// <summary>
    /// Opened with FileStream rather than Resources.Load, so this path resolves against the
    /// process's current working directory, not a Resources folder.
    /// </summary>
    private string OtherTextTablePath = "Txt/OtherDatabase";
    private string SkillTablePath = "Txt/SkillDatabase";
    /// <summary>
    /// Also opened with FileStream, so the same working-directory resolution applies as for the
    /// other-text path.
    /// </summary>
    private string BufferTablePath = "Txt/BuffDatabase";        
    private string ItemTablePath = "Txt/ItemDatabase";
    private string WaveTablePath = "Txt/WaveData";
    private string FacilitiesTablePath = "Txt/FacilitiesData";
    static int IndexOffSet = 2;
    //Scene----------------------------------------------------
    private void Awake()
    {
        //Read Table
        if(CharacterTable == null)
        {
            // Each table is read only while its static array is still null, so only the first
            // DataTables to wake loads it. A table whose resource is missing stays null and is
            // tried again by the next instance's Awake.
            ReadCharacterTable();
        }

        if(WeaponTable == null)
        {
            ReadEquipmentTable();            
        }

        if(ItemTable == null)
        {
            ReadItemTable();
        }

        if (WaveTable == null)
        {
            ReadWaveTable();
        }

        if (SkillTable == null)
        {
            ReadSkillTable();
        }

        if (FacilitiesTable == null)
        {
            ReadFacilitiesTable();
        }

        if (TextTable == null)
        {
            ReadTextTable();
        }

        // Keeps this object alive across scene loads; the tables are static and persist regardless
        // of this object.
        DontDestroyOnLoad(gameObject);
    }

    //Character-------------------------------------------
    private void ReadCharacterTable()
    {
        try
        {
            // Resources.Load returns null when nothing is at the path, and the as cast gives null
            // for a non-text asset; in either case the check below skips parsing and
            // CharacterTable stays null.
            TextAsset asset = Resources.Load(CharacterTablePath) as TextAsset;
            if (asset)
            {
                // Trailing CR and LF are trimmed first so that a final line break does not produce
                // an empty last row, which would fail int.Parse. Splitting only on LF leaves a CR
                // at the end of each line of a CRLF file, and that CR is stripped per row below.
                string[] lines = asset.text.TrimEnd('\r', '\n').Split('\n');
                if (lines == null)
                {
                    throw new Exception();
                }
                // A file of exactly two lines gives count 0 and an empty table. A file with fewer
                // lines gives a negative count, the array allocation throws, and the catch logs
                // the error.
                int count = lines.Length - IndexOffSet;
                CharacterTable = new CharacterData[count];
                for (int line = 0; line < count; line++)
                {
                    //解决win.xp 上会多一个\r的情况
                    lines[line + IndexOffSet] = lines[line + IndexOffSet].Replace("\r", string.Empty);
                    CharacterTable[line] = new CharacterData();
                    string[] fields = lines[line + IndexOffSet].Split('\t');

                    // Columns by position: ID, character type, level, unlock wave, HP, cost. Extra
                    // columns are ignored, and a missing column throws IndexOutOfRangeException.
                    CharacterTable[line].m_ID = int.Parse(fields[0]);
                    CharacterTable[line].m_characterType = int.Parse(fields[1]);
                    CharacterTable[line].m_level = int.Parse(fields[2]);
                    CharacterTable[line].m_unlockWaveLevel = int.Parse(fields[3]);
                    // InvariantCulture makes '.' the decimal separator whatever the device locale
                    // is.
                    CharacterTable[line].m_hp = float.Parse(fields[4], CultureInfo.InvariantCulture);
                    CharacterTable[line].m_cost = int.Parse(fields[5]);                    
                }
            }
        }
        catch (Exception e)
        {
            // Any parse error ends the read here. Rows parsed before the failure stay in
            // CharacterTable and later slots stay null, and because the array is no longer null,
            // Awake will not read this table again.
            Debug.LogError(e);
        }

    }
    /// <summary>
    /// Linear scan that returns the first row whose character type (the enum's integer value) and
    /// level both match, so duplicate rows after it are never reached. Returns null when the table
    /// is not loaded or no row matches.
    /// </summary>
    public static CharacterData GetCharacterData(Global.CharIndex type, int level)
    {
        if (CharacterTable != null)
        {
            int index = (int)type;
            for(int i=0;i<CharacterTable.Length;i++)
            {
                if (CharacterTable[i].m_characterType == index && CharacterTable[i].m_level == level)
                    return CharacterTable[i];
            }               
        }
        return null;
    }

    //Wave--------------------------------------------
    private void ReadWaveTable()
    {
        try
        {
            TextAsset asset = Resources.Load(WaveTablePath) as TextAsset;
            if (asset)
            {
                string[] lines = asset.text.TrimEnd('\r', '\n').Split('\n');
                if (lines == null)
                {
                    throw new Exception();
                }
                int count = lines.Length - IndexOffSet;
                WaveTable = new WaveData[count];
                for (int line = 0; line < count; line++)
                {
                    //解决win.xp 上会多一个\r的情况
                    lines[line + IndexOffSet] = lines[line + IndexOffSet].Replace("\r", string.Empty);
                    WaveTable[line] = new WaveData();
                    string[] fields = lines[line + IndexOffSet].Split('\t');

                    // Wave columns by position: ID, level, money gained.
                    WaveTable[line].m_ID = int.Parse(fields[0]);
                    WaveTable[line].m_Level = int.Parse(fields[1]);
                    WaveTable[line].m_GainMoney = int.Parse(fields[2]);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

    }
    /// <summary>
    /// Matches on level alone; the first row with that level is returned.
    /// </summary>
    public static WaveData GetWaveData(int level)
    {
        if (WaveTable != null)
        {
            for (int i = 0; i < WaveTable.Length; i++)
            {
                if (WaveTable[i].m_Level == level)
                    return WaveTable[i];
            }
        }
        return null;
    }

    //Weapon------------------------------------------    
    private void ReadEquipmentTable()
    {
        try
        {
            TextAsset asset = Resources.Load(WeaponTablePath) as TextAsset;
            if (asset)
            {
                string[] lines = asset.text.TrimEnd('\r', '\n').Split('\n');
                if (lines == null)
                {
                    throw new Exception();
                }
                int count = lines.Length - IndexOffSet;
                WeaponTable = new WeaponData[count];
                for (int line = 0; line < count; line++)
                {
                    //解决win.xp 上会多一个\r的情况
                    lines[line + IndexOffSet] = lines[line + IndexOffSet].Replace("\r", string.Empty);
                    WeaponTable[line] = new WeaponData();
                    string[] fields = lines[line + IndexOffSet].Split('\t');

                    // Columns in order: ID, character type, weapon type, level, unlock wave, cost,
                    // icon text kept as read, attack power, attack interval.
                    WeaponTable[line].m_ID = int.Parse(fields[0]);
                    WeaponTable[line].m_characterType = int.Parse(fields[1]);
                    WeaponTable[line].m_weaponType = int.Parse(fields[2]);
                    WeaponTable[line].m_level = int.Parse(fields[3]);
                    WeaponTable[line].m_unlockWaveLevel = int.Parse(fields[4]);
                    WeaponTable[line].m_cost = int.Parse(fields[5]);
                    WeaponTable[line].m_icon = fields[6];
                    WeaponTable[line].m_atkPow = float.Parse(fields[7], CultureInfo.InvariantCulture);
                    WeaponTable[line].m_atkInterval = float.Parse(fields[8], CultureInfo.InvariantCulture);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

    }
    /// <summary>
    /// All three keys must match; type and weaponType are compared as their enum integer values.
    /// </summary>
    public static WeaponData GetWeaponData(Global.CharIndex type, Global.WeaponType weaponType, int level)
    {
        if (WeaponTable != null)
        {
            int index = (int)type;
            int weaponIndex = (int)weaponType;
            for (int i = 0; i < WeaponTable.Length; i++)
            {
                if (WeaponTable[i].m_characterType == index && WeaponTable[i].m_level == level && WeaponTable[i].m_weaponType == weaponIndex)
                    return WeaponTable[i];
            }
        }
        return null;
    }

    private void ReadTextTable()
    {
        //read txt
        try
        {
            TextAsset asset = Resources.Load(TextTablePath) as TextAsset;
            if (asset)
            {
                string[] lines = asset.text.TrimEnd('\r', '\n').Split('\n');
                if (lines == null)
                {
                    throw new Exception();
                }
                int count = lines.Length - IndexOffSet;
                TextTable = new DirectorData[count];
                for (int line = 0; line < count; line++)
                {
                    //解决win.xp 上会多一个\r的情况
                    lines[line + IndexOffSet] = lines[line + IndexOffSet].Replace("\r", string.Empty);
                    TextTable[line] = new DirectorData();
                    string[] fields = lines[line + IndexOffSet].Split('\t');

                    // GetTextDataByID indexes by array position, not by m_ID, so the row order in
                    // the file defines the text IDs that callers use.
                    TextTable[line].m_ID = int.Parse(fields[0]);
                    TextTable[line].m_English = fields[1];
                    TextTable[line].m_Chiness = fields[2];
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
    public static string GetTextDataByID(int Id,TextDataEnum type)
    {

        if (TextTable != null && Id >= 0 && Id < TextTable.Length)
        {
            if (type == TextDataEnum.CHINESE)
            {
                return TextTable[Id].m_Chiness;
            }
            else
            {
                return TextTable[Id].m_English;
            }
        }
        
        return string.Empty;
    }

    private void ReadOtherTextTable()
    {
        //read Others
        try
        {
            // FileStream throws when the file is absent; the empty catch absorbs it and
            // OtherTextTable stays null.
            using (FileStream f = new FileStream(OtherTextTablePath, FileMode.Open, FileAccess.Read))
            {
                using (StreamReader sr = new StreamReader(f))
                {
                    string lineSource;
                    ArrayList arraList = new ArrayList();
                    int currentLine = 0;
                    while ((lineSource = sr.ReadLine()) != null)
                    {
                        if (currentLine > 1)
                        {
                            arraList.Add(lineSource);
                        }
                        currentLine += 1;
                    }

                    string[] lines = arraList.ToArray(typeof(string)) as string[];
                    if (lines == null)
                    {
                        throw new Exception();
                    }

                    int count = lines.Length;
                    OtherTextTable = new DirectorData[count];
                    for (int line = 0; line < count; line++)
                    {
                        OtherTextTable[line] = new DirectorData();
                        string[] fields = lines[line].Split('\t');

                        // Columns are ID, English text and Chinese text, the same layout as the
                        // main text table.
                        OtherTextTable[line].m_ID = int.Parse(fields[0]);
                        OtherTextTable[line].m_English = fields[1];
                        OtherTextTable[line].m_Chiness = fields[2];
                    }
                }
            }
        }
        catch (Exception e)
        {
        }
    }
    /// <summary>
    /// Indexes by array position like GetTextDataByID, but picks the language from
    /// Application.systemLanguage, and returns null rather than string.Empty when the Id is out of
    /// range or the table is unloaded.
    /// </summary>
    public static string GetOtherTextTableByID(int Id)
    {

        if (OtherTextTable != null && Id >= 0 && Id < OtherTextTable.Length)
        {
            if (Application.systemLanguage == SystemLanguage.Chinese)
                return OtherTextTable[Id].m_Chiness;
            return OtherTextTable[Id].m_English;
        }
        else
        {
            return null;
        }
    }

    //Skill
    private void ReadSkillTable()
    {
        try
        {
            TextAsset asset = Resources.Load(SkillTablePath) as TextAsset;
            if (asset)
            {
                string[] lines = asset.text.TrimEnd('\r', '\n').Split('\n');
                if (lines == null)
                {
                    throw new Exception();
                }
                int count = lines.Length - IndexOffSet;
                SkillTable = new SkillData[count];
                for (int line = 0; line < count; line++)
                {
                    //解决win.xp 上会多一个\r的情况
                    lines[line + IndexOffSet] = lines[line + IndexOffSet].Replace("\r", string.Empty);
                    SkillTable[line] = new SkillData();
                    string[] fields = lines[line + IndexOffSet].Split('\t');

                    // Fourteen columns by position, from ID to skill cooldown. Duration, attack
                    // interval, radius, slow time and cooldown are floats, and the rest are
                    // integers.
                    SkillTable[line].m_id = int.Parse(fields[0]);
                    SkillTable[line].m_type = int.Parse(fields[1]);
                    SkillTable[line].m_level = int.Parse(fields[2]);
                    SkillTable[line].m_unlock_level = int.Parse(fields[3]);
                    SkillTable[line].m_upgrade_cost = int.Parse(fields[4]);
                    SkillTable[line].m_duration = float.Parse(fields[5], CultureInfo.InvariantCulture);
                    SkillTable[line].m_energy_orb_number = int.Parse(fields[6]);
                    SkillTable[line].m_valkyrie_number = int.Parse(fields[7]);                    
                    SkillTable[line].m_attack_power = int.Parse(fields[8]);
                    SkillTable[line].m_attack_interval = float.Parse(fields[9], CultureInfo.InvariantCulture);
                    SkillTable[line].m_radius = float.Parse(fields[10], CultureInfo.InvariantCulture);
                    SkillTable[line].m_slowTime = float.Parse(fields[11], CultureInfo.InvariantCulture);
                    SkillTable[line].m_shieldHp = int.Parse(fields[12]);
                    SkillTable[line].m_skillCd = float.Parse(fields[13], CultureInfo.InvariantCulture);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
    /// <summary>
    /// Matches on the raw skill type and level; the first match is returned, otherwise null.
    /// </summary>
    public static SkillData GetSkillData(int type, int level)
    {
        if (SkillTable != null)
        {
            for (int i = 0; i < SkillTable.Length; i++)
            {
                if (SkillTable[i].m_type == type && SkillTable[i].m_level == level)
                    return SkillTable[i];
            }
        }
        return null;
    }

    //設施
    private void ReadFacilitiesTable()
    {
        try
        {
            TextAsset asset = Resources.Load(FacilitiesTablePath) as TextAsset;
            if (asset)
            {
                string[] lines = asset.text.TrimEnd('\r', '\n').Split('\n');
                if (lines == null)
                {
                    throw new Exception();
                }
                int count = lines.Length - IndexOffSet;
                FacilitiesTable = new FacilitiesData[count];
                for (int line = 0; line < count; line++)
                {
                    //解决win.xp 上会多一个\r的情况
                    lines[line + IndexOffSet] = lines[line + IndexOffSet].Replace("\r", string.Empty);
                    FacilitiesTable[line] = new FacilitiesData();
                    string[] fields = lines[line + IndexOffSet].Split('\t');

                    // Ten columns by position; only radius and attack interval are floats.
                    FacilitiesTable[line].m_id = int.Parse(fields[0]);
                    FacilitiesTable[line].m_type = int.Parse(fields[1]);
                    FacilitiesTable[line].m_level = int.Parse(fields[2]);
                    FacilitiesTable[line].m_unlockLevel = int.Parse(fields[3]);
                    FacilitiesTable[line].m_upgradeCost = int.Parse(fields[4]);
                    FacilitiesTable[line].m_hp = int.Parse(fields[5]);
                    FacilitiesTable[line].m_radius = float.Parse(fields[6], CultureInfo.InvariantCulture);
                    FacilitiesTable[line].m_attackPow = int.Parse(fields[7]);
                    FacilitiesTable[line].m_attackInterval = float.Parse(fields[8], CultureInfo.InvariantCulture);
                    FacilitiesTable[line].m_attackNum = int.Parse(fields[9]);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
    /// <summary>
    /// First row matching both type and level, or null.
    /// </summary>
    public static FacilitiesData GetFacilitiesData(int type, int level)
    {
        if (FacilitiesTable != null)
        {
            for (int i = 0; i < FacilitiesTable.Length; i++)
            {
                if (FacilitiesTable[i].m_type == type && FacilitiesTable[i].m_level == level)
                    return FacilitiesTable[i];
            }
        }
        return null;
    }
    private void ReadBufferTable()
    {
        //read txt
        try
        {
            // Read the same way as the other-text table: the file is opened from the working
            // directory, the first two lines are skipped, and any failure is absorbed, leaving
            // BufferTable null.
            using (FileStream f = new FileStream(BufferTablePath, FileMode.Open, FileAccess.Read))
            {
                using (StreamReader sr = new StreamReader(f))
                {
                    string lineSource;
                    ArrayList arraList = new ArrayList();
                    int currentLine = 0;
                    while ((lineSource = sr.ReadLine()) != null)
                    {
                        if (currentLine > 1)
                        {
                            arraList.Add(lineSource);
                        }
                        currentLine += 1;
                    }

                    string[] lines = arraList.ToArray(typeof(string)) as string[];
                    if (lines == null)
                    {
                        throw new Exception();
                    }

                    int count = lines.Length;
                    BufferTable = new BufferData[count];
                    for (int line = 0; line < count; line++)
                    {
                        BufferTable[line] = new BufferData();
                        string[] fields = lines[line].Split('\t');

                        BufferTable[line].m_ID = int.Parse(fields[0]);
                        BufferTable[line].m_nameID = int.Parse(fields[1]);
                        BufferTable[line].m_Type = int.Parse(fields[2]);
                        BufferTable[line].m_perfab = int.Parse(fields[3]);
                        // These three float.Parse calls take no culture argument, so they use the
                        // current culture's decimal separator, unlike the InvariantCulture calls
                        // elsewhere.
                        BufferTable[line].m_param1 = float.Parse(fields[4]);
                        BufferTable[line].m_param2 = float.Parse(fields[5]);
                        BufferTable[line].m_param3 = float.Parse(fields[6]);
                    }
                }
            }
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Indexes by array position, so Id is the row's position after the header lines, which need
    /// not equal its m_ID.
    /// </summary>
    public static BufferData GetBufferTableByID(int Id)
    {
        if (BufferTable != null && Id >= 0 && Id < BufferTable.Length)
        {
            return BufferTable[Id];
        }
        else
        {
            return null;
        }
    }

    // Item ---------------------------------------
    private void ReadItemTable()
    {
        try
        {
            TextAsset asset = Resources.Load(ItemTablePath) as TextAsset;
            if (asset)
            {
                string[] lines = asset.text.TrimEnd('\r', '\n').Split('\n');
                if (lines == null)
                {
                    throw new Exception();
                }
                int count = lines.Length - IndexOffSet;
                ItemTable = new ItemData[count];
                for (int line = 0; line < count; line++)
                {
                    //解决win.xp 上会多一个\r的情况
                    lines[line + IndexOffSet] = lines[line + IndexOffSet].Replace("\r", string.Empty);
                    ItemTable[line] = new ItemData();
                    string[] fields = lines[line + IndexOffSet].Split('\t');

                    // Columns are not assigned in file order. Column 5 is recovery, 6 duration, 7
                    // shield HP and 8 radius, then 9 to 12 are attack power, slow time, attack
                    // interval and skill cooldown. A row needs 13 columns.
                    ItemTable[line].m_ID = int.Parse(fields[0]);
                    ItemTable[line].m_Type = int.Parse(fields[1]);
                    ItemTable[line].m_Level = int.Parse(fields[2]);
                    ItemTable[line].m_UnLockWaveLevel = int.Parse(fields[3]);
                    ItemTable[line].m_UpgradeMoney = int.Parse(fields[4]);
                    ItemTable[line].m_Duration = float.Parse(fields[6], CultureInfo.InvariantCulture);
                    ItemTable[line].m_Radius = float.Parse(fields[8], CultureInfo.InvariantCulture);
                    ItemTable[line].m_Recovery = int.Parse(fields[5]);
                    ItemTable[line].m_shieldHp = float.Parse(fields[7], CultureInfo.InvariantCulture);
                    ItemTable[line].m_attackPower = int.Parse(fields[9]);
                    ItemTable[line].m_slowTime = float.Parse(fields[10], CultureInfo.InvariantCulture);
                    ItemTable[line].m_attackInterval = float.Parse(fields[11], CultureInfo.InvariantCulture);
                    ItemTable[line].m_skillCd = float.Parse(fields[12], CultureInfo.InvariantCulture);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

    }
    /// <summary>
    /// First row matching both item type and level, or null.
    /// </summary>
    public static ItemData GetItemData(int itemType, int itemLevel)
    {
        if (ItemTable != null)
        {
            for (int i = 0; i < ItemTable.Length; i++)
            {
                if (ItemTable[i].m_Type == itemType && ItemTable[i].m_Level == itemLevel)
                    return ItemTable[i];
            }
        }
        return null;
    }
}

/// <summary>
/// One character row; GetCharacterData finds it by m_characterType and m_level.
/// </summary>
public class CharacterData
{
    public  int m_ID;
    public  int m_characterType;
    public  int m_level;
    public  int m_unlockWaveLevel;
    public  float m_hp;
    public  int m_cost;    
}

/// <summary>
/// One skill row; GetSkillData matches on m_type and m_level.
/// </summary>
public class SkillData
{
    public int m_id;
    public int m_type;
    public int m_level;
    public int m_unlock_level;
    public int m_upgrade_cost;

    public float m_duration;
    public int m_energy_orb_number;
    public int m_valkyrie_number;
    public int m_attack_power;
    public float m_attack_interval;
    public float m_radius;
    public float m_slowTime;
    public int m_shieldHp;
    public float m_skillCd;    
}

/// <summary>
/// One buff row, filled in file column order.
/// </summary>
public class BufferData
{
    public int m_ID;
    public int m_nameID;
    public int m_Type;
    public int m_perfab;
    public float m_param1;
    public float m_param2;
    public float m_param3;
}

/// <summary>
/// One item row. Its fields are declared in a different order from the file's columns, as
/// ReadItemTable shows.
/// </summary>
public class ItemData
{
    public int m_ID;
    public int m_Type;
    public int m_Level;
    public int m_UnLockWaveLevel;
    public int m_UpgradeMoney;
    public int m_Recovery;
    public float m_Duration;    //Second
    public float m_shieldHp;
    public float m_Radius;      //附加效果對應範圍(角色範圍大小 Ex冰凍,爆炸)
    public int m_attackPower;
    public float m_slowTime;
    public float m_attackInterval;
    public float m_skillCd;
}

/// <summary>
/// One wave row; GetWaveData matches on m_Level.
/// </summary>
public class WaveData
{
    public int m_ID;
    public int m_Level;
    public int m_GainMoney;
}

/// <summary>
/// One facility row; GetFacilitiesData matches on m_type and m_level.
/// </summary>
public class FacilitiesData
{
    public int m_id;
    public int m_type;
    public int m_level;
    public int m_unlockLevel;
    public int m_upgradeCost;
    public int m_hp;
    public float m_radius;    
    public int m_attackPow;
    public float m_attackInterval;
    public int m_attackNum;
}

/// <summary>
/// A localized text row holding English and Chinese strings, used by both the text table and the
/// other-text table.
/// </summary>
public class DirectorData
{
    public int m_ID;
    public string m_English;
    public string m_Chiness;
}

/// <summary>
/// m_icon keeps the raw text of column 6 as it was read.
/// </summary>
public class WeaponData
{
    public int m_ID;
    public int m_characterType;
    public int m_weaponType;
    public int m_level;
    public string m_icon;
    public int m_unlockWaveLevel;
    public float m_atkPow;
    public float m_atkInterval;
    public int m_cost;      
}
