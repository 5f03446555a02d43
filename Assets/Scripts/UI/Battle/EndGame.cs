/*
 * Runs the end-of-battle screen. It freezes game time, shows victory or defeat, and lays out one
 * tappable chest per remaining chest in the level, up to 12, plus a boss chest on victory. Taps on
 * chests roll crystals or items through LevelEngine and destroy the tapped chest. Update keeps
 * polling the two counters and reveals the continue button once every chest has been opened.
 */
using UnityEngine;


public class EndGame : MonoBehaviour {
  
  public UIGrid chestGrid;
  public UITreasureChest uiChestPrefab;
  public UILabel crystalsRolledPrefab;
  public GameObject myContinueButton;
  public GameObject winAward;
  public UITreasureChest bossChest;
  public UILabel outcomeLabel;
  public GameObject remainingLoot;
  public UILabel endLevelCrystalAward;
  
  /// <summary>
  /// These count unopened chests. They are decremented on each tap, and Update shows the continue
  /// button when both reach zero.
  /// </summary>
  private int chestCount = 0;
  private int bossChestCount = 0;
  
  void Start() {
    endLevelCrystalAward.text = string.Empty;
  }

  /// <summary>
  /// Awake runs before Start, so the chest layout and outcome are set up before the crystal label
  /// is cleared. A winner value of 0 is treated as the player's victory.
  /// </summary>
  void Awake() {
    Time.timeScale = 0;
    myContinueButton.SetActive(false);
    SpawnRemainingChests();

    if (LevelEngine.instance.winner == 0)
    {
      outcomeLabel.text = "Victory !";
      winAward.SetActive (true);
      Vector3 awardPos = winAward.transform.localPosition;
      // The award is placed lower when the chest grid is shown and higher when there are no
      // chests.
      if (chestCount > 0) {
        awardPos.y = -90f;
      } else {
        awardPos.y = 70f;
      }
      winAward.transform.localPosition = awardPos;
      // The boss chest counts only on victory. On defeat it stays 0, so only the regular chests
      // gate the continue button.
      bossChestCount = 1;
    }
    else
    {
      outcomeLabel.text = "Defeat !";
      winAward.SetActive (false);
    }
  }
  
  void OnEnable() {
    EasyTouchExt.On_TapOrDoubleTap += OnSimpleTap;
  }
  void OnDisable() {
    EasyTouchExt.On_TapOrDoubleTap -= OnSimpleTap;
  }

  void SpawnRemainingChests() {
    chestCount = LevelEngine.instance.CountActiveChests();
    
    if(chestCount == 0) {
      remainingLoot.SetActive(false);
      return;
    }
    else
    {
      remainingLoot.SetActive(true);
    }
    // The stored count is capped too, so it always matches the chests actually spawned.
    if(chestCount > 12) {
      chestCount = 12;
    }
    
    // Each chest is named "EndGameChest" because OnSimpleTap identifies taps by that name.
    for(int i = 0; i < chestCount; ++i) {
      UITreasureChest chestObj = Instantiate(uiChestPrefab) as UITreasureChest;
      chestObj.gameObject.name = "EndGameChest";
      
      chestObj.gameObject.AttachAndNormalize(chestGrid.gameObject);
      chestObj.gameObject.transform.localScale = Vector3.one * 0.8f;
    }
    Vector3 chestGridPos = chestGrid.gameObject.transform.localPosition;
    float gridColumns = chestCount;
    if(gridColumns > 6) {
      gridColumns = 6;
    }
    // The grid is offset by half of columns × 100, then moved back by 50. For example, 4 chests
    // give −150, and 12 chests, capped at 6 columns, give −250.
    chestGridPos.x = -(gridColumns * 100) / 2 + 50;
    
    chestGrid.gameObject.transform.localPosition = chestGridPos;
    chestGrid.Reposition();
  }

