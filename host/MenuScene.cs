// The menu scene "OutOfGame" (build index 1): the campaign map with its act flags and map buttons, the
// armoury menu with its six tab panels, the act window, the loading panel and the other windows, as the
// Unity scene held them: panels and windows start inactive, prefabs are templates, MEOutOfGame comes last.
using UnityEngine;

/// <summary>
/// Builds the menu scene in one static pass. Each helper below makes its objects and returns the
/// one Build needs, keeping no state of its own, and Build then stores those returned objects in
/// MEOutOfGame's fields.
/// </summary>
static class MenuScene
{
	public static void Build()
	{
		// Ui.UiRoot returns the camera's transform, so its parent is the "UI Root" object at x
		// 10000; the menu widgets become the camera's siblings under that root instead of its
		// children.
		Transform ui = Ui.UiRoot().parent;
		Ui.Input();
		// Each player unit gets an icon prefab whose object and sprite both carry the unit name
		// plus "Icon", registered under that same name; a unit "X" gives "XIcon".
		foreach (string unit in PlayerState.playerUnits) {
			UISprite unitIcon = Ui.Prefab<UISprite>(unit + "Icon");
			unitIcon.spriteName = unit + "Icon";
			Resources.Register(unit + "Icon", unitIcon.gameObject);
		}
		// A silent clip sits at the intro music's path, so a load of that path returns a clip.
		Resources.Register("Sound/OOGMusic/OOGMusic_IntroScore_0", new AudioClip());
		SoundPlayer sound = Ui.Go("SoundPlayer").AddComponent<SoundPlayer>();
		Ui.Go("MELibrary").AddComponent<MELibrary>();
		// One ItemInfo prefab is made here and handed to the inventory, market and gamble panels,
		// so all three share the same item window template.
		ItemInfo itemInfo = ItemInfoPrefab();

		// the campaign map
		UISprite map = Ui.Sprite("CampaignMap", ui, "CampaignMap");
		// The UI camera's orthographic size is half the screen height, so one unit is one pixel
		// and this scale makes the map 1024 by 768 pixels.
		map.transform.localScale = new Vector3(1024, 768, 1);
		GameObject flagAnchor = Ui.Go("FlagAnchor", ui);
		// The act flag is a template for MEOutOfGame.actFlagPrefab. Its sprite child starts as
		// "FlagLocked" and gets its own collider so a touch can pick it.
		ActFlag flag = Ui.Prefab<ActFlag>("ActFlag");
		flag.gameObject.AddComponent<Highlight>();
		flag.mySprite = Ui.Sprite("FlagSprite", flag.transform, "FlagLocked");
		flag.mySprite.gameObject.AddComponent<BoxCollider>();
		// Kept for MEOutOfGame.goldCoinsLabel, at the top right opposite the score pane.
		UILabel crystals = Ui.Label("CrystalsLabel", ui, "", 420, 350);
		var score = Ui.Go("ScorePane", ui, -420, 350).AddComponent<ScorePane>();
		score.scoreValue = Ui.Label("ScoreValue", score.transform).gameObject.AddComponent<UILabelCounter>();
		// The MapButton component sits on the parent object at y -330, and the armory and settings
		// buttons are placed 300 left and right of it.
		Transform mapButtons = Ui.Go("MapButtons", ui, 0, -330).AddComponent<MapButton>().transform;
		Ui.Button("ArmoryButton", mapButtons, "Armory", -300);
		Ui.Button("SettingsButton", mapButtons, "Settings", 300);
		Ui.Button("MenuButton", ui, "Army", -150, -330).gameObject.AddComponent<UpgradeButtonHandler>();
		Ui.Button("GetCrystalsButton", ui, "", 150, -330).gameObject.AddComponent<GetCrystalsButton>();
		IconButton chooseLevel = Ui.Button("ChooseLevelButton", ui, "Level", 450, -330);
		chooseLevel.gameObject.AddComponent<ChooseLevel>().chooseLevelWindowPrefab = ChooseLevelWindowPrefab();
		// Three 30 by 30 tap boxes with StepID 1 to 3; x is -480 + 40 i, so i = 1 gives -440, i =
		// 2 gives -400 and i = 3 gives -360, all at y 300.
		for (int i = 1; i <= 3; i++) Ui.Box(Ui.Go("CheatStep" + i, ui, -480 + 40 * i, 300).AddComponent<Cheat>(), 30, 30).StepID = i;
		GameObject mask = Ui.Inactive("MapMask", ui);
		Ui.Sprite("MaskSprite", mask.transform, "MapMask");

		// the armoury menu: tabs and panels
		GameObject menu = Ui.Inactive("MenuPanel", ui);
		menu.AddComponent<MenuPanelHandler>();
		// Close buttons of the full windows sit at (470, 330), the top right corner; the smaller
		// windows place theirs nearer the centre.
		Ui.Close(menu.transform, 470, 330);
		// Tab items stack downward 70 pixels apart, and sorted is set on the grid.
		var menuGrid = Ui.Add<UIGrid>("MenuGrid", menu.transform, -420, 250);
		menuGrid.arrangement = UIGrid.Arrangement.Vertical;
		menuGrid.cellHeight = 70;
		menuGrid.sorted = true;
		// The menu item template pairs a name label with a 160 by 60 tappable tab.
		MainMenuItem menuItem = Ui.Prefab<MainMenuItem>("MenuItem");
		menuItem.nameLabel = Ui.Label("Name", menuItem.transform);
		menuItem.tab = Ui.Box(Ui.Sprite("Tab", menuItem.transform, "TabScroll"), 160, 60);
		// All six tab panels start inactive under the menu panel. MEOutOfGame receives the army
		// panel as unitPanel, the magic panel as spellPanel and the inventory panel as heroPanel.
		GameObject army = ArmyPanel(menu.transform);
		GameObject inventory = InventoryPanel(menu.transform, itemInfo);
		GameObject magic = MagicPanel(menu.transform);
		GameObject warlords = WarlordsPanel(menu.transform);
		GameObject market = MarketPanel(menu.transform, itemInfo);
		GameObject gamble = GamblePanel(menu.transform, itemInfo);

		// windows
		ActWindow act = ActWindow(ui);
		LoadingPanel loading = LoadingPanel(ui);
		GameObject settings = SettingsWindow(ui);
		CrystalShop shop = CrystalShop(ui);
		UnitUpgradeWindow upgrade = UnitUpgradeWindow(ui);
		// The reset window gets its question and two buttons here; no handler is added to the
		// buttons in this method.
		ResetAllWindow reset = Ui.Inactive("ResetAllWindow", ui).AddComponent<ResetAllWindow>();
		Ui.Label("Question", reset.transform, "Reset all progress?", 0, 60);
		Ui.Button("ResetButton", reset.transform, "Reset", -100, -60);
		Ui.Button("CancelButton", reset.transform, "Cancel", 100, -60);
		// The rate window holds the RateUs component, its two buttons and a close button at (200,
		// 100).
		GameObject rateUs = Ui.Inactive("RateUsWindow", ui);
		rateUs.AddComponent<RateUs>();
		Ui.Button("RateButton", rateUs.transform, "Rate", -100, -60);
		Ui.Button("NoThanksButton", rateUs.transform, "No, thanks", 100, -60);
		Ui.Close(rateUs.transform, 200, 100);
		// The dialog panel and its text label go to MEOutOfGame as two separate fields.
		GameObject dialog = Ui.Inactive("DialogPanel", ui);
		UILabel dialogText = Ui.Label("DialogText", dialog.transform);
		InfoDialog info = Ui.Inactive("InfoDialog", ui).AddComponent<InfoDialog>();
		info.infoLabel = Ui.Label("InfoLabel", info.transform);
		// The info dialog stores its close button's game object, not the CloseButton component.
		info.closeButton = Ui.Close(info.transform, 200, 80).gameObject;

		// The unit info template places the model left of centre, the stat grid to the right, the
		// name above and the description below.
		UnitInfo unitInfo = Ui.Prefab<UnitInfo>("UnitInfo");
		unitInfo.unitName = Ui.Label("UnitName", unitInfo.transform, "", 0, 200);
		unitInfo.unitDescription = Ui.Label("UnitDescription", unitInfo.transform, "", 0, -150);
		unitInfo.statList = StatList("StatList", unitInfo.transform, 100, 100);
		unitInfo.unitUIModel = Model(unitInfo.transform, -150, 50);
		Ui.Button("OkButton", unitInfo.transform, "OK", 0, -250);
		FlyingNews news = Ui.Prefab<FlyingNews>("FlyingNews");
		news.text = Ui.Label("Text", news.transform);

		// MEOutOfGame is added only after every object its fields point at exists, and every field
		// below is set in this method.
		var oog = Ui.Go("OutOfGame").AddComponent<MEOutOfGame>();
		oog.menuPanel = menu;
		oog.unitPanel = army;
		oog.spellPanel = magic;
		oog.heroPanel = inventory;
		oog.warlordsPanel = warlords;
		oog.marketPanel = market;
		oog.gamblePanel = gamble;
		oog.mapMask = mask;
		oog.loadingPanel = loading;
		oog.rateUsWindow = rateUs;
		oog.actFlagPrefab = flag;
		oog.mapHolder = map.gameObject;
		oog.flagAnchor = flagAnchor;
		oog.menuGrid = menuGrid;
		oog.menuItemPrefab = menuItem;
		oog.settingsMenu = settings;
		oog.crystalShop = shop;
		// The same UnitDefinitionCommon text that Art.Register parses for the unit model names.
		oog.unitDefinitionsCommon = (TextAsset)Resources.Load("UnitDefinitionCommon", typeof(TextAsset));
		oog.soundPlayer = sound;
		oog.dialogText = dialogText;
		oog.dialogPanel = dialog;
		oog.chooseLevelButton = chooseLevel;
		oog.goldCoinsLabel = crystals;
		oog.infoDialog = info;
		oog.unitUpgradeWindow = upgrade;
		oog.resetAllWindow = reset;
		oog.actWindow = act;
		oog.unitInfoPrefab = unitInfo;
		oog.flyingNewsPrefab = news;
	}

