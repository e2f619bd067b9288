/*
 * Holds shared game constants (tags, layer names, animation names, scene names, level caps) and
 * static helpers used across scenes: rectangle and line geometry, HP/MP bar placement over
 * objects, child lookup under mesh wrappers, target checks, and scene and wave loading. Awake, on
 * the scene's Global component, caches the background's height in BackGroundY. Scene changes go
 * through LoadScene, which stores the target name in UILoading.LOAD_SCENE, clears static
 * singletons, then opens the loading scene. Wave mission and spawner prefabs are loaded from
 * Resources by wave number and then linked by InitMissionManger. ProcessMissionFinished reports
 * results and ends by saving play time.
 */
using UnityEngine;

public class Global : MonoBehaviour {
    /// <summary>
    /// Player characters use values 0 to 3 and enemy kinds follow; CharNum and AllCharNum share
    /// values with Domo and Microbot and mark those boundaries (4 and 20). NONE is -1, so it cannot
    /// be used as an array index.
    /// </summary>
    public enum CharIndex {
        NONE = -1,
        Warrior = 0,
        Gunner = 1,
        Medic = 2,
        Explode = 3,
        CharNum = 4,
        Domo = 4,
        Domo_Poison = 5,
        Alien_Cannon = 6,
        Alien_Gun = 7,
        LaserLauncher = 8,
        Buff_Attack = 9,
        Buff_Defence = 10,
        Buff_Heal = 11,
        Buff_Seal = 12,
        Giant_Slam = 13,
        BlackHoleLauncher = 14,
        LaserLauncherBoss = 15,
        BadRobot = 16,
        Plant_Paralysis = 17,
        RocketLauncherBoss = 18,
        Giant_Spin = 19,
        AllCharNum = 20,
        Microbot = 20,
        Dummy = 21,
    }

    /// <summary>
    /// WeaponTypeNum equals the number of weapon slots listed before it (2).
    /// </summary>
    public enum WeaponType {
        Weapon_1 = 0,
        Weapon_2 = 1,
        WeaponTypeNum = 2,
    }

    public enum CampaignID { Gun_Defense = 1, Explode_Defense = 3 }

    /// <summary>
    /// Wrapper child names that GetTransform tries when a direct lookup fails.
    /// </summary>
    public static string MESH_CHILD_NAME = "child";
    public static string MESH_CHILD_TORSO_NAME = "childTorso";
    public static int EnemyNum = 16;
    /// <summary>
    /// Indexed by a character's CharIndex value in ProcessMissionFinished to label analytics
    /// events; it has six entries, so only indices 0 to 5 are in range.
    /// </summary>
    public static string[] CharString = new string[6] { "warrior", "girl", "doctor", "explode", "warrior1", "warrior2" };

    public static string CHARACTER_TAG = "Player";
    public static string ENEMY_TAG = "Enemy";
    public static string BACKGROUND_TAG = "Background";
    public static string SPAWNER_TAG = "Spawner";
    public static string TRIGGER_TAG = "Trigger";
    public static string BASE_TAG = "Base";
    public static string GENERATOR_TAG = "Generator";
    public static string CAMERA_LIMIT_TAG = "CameraLimit";
    public static string WALL_TAG = "Walls";
    public static string FACILITIES_TAG = "Facilities";

    public static string Wall_Layer = "Walls";
    public static string Enemy_Layer = "Enemy";
    public static string Bg_Layer = "Background";
    public static string Ui_Layer = "UI";
    public static string Char_Layer = "Character";
    public static string FootPrint_Layer = "FootPoint";
    public static string CameraLimit_Layer = "CameraLimit";
    public static string Blocker_Layer = "Blocker";
    public static string EnemyMesh_Layer = "EnemyMesh";
    public static string Default_Layer = "Default";
    public static string UIBG_Layer = "UIBG";
    public static string UIFG_Layer = "UIFG";
    public static string UIShopGuide_Layer = "UIShopGuide";

    public static string[] DynamicAstarTag = {WALL_TAG, BASE_TAG, GENERATOR_TAG};

