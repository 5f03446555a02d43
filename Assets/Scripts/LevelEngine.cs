/*
 * Runs one battle scene from load to result. Awake calls LevelInit, which loads unit definitions,
 * the level definition and map text for BattleMap, builds the map, managers, the two factions, the
 * player's magic and the starting units, then sets initialized so Update begins driving effects,
 * units, points of interest, hope income and spawners. Unit deaths, captures and objective losses
 * come back through the Event_ and ObjectiveDestroyed methods. CheckGameEnd sets gameEnd, and
 * Update then starts the UpdateEndGame coroutine once, which scores the battle into the static
 * endGameScore. Battle settings and the score live in static fields, so they are shared by every
 * instance and outlive this component.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;
using System.Linq;

public class LevelEngine : MonoBehaviour
{
    public static string _levelDataDir = @"Levels\";
    static string _unitDefinitionCommonFileName = "UnitDefinitionCommon.xml";
    public RangeIndicator rangeIndicatorPrefab;
    
    /// <summary>
    /// Added once to DifficultyLevel by LevelInit when HardcoreMode is set; for example, 25 becomes
    /// 40.
    /// </summary>
    public static int _hardcoreDifficultyLevelIncrease = 15;

    /// <summary>
    /// Added to the level of every faction 1 starting unit in LevelInit_StartingUnits.
    /// </summary>
    public static int AIMonsterPower = 0;
    public static bool HardcoreMode = false;

    public static string BattleID = "c3-4";
    public static string BattleMap = "Level29";
    public static float DifficultyLevel = 25f;
    public static string BattleDisplayName = "";

    public static int minLevelForShiftButton = 5;
    public static string minBattleForSelectionTool = "c1-4";
    public static int heroDeathCounter = 0;

    /// <summary>
    /// Hope added to the player spawner each second, scaled by Time.deltaTime. At 0.9 a player
    /// earns 9 hope over ten seconds of unscaled play.
    /// </summary>
    public static float _hopeGainPerSecond = 0.9f;

    public static LevelEngine instance;
    public UILabel levelLabel;
    public MEMap map;

    public bool initialized = false;
    public float levelStartTime;
    public MapDefinition mapDefinition;
    UnitManager unitManager;
    PathTraces pathTraces;
    POIManager poiManager;

    /// <summary>
    /// Base cost of calling an ally. GetCallAllyCost adds _callAllyIncrease for each player spawner
    /// slot beyond the first.
    /// </summary>
    static float _callAllyCost = 20f;
    static float _callAllyIncrease = 5f;
    public GlobalEffectManager globalEffectManager;

    public List<MEFaction> factions;

    bool paused;

    public int winner = -1;
    public bool gameEnd = false;
    /// <summary>
    /// Stops Update from starting the UpdateEndGame coroutine more than once after gameEnd turns
    /// true.
    /// </summary>
    bool gameEndInProgress = false;

    public CameraControl levelCamera;
    public TextAsset defaultUnitDefinition;
    public PauseMessage pauseMessage;
    public InfoPane infoPane;
    public GlobalNotifications globalNotifications;

    public UILabel errorLabel;
    string errorText = "";

    public MELibrary library;
    public SoundPlayer soundPlayer;

    public MELevelDefinition levelDefinition;

    public CFX_SpawnSystem fxSpawn;
    public ParticleSystem testFX;

    string mapData;
    MELevelData levelData;

    public PlayerState playerState;

    public EndGame endGame;
    public VictoryPane victoryPane;
    public MEUnitDefinition unitDefinition;
    public WeatherManager weatherManager;

    /// <summary>
    /// Keyed by magic name and filled in LevelInit_Player with only the magics the player owns.
    /// FireMagic indexes it directly.
    /// </summary>
    public Dictionary<string, MEAbility> magicAbilities = new Dictionary<string, MEAbility>();
    bool soundStarted = false;

    public EnemyUnitInfoGrid enemyUnitInfoGrid;

    public static Color friendlyColor = new Color(0f,0.63529414f,1f);

    public TreasureChest treasureChestPrefab;
    public ItemInfo itemInfoPrefab;

    /// <summary>
    /// The call order matters. Level data must be fetched before LevelInit_InitLevel reads it. The
    /// map is built from the mapData text that step produces. The starting units need unitManager
    /// and factions, and the model preload calls GetHero(0), so it must follow LevelInit_Factions.
    /// initialized is set last because Update does no simulation until it is true.
    /// </summary>
    public void LevelInit()
    {
        playerState = new PlayerState();

        // shiftState is static, so it is reset here rather than carried over from a previous
        // battle.
        SetShiftState(false);
        heroDeathCounter = 0;
        
        globalEffectManager = new GlobalEffectManager();

        if (HardcoreMode)
            DifficultyLevel += _hardcoreDifficultyLevelIncrease;

        levelData = library.GetLevelData(BattleMap);
        LevelInit_InitLevel();
		
		LevelInit_Map();
        LevelInit_UnitManager();
		LevelInit_POIManager();
        LevelInit_SoundPlayer();
		LevelInit_Factions();
		LevelInit_Player();

        LevelInit_StartingUnits();
        weatherManager.InitWeather();
        SetWaypointsFromDefinition();

        soundPlayer.PreloadSounds("UI");
        soundPlayer.PreloadSounds("Battle");
        soundPlayer.PreloadSounds("Magic");
        soundPlayer.PreloadSounds("Combat");

        LevelInit_PreloadModelResources();

        // Vector2.zero means the map defines no default rally point, so no rally path or flag is
        // set.
        if (mapDefinition.defaultPlayerRallyPoint != Vector2.zero)
        {
            unitManager.SetPlayerRallyPath(mapDefinition.defaultPlayerRallyPoint);
            unitManager.UpdateRallyFlag();
        }


        unitManager.SelectSingleUnit(GetHero(0));

        StartLevelEndGameScoreInit();

        initialized = true;
    }

    /// <summary>
    /// Collects the distinct model names used by starting units, by every wave step of the level
    /// definition and by the player hero. It then loads each model's animation from the library and
    /// its sounds, so they are ready before they are first needed in play.
    /// </summary>
    void LevelInit_PreloadModelResources()
    {
        HashSet<string> modelNames = new HashSet<string>();

        foreach (MapUnitDefinition mapUnitDef in mapDefinition.mapUnits)
        {
            string unitType = mapUnitDef.name;

            // HomeTowerFriendly stands for the player's own home tower type, which PlayerState
            // supplies.
            if (unitType == "HomeTowerFriendly")
                unitType = PlayerState.instance.GetHomeTowerUnit();
            string modelName = unitDefinition.GetStatsAtLevel(unitType, 1f).modelName;

            if (!modelNames.Contains(modelName))
                modelNames.Add(modelName);
        }


        if (levelDefinition != null)
        foreach (MESpawnDefinition spawnDef in levelDefinition.spawns)
        {            
            foreach (MELevelWave waveDef in spawnDef.waves)
            {
                foreach (MELevelWaveStep stepDef in waveDef.steps)
                {

                    String unitType = stepDef.unitType;
                    if (unitType == "HomeTowerFriendly")
                        unitType = PlayerState.instance.GetHomeTowerUnit();
                    MEUnitStats unitStats = unitDefinition.GetStatsAtLevel(unitType, 1f);
                    // Wave steps whose unit type has no stats are skipped rather than preloaded.
                    if (unitStats == null)
                        continue;
                    string modelName = unitStats.modelName;

                    if (!modelNames.Contains(modelName))
                        modelNames.Add(modelName);
                }
            }
        }

        string heroType = GetHero(0).baseStats.modelName;
        if (!modelNames.Contains(heroType))
            modelNames.Add(heroType);

        string preloadedModelNames = "";
        // The Default model sounds are loaded even when no unit uses them.
        soundPlayer.PreloadModelSounds("Default");
        foreach (string modelName in modelNames)
        {
            tk2dSpriteAnimation anim = library.GetUnitAnimation(modelName);
            soundPlayer.PreloadModelSounds(modelName);
            preloadedModelNames += modelName + " ";
        }    
        Debug.Log("Preloaded models: " + preloadedModelNames);
    }

    /// <summary>
    /// Times pathfinding from the player spawner to faction 1's first spawner. It shows the path's
    /// point count and the average milliseconds per search in errorLabel and logs the same text.
    /// </summary>
    void DoMapPathTest()
    {
        Vector2 pos1 = factions[0].playerSpawner.GetPosition();
        Vector2 pos2 = factions[1].spawners[0].GetPosition();
        int count = 0;
        float startTime = Time.realtimeSinceStartup;
        int pathTests;
        for (pathTests = 0; pathTests < 1; pathTests++)
        {
            List<Vector2> path = map.FindPath(pos1, pos2);
            count = path.Count;
        }
        errorLabel.gameObject.SetActive(true);
        errorLabel.text = "Path length: " + count;
        float elapsed = Time.realtimeSinceStartup - startTime;
        errorLabel.text += "\nTime per path: " + (elapsed * 1000 / pathTests).ToString("#.##") + " ms";
        Debug.Log(errorLabel.text);
    }
    /// <summary>
    /// Level rules for each starting unit, applied in this order. A nonzero hcLevel replaces level
    /// in hardcore. A player unit with level 0 takes the player's upgrade level instead; that check
    /// uses the original level field, so it also overrides hcLevel. Faction 1 then adds
    /// AIMonsterPower. Example: an enemy at level 3 with hcLevel 5 in hardcore and AIMonsterPower 2
    /// ends at 7.
    /// </summary>
    void LevelInit_StartingUnits()
    {
        foreach (MapUnitDefinition mu in mapDefinition.mapUnits)
        {
            float level = mu.level;
            if (HardcoreMode && mu.hcLevel != 0)
                level = mu.hcLevel;
            if (mu.level == 0 && mu.faction == 0)
                level = PlayerState.instance.GetUpgradeLevel(mu.name);
            if (mu.faction == 1)
                level += AIMonsterPower;
            MEUnit unit = unitManager.AddUnit(mu.name, mu.faction, mu.mapPosition, level);
            unit.SetObjectiveScore(mu.objectiveScore);
            // Only units given a positive objective score get the defender aura and count toward
            // their faction's objectives.
            if (unit.GetObjectiveScore() > 0)
            {
                unit.AddEffect(new UnitEffectAuraObjectiveDefender(), false);
                factions[unit.faction].RegisterNewObjective(unit);
            }
            // Units start at full health for their computed level.
            unit.SetHealth(unit.stats.maxHealth);
            
            // Units with waypoint orders start moving right away.
            if (mu.WPOrders != null)
            {
                unit.WPOrders = mu.WPOrders;
                unitManager.InitUnitMove(unit);
            }
        }        
    }
    void LevelInit_InitLevel()
    {
        LevelInit_InitLevel_Units();
        LevelInit_InitLevel_Definition();
        LevelInit_InitLevel_Map();
    }
    /// <summary>
    /// When this level's data has no map text, the level data for BattleMap is fetched from the
    /// library again. A missing map there throws, and Awake's catch reports it.
    /// </summary>
    void LevelInit_InitLevel_Map()
    {
        if (levelData.mapData != null)
            mapData = levelData.mapData.text;

        if (mapData == null)
        {
            MELevelData defLevelData = library.GetLevelData(BattleMap);
            mapData = defLevelData.mapData.text;
        }
    }
    void LevelInit_InitLevel_Definition()
    {
        // Cleared first so a level without a definition leaves it null. SetWaypointsFromDefinition
        // and the preload both check for that.
        levelDefinition = null;
        if (levelData.levelDefinition != null)
        {
            levelDefinition = new MELevelDefinition();
            levelDefinition.LoadLevelDefinition(levelData.levelDefinition.text);
        }
    }
    
    public static string GetUnitDefinitionFromFile()
    {
        return null;
    }
    /// <summary>
    /// Unit definitions are built up in layers: the default asset first, then the level's own
    /// definitions, then any definitions from GetUnitDefinitionFromFile. Only the last layer adds
    /// its log text to errorText.
    /// </summary>
    void LevelInit_InitLevel_Units()
    {
        unitDefinition = new MEUnitDefinition();
        unitDefinition.AddDefinitions(defaultUnitDefinition.text);

        if (levelData.unitDefinition != null)
            unitDefinition.AddDefinitions(levelData.unitDefinition.text);

        string cdef = GetUnitDefinitionFromFile();
        
        if (cdef != null)
        {
            unitDefinition.AddDefinitions(cdef);
            errorText += unitDefinition.logText + "\n";
        }
    }

    void LevelInit_Factions()
    {
        factions = new List<MEFaction>();
        MEFaction f0 = new MEFaction(this, 0, false);
        MEFaction f1 = new MEFaction(this, 1, true);
        
        factions.Add(f0);
        factions.Add(f1);
    }

    void LevelInit_POIManager()
    {
        poiManager = new POIManager(this);
    }

    void LevelInit_SoundPlayer()
    {
        UpdateSoundPlayerPosition();
    }
    /// <summary>
    /// Moves the sound player to the camera position, then one unit along its own local z axis,
    /// since Translate defaults to self space.
    /// </summary>
    public void UpdateSoundPlayerPosition()
    {
        soundPlayer.transform.position = levelCamera.transform.position;

        soundPlayer.transform.Translate(0f, 0f, 1f);
    }

    /// <summary>
    /// Builds the path traces from the player faction's waypoint directions. A direction value of
    /// -1 or a missing key means that waypoint has no chosen path.
    /// </summary>
    void LevelInit_InitTraces()
    {
        pathTraces = new PathTraces(this.map);
        int fIndex = 0;
        Dictionary<int, int> wpDirs = unitManager.factions[fIndex].wayPointDirections;
        for (int i = 0; i < map.allWayPoints.Count; i++)
            if (wpDirs.ContainsKey(i) && wpDirs[i] != -1)
                pathTraces.SetTrace(i, map.mapPaths[wpDirs[i]]);

    }

    void LevelInit_Map()
    {
        mapDefinition = MapLoader.LoadMap(mapData);
        GameObject mapGO = new GameObject("map");
        map = mapGO.AddComponent<MEMap>();
        map.Build(mapDefinition);
    }
    void LevelInit_UnitManager()
    {
        unitManager = new UnitManager(this);
    }
    void SetWaypointsFromDefinition()
    {
        if (levelDefinition == null)
            return;
        foreach (MEWaypointDirection wpDir in levelDefinition.wpDirections)
            SetWPDirectionByName(wpDir.fromWP, wpDir.toWP, wpDir.faction);
    }
    /// <summary>
    /// Resolves both waypoint names to their first matching index, then aims the source waypoint at
    /// the target waypoint's position. An unknown name throws.
    /// </summary>
    void SetWPDirectionByName(string fromWP, string toWP, int faction)
    {
        List<string> wayPointNames = map.allWayPoints.Select(a => a.name).ToList();
        int iFromWP = wayPointNames.IndexOf(fromWP);
        int iToWP = wayPointNames.IndexOf(toWP);
        if (iFromWP == -1 || iToWP == -1)
            throw new Exception("waypoint from waypointDirection does not exist on map");
        Order_SetWayPointDirection(faction, iFromWP, map.allWayPoints[iToWP].mapPosition);
    }

    /// <summary>
    /// instance is set before LevelInit so code run during setup can reach this engine. Any
    /// exception from setup is logged and shown in errorLabel, which stays visible. Non-fatal
    /// errorText is shown and the label is destroyed after 10 seconds.
    /// </summary>
    void Awake()
    {
        instance = this;

        WCOTTools.UnloadAssets();
        ItemManager.Init();

        try
        {
            LevelInit();
            if (!string.IsNullOrEmpty(errorText))
            {
                errorLabel.gameObject.SetActive(true);
                errorLabel.text = errorText;
                Destroy(errorLabel.gameObject, 10f);

            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
            errorLabel.gameObject.SetActive(true);
            errorLabel.text = errorText;
            errorLabel.text += "\nERROR: " + e.Message;
        }
    }
    void Start()
    {
        // Set in Start, after Awake's setup, so the battle clock excludes loading. Time.time is
        // scaled, so time spent at timeScale 0 is not counted.
        levelStartTime = Time.time;
    }

    /// <summary>
    /// Takes the next pooled object for the prefab. If that object has a ParticleSystem that is
    /// still playing, returns null so the caller skips it. Otherwise it deactivates the object and
    /// its direct children before returning it. Objects without a ParticleSystem return null and
    /// are left untouched.
    /// </summary>
    public static ParticleSystem GetNextPS(GameObject gameObject)
    {
        GameObject go = CFX_SpawnSystem.GetNextObject(gameObject);
        ParticleSystem ps = go.GetComponent<ParticleSystem>();

        if (ps != null)
        {
            if (ps.isPlaying)
                return null;
            go.SetActive(false);
            for (int i = 0; i < go.transform.childCount; i++)
            {
                go.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        return ps;
    }
    float lastPlayFire = float.MinValue;
    /// <summary>
    /// Throttled to at most once every 0.2 seconds. Each call spawns a visual at x 10 and z -5, at
    /// a random whole y from -1 to -13, that lasts 2 seconds.
    /// </summary>
    void PlayFire()
    {
        if (Time.time > lastPlayFire + .2f)
        {
            lastPlayFire = Time.time;
            for (int i = 0; i < 1; i++)
                MEVisualFX.CreateVisual<VisualFXEvilDeath>(null, new Vector3(10f, -UnityEngine.Random.Range(1, 14) * 1, -5f), 2f);
        }
    }
	void Update()
    {
        // Music starts on the first frame even if setup failed.
        if (!soundStarted)
        {
            soundPlayer.UpdateVolumes();
            soundPlayer.PlayBattleMusic();
            soundStarted = true;
        }
        UpdateLevelLabel();
        if (!paused)
        {
            if (initialized)
            {
                globalEffectManager.Update();
                unitManager.UpdateUnits();
                poiManager.Update();
                UpdateHopeGain();
                // Spawners of the first two factions run only until the game has ended. The units
                // and effects keep updating during the end sequence.
                if (!gameEnd)
                    for (int i = 0; i < 2; i++)
                        foreach(Spawner spawner in factions[i].spawners)
                            spawner.Update();
            }
        }
        
        if (gameEnd && !gameEndInProgress)
        {
            StartCoroutine(UpdateEndGame());
            gameEndInProgress = true;
        }
    }
    /// <summary>
    /// Slows the game while the result is shown. WaitForSeconds uses scaled time, so 1.5 seconds at
    /// a scale of 0.6 lasts about 2.5 real seconds. The score is then computed, and only a win is
    /// recorded and paid out. On a win the victory pane is shown, and the end panel waits until
    /// something deactivates it.
    /// </summary>
    IEnumerator UpdateEndGame()
    {
        //wait abit to look
        Time.timeScale = 0.6f;
        yield return new WaitForSeconds(1.5f);

        Time.timeScale = 0.3f;
        
        CalculateEndGameScore();

        if (winner == 0)
        {
            playerState.RegisterLevelWin(BattleID, HardcoreMode, endGameScore.finalScore);
            playerState.AddCoins(endGameScore.crystalsAwarded);
        }
        
        if (winner == 0)
            victoryPane.gameObject.SetActive(true);
        while (victoryPane.gameObject.activeSelf)
            yield return new WaitForEndOfFrame();
        endGame.gameObject.SetActive(true);
    }
    void UpdateHopeGain()
    {
        // Only the player faction earns hope over time, and it is scaled by Time.deltaTime. At 60
        // frames per second each frame adds about 0.015.
        PlayerSpawnerResource spawner = factions[0].playerSpawner;
        spawner.AddResources(Time.deltaTime * _hopeGainPerSecond);
    }

    /// <summary>
    /// Formats the elapsed scaled time as mm:ss. For example, 125.7 seconds gives min 2 and sec 5,
    /// shown as 02:05. In hardcore the name is wrapped in red color markup with an (HC) suffix.
    /// </summary>
    void UpdateLevelLabel()
    {
        float secSinceStart = GetTimePassed();
        int min = Mathf.FloorToInt(secSinceStart / 60f);
        int sec = Mathf.FloorToInt(secSinceStart - min * 60f);

        string battleDisplayName = LevelEngine.BattleDisplayName;
        if (HardcoreMode)
            battleDisplayName = "[ff0000]" + battleDisplayName + " (HC)[-]";

        levelLabel.text = battleDisplayName + "\n" + min.ToString("00") + ":" + sec.ToString("00");

    }
    /// <summary>
    /// The destroyed objective's score goes to the other side. Any faction other than 0 is treated
    /// as faction 1's loss, so faction 0 gets the credit.
    /// </summary>
    public void ObjectiveDestroyed(MEUnit unit)
    {
        int enemy;

        if (unit.faction == 0)
            enemy = 1;
        else
            enemy = 0;

        factions[enemy].AddObjectiveScore(unit);
        CheckGameEnd();
    }
    /// <summary>
    /// The local winner hides the field until a result is found. Faction 1 is checked second, so if
    /// both sides meet their victory test in the same call, faction 1 wins.
    /// </summary>
    public void CheckGameEnd()
    {
        int winner = -1;
        if (factions[0].IsVictory())
            winner = 0;
        if (factions[1].IsVictory())
            winner = 1;
        if (winner == 0 || winner == 1)
        {
            gameEnd = true;
            if (winner == 1)
            {
                this.winner = 1;
                soundPlayer.StopMusic();
                soundPlayer.PlaySound("Battle", "LevelLose", 1f, false);
            }
            else
            {
                this.winner = 0;
                soundPlayer.StopMusic();
                soundPlayer.PlaySound("Battle", "LevelWin", 1f, false);
            }
            GameGlobal.RegisterLevelEnd(this.winner);
        }
    }
    public UnitManager GetUnitManager()
    {
        return unitManager;
    }
    public POIManager GetPOIManager()
    {
        return poiManager;
    }
    public MELevelUpgrades GetLevelUpgrades(int faction)
    {
        // An index at or beyond the faction count returns null instead of throwing.
        if (faction < factions.Count)
            return factions[faction].levelUpgrades;
        return null;
    }
    public MEHero GetHero(int faction)
    {
        return factions[faction].hero;
    }
    /// <summary>
    /// Each extra player spawner slot raises the cost by 5. For example, 3 slots give 20 + 2 × 5 =
    /// 30.
    /// </summary>
    public float GetCallAllyCost()
    {
        return _callAllyCost + (factions[0].playerSpawner.GetSlotCount() - 1) * _callAllyIncrease;
    }
    public void Event_HeroLevelUp(MEHero hero)
    {
        VisualFXText fx = MEVisualFX.CreateVisual<VisualFXText>(hero, new Vector2(0f, 1f), 3f);
        fx.SetText("LEVEL UP!", new Color(255 / 255f, 198f / 255f, 0f, 1f), new Vector2(5.5f, 5.5f));
        fx.moving = true;
        fx.moveSpeed = 1f;
        soundPlayer.PlaySound("Battle", "WarlordLevelUp");
    }
    public void Event_HeroArrived()
    {
    }
    string GetPOIEventName(MEPOI poi)
    {
        if (poi.type == "goldMine")
        {
            return "the gold mine!";
        }
        if (poi.type == "armory")
        {
            return "the armory!";
        }
        if (poi.type == "blacksmith")
        {
            return "the blacksmith!";
        }
        return string.Empty;
    }
    /// <summary>
    /// Only captures by the player get the text and sound. Capturing a camp also opens the
    /// GamePlayUI choice for it on this same GameObject.
    /// </summary>
    public void Event_POITaken(MEPOI poi)
    {
        if (poi.owner == 0)
        {
            poi.AnimateText("CONQUERED!", new Color(1f, 198f / 255f, 0, 1), 0f);
            soundPlayer.PlaySound("Battle", "POITaken");
            if(poi.type == MEPOI._campName)
                GetComponent<GamePlayUI>().POIChoose(poi);

        }
    }

    public void Event_POILost(MEPOI poi, int previousOwner)
    {
        if (previousOwner == 0)
        {
            poi.AnimateText("LOST!", Color.red);
            soundPlayer.PlaySound("Battle", "POILost");
        }
    }
    public void Event_PlayerHeroDied()
    {
        heroDeathCounter++;
    }

    float _lastHomeBaseAttacked = float.MinValue;
    /// <summary>
    /// The warning sound plays only if more than 5 seconds have passed since the last report. The
    /// timestamp is updated on every report, so steady attacks keep it silent. With reports at 0,
    /// 3, 7 and 13 seconds, it plays at 0 and 13.
    /// </summary>
    public void Event_HomeBaseAttacked(int faction)
    {

        if (faction == 0)
        {
            float tdiff = Time.time - _lastHomeBaseAttacked;
            if (tdiff > 5f)
            {
                soundPlayer.PlaySound("Battle", "TowerUnderAttack");
            }
            _lastHomeBaseAttacked = Time.time;
        }
    }
    public void Event_LevelUpgradeDone(int faction, string type)
    {
        if (faction == 0)
        {
        }
    }
    public void Event_UnitAdded(MEUnit unit)
    {
        // Shows a notice the first time a type of enemy with a display name appears, and marks
        // that type as seen in playerState so it is not shown again.
        if (unit.faction == 1 && !playerState.IsUnitSeen(unit.stats.unitType) && unit.baseStats.displayName != String.Empty)
        {
            playerState.SetUnitSeen(unit.stats.unitType);
            enemyUnitInfoGrid.AddNotif(unit);
        }
    }
    float _lootChance = 0.15f;
    float _lootChanceItem = 0.2f;
    public void Event_UnitDied(MEUnit unit)
    {
        if (unit.faction == 0)
            return;

        // Only enemy deaths can drop a chest, with a 15% chance each.
        if (UnityEngine.Random.value < _lootChance)
            SpawnTreasure(unit.mapPosition);
    }
    public int CountActiveChests()
    {
        // Counts the TreasureChest objects Unity can find, which excludes inactive ones.
        return FindObjectsOfType(typeof(TreasureChest)).Length;
    }
    public void SpawnTreasure(Vector2 mapPos)
    {
        TreasureChest t = Instantiate(treasureChestPrefab) as TreasureChest;
        t.gameObject.transform.localPosition = map.MapToReal(mapPos, -10500);
        soundPlayer.PlaySound("Battle", "ChestAppear");
    }
    public int LevelLootRollType()
    {
        float rand = UnityEngine.Random.value;
        if (rand < _lootChanceItem)
            return 1;
        else
            return 0;
    }
    public void Event_OpenChest(TreasureChest chest)
    {
        if (Time.timeScale == 0)    //hack to prevent opening chest while item info already open
            return;
        // The position is kept before the chest is destroyed, so the crystal text can appear where
        // the chest was.
        Vector3 pos = chest.gameObject.transform.position;
        pos.z = -10000;
        Destroy(chest.gameObject);
        
        // 20% of chests give an item and the rest give crystals.
        int lootTypeRoll = LevelLootRollType();
        if (lootTypeRoll == 1)
            Event_DropItem();
        else
            Event_DropCrystals(pos);
    }
    public int LevelLootRollCrystals()
    {
        // A fixed base plus a difficulty share plus a random extra, floored. At DifficultyLevel 25
        // the fixed part is 2 + 10 = 12.
        float lootAmount = 2f + DifficultyLevel / 2.5f + RandomExt.NormalPositiveRandom(10f);
        lootAmount = Mathf.Floor(lootAmount);

        return (int)lootAmount;
    }
    void Event_DropCrystals(Vector3 pos)
    {
        
        int crystalAmount = LevelLootRollCrystals();
        playerState.AddCoins(crystalAmount);
        VisualFXText fx = MEVisualFX.CreateVisual<VisualFXText>(null, pos, 3f);
        fx.SetText(string.Format("{0}\u0084", crystalAmount), Color.white, new Vector2(6f, 6f));
        fx.moving = true;
        soundPlayer.PlaySound("Battle", "ChestCrystalDrop", 1f, false);
    }

    public Item LevelLootRollItem()
    {
        // Items scale with DifficultyLevel and are at least Magic rarity.
        return ItemManager.instance.GenerateItemMinRarity(DifficultyLevel, Rarity.Magic);
    }

    void Event_DropItem()
    {
        Item item = LevelLootRollItem();

        ItemInfo itemInfo = Instantiate(itemInfoPrefab) as ItemInfo;
        
        // The game stays frozen until OnItemInfoClosed sets timeScale back to 1. The item goes to
        // the stash right away, and selling goes through Event_SellItem. The sound ID comes from
        // the rarity, for example ChestMagicDrop.
        Time.timeScale = 0;
        itemInfo.ShowItem(item, Event_SellItem, ItemInfo.Options.SellKeep);
        playerState.AddToStash(item);
        itemInfo.OnCloseCallback = OnItemInfoClosed;
        
        string soundID = "Chest" + item.rarity.ToString() + "Drop";
        soundPlayer.PlaySound("Battle", soundID, 1f, false);
    }
    void Event_SellItem(Item item)
    {
        playerState.SellItem(item);
    }
    public void OnItemInfoClosed()
    {
        Time.timeScale = 1;
    }
    /// <summary>
    /// Among map paths that start at the waypoint, picks the one whose end direction is closest to
    /// the direction toward mapPos. Both directions are unit vectors. Example: a waypoint at (0,0)
    /// aimed at (10,0) has direction (1,0). A path ending at (5,5) differs by about 0.77 and one
    /// ending at (8,-1) by about 0.12, so the second is chosen. If no path starts there, nothing
    /// changes.
    /// </summary>
    public void Order_SetWayPointDirection(int faction, int wayPointIndex, Vector2 mapPos)
    {
        Vector2 direction;
        int closestDirectionIndex = -1;
        float minDist = float.MaxValue;

        Vector2 wpPos = map.allWayPoints[wayPointIndex].mapPosition;
        direction = (mapPos - wpPos).normalized;
        for (int directionIndex = 0; directionIndex < map.mapPaths.Count; directionIndex++)
        {
            if (map.mapPaths[directionIndex][0] == map.allWayPoints[wayPointIndex].mapPosition)
            {
                Vector2 pathTarget = map.mapPaths[directionIndex][map.mapPaths[directionIndex].Count - 1];
                Vector2 target = (pathTarget - wpPos).normalized;
                float dist = (target - direction).magnitude;
                if (dist < minDist)
                {
                    closestDirectionIndex = directionIndex;
                    minDist = dist;
                }
            }
        }
        if (closestDirectionIndex != -1)
        {
            unitManager.factions[faction].wayPointDirections[wayPointIndex] = closestDirectionIndex;
            // Path traces are shown only for the player faction, and only once they have been
            // built.
            if (faction == 0 && pathTraces != null)
                pathTraces.SetTrace(wayPointIndex, map.mapPaths[closestDirectionIndex]);
        }
    }
    public void Order_SetSpawningUnit(int faction, int spawnerID, string unitType)
    {
        factions[faction].spawners[spawnerID].spawningUnit = unitType;
    }

    void LevelInit_Player()
    {
        // A magic amount of -1 means the player lacks that magic, so it gets no ability. The
        // others become consumable abilities with their cooldown and current charge count.
        foreach (string magName in MagicDef.magics.Keys)
        {
            int magAmount = playerState.GetMagicAmount(magName);
            if (magAmount != -1)
            {
                MagicDescription magDesc = MagicDef.magics[magName];
                MEAbility ability = new MEAbility(magDesc.cooldown);
                ability.SetConsumable(true, magAmount);
                magicAbilities.Add(magName, ability);
            }
        }
    }

    /// <summary>
    /// The name must be a key of magicAbilities. A charge is used and the cooldown starts only when
    /// activateMagic stays true. Mend Stone and Recall can fail and return false, leaving the
    /// charge unused. The else after Recall belongs to the inner hero check.
    /// </summary>
    public bool FireMagic(string name, Vector2 mapPosition, MEUnit unit)
    {
        bool activateMagic = true;
        MEGlobalEffect magicEffect = null;
        if (name == "FireballMagic")
            magicEffect = new GlobalEffectFireball(0, mapPosition, DifficultyLevel);
        else if (name == "MendStoneMagic")
            activateMagic = MendStoneMagic(unit);
        else if (name == "TimeWarpMagic")
            magicEffect = new GlobalEffectTimeWarp(0, mapPosition);
        else if (name == "HealMagic")
            magicEffect = new GlobalEffectHeal(0, mapPosition);
        else if (name == "RecallMagic")
            if (GetHero(0).mode != MEUnit.Mode.NoControl)
            {
                soundPlayer.PlaySound("Magic", "Recall");
                RecallUnits();
            }
            else
                activateMagic = false;
        if (activateMagic)
        {
            magicAbilities[name].Activate();
            playerState.SpendMagic(name, 1);
        }

        if (magicEffect != null)
            globalEffectManager.AddEffect(magicEffect);
        return activateMagic;
    }

    /// <summary>
    /// Works only on the player's own towers that are below full health.
    /// </summary>
    bool MendStoneMagic(MEUnit unit)
    {
        if (unit.faction != 0 || unit.stats.unitClass != MEUnitClass.Tower)
            return false;
        if (unit.GetHealthPct() >= 1)
            return false;
        unit.AddEffect(new UnitEffectMendStone(), false);
        soundPlayer.PlaySound("Magic", "MendStone");

        return true;
    }

    static float _recallSmartSelectRadius = 5f;
    /// <summary>
    /// The hero is recalled first, then the movable units of faction 0 within 5 map units of the
    /// hero's spot. The loop stops at the first unit for which no valid position is found. The
    /// hero's own result is ignored.
    /// </summary>
    void RecallUnits()
    {
        MEUnit hero = GetHero(0);
        List<MEUnit> units = unitManager.SmartSelectUnitGroup(hero.mapPosition, 0, _recallSmartSelectRadius);
        RecallSingleUnit(hero);
        foreach (MEUnit unit in units)
        {
            if (unit == hero)
                continue;
            if (!unit.stats.movable)
                continue;
            if (!RecallSingleUnit(unit))
                break;
        }
    }
    /// <summary>
    /// Moves the unit to the closest valid spot near the first start waypoint. It clears the unit's
    /// action, makes it idle, removes harmful effects and sends it along the rally path if one
    /// exists. Returns false without moving the unit when the spot fails the spawn check.
    /// </summary>
    bool RecallSingleUnit(MEUnit unit)
    {
        Vector2 recallPosition = mapDefinition.startWayPoints[0].mapPosition;
        Vector2 pos = unitManager.FindClosestValidPos(unit, recallPosition);
        if (unitManager.IsValidSpawnPoint(unit, pos))
        {
            unit.mapPosition = pos;
            unit.currentAction = null;
            unit.mode = MEUnit.Mode.Idle;
            unit.RemoveHarmfulEffects();
            if (unitManager.playerRallyPath != null)
                unit.SetPath(unitManager.playerRallyPath);
            return true;
        }
        return false;
    }

    static bool shiftState = false;
    public GameObject shiftGameObject;
    public static void SetShiftState(bool state)
    {
        shiftState = state;
    }
    public static bool ShiftState()
    {
        return shiftState;
    }
    public class EndGameScore
    {
        public string battleID = string.Empty;
        public int maxScore = 0;
        public int warlordDeaths = 0;
        public int warlordDeathsPenalty = 0;
        public int warlordDeathsScoreValue = 0;
        public int secsPassed = 0;
        public int timeScoreValue = 0;
        public int finalScore = 0;
        public int bestScore = 0;
        public bool firstTimeNormal = false;
        public bool firstTimeHardcore = false;
        public bool playerWin = false;
        public int crystalsAwarded = 0;
    }
    /// <summary>
    /// Static, so the end screens can read the last battle's result after this component is gone.
    /// </summary>
    public static EndGameScore endGameScore = new EndGameScore();
    /// <summary>
    /// Resets only the per-battle flags and the battle ID. The score fields are overwritten later
    /// by CalculateEndGameScore.
    /// </summary>
    void StartLevelEndGameScoreInit()
    {
        EndGameScore egs = endGameScore;
        egs.firstTimeNormal = egs.firstTimeHardcore = false;
        egs.crystalsAwarded = 0;
        egs.battleID = LevelEngine.BattleID;
        egs.playerWin = false;
    }
    /// <summary>
    /// The score starts from the maximum, minus 10% of it for each hero death up to three, minus
    /// one point per elapsed second, with a floor of 100. Example: DifficultyLevel 25 gives a max
    /// of 1700. Two deaths cost 340 and 300 seconds cost 300, so the final score is 1060. First
    /// wins award 60 crystals plus 40 per act index, doubled for a first hardcore win; act index 2
    /// gives 140, or 280 in hardcore.
    /// </summary>
    public void CalculateEndGameScore()
    {
        EndGameScore egs = endGameScore;
        egs.firstTimeNormal = egs.firstTimeHardcore = false;
        egs.crystalsAwarded = 0;
        egs.battleID = LevelEngine.BattleID;
        egs.playerWin = winner == 0 ? true : false;
        egs.maxScore = GetMaxBattleScore();
        egs.warlordDeaths = GetWarlordDeaths();
        egs.warlordDeathsPenalty = -Mathf.Min(3, egs.warlordDeaths) * 10;
        egs.warlordDeathsScoreValue = egs.warlordDeathsPenalty * egs.maxScore / 100;
        egs.secsPassed = (int)GetTimePassed();
        egs.timeScoreValue = -egs.secsPassed;
        egs.finalScore = egs.maxScore + egs.warlordDeathsScoreValue + egs.timeScoreValue;
        if (egs.finalScore < 100)
            egs.finalScore = 100;
        if (egs.playerWin)
        {
            PlayerData_Battle battle = playerState.GetPlayerBattle(LevelEngine.BattleID);
            // The first-time flags and best score are read before UpdateEndGame registers this
            // win, so they reflect earlier play.
            if (!battle.completed)
                egs.firstTimeNormal = true;
            if (LevelEngine.HardcoreMode && !battle.completedHardcore)
                egs.firstTimeHardcore = true;
            egs.bestScore = (int)battle.score;
        }
        if (egs.firstTimeNormal || egs.firstTimeHardcore)
        {
            egs.crystalsAwarded = 60;
            int act = playerState.FindBattleDefByID(LevelEngine.BattleID).myAct.actIndex;
            egs.crystalsAwarded += act * 40;
            if (egs.firstTimeHardcore)
                egs.crystalsAwarded *= 2;
        }
    }
    public int GetMaxBattleScore()
    {
        // The cast truncates fractional difficulty. For example, 25.7 gives 450 + 25 × 50 = 1700.
        return 450 + (int)LevelEngine.DifficultyLevel * 50;
    }
    public int GetWarlordDeaths()
    {
        return LevelEngine.heroDeathCounter;
    }
    public float GetTimePassed()
    {
        return Time.time - levelStartTime;
    }
}