	/// <summary>
	/// The unit grid holds four 250 by 260 cells per line, starting at (-250, 250).
	/// </summary>
	static GameObject ArmyPanel(Transform menu)
	{
		GameObject panel = Ui.Inactive("ArmyPanel", menu);
		var manager = panel.AddComponent<UnitPanelManager>();
		manager.unitGrid = Ui.Add<UIGrid>("UnitGrid", panel.transform, -250, 250);
		manager.unitGrid.cellWidth = 250;
		manager.unitGrid.cellHeight = 260;
		manager.unitGrid.maxPerLine = 4;

		// The unit pane template has no component of its own. Its labels, icon, lock sprite and
		// upgrade button are named children, and the labels start with empty text.
		GameObject pane = Ui.Prefab("UnitPane");
		foreach (string label in new[] { "NameLabel", "LevelLabel", "HopeCostLabel", "HealthLabel", "DPSLabel", "ArmorLabel", "AttributesLabel", "UnitDescription" })
			Ui.Label(label, pane.transform);
		Ui.Go("Icon", pane.transform, 0, 60);
		Ui.Sprite("LockSprite", pane.transform, "LockSprite");
		IconButton button = Ui.Button("IconButton", pane.transform, "Upgrade", 0, -100);
		button.gameObject.AddComponent<UnitUpgradeButtonHandler>();
		button.gameObject.AddComponent<Highlight>();
		manager.unitPanePrefab = pane;

		// The tower pane keeps its upgrade window as a separate prefab in
		// towerUpgradeWindowPrefab, stored as a game object.
		TowerPane tower = Ui.Prefab<TowerPane>("TowerPane");
		tower.upgradeButton = Ui.Button("UpgradeButton", tower.transform, "Upgrade", 0, -100);
		tower.displayName = Ui.Label("NameLabel", tower.transform);
		tower.levelLabel = Ui.Label("LevelLabel", tower.transform);
		tower.description = Ui.Label("Description", tower.transform);
		tower.attributes = Ui.Label("Attributes", tower.transform);
		tower.towerIcon = Ui.Sprite("TowerIcon", tower.transform, "", 0, 60);
		TowerUpgradeWindow window = Ui.Prefab<TowerUpgradeWindow>("TowerUpgradeWindow");
		window.unitModel = Model(window.transform, -150, 50);
		window.unitName = Ui.Label("UnitName", window.transform, "", 0, 200);
		window.upgradeDescription = Ui.Label("UpgradeDescription", window.transform);
		window.attributeList = Ui.Label("AttributeList", window.transform);
		window.buyButton = Ui.Button("BuyButton", window.transform, "", -100, -200);
		Ui.Button("BackButton", window.transform, "Back", 100, -200);
		tower.towerUpgradeWindowPrefab = window.gameObject;
		manager.towerPanePrefab = tower.gameObject;
		return panel;
	}