    public static string Animation_Attack = "attack";
    public static string Animation_Attack_Prepare = "attack_prepare";
    public static string Animation_Attack_End = "attack_end";
    public static string Animation_Idle = "idle";
    public static string Animation_Valkyrie = "Girl_Valkyrie";
    public static string Animation_Walk = "walk";
    public static string Animation_Die = "die";
    public static string Animation_Breath = "breath";
    public static string Animation_Release = "release";
    public static string Animation_Crouch = "crouch";

    public static string Animation_Blink = "TapToContinue";
    public static string Animation_Static = "Idle";

    public static float SphereCastRadius = 1.2f;

    /// <summary>
    /// World y of the background, overwritten in Awake when an object tagged Background exists.
    /// </summary>
    public static float BackGroundY = 0f;

    public static float ExploaderFixAttack = 2f;

    public static int MAX_LEVEL_DOUBLE = 100;
    public static int MAX_LEVEL = 50;
    public static int MAX_WEAPON_LEVEL = 25;
    public static int MAX_EQUIPPED_SKILL = 4;
    public static int EXPLODE_UNLOCK_LEVEL = 30;
    public static int MAX_ITEM_LEVEL = 20;
    public static int MAX_ITEM_EQUIP_NUM = 3;
    public static int MAX_ACHIEVEMENT_NUM = 50;
    public static int MAX_STAGE_NUM = 30;
    public static int MAX_MISSION_NUM_IN_A_STAGE = 10;
    public static string VERSION = "1.0.0";
    public static string DefalutSaveName = "DefalutSave";
    public static int MAX_ENEMY_NUM = 30;
    public static int SELECT_POINT_ARRAY_MAX_SIZE = 100;
    public static float DRAG_SELECT_POINT_DISTANCE = 0.3f;
    public static int ENERGY_ORB_MAX_NUM = 4;
    public static int MAX_SKILL_LEVEL = 10;
    public static int CARE_PARAM_NUM = 5;
    public static string LoadSceneName = "LoadingScene";
    public static string ShopSceneName = "Android_ShopScene";
    public static string CharacterSceneName = "Android_CharacterSelectScene";
    public static string WaveName = "Wave_1";
    public static string ResultSceneName = "ResultScene";
    public static string LevelSelectSceneName = "LevelSelectScene";
    public static string EmptySceneName = "EmptyScene";
    public static string FisrtWaveSceneName = "Wave_1";
    public static string WaveSceneName = "Wave_";

    public static string FlurryTestAndroidId = "FLURRY_TEST_ANDROID_ID";
    public static string FlurryLiveAndroidId = "FLURRY_LIVE_ANDROID_ID";
    public static string FlurryAndroidUseId = "FLURRY_LIVE_ANDROID_ID";

    /// <summary>
    /// Set by ProcessMissionFinished to the wave outcome; as a static field it keeps its value
    /// across scene loads until set again.
    /// </summary>
    public static bool isJustWin = false;

    /// <summary>
    /// Runs when this component loads; if no object carries the Background tag, BackGroundY keeps
    /// its previous value.
    /// </summary>
    void Awake()
    {
        GameObject bg = GameObject.FindGameObjectWithTag(BACKGROUND_TAG);
        if (bg)
        {
            BackGroundY = bg.transform.position.y;
        }
    }

