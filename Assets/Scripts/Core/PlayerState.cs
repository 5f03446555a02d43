/*
 * Stores the player's persistent progress in a single PlayerData object and writes it to
 * PlayerPrefs as a base64-encoded protobuf string, so most setters finish with a full SaveData.
 * The constructor registers the static instance and loads campaign definitions. It then either
 * loads the saved data or resets it when the stored dataVersion is below the compatibility floor.
 * Campaign progress, magic, coins, upgrades, string tags and an integer-slotted inventory all live
 * in PlayerData; the tags also carry product ownership, feature unlocks and the active warlord.
 * Market stock and per-warlord equipment are kept in separate inventory slot ranges, and stock is
 * regenerated per 180-minute window from a seed derived from that window's start.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Text;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using UnityEngine;

using Random = UnityEngine.Random;

//
// Holds the state of the game. It also handles save/load calls.
//
public class PlayerState
{

    /// <summary>
    /// Stash slots 0 through this value are the visible stash. Slots above it, up to 50, act as
    /// hidden overflow that FillSlotFromNonVisibleSlots pulls from.
    /// </summary>
    public static int _lastVisibleSlot = 17;
    /// <summary>
    /// Written as dataVersion on every save. The constructor compares the stored value against
    /// minCompatibilityVersion.
    /// </summary>
    public static int currentVersion = 10000;
    
    /// <summary>
    /// First inventory key used for market stock. Stock occupies keys from here through _stockSlot
    /// + _stockMaxItems inclusive, far above the stash (0-50) and equipment (100-199) keys.
    /// </summary>
    public static int _stockSlot = 5000;
    public static int _stockMaxItems = 500;
    public static List<string> playerUnits = new List<string>() {
        "HumanSwordsman",
        "Dwarf",
        "Archer",
        "Wizard",
        "ElfHealer",
        "Halfling",
		"Catapult"
    };
    
    /// <summary>
    /// The whole persisted state. LoadData and ClearAndSaveData replace it, and SaveData serializes
    /// it in full.
    /// </summary>
    public PlayerData data;
    
    public enum ActState
    {
        Locked,
        Active,
        Completed,
        CompletedHardcore
    }
    
    public enum BattleState
    {
        Locked,
        Active,
        Completed,
    }
    
    /// <summary>
    /// Set by the constructor. WarlordOwned reads through it, so the most recently constructed
    /// PlayerState is the one consulted.
    /// </summary>
    public static PlayerState instance = null;
    
    /// <summary>
    /// Saved data whose dataVersion is below this, or that has no dataVersion at all (read as -1),
    /// is discarded and reset by the constructor.
    /// </summary>
    private int minCompatibilityVersion = 9000;
    
    private CampaignManager campaignManager;
    
    /// <summary>
    /// Definitions are loaded before LoadData because the compatibility conversion walks the
    /// campaign acts. GetActiveWarlord runs last so that loaded or freshly reset data ends up with
    /// an ActiveWarlord tag.
    /// </summary>
    public PlayerState()
    {
        instance = this;
        campaignManager = new CampaignManager();
        campaignManager.LoadDefinitions();
        
        int dataVersion = PlayerPrefs.GetInt("dataVersion", -1);
        if (dataVersion < minCompatibilityVersion) ClearAndSaveData();
        else LoadData();
        
        GetActiveWarlord();
    }
    
    //---- MAGIC ----------- -------------------------------------------
    public int GetMagicAmount(string name)
    {
        // -1 marks a magic name that has never been set, distinguishing it from a stored zero.
        if (!data.magic.ContainsKey(name)) return -1;
        return data.magic[name];
    }
    
    public void SetMagicAmount(string name, int amount)
    {
        if (data.magic.ContainsKey(name)) data.magic[name] = amount;
        else data.magic.Add(name, amount);
        
        SaveData();
    }
    
    public void SpendMagic(string name, int amount)
    {
        // Unknown names are ignored. Known amounts are reduced and clamped at 0; for example, 3
        // minus 5 stores 0.
        int avAmount = GetMagicAmount(name);
        if (avAmount != -1)
        {
            avAmount -= amount;
            avAmount = Mathf.Max(0, avAmount);
            SetMagicAmount(name, avAmount);
        }
    }

    //---- MONEY ----------------------------------------------
    
    public void AddCoins(float amount)
    {
        // Coins are a float, so fractional sell values accumulate without rounding.
        data.goldCoins += amount;
        SaveData();
    }
    
    //---- UPGRADES ----------------------------------------------
    
    public float GetUpgradeLevel(string key)
    {
    
        // A missing key reads as level 0 and is not inserted.
        if (data.upgradeLevels.ContainsKey(key)) return data.upgradeLevels[key];
        return 0f;
    }
    
    public void IncreaseUpgrade(string key, float amount)
    {
        // Adds to the existing level. The first call for a key stores amount itself.
        if (data.upgradeLevels.ContainsKey(key)) data.upgradeLevels[key] += amount;
        else data.upgradeLevels.Add(key, amount);
        
        SaveData();
    }

    
    //---- DATA OPERATIONS ---------------------------------------------

    public void ClearAndSaveData()
    {
        // Replaces the previous data object entirely, so anything not re-set here starts from
        // PlayerData's defaults.
        data = new PlayerData();
        
        // The key set next for Beunor, storeProduct_warlords.warlord_beunor, is the same one that
        // WarlordOwned("Beunor") builds after lowercasing.
        data.musicVolume = 0.5f;
        
        // set Beunor as unlocked
        SetProductOwned("warlords.warlord_beunor", true);
        
        // SetTag has already saved once. This call saves the finished defaults together with the
        // new dataVersion.
        SaveData();
        
        // set act highlights
        for (int i=0; i<10; i++) 
            HighlightManager.Set("_ActFlag_act" + i.ToString());
        
        // Along with the act flags for indices 0 through 9 above, these highlight flags go to
        // HighlightManager, not into PlayerData.
        HighlightManager.Set("_ActWindow_Fight");
        HighlightManager.Set("endbattle.bosschest");
    }
    
    public void SaveData()
    {
        // The full PlayerData is re-encoded on each call, so the cost grows with the number of
        // inventory entries and tags.
        string serData =  Serialize(data);
        PlayerPrefs.SetString("playerData", serData);
        // Stamping currentVersion here lets the next launch load this data instead of resetting
        // it.
        PlayerPrefs.SetInt("dataVersion", currentVersion);
    }
    
    void LoadData()
    {
        // A missing key yields an empty string, which the final check treats as no save.
        string playerdata  = PlayerPrefs.GetString("playerData", string.Empty);
        data = null;
        
        try
        {
            // If deserialization throws, data stays null and falls through to the reset below.
            data = DeSerialize(playerdata);
            if (data != null) CheckCompatibility_OldLevelDefeated();
        }
        catch (Exception e)
        {
            Debug.Log("Error deserializing player data");
            // Shows the exception text on the level engine's error label, if a level engine
            // exists, in addition to the log.
            LevelEngine le = LevelEngine.instance;
            if (le != null)
            {
                le.errorLabel.gameObject.SetActive(true);
                le.errorLabel.text = e.Message;
            }
        }
        
        // Empty or unreadable saves are replaced with fresh defaults, which are saved immediately
        // over the stored string.
        if (string.IsNullOrEmpty(playerdata) || data == null) ClearAndSaveData();
    }
    
    string Serialize(PlayerData data)
    {
        ProtoSerializer ps = new ProtoSerializer();
        MemoryStream inMemoryBuffer = new MemoryStream();
        ps.Serialize(inMemoryBuffer, data);
    
        inMemoryBuffer.Position  = 0;
        
        // GetBuffer returns the stream's whole internal array, which can be longer than the
        // written data. Only Length bytes are encoded.
        return Convert.ToBase64String(inMemoryBuffer.GetBuffer(), 0, (int)inMemoryBuffer.Length);
    }
    
    PlayerData DeSerialize(string serData)
    {
        ProtoSerializer ps = new ProtoSerializer();
        byte[] ar = Convert.FromBase64String(serData);
        MemoryStream ms = new MemoryStream(ar);
        // Reads exactly the decoded byte count. A result of another type becomes null through the
        // as cast.
        return ps.Deserialize(ms, null, typeof(PlayerData), (int)ms.Length) as PlayerData;
    }
    
    //-----------------------------------------------------------
    public static string uidPrefName = "WCOT_UID";
    
    /// <summary>
    /// Creates a GUID on the first call and stores it under uidPrefName, so later calls return the
    /// same value from PlayerPrefs.
    /// </summary>
    public static string GetUserUID()
    {
        string result = PlayerPrefs.GetString(uidPrefName);
        if (string.IsNullOrEmpty(result))
        {
            result = System.Guid.NewGuid().ToString();
            PlayerPrefs.SetString(uidPrefName, result);
        }
        return result;
    }
    
    //---- UNITS ---------------------------------------------------
    
    public bool IsUnitSeen(string unitType)
    {
        // Seen flags are stored as "1" rather than the "True" written by SetBoolTag, so GetBoolTag
        // does not report them.
        string key = "SeenUnit_" + unitType;
        if (data.tags.ContainsKey(key) && data.tags[key] == "1") return true;
        return false;
    }
    
    public void SetUnitSeen(string unitType)
    {
        string key = "SeenUnit_" + unitType;
        // Adding the key and then assigning it covers both new and existing keys.
        if (!data.tags.ContainsKey(key)) data.tags.Add(key, "1");
        
        data.tags[key] = "1";
        SaveData();
    }
    
    //---- PRODUCT -------------------------------------------------
    public bool IsProductOwned(string productID)
    {
        // Product ownership is a bool tag keyed as storeProduct_ followed by the product id.
        string key = PlayerState._productPrefix + productID;
        return GetBoolTag(key);
    }
    
    public void SetProductOwned(string productID, bool state)
    {
        string key = PlayerState._productPrefix + productID;
        SetBoolTag(key, state);
    }
    
    //---- TAGS ----------------------------------------------------
    
    public void SetTag(string id, string value)
    {
        if (data.tags.ContainsKey(id)) data.tags[id] = value;
        else data.tags.Add(id, value);
        
        SaveData();
    }
    
    public void SetBoolTag(string id, bool value)
    {
        SetTag(id, value.ToString());
    }
    
    public bool GetBoolTag(string id)
    {
        if (data.tags.ContainsKey(id))
        {
            // Bool tags are stored as bool.ToString(), which gives "True" or "False". Any other
            // text reads as false.
            if (data.tags[id] == true.ToString()) return true;
        }
        return false;
    }
    
    //---- FEATURE UNLOCKS ---------------------------------------------------
    
    private static string _productPrefix = "storeProduct_";
    private static string _unlockFeaturePrefix = "_unlockFeature_";
    public static string _warlordProductPrefix = "warlords.warlord_";
    
    public void UnlockFeature(string id)
    {
        string key = _unlockFeaturePrefix + id;
        SetBoolTag(key, true);
    }
    
    public bool FeatureUnlocked(string id)
    {
        string key = _unlockFeaturePrefix + id;
        return GetBoolTag(key);
    }
    
    //---- WARLORDS ---------------------------------------------------
    public bool WarlordOwned(string warlordID)
    {
        // Example: "Beunor" becomes warlords.warlord_beunor, and IsProductOwned then prefixes it
        // to storeProduct_warlords.warlord_beunor.
        string key = _warlordProductPrefix + warlordID.ToLower();
        return instance.IsProductOwned(key);
    }
    
    //---- TOWER UPGRADES ---------------------------------------------------
    private static string _homeTowerUnitPrefix = "HomeTowerFriendly";
    private static string _homeTowerProductPrefix = "warlords.home_tower.";

    
    public string GetHomeTowerUnit()
    {
        return GetHomeTowerUnit(GetHomeTowerLevel());
    }
    
    public int GetHomeTowerLevel()
    {
        // The level 3 product is checked before level 2, so the highest owned tower wins. Owning
        // neither gives the base level 1.
        for (int i=3; i>=2; i--)
        {
            if (IsProductOwned(GetHomeTowerProduct(i))) return i;
        }
        return 1;
    }
    
    public string GetHomeTowerUnit(int level)
    {
        // Level 1 is the bare unit name. Any level outside 1-3 returns null.
        if (level == 1) return _homeTowerUnitPrefix;
        if (level == 2) return _homeTowerUnitPrefix + "_level2";
        if (level == 3) return _homeTowerUnitPrefix + "_level3";
        return null;
    }
    
    public string GetHomeTowerProduct(int level)
    {
        // Only levels 2 and 3 have products, which matches GetHomeTowerLevel's default of 1.
        if (level == 2) return _homeTowerProductPrefix + "level2";
        if (level == 3) return _homeTowerProductPrefix + "level3";
        return null;
    }
    
    //-- LEVELS ---------------------------------------------
    public void RegisterLevelWin(string battleID, bool hardcore, int score)
    {
        // Captured before the record is updated; otherwise a first win would already look
        // completed.
        bool firstTime = !BattleCompleted(battleID);
    
        PlayerData_Battle levelData = new PlayerData_Battle();
        // Existing records are updated in place through the reference. The completion flags are
        // only ever turned on, and score keeps its maximum.
        if (data.battles.ContainsKey(battleID)) levelData = data.battles[battleID];
        else data.battles.Add(battleID, levelData);
        
        levelData.completed = true;
        if (hardcore) levelData.completedHardcore = true;
        if (score > levelData.score) levelData.score = score;
        
        SaveData();
        
        if (firstTime) GameGlobal.RegisterFirstTimeLevelWin(battleID);
    }
    
    /// <summary>
    /// Marks the first numBattles battles, in campaign order (act by act, then battle by battle),
    /// as completed with score 0, creating records as needed.
    /// </summary>
    public void TagCompletedBattles(int numBattles)
    {
        int tagged = 0;
        // go through the campaign acts
        foreach (CampaignActDef act in campaignManager.campaignActs)
        {
            // for every battle
            foreach (CampaignBattleDef battle in act.battles)
            {
                // if we haven't tagged more than numBattles, tag
                if (tagged < numBattles)
                {
                    PlayerData_Battle levelData = GetPlayerBattle(battle.id);
                    levelData.completed = true;
                    // we don't know the score on this jump
                    levelData.score = 0;
                    Debug.Log("compatibility update for defeated level: " + battle.id);
                    tagged++;
                }
            }
        }
        
        SaveData();
    }
    
    void CheckCompatibility_OldLevelDefeated()
    {
        // A positive maxLevelDefeated is converted into per-battle records, capped at 23 battles,
        // and then zeroed so the conversion does not run again.
        if (data.maxLevelDefeated > 0)
        {
            if (data.maxLevelDefeated > 23) data.maxLevelDefeated = 23;
            TagCompletedBattles(data.maxLevelDefeated);
            data.maxLevelDefeated = 0;
            SaveData();
        }
    }
    
    public ActState GetActState(int actIndex, CampaignManager cm)
    {
        // Hardcore completion is tested first, so an act finished in both modes reports
        // CompletedHardcore.
        if (ActCompleted(cm.campaignActs[actIndex], true)) return ActState.CompletedHardcore;
        if (ActCompleted(cm.campaignActs[actIndex], false)) return ActState.Completed;
        
        // Act 0 is always at least Active. Later acts become Active once the previous act is
        // completed in normal mode.
        if (actIndex == 0 || ActCompleted(cm.campaignActs[actIndex-1], false)) return ActState.Active;
        return ActState.Locked;
    }

    public PlayerData_Battle GetPlayerBattle(string battleID)
    {
        // Creates and stores an empty record on first access, so callers can mutate the result.
        // The insertion is persisted only by a later SaveData.
        if (!data.battles.ContainsKey(battleID)) data.battles.Add(battleID, new PlayerData_Battle());
        return data.battles[battleID];
    }

    public BattleState GetBattleState(string battleID, int actIndex, CampaignManager cm)
    {
        CampaignActDef act = cm.campaignActs[actIndex];
        int battleIdx = act.IndexOfBattle(battleID);
        // A battle that is not part of this act is reported as Locked.
        if (battleIdx == -1) return BattleState.Locked;
        
        if (GetActState(actIndex, cm) == ActState.Locked) return BattleState.Locked;
        
        if (BattleCompleted(act.battles[battleIdx])) return BattleState.Completed;
        if (battleIdx == 0) return BattleState.Active;
        // Inside an unlocked act, a battle opens once the one before it is completed. For example,
        // index 2 is Active when index 1 is completed and index 2 is not.
        if (BattleCompleted(act.battles[battleIdx-1])) return BattleState.Active;
        
        return BattleState.Locked;
    }
    
    public int CalcTotalScore(CampaignManager cm)
    {
        int total = 0;
        foreach (CampaignActDef act in cm.campaignActs)
        {
            foreach (CampaignBattleDef battle in act.battles)
            {
                
                // Reading through GetPlayerBattle inserts empty records for unplayed battles, and
                // those add 0 to the total.
                PlayerData_Battle levelData = GetPlayerBattle(battle.id);
                total += (int)levelData.score;
                
            }
        }
        
        return total;
    }
    
    
    public bool BattleCompleted(string battleID, bool hardcore)
    {
        if (hardcore) 
        { 
            // A missing record counts as not completed.
            if (!data.battles.ContainsKey(battleID) || !data.battles[battleID].completedHardcore) return false;
            return true;
        }
        
        if (!data.battles.ContainsKey(battleID) || !data.battles[battleID].completed) return false;
        return true;
    }
    
    public bool BattleCompleted(string battleID)
    {
        return BattleCompleted(battleID, false);
    }
    
    public bool BattleCompleted(CampaignBattleDef battle)
    {
        return BattleCompleted(battle.id, false);
    }
    
    public bool BattleCompleted(CampaignBattleDef battle, bool hardcore)
    {
        return BattleCompleted(battle.id, hardcore);
    }
    
    /// <summary>
    /// Every battle in the act must be completed. An act with no battles counts as completed.
    /// </summary>
    public bool ActCompleted(CampaignActDef act, bool hardcore)
    {
        foreach (CampaignBattleDef battle in act.battles)
        {
            if (hardcore) { if (!BattleCompleted(battle, true)) return false; }
            else {       if (!BattleCompleted(battle, false)) return false; }
        }
        return true;
    }
    
    public int IndexOfFirstUnfinishedBattleInAct(CampaignActDef act)
    {
        // Returns -1 when every battle in the act is completed.
        for (int i=0; i<act.battles.Count; i++) if (!BattleCompleted(act.battles[i])) return i;
        return -1;
    }
    
    public CampaignBattleDef FindBattleDefByID(string battleID)
    {
        foreach (CampaignActDef act in campaignManager.campaignActs) 
            foreach (CampaignBattleDef battle in act.battles)
                if (battle.id == battleID) return battle;
    
        return null;
    }
    
    public int HighestDifficultyCompleted()
    {
        // Returns 0 when nothing is completed. difficultyLevel is truncated to int.
        int result = 0;
        foreach (CampaignActDef act in campaignManager.campaignActs) 
        {
            foreach (CampaignBattleDef battle in act.battles)
            {
                if (BattleCompleted(battle) && battle.difficultyLevel > result) result = (int)battle.difficultyLevel;
            }
        }
        return result;
    }
    
    //-------------------------------------------------------------------
    // Inventory
    //-------------------------------------------------------------------
    
    public void SetItem(int slot, Item item)
    {
        SetItem(slot, item, false);
    }
    
    /// <summary>
    /// Slot layout: 0-50 stash, 100-199 equipment, 5000 upward market stock. Putting an item into
    /// an equipment slot records the first equip, and clearing a visible stash slot pulls the first
    /// hidden stash item into it. deferDataSave skips the save so bulk callers can save once at the
    /// end.
    /// </summary>
    public void SetItem(int slot, Item item, bool deferDataSave)
    {
        if (data.inventory.ContainsKey(slot)) data.inventory[slot] = item;
        else data.inventory.Add(slot, item);
        
        // if we equipped something, register that
        if (slot >= 100 && slot < 200 && item != null) RegisterFirstTimeEquip();
        
        // if we removed something, see if we can move
        // invisible items to the visible area
        if (item == null) FillSlotFromNonVisibleSlots(slot); 

        if (!deferDataSave) SaveData();
    }

    //--------------------------------------
    
    private static string _firstTimeEquipTag = "tag_firstTimeEquip";
    
    private void RegisterFirstTimeEquip()
    {
        // remember our first time equip
        if (!EverEquippedItem())
        {
            SetBoolTag(_firstTimeEquipTag, true);
        }
    }
    
    public bool EverEquippedItem()
    {
        return GetBoolTag(_firstTimeEquipTag);
    }
    
    //--------------------------------------
    
    public bool HasItemsInInventory()
    {
        // Only the visible stash slots are checked; hidden overflow and equipment are ignored.
        for (int i=0; i<=_lastVisibleSlot; i++) if (GetItem(i) != null) return true;
        return false;
    }

    /// <summary>
    /// Rings map to 103 here, although IsAllowedAtSlot also accepts 104.
    /// </summary>
    public int GetSlotForType(string type)
    {
        if (type == "sword") return 100;
        if (type == "armor") return 101;
        if (type == "amulet") return 102;
        if (type == "ring") return 103;
        return -1;
    }
    
    public bool IsAllowedAtSlot(Item item, int slot)
    {
        // A null item (a clear) is allowed in any slot, and any item fits a stash slot below 100.
        if (item == null) return true;
        // stash slots
        if (slot < 100) return true;
    
        if (item.type == "sword" && slot == 100) return true;
        if (item.type == "armor" && slot == 101) return true;
        if (item.type == "amulet" && slot == 102) return true;
        if (item.type == "ring" && (slot == 103 || slot == 104)) return true;
        
        return false;
    }

    void FillSlotFromNonVisibleSlots(int slot)
    {
        // Only visible slots are refilled. Example: clearing slot 5 moves the first item found in
        // slots 18-50 into slot 5 and empties its old slot. That nested clear stops here because
        // the hidden slot is above _lastVisibleSlot.
        if (slot > _lastVisibleSlot) return;
        
        for ( int i = _lastVisibleSlot+1; i<=50; i++)
        {
            Item item = GetItem(i);
            if (item != null)
            {
                SetItem(slot, item);
                SetItem(i, null);
                return;
            }
        }
    }
    
    public Item GetItem(int slot)
    {
        if (data.inventory.ContainsKey(slot)) return data.inventory[slot];
        return null;
    }
    
    public int FindFirstEmptyStashSlot()
    {
         // Scans stash slots 0-50 with the visible slots first, so new items fill the visible area
         // before the overflow.
         for (int i=0; i<=50; i++) 
         { 
            if (!data.inventory.ContainsKey(i) || data.inventory[i] == null) return i;
         }
        
        // just in case, return the last one
        return 50;
    }
    
    public void AddToStash(Item item)
    {
        int slot = FindFirstEmptyStashSlot();
        SetItem(slot, item);
    }
    
    /// <summary>
    /// Returns the key of the first matching entry found while enumerating, or -1 if none matches.
    /// </summary>
    public int FindItem(Item item)
    {
        foreach (KeyValuePair<int, Item> pair in data.inventory)
        {
            if (pair.Value == item) return pair.Key;
        }
        return -1;
    }
    
    public float SellItem(Item item)
    {
        // An item that is not in the inventory sells for 0 and grants no coins.
        if (item == null) return 0f;
        
        int slot = FindItem(item);
        if (slot != -1) 
        {
            // remove from inventory
            float value = item.GetSellValue();
            // The sell value is read before the slot is cleared. Clearing a visible slot may pull
            // a hidden item into it.
            SetItem(slot, null);
            // give the player coins
            AddCoins(value); 
            return value;
        }
        
        return 0f;
    }
    
    //------ STOCK -----------------------------------
    
    private static int _stockViewOffsetMin = 0; // minimum level
    /// <summary>
    /// The market shows items from the reference level up to this many levels above it.
    /// </summary>
    private static int _stockViewOffsetMax = 2; // maximum level 
    
    /// <summary>
    /// Length of one stock window in minutes. CalculateRestockTime aligns restock times to
    /// multiples of this.
    /// </summary>
    private static float _generateTimeIntervalMins = 180; // every 3 hours
    
    private static int _genLevelPeriod = 1;
    private static int _genStartLevel = 1;
    /// <summary>
    /// Generation runs two levels past 33, the cap that ItemVisibleInMarket applies, so the top
    /// view range 33-35 is stocked.
    /// </summary>
    private static int _genEndLevel = 33 + _stockViewOffsetMax;
    
    /// <summary>
    /// Each level gets 1 artifact, 2 legendaries and 2 epics, so levels 1-35 give 175 stock items
    /// per restock.
    /// </summary>
    private static int _perPeriodArtifacts = 1;
    private static int _perPeriodLegendaries = 2;
    private static int _perPeriodEpics = 2;
    
    /// <summary>
    /// Passed to GenerateItem as the minimum affix roll for market items.
    /// </summary>
    private static float _affixMinRollForMarketItems = 0.65f;
    
    void ClearStock()
    {
        // Each cleared slot is saved individually because the default SetItem overload is used.
        for (int i = _stockSlot; i <= _stockSlot + _stockMaxItems; i++) if (GetItem(i) != null) SetItem(i, null);
    }

    public void GenerateStock()
    {
        // The steps run in order: clear the stock, stamp the window start, seed from that stamp,
        // then generate. Generations within the same window therefore start from the same random
        // seed.
        ClearStock();
        data.lastRestockTime = CalculateRestockTime();
        
        SetRandomSeed();
        
        ItemManager.Init();
        
        int lvl = _genStartLevel;
        while (lvl <= _genEndLevel)
        {
            GenerateStockAtLevel(lvl, Rarity.Epic);
            GenerateStockAtLevel(lvl, Rarity.Legendary);
            GenerateStockAtLevel(lvl, Rarity.Artifact);
            lvl += _genLevelPeriod;
        }
        
        // keep these so that we can check to see
        // if they change and generate new items
        data.lastRestockRelevantLevel = HighestDifficultyCompleted();
        // One save covers the deferred stock inserts and both restock fields.
        SaveData();
        
        // Re-randomizes the seed so later random calls do not follow the restock sequence.
        RandomExt.RandomizeSeed();
    }
    
    void GenerateStockAtLevel(int lvl, Rarity rarity)
    {
        int numItems = 0;
    
        if (rarity == Rarity.Artifact) numItems = _perPeriodArtifacts;
        else if (rarity == Rarity.Legendary) numItems = _perPeriodLegendaries;
        else if (rarity == Rarity.Epic) numItems = _perPeriodEpics;
            
        for (int i=0; i<numItems; i++)
        {
            
            Item item = ItemManager.instance.GenerateItem(lvl, rarity, _affixMinRollForMarketItems);
            AddToStock(item);
        }
    }
    
    void AddToStock(Item item)
    {
        // Fills the first empty stock slot without saving. If every stock slot is full, the item
        // is not stored.
        for (int i = _stockSlot; i <= _stockSlot + _stockMaxItems; i++) 
            if (GetItem(i) == null) { SetItem(i, item, true); return; }
    }
    
    public List<Item> GetStockItems()
    {
        List<Item> res = new List<Item>();
        for (int i=_stockSlot; i<=_stockSlot + _stockMaxItems; i++)
        {
            Item item = GetItem(i);
            if (item != null) res.Add(item);
        }
        
        return res;
    }
    
    //-------- STOCK: buying
    
    public void RemoveFromStock(Item item)
    {
        for (int i=_stockSlot; i<=_stockSlot + _stockMaxItems; i++)
        {
            if (GetItem(i) == item) 
            {
                SetItem(i, null);
                return;
            }
        }
    }
    
    //-------- STOCK: timing
    
    // same seed between restocks
    void SetRandomSeed()
    {
        // Minutes since the reference moment, reduced modulo 999999 to form the seed. For example,
        // 1,000,179 minutes gives seed 180.
        double diff = (data.lastRestockTime - GetMinDateTime()).TotalMinutes;

        int seed = (int)(diff % 999999);
        
        UnityEngine.Random.seed = seed;
    }
    
    // since seed is calculated as max is 999999,
    // absolute restock times are not guaranteed to be unique
    DateTime CalculateRestockTime()
    {
        DateTime nowTime = DateTime.UtcNow;
        
        double diff = (nowTime - GetMinDateTime()).TotalMinutes;
        // Floors to whole windows. Example: 400 minutes after the reference gives 2 windows, so
        // the restock time is 360 minutes after it.
        int intervalsPassed = Mathf.FloorToInt((float)diff / _generateTimeIntervalMins);
        double restockMinutes = intervalsPassed * _generateTimeIntervalMins;
        
        return GetMinDateTime().AddMinutes(restockMinutes);
    }
    
    DateTime GetMinDateTime()
    {
        // Fixed reference moment from which restock windows and seeds are measured.
        return new DateTime(2012, 10, 7, 0, 0, 0);
        
    }
    
    public bool ItemVisibleInMarket(Item item, float rlvl)
    {
        // The visible range runs from rlvl to rlvl+2. For example, rlvl 10 shows levels 10-12, and
        // rlvl 40 is clamped to 33 and shows 33-35.
        if (rlvl > 33) rlvl = 33;
    
        if (item.level >= rlvl + _stockViewOffsetMin && item.level <= rlvl + _stockViewOffsetMax) return true;        
        return false;
    }

    //------------------------------------------------------------------------
    public TimeSpan TimeToRestock()
    {
        // Time left until the current window ends. The result is negative once that time has
        // passed.
        return data.lastRestockTime.AddMinutes((double)PlayerState._generateTimeIntervalMins) - DateTime.UtcNow;
    }
    
    //--- Warlords -----------------------------------------------
    public WarlordDefinition GetActiveWarlord()
    {
        // Defaults to Beunor on first access. The stored id is then looked up in
        // WarlordDef.warlords.
        if (!data.tags.ContainsKey("ActiveWarlord"))
        {
            data.tags.Add("ActiveWarlord", ("Beunor"));
            SaveData();
        }
        
        string defID = data.tags["ActiveWarlord"];
        return WarlordDef.warlords[defID];
    }

    public void StoreItemsForActiveWarlord()
    {
        WarlordDefinition def = GetActiveWarlord();
        // Copies the 21 equipment slots 100-120 into this warlord's storage range, which starts at
        // itemStorageSlot. Empty slots are copied as null.
        for (int i=0; i<=20; i++)
        {
            Item item = GetItem(100 + i);
            SetItem(def.itemStorageSlot + i, item);
        }
        
        SaveData();
    }
    
    public void RestoreItemsForActiveWarlord()
    {
        WarlordDefinition def = GetActiveWarlord();
        for (int i=0; i<=20; i++)
        {
            Item item = GetItem(def.itemStorageSlot + i);
            SetItem(100 + i, item);
        }
        
        SaveData();
    }
    
    /// <summary>
    /// Gear must be stored before the tag changes and restored after it; storing after the change
    /// would overwrite the new warlord's saved gear. The direct tag assignment relies on the key
    /// existing, which GetActiveWarlord ensures.
    /// </summary>
    public void SetActiveWarlord(string warlordID)
    {
        StoreItemsForActiveWarlord();
        
        data.tags["ActiveWarlord"] = warlordID;
        
        RestoreItemsForActiveWarlord();
    }
}