	static GameObject InventoryPanel(Transform menu, ItemInfo itemInfo)
	{
		GameObject panel = Ui.Inactive("InventoryPanel", menu);
		panel.AddComponent<InventoryManager>().itemInfoPrefab = itemInfo;
		Ui.Label("HeroName", panel.transform, "", -250, 300).gameObject.AddComponent<HeroName>();
		Ui.Label("HeroClass", panel.transform, "", -250, 270).gameObject.AddComponent<HeroClass>();
		Ui.Box(Ui.Sprite("HeroPortrait", panel.transform, "", -250, 200), 100, 100).gameObject.AddComponent<HeroPortrait>();
		StatList("HeroStats", panel.transform, -320, 100);

		// A single item icon template is shared by the five equipment slots and the stash slot
		// template.
		GameObject icon = ItemIcon(Ui.Prefab("ItemIcon"));
		string[] slots = { "WeaponSlot", "ArmorSlot", "AmuletSlot", "Ring1Slot", "Ring2Slot" };
		// Equipment slots take ids 100 to 104 and step down 90 pixels from y 250; i = 3 makes
		// Ring1Slot with id 103 at y -20.
		for (int i = 0; i < slots.Length; i++) Slot(Ui.Go(slots[i], panel.transform, 0, 250 - 90 * i), 100 + i, icon);
		var stash = Ui.Add<UIGrid>("Stash", panel.transform, 100, 250);
		stash.cellWidth = stash.cellHeight = 80;
		stash.maxPerLine = 6;
		// The stash slot template uses id -1, apart from the equipment slot ids.
		stash.gameObject.AddComponent<InventoryStash>().slotPrefab = Slot(Ui.Prefab("StashSlot"), -1, icon).gameObject;
		return panel;
	}