    /// <summary>
    /// Builds the overlap of the two rectangles from the larger minimums and the smaller maximums,
    /// and reports no intersection if that overlap is empty on either axis. Edges that only touch
    /// still count: a spanning x 0–2 and b spanning x 2–5 give min_x 2 and max_x 2, which passes.
    /// </summary>
    public static bool IsIntersect(Rect a, Rect b)
    {
        float min_x = 0;
        float min_y = 0;
        float max_x = 0;
        float max_y = 0;

        if (a.xMin >= b.xMin)
        {
            min_x = a.xMin;
        }
        else
        {
            min_x = b.xMin;
        }

        if (a.yMin >= b.yMin)
        {
            min_y = a.yMin;
        }
        else
        {
            min_y = b.yMin;
        }

        if (a.xMax <= b.xMax)
        {
            max_x = a.xMax;
        }
        else
        {
            max_x = b.xMax;
        }

        if (a.yMax <= b.yMax)
        {
            max_y = a.yMax;
        }
        else
        {
            max_y = b.yMax;
        }

        if (min_x > max_x || min_y > max_y)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Rounds halves upward: 2.5 gives 3, -2.5 gives -2, -2.6 gives -3.
    /// </summary>
    public static float Round(float f)
    {
        return Mathf.Floor(f + 0.5f);
    }

    /// <summary>
    /// The shorter overloads forward to the full version, using Color.clear for no fixed colour and
    /// 0 for no offset.
    /// </summary>
    public static void DrawHpMp(GUITexture BottomTexture, GUITexture TopTexture, float current, float max, GameObject go, float ShowWScale, float ShowYScale, float ShowHBase, bool hasColorChange)
    {
        DrawHpMp(BottomTexture, TopTexture, current, max, go, ShowWScale, ShowYScale, ShowHBase, hasColorChange, Color.clear, 0);
    }

    public static void DrawHpMp(GUITexture BottomTexture, GUITexture TopTexture, float current, float max, GameObject go, float ShowWScale, float ShowYScale, float ShowHBase, Color color)
    {
        DrawHpMp(BottomTexture, TopTexture, current, max, go, ShowWScale, ShowYScale, ShowHBase, false, color, 0);
    }

    public static void DrawHpMp(GUITexture BottomTexture, GUITexture TopTexture, float current, float max, GameObject go, float ShowWScale, float ShowYScale, float ShowHBase, float offset)
    {
        DrawHpMp(BottomTexture, TopTexture, current, max, go, ShowWScale, ShowYScale, ShowHBase, false, Color.clear, offset);
    }

    /// <summary>
    /// Places two screen-space textures as a bar above go: BottomTexture is the frame and
    /// TopTexture the fill, whose width is scaled by current/max. Sizes are divided by the camera
    /// depth posInScreen.z, so the bar shrinks as the object moves away. Nothing happens without a
    /// main camera, and the bar is only placed when both textures exist.
    /// </summary>
    public static void DrawHpMp(GUITexture BottomTexture, GUITexture TopTexture, float current, float max, GameObject go, float ShowWScale, float ShowYScale, float ShowHBase, bool hasColorChange, Color color, float offset)
    {
        if (Camera.main)
        {
            if (BottomTexture)
            {
                // Zero scale at the origin lets pixelInset alone set each texture's screen
                // rectangle; the top texture sits at z 1 so it draws over the bottom one.
                BottomTexture.transform.position = new Vector3(0, 0, 0);
                BottomTexture.transform.localScale = Vector3.zero;
            }

            if (TopTexture)
            {
                TopTexture.transform.position = new Vector3(0, 0, 1);
                TopTexture.transform.localScale = Vector3.zero;
            }

            if (BottomTexture && TopTexture)
            {
                BottomTexture.enabled = true;
                TopTexture.enabled = true;

                // With current 30 and max 120, percent is 0.25 and the fill covers a quarter of
                // the frame width.
                float percent = current / max;
                Collider collider = go.collider;
                Bounds bound;
                if (collider)
                {
                    bound = collider.bounds;
                }
                else
                {
                    // Without a collider, a 1 x 0.8 x 1 box around the position is used as the
                    // object's size.
                    bound = new Bounds(go.transform.position, new Vector3(1, 0.8f, 1));
                }

                Vector3 pos = go.transform.position;

                Vector3 posInScreen = Camera.main.WorldToScreenPoint(pos);

                // Bounds 2 wide, ShowWScale 1 and depth 10 give a width of 3 * 1 * 2 / 10 = 0.6
                // pixels.
                float textWidth = 3 * ShowWScale * bound.size.x / posInScreen.z;
                float textHeight = 2 * ShowYScale * bound.size.y / posInScreen.z;
                float h = 3 * ShowHBase / posInScreen.z;
                // A positive offset lowers the bar by that many bar heights; zero or negative
                // values are ignored.
                if (offset > 0)
                {
                    textHeight -= offset * h;
                }

                // The frame is one pixel larger than the full fill on every side, which forms a
                // border; the fill shares the left edge and only its width shrinks.
                BottomTexture.pixelInset = new Rect(posInScreen.x - textWidth / 2 - 1, posInScreen.y + textHeight + h / 2 - 1, textWidth + 2, h + 2);
                TopTexture.pixelInset = new Rect(posInScreen.x - textWidth / 2, posInScreen.y + textHeight + h / 2, textWidth * percent, h);

                // Blends from red at 0 to green at 1; at percent 0.5 the colour is (0.5, 0.5, 0,
                // 1).
                if (hasColorChange)
                {
                    float r = Mathf.Lerp(Color.red.r, Color.green.r, percent);
                    float g = Mathf.Lerp(Color.red.g, Color.green.g, percent);
                    float b = Mathf.Lerp(Color.red.b, Color.green.b, percent);
                    float a = Mathf.Lerp(Color.red.a, Color.green.a, percent);
                    TopTexture.color = new Color(r, g, b, a);
                }

                // Set after the blend, so a given fixed colour overrides it.
                if (color != Color.clear)
                {
                    TopTexture.color = color;
                }
            }
        }
    }

    /// <summary>
    /// Tries path directly under t, then under the 'child' wrapper, then under 'childTorso',
    /// returning the first match or null if none exist.
    /// </summary>
    public static Transform GetTransform(Transform t, string path)
    {
        Transform trans = t.Find(path);
        if (trans == null)
        {
            trans = t.Find(MESH_CHILD_NAME + "/" + path);
        }
        if (trans == null)
        {
            trans = t.Find(MESH_CHILD_TORSO_NAME + "/" + path);
        }
        return trans;
    }

    /// <summary>
    /// For a capsule, takes its centre raised or lowered to pos's height and steps out by the
    /// radius toward pos, giving a point on the side wall; other colliders use the nearest point on
    /// their bounds, and no collider gives the object's position. Example: centre (0,0,0), radius
    /// 1, pos (3,5,4) gives (0.6,5,0.8). If pos lies on the axis, the zero direction leaves the
    /// result on the axis.
    /// </summary>
    public static Vector3 GetClosestPoint(Vector3 pos, GameObject target)
    {
        Vector3 enemyCenter;

        if (target.collider)
        {
            if (target.collider is CapsuleCollider)
            {
                Vector3 pointInCylinder;
                pointInCylinder = target.transform.position + ((CapsuleCollider)target.collider).center;
                pointInCylinder.y = pos.y;
                Vector3 dir = pos - pointInCylinder;
                dir = dir.normalized * ((CapsuleCollider)target.collider).radius;
                enemyCenter = pointInCylinder + dir;
            }
            else
            {
                enemyCenter = target.collider.ClosestPointOnBounds(pos);
            }
        }
        else
        {
            enemyCenter = target.transform.position;
        }

        return enemyCenter;
    }

    /// <summary>
    /// Needs an existing object with a collider; then the first component found decides: an Actor
    /// must be alive, not vanishing and not marked invalid, a StationaryActor must be alive, and a
    /// Robot with a collider or any Dummy passes. Anything else is not valid.
    /// </summary>
    public static bool IsValidObject(GameObject go)
    {
        if (go && go.collider)
        {
            Actor actor = go.GetComponent<Actor>();
            if (actor)
            {
                if (!actor.IsDead() && !actor.IsVanishing() && !actor.m_invalid)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                StationaryActor station = go.GetComponent<StationaryActor>();
                if (station)
                {
                    if (!station.IsDead())
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    Robot robot = go.GetComponent<Robot>();
                    if (robot && robot.collider)
                    {
                        return true;
                    }

                    Dummy dummy = go.GetComponent<Dummy>();

                    if (dummy)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Needs no collider and ignores the vanishing and invalid flags; a dead Actor still falls
    /// through to the StationaryActor check.
    /// </summary>
    public static bool IsLivingObject(GameObject go)
    {
        if (go)
        {
            Actor actor = go.GetComponent<Actor>();
            if (actor && !actor.IsDead())
            {
                return true;
            }
            else
            {
                StationaryActor station = go.GetComponent<StationaryActor>();
                if (station && !station.IsDead())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Intersects the infinite lines through p1–p2 and p3–p4 by their slopes; mask bit 1 marks the
    /// first line as not vertical and bit 2 the second. Parallel lines, two vertical lines
    /// included, return Vector2.zero, the same value a crossing at the origin gives. Example: p1
    /// (0,0), p2 (2,2), p3 (0,2), p4 (2,0) give k1 1, k2 -1, tx (0 - 0 - 0 + 2) / 2 = 1, ty 1.
    /// </summary>
    public static Vector2 GetPointIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
    {
        float k1 = 0, k2 = 0;
        int mask = 0;
        if (p1.x != p2.x)
        {
            k1 = (p2.y - p1.y) / (p2.x - p1.x);
            mask |= 0x1;
        }
        if (p3.x != p4.x)
        {
            k2 = (p4.y - p3.y) / (p4.x - p3.x);
            mask |= 0x2;
        }
        switch (mask)
        {
            case 0x00:
                if (p1.x == p3.x)
                {
                    return Vector2.zero;
                }
                else
                {
                    return Vector2.zero;
                }
            // Only the second line is vertical, so the first line is evaluated at x = p3.x.
            case 0x01:
                {
                    float tx = p3.x;
                    float ty = k1 * tx - k1 * p1.x + p1.y;
                    return new Vector2(tx, ty);
                }
            // Only the first line is vertical, so the second line is evaluated at x = p1.x.
            case 0x02:
                {
                    float tx = p1.x;
                    float ty = k2 * tx - k2 * p3.x + p3.y;
                    return new Vector2(tx, ty);
                }
            default:
                {
                    if (k1 == k2)
                    {
                        return Vector2.zero;
                    }
                    else
                    {
                        float tx = (k1 * p1.x - k2 * p3.x - p1.y + p3.y) / (k1 - k2);
                        float ty = k1 * tx - k1 * p1.x + p1.y;
                        return new Vector2(tx, ty);
                    }
                }
        }
    }

    /// <summary>
    /// Recurses depth first through the whole hierarchy; enumerating a Transform lists every direct
    /// child, inactive ones included.
    /// </summary>
    public static void SetLayerRecursively(GameObject obj, int newLayer)
    {
        obj.layer = newLayer;
        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }

    /// <summary>
    /// The target name is stored and static singletons are cleared before the loading scene is
    /// opened.
    /// </summary>
    public static void LoadScene(string sceneName)
    {
        UILoading.LOAD_SCENE = sceneName;

        DestroyStaticMemery();

        Application.LoadLevel(LoadSceneName);
    }

    /// <summary>
    /// A single subtraction of MAX_LEVEL (50) maps wave levels above 50 back, so level 53 loads
    /// 'Wave_3'.
    /// </summary>
    public static void LoadNextLevel()
    {
        int waveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
        if (waveLevel > MAX_LEVEL)
        {
            waveLevel -= MAX_LEVEL;
        }
        LoadScene(WaveSceneName + waveLevel);
    }

    /// <summary>
    /// Static fields outlive a scene, so the EZAnimator instance's OnDestroy is run directly and
    /// the EnemyPool.Active reference is dropped.
    /// </summary>
    public static void DestroyStaticMemery()
    {
        if (EZAnimator.instance)
        {
            EZAnimator.instance.OnDestroy();
        }

        if (EnemyPool.Active)
        {
            EnemyPool.Active = null;
        }
    }

    /// <summary>
    /// Swaps to the next wave's prefabs without a scene load: with stored wave 4 it destroys
    /// 'Mission4(Clone)' and 'Spawner4(Clone)', then instantiates the Mission5 and Spawner5 prefabs
    /// and links them. The stored wave level itself is not changed here, and nothing happens
    /// without current player info.
    /// </summary>
    public static void LoadNextMissionAndSpawner()
    {
        if (DataCache.CurrentPlayerInfo != null)
        {
            int currentWaveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
            int nextWaveLevel = currentWaveLevel + 1;
            //destory current mission and spawner
            GameObject mission = GameObject.Find("Mission" + currentWaveLevel + "(Clone)");
            Destroy(mission);
            GameObject spawner = GameObject.Find("Spawner" + currentWaveLevel + "(Clone)");
            Destroy(spawner);
            string nextMissionName = "Mission" + nextWaveLevel;
            string nextSpawnerName = "Spawner" + nextWaveLevel;

            mission = Resources.Load("WaveMissionMangerPrefab/" + nextMissionName) as GameObject;
            mission = Instantiate(mission) as GameObject;

            spawner = Resources.Load("WaveSpawnersPrefab/" + nextSpawnerName) as GameObject;
            spawner = Instantiate(spawner) as GameObject;

            InitMissionManger(mission, spawner);
            
        }
    }

    /// <summary>
    /// Same loading for the stored wave number, without removing any existing instances.
    /// </summary>
    public static void LoadNewMissionAndSpawner()
    {
        if (DataCache.CurrentPlayerInfo != null)
        {
            int waveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
            
            string missionName = "Mission" + waveLevel;
            string spawnerName = "Spawner" + waveLevel;

            GameObject mission = Resources.Load("WaveMissionMangerPrefab/" + missionName) as GameObject;

            mission = Instantiate(mission) as GameObject;

            GameObject spawner = Resources.Load("WaveSpawnersPrefab/" + spawnerName) as GameObject;
            spawner = Instantiate(spawner) as GameObject;

            InitMissionManger(mission, spawner);
        }
    }

    /// <summary>
    /// Fills MS_KillSpawner.m_spawners in the order of m_spawnersStr, looking each name up as a
    /// child path under Spawner. The MS_KillSpawner child and every named child must exist, because
    /// the lookups are used without null checks.
    /// </summary>
    public static void InitMissionManger(GameObject Mission, GameObject Spawner)
    {
        //generate the gameobject of the mission need
        Transform ks_go = Mission.transform.FindChild("MS_KillSpawner");
        MSKillSpawner ks = ks_go.GetComponent<MSKillSpawner>();
        ks.m_spawners = new GameObject[ks.m_spawnersStr.Length];
        for (int i = 0; i < ks.m_spawnersStr.Length; i++)
        {
            ks.m_spawners[i] = Spawner.transform.FindChild(ks.m_spawnersStr[i]).gameObject;
        }
    }

    public static bool IsLoginedGameCenter()
    {
        return GameCenterBinding.isPlayerAuthenticated();
    }

    public static bool IsNetworkReachable()
    {
        // Any reachability other than NotReachable counts as connected.
        return !(Application.internetReachability == NetworkReachability.NotReachable);
    }

    /// <summary>
    /// isJustWin is recorded before the LevelInfo check, so it is set even when no level is active.
    /// After that, combos are saved, achievements and leaderboards reported, analytics events keyed
    /// by 'Wave_' plus the wave number logged, and play time saved.
    /// </summary>
    public static void ProcessMissionFinished(bool isFinished)
    {
        isJustWin = isFinished;

        if (LevelInfo.Active == null)
        {

            return;
        }

        LevelInfo.SaveCombos();

        AchievementManager.ReportAllAchievements();
        LeaderboardManager.ReportAllLeaderboards();
        int waveLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
        FlurryManager.LogEventWithPara("SelectEnemy", string.Empty + LevelInfo.Active.m_selectEnemyTime, ("Wave_" + waveLevel));
        FlurryManager.LogEventWithPara("SwitchWeapon", string.Empty + LevelInfo.Active.m_switchWeaponTime, ("Wave_" + waveLevel));

        if (LevelInfo.Active.m_currentCharObjects.Count > 0)
        {
            Actor actor = LevelInfo.Active.m_currentCharObjects[0].GetComponent<Actor>();
            if (actor)
            {

                // ShortImmortal is given infinite duration on the first character once the mission
                // ends.
                actor.ShortImmortal(float.PositiveInfinity);
                // Alive but below 10% health counts as a close call: 9 of 100 qualifies, while 0
                // hit points does not.
                if (actor.Hitpoint > 0 && (actor.Hitpoint / actor.MaxHitpoint) < 0.1f)
                {
                    AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_ThatsClose);
                }
            }

            if (!isFinished)
            {
                FlurryManager.LogEventWithPara("WaveFail", ("Wave_" + waveLevel), Global.CharString[(int)actor.m_characterType]);
            }
        }

        SavePlayTime();
    }

    /// <summary>
    /// Adds the time since UICharacterSelect.LastPlayTime to the selected character, then moves
    /// LastPlayTime to now so the same span is not counted twice. A span of zero or less is not
    /// saved and leaves the mark unchanged.
    /// </summary>
    public static void SavePlayTime()
    {
        float currentPlayTime = Time.time - UICharacterSelect.LastPlayTime;
        if (DataCache.CurrentPlayerInfo != null && currentPlayTime > 0)
        {
            DataCache.CurrentPlayerInfo.AddPlayTime((int)UICharacterSelect.SelectCharacterType, currentPlayTime);
            UICharacterSelect.LastPlayTime = Time.time;
        }
    }
}
