/*
 * Runs the out-of-game map and menu screen. Awake loads the campaign and unit definitions, builds
 * the act flags and menu entries, and then publishes the component through the static instance.
 * Start initialises items and sounds and begins the arrival flow. That flow first applies every
 * unlock earned by completed battles, and after a battle it opens the menu on a random tab. The
 * keys of menuItems serve as tab names, feature names and highlight ids throughout. StartBattle
 * copies a battle definition into LevelEngine's static fields and shows the loading panel.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MEOutOfGame : MonoBehaviour {

	public static string _version_suffix = "-web";
	public static string _WCOT_Version = "Warlords RTS, r1.031" + _version_suffix;
	public static string _StorePath_Android = "https://play.google.com/store/apps/details?id=com.cylevex.warlords_rts";
	public static string _StorePath_IOS = "https://itunes.apple.com/app/warlords-rts/idYOUR_APP_ID?ls=1&mt=8";
	public static string cheatFilename = "cheat.txt";
	public static MEOutOfGame instance = null;
	public static bool FirstTimeOnMainMenu = true;
	/// <summary>
	/// 1 means hardcore, and StartBattle checks for exactly 1; any other value plays normally.
	/// </summary>
	public static int difficultyMode = 0; // normal or hardcore
	public GameObject menuPanel;
	public GameObject unitPanel;
	public GameObject spellPanel;
	public GameObject heroPanel;
	public GameObject warlordsPanel;
	public GameObject marketPanel;
	public GameObject gamblePanel;
	public GameObject mapMask;
	public LoadingPanel loadingPanel;
	public GameObject rateUsWindow;
	public ActFlag actFlagPrefab;
	public GameObject mapHolder;
	public GameObject flagAnchor;
	public UIGrid menuGrid;
	public MainMenuItem menuItemPrefab;
	public GameObject settingsMenu;
	public CrystalShop crystalShop;
	public TextAsset unitDefinitionsCommon;
	public MEUnitDefinition unitDefinitions = new MEUnitDefinition ();
	public CampaignManager campaignManager = new CampaignManager();
	public SoundPlayer soundPlayer;
	public UILabel dialogText;
	public GameObject dialogPanel;
	public IconButton chooseLevelButton;
	public UILabel goldCoinsLabel;
	public PlayerState playerState;
	public InfoDialog infoDialog;
	public UnitUpgradeWindow unitUpgradeWindow;
	public ResetAllWindow resetAllWindow;
	/// <summary>
	/// Set to one past the highest defeated level each time the screen is entered.
	/// </summary>
	public static int nextLevelToPlay = 0;
	public static AudioClip lclip;
	/// <summary>
	/// Set by ShowDialog and invoked by DialogAnswer; a newer ShowDialog replaces it.
	/// </summary>
	private Action<bool> currentDialogCallback;
	
	private static float _openShopChance = 0.25f;
	private static float _openShopMaxCrystals = 500f;

	// cached references
	public ActWindow actWindow;
	/// <summary>
	/// Each key is used as a tab name in SetTab, as a feature name with "Menu" appended, and as a
	/// highlight id after "menu.item.". An empty unlockBattle means the tab unlocks on the first
	/// arrival. displayGroup decides which tabs can be picked at random after a win or a loss;
	/// Gamble is left at none, so it is never picked.
	/// </summary>
	public static Dictionary<string, MenuItem> menuItems = new Dictionary<string, MenuItem>{
		{"Warlords", new MenuItem{displayName = "Warlords", unlockBattle = string.Empty, displayGroup = MenuItem.RandomDisplayGroup.afterLose}},
		{"Inventory", new MenuItem{displayName = "Inventory", order = 1, unlockBattle = string.Empty, displayGroup = MenuItem.RandomDisplayGroup.afterWin}},
		{"Army", new MenuItem{displayName = "Army", order = 2, unlockBattle = "c1-2", displayGroup = MenuItem.RandomDisplayGroup.afterWin}},
		{"Magic", new MenuItem{displayName = "Magic", order = 4, unlockBattle = "c2-1", displayGroup = MenuItem.RandomDisplayGroup.afterLose}},
		{"Market", new MenuItem{displayName = "Market", order = 3, unlockBattle = "c2-2", displayGroup = MenuItem.RandomDisplayGroup.afterWin}},
		{"Gamble", new MenuItem{displayName = "Gamble", order = 5, unlockBattle = "c2-5"}}
	};
	public UnitInfo unitInfoPrefab;
	public FlyingNews flyingNewsPrefab;
	/// <summary>
	/// Prefix of the per-battle bool tag that marks a battle's unlocks as already applied.
	/// </summary>
	private static string _battleCheckedPrefix = "_battle_unlock_checked_";
	
	/// <summary>
	/// Static description of one menu tab; Init_Menu fills instance with the widget it creates.
	/// </summary>
	public class MenuItem {
		public enum RandomDisplayGroup {none, afterWin, afterLose}
		public string displayName = string.Empty;
		public int order = 0;
		public string unlockBattle = string.Empty;
		public MainMenuItem instance;
		public RandomDisplayGroup displayGroup = RandomDisplayGroup.none;
	}

	public void OpenSettings() {
		settingsMenu.SetActive(true);
	}

	public void MenuPanelVisible(bool visible) {
		if(visible) {
			menuPanel.SetActive(true);
		} else {
			menuPanel.SetActive(false);
		}
	}

	/// <summary>
	/// Lock state is refreshed first so that unlocks applied since Awake are shown; opening always
	/// starts on the Warlords tab.
	/// </summary>
	public void OpenMenu() {
		Init_Menu_LockState ();
		MenuPanelVisible (true);
		MapMask (true);
		ChooseMenuItem ("Warlords");
	}

	private IEnumerator PlayIt() {
		WWW clip = new WWW ("file://c://sasa.ogg");
		while (!clip.isDone) {
			yield return null;
		}
		AudioClip lclip = clip.audioClip;
		AudioSource audioSource = gameObject.AddComponent<AudioSource>();
		audioSource.audio.clip = lclip;
		audio.Play();
	}

	public string currentMenuTab = string.Empty;
	/// <summary>
	/// Turns off the open tab's panel before forgetting it, so the panel does not stay active
	/// behind the hidden menu.
	/// </summary>
	public void CloseMenu() {
		if(currentMenuTab != string.Empty) {
			SetTab (currentMenuTab, false);
		}
		currentMenuTab = string.Empty;
		MenuPanelVisible (false);
		MapMask (false);
	}

	/// <summary>
	/// Depth becomes the mask's local z position.
	/// </summary>
	public void MapMask(bool visible, float depth) {
		mapMask.SetActive(visible);
		mapMask.transform.localPosition = new Vector3 (0f, 0f, depth);
	}
	
	public void MapMask(bool visible) {
		MapMask (visible, 0);
	}

	public void UpdateUnitStats() {
		unitPanel.GetComponent<UnitPanelManager>().RefreshUnitStats();
	}

	public void ShowDialog(string text, Action<bool> callback) {
		dialogText.text = text;
		currentDialogCallback = callback;
		dialogPanel.SetActive (true);
	}

	/// <summary>
	/// Hides the dialog, then passes the answer to the callback from the latest ShowDialog, if
	/// there is one.
	/// </summary>
	public void DialogAnswer(bool answer) {
		dialogPanel.SetActive (false);
		if(currentDialogCallback != null) {
			currentDialogCallback (answer);
		}
	}

	/// <summary>
	/// Order matters here: campaign definitions must be loaded before Init_ActFlags iterates the
	/// acts, and playerState must exist before the flags read act states.
	/// </summary>
	void Awake() {
		campaignManager.LoadDefinitions();

		playerState = new PlayerState();
		// Common definitions are added first, then those from LevelEngine's file when it returns
		// non-null.
		unitDefinitions.AddDefinitions (unitDefinitionsCommon.text);
		string unitDefText = LevelEngine.GetUnitDefinitionFromFile ();
		if(unitDefText != null) {
			unitDefinitions.AddDefinitions (unitDefText);
		}
		Init_ActFlags();
		Init_Menu ();
		// Puts the game back to normal speed, whatever time scale the previous scene left.
		Time.timeScale = 1f;
		// Published last, so other scripts only reach the instance once the definitions, flags and
		// menu exist.
		MEOutOfGame.instance = this;
	} // Awake

	void OnDisable() {
		MEOutOfGame.instance = null;
	} // OnDisable

	void Start() {
		WCOTTools.UnloadAssets();
		ItemManager.Init ();
		soundPlayer.PreloadSounds ("UI");
		UpdateAll_ArriveOnLevel ();
	} // Start

	public void UpdateAll_ArriveOnLevel() {
		SoundPlayer.instance.UpdateVolumes ();
		StartCoroutine (StartOOGFlow());
		Init_StateValues();
	}

	/// <summary>
	/// Unlocks run to completion, including any popups they wait on, before the random menu is
	/// opened.
	/// </summary>
	private IEnumerator StartOOGFlow() {
		yield return StartCoroutine(CheckAllUnlocks());
		yield return StartCoroutine(CheckOpenRandomMenu());
		yield return null;
	}

	private void HighlightRandomWarlord() {
		List<string> availableWarlords = new List<string>();
		foreach(string warlord in WarlordDef.warlords.Keys) {
			HighlightManager.Clear("warlords.icon."+warlord.ToLower());
			HighlightManager.Clear("warlords.select."+warlord.ToLower());
			if(!PlayerState.instance.WarlordOwned(warlord)) {
				availableWarlords.Add(warlord);
			}
		}

		if(availableWarlords.Count > 0) {
			int index = UnityEngine.Random.Range(0, availableWarlords.Count);
			string warlordName = availableWarlords[index].ToLower();
			HighlightManager.Set("warlords.icon."+warlordName);
			HighlightManager.Set("warlords.select."+warlordName);
		}
	}

	private IEnumerator CheckOpenShop() {
		if(LevelEngine.endGameScore.battleID != string.Empty && PlayerState.instance.data.goldCoins < _openShopMaxCrystals && LevelEngine.endGameScore.battleID != string.Empty &&
			!LevelEngine.endGameScore.playerWin) {
			
			if(StoreManager.instance.storeReady) {
				float wheelValue = UnityEngine.Random.value;
				if(wheelValue < _openShopChance) {
					ShowCrystalShop();
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Destroys every existing ActFlag immediately, so no old flag remains when they are rebuilt.
	/// It then creates one flag per act; act index i is also the index passed to GetActState.
	/// </summary>
	public void Init_ActFlags() {
		UnityEngine.Object[] previousFlags = FindObjectsOfType(typeof(ActFlag));
		Debug.Log ("reset flags, found: " + previousFlags.Length);
		foreach(UnityEngine.Object prev in previousFlags) {
			GameObject trgt = (prev as ActFlag).gameObject;
			DestroyImmediate(trgt);
		}

		for(int i = 0; i < campaignManager.campaignActs.Count; i++) {
			CampaignActDef actDef = campaignManager.campaignActs[i];
			ActFlag flag = Instantiate(actFlagPrefab) as ActFlag;
			flag.gameObject.AttachAndNormalize(flagAnchor);
			flag.InitFromAct(actDef, playerState.GetActState(i, campaignManager), mapHolder);
		}
	}

	public void Init_StateValues() {
		// Example: maxLevelDefeated 3 gives nextLevelToPlay 4.
		nextLevelToPlay = playerState.data.maxLevelDefeated + 1;
		StartMusic ();
	}

	public void StartMusic() {
		soundPlayer.PlayMusic ("OOGMusic", "IntroScore");
	}

	void PlayerStateTest() {
		if(playerState.data.upgradeLevels.ContainsKey("jojo")) {
			playerState.data.upgradeLevels["jojo"] += 2;
		} else {
			playerState.data.upgradeLevels.Add("jojo", 10);
		}
		playerState.data.maxLevelDefeated = 2;
		playerState.data.goldCoins = 1376;
		playerState.SaveData();
		Debug.Log (playerState.data.upgradeLevels["jojo"]);
	}


	void OnGUI() {
		if(Input.GetKey(KeyCode.Escape)) {
			Application.Quit();
		}
	}

	void Update() {
		// The cast to int drops any fraction before display.
		goldCoinsLabel.text = ((int)playerState.data.goldCoins).ToString();
	}

	public void LoadCheat() {
	}

	/// <summary>
	/// Everything the battle scene needs travels through LevelEngine's static fields.
	/// FirstTimeOnMainMenu is cleared so the next arrival is not treated as the first.
	/// </summary>
	public void StartBattle(CampaignBattleDef bdef) {
		MEOutOfGame.FirstTimeOnMainMenu = false;
		LevelEngine.BattleID = bdef.id;
		LevelEngine.DifficultyLevel = bdef.difficultyLevel;
		LevelEngine.BattleDisplayName = bdef.battleName;
		LevelEngine.BattleMap = bdef.mapName;
		LevelEngine.AIMonsterPower = (int)bdef.aiMonsterPower;
		// In hardcore each power is cast to int separately before adding, so fractions are dropped
		// from each; 2.5 and 1.5 would give 2 + 1 = 3.
		if(MEOutOfGame.difficultyMode == 1) {
			LevelEngine.HardcoreMode = true;
			LevelEngine.AIMonsterPower += (int)bdef.HardcoreAIMonsterPower;
		} else {
			LevelEngine.HardcoreMode = false;
		}
		loadingPanel.gameObject.SetActive (true);
		loadingPanel.StartLoadLevel ();
	}

	/// <summary>
	/// The shop panel opens only if StoreManager passes success to the callback.
	/// </summary>
	public void ShowCrystalShop() {
		StoreManager.instance.TryStore(CrystalShopCallback);
	}

	private void CrystalShopCallback(bool success) {
		if(success) {
			crystalShop.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Locked acts are ignored. The act id is turned back into its index to look up its state.
	/// </summary>
	public void OpenCampaignWindow(CampaignActDef act) {
		if(playerState.GetActState(campaignManager.IndexOfAct(act.id), campaignManager) != PlayerState.ActState.Locked) {
			actWindow.SetAct (act);
			actWindow.gameObject.SetActive (true);
			SoundPlayer.instance.PlaySound ("UI", "OpenActWindow");
		}
	}

	/// <summary>
	/// Creates one MainMenuItem per menuItems entry under menuGrid and stores it in the entry's
	/// instance field, which SetTab depends on. Each item gets a Highlight with id
	/// menu.item.&lt;key&gt;.
	/// </summary>
	private void Init_Menu() {
		foreach (KeyValuePair<string, MenuItem> itm in menuItems) {
			MainMenuItem item = Instantiate(menuItemPrefab) as MainMenuItem;
			item.Init(itm.Key, itm.Value.displayName, itm.Value.order);
			itm.Value.instance = item;
			item.gameObject.AttachAndNormalize(menuGrid.gameObject);
			Highlight hl = item.gameObject.AddComponent<Highlight>();
			hl.id = "menu.item." + itm.Key;
			hl.offset = new Vector3(-410f,-10f,-80f);
		}
		Init_Menu_LockState ();
		menuGrid.repositionNow = true;
	}

	/// <summary>
	/// Includes inactive children, so hidden entries are also locked or unlocked according to their
	/// &lt;key&gt;Menu feature.
	/// </summary>
	private void Init_Menu_LockState() {
		MainMenuItem[] menus = menuGrid.gameObject.GetComponentsInChildren<MainMenuItem>(true);
		foreach(MainMenuItem menu in menus) {
			string featureName = menu.id + "Menu";
			if(PlayerState.instance.FeatureUnlocked(featureName)) {
				menu.SetLocked (false);
			} else {
				menu.SetLocked (true);
			}
		}
	}

	/// <summary>
	/// Choosing the tab that is already open does nothing. Otherwise every tab is turned off before
	/// the new one is turned on, and its highlight is cleared.
	/// </summary>
	public void ChooseMenuItem(string tabName) {
		if(tabName != currentMenuTab) {
			foreach (KeyValuePair<string, MenuItem> itm in menuItems) {
				SetTab(itm.Key, false);
			}
			SetTab(tabName, true);
			HighlightManager.Clear("menu.item." + tabName);
			currentMenuTab = tabName;
		}
	}

	/// <summary>
	/// The dictionary indexer throws for names that are not in menuItems, and instance stays null
	/// until Init_Menu has run. Names without a panel case only change the selection look.
	/// </summary>
	private void SetTab(string tabName, bool state) {
		menuItems [tabName].instance.SetSelected (state);
		if(tabName == "Army") {
			unitPanel.SetActive(state);
		} else if (tabName == "Inventory") {
			heroPanel.SetActive(state);
		} else if (tabName == "Magic") {
			spellPanel.SetActive(state);
		} else if (tabName == "Warlords") {
			warlordsPanel.SetActive(state);
		} else if (tabName == "Market") {
			marketPanel.SetActive(state);
		} else if (tabName == "Gamble") {
			gamblePanel.SetActive(state);
		}
	}

	/// <summary>
	/// Acts only after returning from a battle, which a non-empty endGameScore.battleID indicates.
	/// </summary>
	private IEnumerator CheckOpenRandomMenu() {
		if(LevelEngine.endGameScore.battleID != string.Empty) {
			string menu = GetRandomMenuItem(LevelEngine.endGameScore.playerWin);
			OpenMenu ();
			ChooseMenuItem(menu);
		}
		yield return null;
	}

	/// <summary>
	/// Picks uniformly among unlocked tabs whose displayGroup matches the outcome. For example,
	/// after a win with Inventory and Army unlocked and Market locked, each of those two has a 1/2
	/// chance. With no candidate it falls back to the first entry the dictionary enumerates.
	/// </summary>
	public string GetRandomMenuItem(bool playerWin) {
		
		MenuItem.RandomDisplayGroup g;
		if(playerWin) {
			g = MenuItem.RandomDisplayGroup.afterWin;
		} else {
			g = MenuItem.RandomDisplayGroup.afterLose;
		}
		List<string> menus = (from a in menuItems where (a.Value.displayGroup == g) select a.Key).Where(a => PlayerState.instance.FeatureUnlocked(a+"Menu")).ToList();
		if(menus.Count > 0) {
			int index = UnityEngine.Random.Range(0, menus.Count);
			return menus[index];
		} else {
			return (from a in menuItems select a).First().Key;
		}
	}

	/// <summary>
	/// The empty battle id is processed first, which applies the starting unlocks whose
	/// unlockBattle is empty. Each battle's unlocks run at most once per saved tag. The tag is set
	/// only after all five checks, so a pass that is interrupted repeats next time.
	/// </summary>
	private IEnumerator CheckAllUnlocks() {
		List<string> allBattles = new List<string>();
		allBattles.Add(string.Empty);
		allBattles.AddRange(GetCompletedBattles());
		foreach(string battleID in allBattles) {
			string checkTag = _battleCheckedPrefix + battleID;
			if(!PlayerState.instance.GetBoolTag(checkTag)) {
				// MoveNext runs the check up to its first yield. If it returns false, the check
				// finished without waiting and no coroutine is started. Otherwise StartCoroutine
				// resumes the same enumerator after that yield and waits for it to end.
				IEnumerator e1 = CheckUnlocks_Units(battleID);
				if(e1.MoveNext()) {
					yield return StartCoroutine(e1);
				}
				IEnumerator e2 = CheckUnlocks_MainMenu(battleID);
				if(e2.MoveNext()) {
					yield return StartCoroutine(e2);
				}
				IEnumerator e3 = CheckUnlocks_Magic(battleID);
				if(e3.MoveNext()) {
					yield return StartCoroutine(e3);
				}
				IEnumerator e4 = CheckUnlocks_Hardcore(battleID);
				if(e4.MoveNext()) {
					yield return StartCoroutine(e4);
				}
				IEnumerator e5 = CheckUnlocks_Warlords(battleID);
				if(e5.MoveNext()) {
					yield return StartCoroutine(e5);
				}
				PlayerState.instance.SetBoolTag (checkTag, true);
			}
		}
	}

	private IEnumerator CheckUnlocks_Warlords(string battleID) {
		foreach(WarlordDefinition wdef in WarlordDef.warlords.Values) {
			if(wdef.unlockBattle == battleID) {
				PlayerState.instance.SetProductOwned(PlayerState._warlordProductPrefix + wdef.id.ToLower(), true);
			}
		}
		yield return null;
	}

	/// <summary>
	/// Unlocks a unit that is still at level 0 when its level-0 stats name this battle, raising it
	/// to level 1.
	/// </summary>
	private IEnumerator CheckUnlocks_Units(string battleID) {
		foreach(string unitType in PlayerState.playerUnits) {
			// each unit will be unlocked at the battle where TYP lvl 1 definition is introduced
			// first set unitlock level to 1 if applicable
			float unitLevel = playerState.GetUpgradeLevel(unitType);
			MEUnitStats stats = instance.unitDefinitions.GetStatsAtLevel(unitType, unitLevel);
			if(unitLevel == 0 && stats.unlockBattle == battleID) {
				// increase from 0 to 1 -> unlock
				PlayerState.instance.IncreaseUpgrade(unitType, 1f);
				
				// Units with an empty unlockBattle are granted silently on the first pass; the
				// others get highlights, a sound and a unit popup.
				if(stats.unlockBattle != string.Empty) {
					MEUnitStats unlockedStats = instance.unitDefinitions.GetStatsAtLevel(unitType, 1);
					HighlightManager.Set("menu.army.unit."+unitType);
					SoundPlayer.instance.PlaySound("UI", "NewUnitUnlock");
					// Highlight Army menu to notify of new unit
					HighlightManager.Set("menu.item.Army");
					UnitInfo info = Instantiate(unitInfoPrefab) as UnitInfo;
					info.ShowUnit(unlockedStats);
					FlyingNews news = Instantiate(flyingNewsPrefab) as FlyingNews;
					news.ShowNews("New Unit Unlocked !");
					news.transform.parent = info.transform;
					// Waits until the popup is destroyed; Unity's null check turns true for
					// destroyed objects.
					while(info != null) { yield return null; }
				}
			}
		}
		// Refreshes the army panel after all units have been checked, whether or not any were
		// unlocked.
		UpdateUnitStats ();
	}

	/// <summary>
	/// Unlocks each &lt;key&gt;Menu feature tied to this battle, once. Starting menus are unlocked
	/// without a highlight.
	/// </summary>
	private IEnumerator CheckUnlocks_MainMenu(string battleID) {
		foreach(KeyValuePair<string, MenuItem> itm in menuItems) {
			string featureName = itm.Key + "Menu";
			if(itm.Value.unlockBattle == battleID && !PlayerState.instance.FeatureUnlocked(featureName)) {
				PlayerState.instance.UnlockFeature(featureName);
				if(!string.IsNullOrEmpty(itm.Value.unlockBattle)) {
					HighlightManager.Set("menu.item."+itm.Key);
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// Grants 3 charges of each magic tied to this battle that has no entry in the player's magic
	/// data yet, so an existing count is never overwritten.
	/// </summary>
	private IEnumerator CheckUnlocks_Magic(string battleID) {
		foreach(string magic in MagicDef.magics.Keys) {
			MagicDescription md = MagicDef.magics[magic];
			if(!PlayerState.instance.data.magic.ContainsKey(magic) && md.unlockBattle == battleID) {
				playerState.SetMagicAmount(magic, 3);
			}
		}
		yield break;
	}

	/// <summary>
	/// Battle c4-1 unlocks hardcore mode once, with highlights, a sound and a dialog that holds the
	/// flow until it is closed.
	/// </summary>
	private IEnumerator CheckUnlocks_Hardcore(string battleID) {
		if(battleID == "c4-1" && !PlayerState.instance.FeatureUnlocked("HardcoreMode")) {
			PlayerState.instance.UnlockFeature("HardcoreMode");
			HighlightManager.Set("_ActFlag_act1");
			HighlightManager.Set("modeselector.hardcore");
			SoundPlayer.instance.PlaySound("UI", "SelectModeHardcore");
			RichDialog rd = RichDialog.Show("HardcoreUnlocked", "[ff0000]Hardcore[-] mode unlocked!", "Test your true strength by playing battles on hardcore mode");
			while(rd != null) { yield return null; }
		}
		yield break;
	}

	private IEnumerator CheckUnlocks_RateUs(string battleID) {
		if(battleID == "c2-1" && !PlayerState.instance.GetBoolTag("_RateUsAsked_")) {
			PlayerState.instance.SetBoolTag("_RateUsAsked_", true);
			rateUsWindow.SetActive(true);
			// wait while windows is open
			while(rateUsWindow.gameObject.activeSelf) {
				yield return null;
			}
		}
		yield break;
	}

	/// <summary>
	/// Lists completed battle ids in act order, then in battle order within each act.
	/// </summary>
	private List<string> GetCompletedBattles() {
		List<string> completedBattles = new List<string>();
		foreach(CampaignActDef act in campaignManager.campaignActs) {
			foreach(CampaignBattleDef m in act.battles) {
				if(PlayerState.instance.BattleCompleted(m.id)) {
					completedBattles.Add (m.id);
				}
			}
		}
		return completedBattles;
	}
}