	/// <summary>
	/// Each slot is a 70 by 70 tap box. Its background sprite has no name yet, and its glow starts
	/// hidden.
	/// </summary>
	static InventorySlot Slot(GameObject go, int id, GameObject icon)
	{
		Ui.Box(go.transform, 70, 70);
		var slot = go.AddComponent<InventorySlot>();
		slot.id = id;
		slot.itemIconPrefab = icon;
		slot.slotBG = Ui.Sprite("SlotBG", go.transform);
		slot.glowSprite = Ui.Sprite("Glow", go.transform, "SlotGlow");
		slot.glowSprite.gameObject.SetActive(false);
		return slot;
	}

	static GameObject ItemIcon(GameObject go)
	{
		// The collider keeps its default size. The rarity background starts hidden.
		go.AddComponent<BoxCollider>();
		var icon = go.AddComponent<UIItemIcon>();
		icon.icon = Ui.Sprite("Icon", go.transform);
		icon.rarityBG = Ui.Sprite("RarityBG", go.transform);
		icon.rarityBG.gameObject.SetActive(false);
		// Returns the object, so a caller can use it as a prefab or as a child of another widget.
		return go;
	}

	static GameObject MagicPanel(Transform menu)
	{
		GameObject panel = Ui.Inactive("MagicPanel", menu);
		// Magic panes stack downward 120 pixels apart.
		var grid = Ui.Add<UIGrid>("MagicGrid", panel.transform, -250, 250);
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = 120;
		MagicPane pane = Ui.Prefab<MagicPane>("MagicPane");
		pane.icon = Ui.Sprite("Icon", pane.transform);
		pane.nameLabel = Ui.Label("NameLabel", pane.transform, "", 100, 30);
		pane.descriptionLabel = Ui.Label("DescriptionLabel", pane.transform, "", 100);
		pane.amountOwnedLabel = Ui.Label("AmountLabel", pane.transform, "", 100, -30);
		pane.upgradeButton = Ui.Button("BuyButton", pane.transform, "", 450);
		// The lock is an empty inactive object rather than a sprite.
		pane.lockSprite = Ui.Inactive("LockSprite", pane.transform);
		grid.gameObject.AddComponent<MagicGrid>().magicPanePrefab = pane.gameObject;
		return panel;
	}