  void OnSimpleTap(Gesture gest, bool isDouble) {
    if(gest.pickObject == null) {
      return;
    }
    SoundPlayer sPlayer = SoundPlayer.instance;

    if(gest.pickObject.name == "EndGameChest") {
      LevelEngine levelEngine = LevelEngine.instance;
      int rollType = levelEngine.LevelLootRollType();
      // A chest is consumed and removed whatever roll type comes back, even one that is neither 0
      // nor 1.
      if(rollType == 0) { // Crystals
        UILabel newCrystalsLabel = Instantiate(crystalsRolledPrefab) as UILabel;
        newCrystalsLabel.gameObject.AttachAndNormalize(this.gameObject);
        newCrystalsLabel.gameObject.transform.position = gest.pickObject.transform.position;
        newCrystalsLabel.gameObject.transform.localScale = new Vector3(32f, 32f, 1.0f);
        int crystalsRolled = levelEngine.LevelLootRollCrystals();
        levelEngine.playerState.AddCoins(crystalsRolled);
        // The label is removed three seconds after it is created.
        newCrystalsLabel.text = string.Empty + crystalsRolled.ToString() + " \u0084";
        Destroy(newCrystalsLabel.gameObject, 3);
        sPlayer.PlaySound("Battle", "ChestCrystalDrop", 1f, false);
      } else if(rollType == 1){ // Item
        Item newItem = levelEngine.LevelLootRollItem();
        levelEngine.playerState.AddToStash(newItem);
        ItemInfo itemInfo = Instantiate(levelEngine.itemInfoPrefab) as ItemInfo;
        itemInfo.ShowItem(newItem, SellCallback, ItemInfo.Options.SellKeep, string.Empty);
        string dropSound = "Chest" + newItem.rarity.ToString() + "Drop";
        sPlayer.PlaySound("Battle", dropSound, 1f, false);
      }
      chestCount--;
      Destroy(gest.pickObject);
    } else if(gest.pickObject.name == "BossChest") {
      HighlightManager.Clear("endbattle.bosschest");
      LevelEngine levelEngine = LevelEngine.instance;
      // A boss chest is always at least Epic. On a first-time normal or hardcore win of a battle
      // whose firstTimeWinLoot is "legendary", it is replaced by a guaranteed Legendary.
      Item bossItem = ItemManager.instance.GenerateItemMinRarity(LevelEngine.DifficultyLevel, Rarity.Epic);
      if(LevelEngine.endGameScore.firstTimeNormal || LevelEngine.endGameScore.firstTimeHardcore) {
        CampaignBattleDef levelDef = levelEngine.playerState.FindBattleDefByID(LevelEngine.BattleID);
        if(levelDef.firstTimeWinLoot == "legendary" ) {
          bossItem = ItemManager.instance.GenerateItem(LevelEngine.DifficultyLevel, Rarity.Legendary);
        }
      }
      
      levelEngine.playerState.AddToStash(bossItem);
      ItemInfo itemInfo = Instantiate(levelEngine.itemInfoPrefab) as ItemInfo;
      itemInfo.ShowItem(bossItem, SellCallback, ItemInfo.Options.SellKeep, string.Empty);
      bossChestCount--;
      Destroy(gest.pickObject);
      
      string dropSound = "Chest" + bossItem.rarity.ToString() + "Drop";
      sPlayer.PlaySound("Battle", dropSound, 1f, false);
    }
  }

  /// <summary>
  /// Handed to ItemInfo so that choosing Sell removes the just-stashed item through the player
  /// state.
  /// </summary>
  void SellCallback(Item item) {
    LevelEngine.instance.playerState.SellItem(item);
  }

  void OnIconButtonClicked(IconButton ib) {
    Application.LoadLevel("OutOfGame");
  }

  /// <summary>
  /// The button stays inactive until every chest has been opened.
  /// </summary>
  void Update() {
    if(chestCount == 0 && bossChestCount == 0) {
      myContinueButton.SetActive(true);
    }
  }
}