	static GameObject WarlordsPanel(Transform menu)
	{
		GameObject panel = Ui.Inactive("WarlordsPanel", menu);
		// x is raised by 150 before each use, so the first warlord sits at -150 and the next ones
		// at 0, 150 and onward, one per key of WarlordDef.warlords.
		int x = -300;
		foreach (string id in WarlordDef.warlords.Keys) {
			var choice = Ui.Go("Warlord" + id, panel.transform, x += 150, 150).AddComponent<WarlordChoice>();
			choice.warlordID = id;
			// Each portrait uses the sprite named for the warlord id plus "Head".
			choice.icon = Ui.Sprite("Icon", choice.transform, id + "Head");
			choice.selection = Ui.Sprite("Selection", choice.transform, "WarlordSelection");
			choice.selection.gameObject.SetActive(false);
			choice.chosenLabel = Ui.Label("Chosen", choice.transform, "", 0, -60);
		}
		var ability = Ui.Go("AbilityInfo", panel.transform, 0, -100).AddComponent<WarlordAbilityInfo>();
		ability.displayName = Ui.Label("AbilityName", ability.transform);
		ability.description = Ui.Label("AbilityDescription", ability.transform, "", 0, -40);
		ability.icon = Ui.Sprite("AbilityIcon", ability.transform, "", -150);
		return panel;
	}

	static GameObject MarketPanel(Transform menu, ItemInfo itemInfo)
	{
		GameObject panel = Ui.Inactive("MarketPanel", menu);
		var market = panel.AddComponent<MarketPanel>();
		market.itemInfoPrefab = itemInfo;
		market.myRestockLabel = Ui.Label("RestockLabel", panel.transform, "", 0, 320).gameObject.AddComponent<RestockLabel>();
		// The item grid sits inside this clipped 800 by 560 panel, so dragging the panel scrolls
		// the items.
		GameObject scroll = Ui.Go("MarketScroll", panel.transform, 0, 0);
		scroll.AddComponent<UIPanel>().clipSize = new Vector2(800, 560);
		market.draggablePanel = scroll.AddComponent<UIDraggablePanel>();
		// Two 400 by 150 items per line, sorted.
		market.myItemGrid = Ui.Add<UIGrid>("ItemGrid", scroll.transform, -200, 200);
		market.myItemGrid.cellWidth = 400;
		market.myItemGrid.cellHeight = 150;
		market.myItemGrid.maxPerLine = 2;
		market.myItemGrid.sorted = true;

		MarketItem item = Ui.Prefab<MarketItem>("MarketItem");
		item.itemName = Ui.Label("ItemName", item.transform, "", 0, 50);
		item.itemProps = Ui.Label("ItemProps", item.transform, "", 0, 10);
		// The icon is built as a child of the item, and its UIItemIcon is taken from the returned
		// object.
		item.itemIcon = ItemIcon(Ui.Go("ItemIcon", item.transform, -150)).GetComponent<UIItemIcon>();
		var stats = Ui.Add<UIGrid>("Stats", item.transform, 80, 20);
		stats.arrangement = UIGrid.Arrangement.Vertical;
		stats.cellHeight = 26;
		item.statsGrid = stats.gameObject.AddComponent<ItemStatsShort>();
		item.buyButton = Ui.Button("BuyButton", item.transform, "", 120, -50);
		market.marketItemPrefab = item;
		return panel;
	}

	static GameObject GamblePanel(Transform menu, ItemInfo itemInfo)
	{
		GameObject panel = Ui.Inactive("GamblePanel", menu);
		var gambler = panel.AddComponent<GamblerManager>();
		gambler.itemInfoPrefab = itemInfo;
		// Chests line up 150 pixels apart.
		gambler.gamblerChestGrid = Ui.Add<UIGrid>("ChestGrid", panel.transform);
		gambler.gamblerChestGrid.cellWidth = 150;
		// Box returns the component it was given, so the prefab field gets the GamblerChest.
		gambler.gamblerChestPrefab = Ui.Box(Ui.Prefab<GamblerChest>("GamblerChest"), 120, 120);
		Ui.Sprite("ChestSprite", gambler.gamblerChestPrefab.transform, "GamblerChest");
		gambler.buyChest = Ui.Button("BuyChestButton", panel.transform, "", 0, -200);
		// Both info labels start active at the same point, (0, 200).
		gambler.infoTextNoChests = Ui.Label("InfoNoChests", panel.transform, "Buy a mystery chest!", 0, 200);
		gambler.infoTextChests = Ui.Label("InfoChests", panel.transform, "Tap a chest to open it!", 0, 200);
		return panel;
	}

	static ActWindow ActWindow(Transform ui)
	{
		ActWindow act = Ui.Inactive("ActWindow", ui).AddComponent<ActWindow>();
		Ui.Close(act.transform, 470, 330);
		act.actName = Ui.Label("ActName", act.transform, "", 0, 320);
		// The story label also carries UILabelPrintText.
		act.actStory = Ui.Label("ActStory", act.transform, "", -250, 150).gameObject.AddComponent<UILabelPrintText>();
		act.artworkSprite = Ui.Sprite("Artwork", act.transform, "", -250, -100);

		// The battle menu sits to the right of the artwork and lists battle choices downward 60
		// pixels apart.
		BattleMenu menu = act.battleMenu = Ui.Go("BattleMenu", act.transform, 200, 0).AddComponent<BattleMenu>();
		menu.grid = Ui.Add<UIGrid>("BattleGrid", menu.transform, 0, 250);
		menu.grid.arrangement = UIGrid.Arrangement.Vertical;
		menu.grid.cellHeight = 60;
		BattleChoice choice = Ui.Box(Ui.Prefab<BattleChoice>("BattleChoice"), 300, 50);
		Choice(choice, "");
		choice.completedLabel = Ui.Label("Completed", choice.transform, "", 130);
		menu.battleChoicePrefab = choice;
		menu.battleInfoPanel = Ui.Go("BattleInfoPanel", menu.transform, 0, -100).AddComponent<UIPanel>();
		// This sprite is kept in a local because the mode selector below also takes it as
		// battleInfoBG.
		UISprite infoBG = Ui.Sprite("BattleInfoBG", menu.battleInfoPanel.transform, "BattleInfoBG");
		menu.battleInfo = Ui.Label("BattleInfo", menu.battleInfoPanel.transform);
		// The fight button's Highlight gets the id "_ActWindow_Fight".
		Ui.Button("FightButton", menu.transform, "Fight!", 0, -300).gameObject.AddComponent<Highlight>().id = "_ActWindow_Fight";

		var modes = Ui.Go("ModeSelector", act.transform, 200, -220).AddComponent<BattleMenuModeSelector>();
		// The two mode choices are BattleChoice components placed directly in the window, not
		// prefabs. Choice gives each one its title and a hidden selected sprite.
		modes.modeNormal = Choice(Ui.Box(Ui.Go("ModeNormal", modes.transform, -100).AddComponent<BattleChoice>(), 150, 50), "Normal");
		modes.modeHardcore = Choice(Ui.Box(Ui.Go("ModeHardcore", modes.transform, 100).AddComponent<BattleChoice>(), 150, 50), "Hardcore");
		modes.modeHardcore.gameObject.AddComponent<Highlight>();
		modes.battleInfoBG = infoBG;
		// The particle system sits on an inactive object.
		modes.hcModeFX = Ui.Inactive("HCModeFX", modes.transform).AddComponent<ParticleSystem>();
		modes.hardcoreLock = Ui.Label("HardcoreLock", modes.transform, "", 100, -40).gameObject;
		modes.hardcoreLock.AddComponent<HardcoreLockLabel>();
		menu.battleMenuModeSelector = modes;
		return act;
	}

	/// <summary>
	/// Returns the same choice, so the call can wrap the component it labels.
	/// </summary>
	static BattleChoice Choice(BattleChoice choice, string title)
	{
		choice.titleLabel = Ui.Label("Title", choice.transform, title);
		choice.selectedSprite = Ui.Sprite("Selected", choice.transform, "ChoiceSelected");
		choice.selectedSprite.gameObject.SetActive(false);
		return choice;
	}

	static LoadingPanel LoadingPanel(Transform ui)
	{
		// The loading panel's tap box covers the whole screen.
		LoadingPanel loading = Ui.Box(Ui.Inactive("LoadingPanel", ui).AddComponent<LoadingPanel>(), Screen.width, Screen.height);
		loading.battleTitle = Ui.Label("BattleTitle", loading.transform, "", 0, 320);
		loading.storyLabel = Ui.Label("StoryLabel", loading.transform, "", 0, 200);
		loading.artwork = Ui.Sprite("Artwork", loading.transform, "", 0, 0);
		loading.progressBar = Ui.Sprite("ProgressBar", loading.transform, "ProgressBar", -400, -250);
		loading.continueLabel = Ui.Label("ContinueLabel", loading.transform, "", 0, -300);
		// The continue label fades in and out toward yellow and starts hidden.
		var blink = loading.continueLabel.gameObject.AddComponent<TweenColor>();
		blink.style = UITweener.Style.PingPong;
		blink.to = Color.yellow;
		loading.continueLabel.gameObject.SetActive(false);
		// The tip label carries both TipsManager and TipLabel.
		UILabel tip = Ui.Label("TipLabel", loading.transform, "", 0, -200);
		tip.gameObject.AddComponent<TipsManager>();
		tip.gameObject.AddComponent<TipLabel>();
		return loading;
	}

	static GameObject SettingsWindow(Transform ui)
	{
		GameObject settings = Ui.Inactive("SettingsMenu", ui);
		settings.AddComponent<SettingsMenu>().versionLabel = Ui.Label("VersionLabel", settings.transform, "", 0, -320);
		Ui.Close(settings.transform, 470, 330);
		Ui.Button("RestorePurchasesButton", settings.transform, "Restore purchases", -300, -200).gameObject.AddComponent<RestorePurchases>();
		// The reset and credits buttons get no handler component here.
		Ui.Button("ResetAllButton", settings.transform, "Reset all", 0, -200);
		Ui.Button("CreditsButton", settings.transform, "Credits", 300, -200);

		var volume = Ui.Go("VolumeControl", settings.transform, 0, 200).AddComponent<VolumeControl>();
		// The slider calls the function named by the string on the receiver object, so these names
		// must match methods on VolumeControl's object. The music slider sits 60 pixels above the
		// sound slider.
		volume.musicSlider = Slider("MusicSlider", volume.gameObject, "OnMusicChange", 0);
		volume.soundSlider = Slider("SoundSlider", volume.gameObject, "OnSoundChange", -60);

		Transform store = Ui.Go("StoreButtons", settings.transform, 0, 50).AddComponent<StoreButtons>().transform;
		Ui.Box(Ui.Sprite("AppStore", store, "AppStore", -100), 160, 60);
		Ui.Box(Ui.Sprite("GooglePlay", store, "GooglePlay", 100), 160, 60);

		var fb = Ui.Go("FacebookButtons", settings.transform, 0, -80).AddComponent<FacebookButtons>();
		// The log-in button also carries a UISprite named "FBLogIn" on its own object. Log-in and
		// log-out share x -150.
		IconButton logIn = Ui.Button("FBLogIn", fb.transform, "", -150);
		logIn.gameObject.AddComponent<UISprite>().spriteName = "FBLogIn";
		fb.logIn = logIn.gameObject;
		fb.logOut = Ui.Button("FBLogOut", fb.transform, "Log out", -150).gameObject;
		// FBFreeCrystals is a UILabel added to the button's own object.
		fb.FBFreeCrystals = Ui.Button("FBFreeCrystals", fb.transform, "", 150).gameObject.AddComponent<UILabel>();
		// The thanks label starts inactive, and its alpha tween starts from 0.
		fb.FBSharedLabel = Ui.Inactive("FBSharedLabel", fb.transform, 150, -50);
		fb.FBSharedLabel.AddComponent<UILabel>().text = "Thanks for sharing!";
		fb.FBSharedLabel.AddComponent<TweenAlpha>().from = 0;
		fb.FBSharedLabel.AddComponent<FBShareLabelHandler>();
		return settings;
	}

	static UISlider Slider(string name, GameObject receiver, string function, float y)
	{
		// Each slider is a 300 by 40 tap box whose messages go to receiver.
		UISlider slider = Ui.Box(Ui.Add<UISlider>(name, receiver.transform, 0, y), 300, 40);
		slider.eventReceiver = receiver;
		slider.functionName = function;
		return slider;
	}

	static CrystalShop CrystalShop(Transform ui)
	{
		CrystalShop shop = Ui.Inactive("CrystalShop", ui).AddComponent<CrystalShop>();
		Ui.Close(shop.transform, 470, 330);
		// Products sit three per line, 300 pixels apart, starting at (-300, 150).
		shop.productGrid = Ui.Add<UIGrid>("ProductGrid", shop.transform, -300, 150);
		shop.productGrid.cellWidth = 300;
		shop.productGrid.maxPerLine = 3;
		CrystalShopProduct product = Ui.Prefab<CrystalShopProduct>("CrystalShopProduct");
		Transform t = product.transform;
		product.artwork = Ui.Sprite("Artwork", t);
		product.titleLabel = Ui.Label("TitleLabel", t, "", 0, 80);
		product.amountLabel = Ui.Label("AmountLabel", t, "", 0, 50);
		product.discountLabel = Ui.Label("DiscountLabel", t, "", 80, 80);
		// Only the free label has preset text.
		product.freeLabel = Ui.Label("FreeLabel", t, "free", 80, 50);
		product.priceLabel = Ui.Label("PriceLabel", t, "", 0, -30);
		Ui.Button("BuyButton", t, "Buy", 0, -70);
		shop.productPrefab = product;
		return shop;
	}

	static UnitUpgradeWindow UnitUpgradeWindow(Transform ui)
	{
		UnitUpgradeWindow window = Ui.Inactive("UnitUpgradeWindow", ui).AddComponent<UnitUpgradeWindow>();
		Transform t = window.transform;
		window.unitName = Ui.Label("UnitName", t, "", 0, 300);
		window.unitUIModel = Model(t, 0, 150);
		// Current stats sit on the left and upgraded stats on the right, each with its own level
		// label and stat grid.
		window.statsLevel = Ui.Label("StatsLevel", t, "", -200, 50);
		window.statsLevelUpgraded = Ui.Label("StatsLevelUpgraded", t, "", 200, 50);
		window.statList = StatList("StatList", t, -300, 0);
		window.statListUpgraded = StatList("StatListUpgraded", t, 100, 0);
		Ui.Button("UpgradeButton", t, "", -100, -250);
		Ui.Button("CancelButton", t, "Cancel", 100, -250);
		return window;
	}

	static UnitStatList StatList(string name, Transform parent, float x, float y)
	{
		// A stat list is a grid of two 150 by 30 cells per line carrying a UnitStatList.
		var grid = Ui.Add<UIGrid>(name, parent, x, y);
		grid.cellWidth = 150;
		grid.cellHeight = 30;
		grid.maxPerLine = 2;
		return grid.gameObject.AddComponent<UnitStatList>();
	}

	static UnitUIModel Model(Transform parent, float x, float y)
	{
		// The tk2dAnimatedSprite and the UnitUIModel go on the same Model object.
		GameObject go = Ui.Go("Model", parent, x, y);
		go.AddComponent<tk2dAnimatedSprite>();
		return go.AddComponent<UnitUIModel>();
	}

	// the item window, the same prefab in the menu and the battle
	public static ItemInfo ItemInfoPrefab()
	{
		// Of the window's parts, only the compare button is stored in a field; the other labels,
		// the icon and the buttons are named children only.
		ItemInfo info = Ui.Prefab<ItemInfo>("ItemInfo");
		Transform t = info.transform;
		Ui.Label("LabelName", t, "", 0, 250);
		Ui.Label("LabelRarity", t, "", 0, 200);
		ItemIcon(Ui.Go("ItemIcon", t, -200, 200));
		Ui.Label("InfoTextNames", t, "", -150, 50);
		Ui.Label("InfoTextValues", t, "", 50, 50);
		Ui.Label("InfoTextValues2", t, "", 200, 50);
		Ui.Button("SellButton", t, "", -200, -200);
		Ui.Button("KeepButton", t, "", 200, -200);
		info.compareButton = Ui.Button("CompareButton", t, "Compare", 0, -200);
		Ui.Close(t, 300, 250);
		return info;
	}

	static ChooseLevelWindow ChooseLevelWindowPrefab()
	{
		ChooseLevelWindow window = Ui.Prefab<ChooseLevelWindow>("ChooseLevelWindow");
		// Level buttons fill eight 100 by 100 cells per line from (-400, 250).
		window.levelGrid = Ui.Add<UIGrid>("LevelGrid", window.transform, -400, 250);
		window.levelGrid.cellWidth = window.levelGrid.cellHeight = 100;
		window.levelGrid.maxPerLine = 8;
		// Each level button is an 80 by 80 tap box with its own label and an IconButton.
		LevelChooseButton button = Ui.Box(Ui.Prefab<LevelChooseButton>("LevelChooseButton"), 80, 80);
		button.levelLabel = Ui.Label("Label", button.transform);
		button.gameObject.AddComponent<IconButton>();
		window.chooseButtonPrefab = button;
		return window;
	}
}
