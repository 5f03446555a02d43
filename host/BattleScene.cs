// The battle scene "TestScene": LevelEngine and GamePlayUI on one object, the battle camera over the map, the
// library of prefabs and effects, and the HUD under the UI camera (units bar, warlord abilities and icon, magic,
// hope and supply, pause, panes and end-of-battle windows). The map, its units and POIs are made by the game.
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

static class BattleScene
{
	/// <summary>
	/// Builds the scene's objects in one pass and hands most of them to LevelEngine and GamePlayUI
	/// fields. Hud is only parented under the UI root and is not stored on the engine.
	/// </summary>
	public static void Build()
	{
		// made before LevelEngine: its LevelInit uses the library, the sound player and the weather
		MELibrary library = Ui.Go("Library").AddComponent<MELibrary>();
		// Fills the library's fields before the engine receives the library at the assignment
		// further down.
		Library(library);
		SoundPlayer sound = Ui.Go("SoundPlayer").AddComponent<SoundPlayer>();
		CFX_SpawnSystem fxSpawn = Ui.Go("CFX_SpawnSystem").AddComponent<CFX_SpawnSystem>();
		WeatherManager weather = Ui.Go("Weather").AddComponent<WeatherManager>();
		// Both weather systems start inactive, because Weather creates them under Ui.Inactive.
		weather.snowParticleSystem = Weather(weather.transform, "Snow");
		weather.rainParticleSystem = Weather(weather.transform, "Rain");

		// the battle camera looks at the map from in front of everything tappable on it (chests lie at z -10500)
		GameObject camGo = Ui.Go("GameCamera");
		// Map tile (x, y) sits at world (x, -y), so this centres the view on tile (12, 8). At z
		// -11000 the camera sits in front of the chests at -10500 and of units near -1 to -2.
		camGo.transform.position = new Vector3(12, -8, -11000);
		// Orthographic size 8 shows 16 tiles from top to bottom, inside CameraControl's zoom range
		// of 3 to 10.
		camGo.AddComponent<Camera>().orthographicSize = 8;
		// This one CameraControl serves as both gameplay.gameCamera and engine.levelCamera.
		CameraControl camera = camGo.AddComponent<CameraControl>();

		Transform ui = Ui.UiRoot();
		Ui.Input();

		GameObject engineGo = Ui.Go("LevelEngine");
		LevelEngine engine = engineGo.AddComponent<LevelEngine>();
		// GamePlayUI shares the GameObject with LevelEngine.
		GamePlayUI gameplay = engineGo.AddComponent<GamePlayUI>();
		gameplay.gameCamera = camera;
		gameplay.upgradePrefab = UpgradePane();
		engine.levelCamera = camera;
		engine.library = library;
		engine.soundPlayer = sound;
		engine.fxSpawn = fxSpawn;
		engine.weatherManager = weather;
		// This is the same unit definition asset that Library parses for projectile models.
		engine.defaultUnitDefinition = (TextAsset)Resources.Load("UnitDefinitionCommon", typeof(TextAsset));
		engine.levelLabel = Ui.Label("LevelLabel", ui, "", 0, 350);
		engine.errorLabel = Ui.Label("ErrorLabel", ui, "", 0, 250);
		// The error label starts hidden.
		engine.errorLabel.gameObject.SetActive(false);
		// A 60 by 60 tap area around the deselect sprite in the top-left corner.
		engine.shiftGameObject = Ui.Box(Ui.Sprite("DeselectArea", ui, "Deselect", -470, 340), 60, 60).gameObject;
		engine.treasureChestPrefab = Ui.Box(Ui.Prefab<TreasureChest>("TreasureChest"), 1, 1);
		// The item info window is built by MenuScene, so both scenes share its layout.
		engine.itemInfoPrefab = MenuScene.ItemInfoPrefab();

		Ui.Go("CenterPanel", ui, 0, 0);
		engine.infoPane = InfoPane(ui);
		// Starts inactive; its close button sits at (200, -100) inside the message.
		engine.pauseMessage = Ui.Inactive("PauseMessage", ui, 0, 0).AddComponent<PauseMessage>();
		engine.pauseMessage.textLabel = Ui.Label("Text", engine.pauseMessage.transform);
		Ui.Close(engine.pauseMessage.transform, 200, -100);
		engine.globalNotifications = Ui.Go("GlobalNotifications", ui, 0, 200).AddComponent<GlobalNotifications>();
		// The notifications get their own UIPanel and the library's big font, which Library has
		// already set.
		engine.globalNotifications.gameObject.AddComponent<UIPanel>();
		engine.globalNotifications.font = library.bigFont;
		engine.enemyUnitInfoGrid = EnemyUnitInfoGrid(ui);
		engine.victoryPane = VictoryPane(ui);
		engine.endGame = EndGame(ui);

		Hud(ui);
	}

	// what the code takes from the library: animations, sprite names, fonts, pooled effects and prefabs
	static void Library(MELibrary lib)
	{
		var units = XDocument.Parse(((TextAsset)Resources.Load("UnitDefinitionCommon", typeof(TextAsset))).text).Descendants("unit");
		// Collects each unit's projectileModel, adds Fireball and drops duplicates. Each name gets
		// the "Fly" suffix, so Art.Animation makes it a looping clip; for example "Arrow" becomes
		// clip "ArrowFly" with sprites Projectiles_ArrowFly_0 to 3.
		string[] projectiles = units.Select(u => (string)u.Attribute("projectileModel")).Where(p => p != null)
			.Concat(new[] { "Fireball" }).Distinct().Select(p => p + "Fly").ToArray();
		lib.projectilesAnimation = Art.Animation("Projectiles", projectiles);
		lib.miscPropsCollection = Art.Collection(Ui.Prefab("MiscProps"), "HealthBarOutline", "HealthBarOutline_ObjectiveFriendly",
			"HealthBarOutline_ObjectiveEnemy", "WayPoint", "Arrow");
		lib.font = Ui.Prefab<tk2dFont>("Font");
		// Gives the tk2dFont a data component and points the font at it.
		lib.font.data = lib.font.gameObject.AddComponent<tk2dFontData>();
		lib.bigFont = Ui.Prefab<UIFont>("BigFont");
		// Every public ParticleSystem field of MELibrary gets a new prefab named after the field,
		// so a new field of that type needs no line of its own.
		foreach (var f in typeof(MELibrary).GetFields().Where(f => f.FieldType == typeof(ParticleSystem)))
			f.SetValue(lib, Ui.Prefab<ParticleSystem>(f.Name));
		lib.UIFxShine.gameObject.AddComponent<PlayParticleRealTime>();
		lib.fxPurifyingLight = Ui.Prefab("fxPurifyingLight");
		// fxPurifyingLight holds a GameObject, not a ParticleSystem, so the reflection loop skips
		// it and it gets its particle system here.
		lib.fxPurifyingLight.AddComponent<ParticleSystem>();
		lib.healthBarPrefab = Ui.Prefab<tk2dClippedSprite>("HealthBar");
		lib.visualPathPrefab = Ui.Prefab<LineRenderer>("VisualPath");
		lib.visualPathPrefab.gameObject.AddComponent<VisualPathAnimation>();
		lib.unitChoosePrefab = Ui.Prefab<UnitChoose>("UnitChoose");
		Ui.Label("Info", lib.unitChoosePrefab.transform, "", 0, 60);
		// The chooser's list gets its own unit icon prefab, separate from the one the units bar
		// uses.
		Ui.Add<UnitList>("UnitList", lib.unitChoosePrefab.transform, -200, 0).unitIconPrefab = UnitIcon();
		// A single marker collection serves the target marker and both sprites of the map marker.
		tk2dSpriteCollectionData markers = Art.Collection(Ui.Prefab("Markers"), "Target", "RallyMarker", "RallyCircle",
			"AttackMoveMarker", "AttackMoveCircle", "ForceMoveMarker", "ForceMoveCircle");
		lib.targetUnitPrefab = Ui.Prefab<TargetUnit>("TargetUnit");
		lib.targetUnitPrefab.gameObject.AddComponent<tk2dSprite>().Collection = markers;
		lib.targetUnitPrefab.gameObject.AddComponent<TweenScale>();
		lib.mapMarkerPrefab = Ui.Prefab<MapMarker>("MapMarker");
		lib.mapMarkerPrefab.marker = Ui.Add<tk2dSprite>("Marker", lib.mapMarkerPrefab.transform);
		lib.mapMarkerPrefab.circle = Ui.Add<tk2dSprite>("Circle", lib.mapMarkerPrefab.transform);
		lib.mapMarkerPrefab.marker.Collection = lib.mapMarkerPrefab.circle.Collection = markers;
		lib.unitSelectPrefab = Ui.Prefab<tk2dAnimatedSprite>("UnitSelect");
		// A one-clip Idle animation, which Art makes loop.
		lib.unitSelectPrefab.Library = Art.Animation("UnitSelect", "Idle");
		lib.POIFlagPrefab = Ui.Prefab<tk2dAnimatedSprite>("POIFlag");
		// Owned and NotOwned both loop under Art's wrap rule.
		lib.POIFlagPrefab.Library = Art.Animation("POIFlag", "Owned", "NotOwned");
		lib.rangeIndicatorPrefab = Ui.Prefab<RangeIndicator>("RangeIndicator");
		lib.rangeIndicatorPrefab.gameObject.AddComponent<ParticleSystem>();
	}

	// a weather particle system that starts and stops at random, off until the tileset asks for it
	static ParticleSystem Weather(Transform parent, string name)
	{
		GameObject go = Ui.Inactive(name, parent);
		var ps = go.AddComponent<ParticleSystem>();
		// Looping keeps the particles going while RandomPSPlay switches them on and off.
		ps.loop = true;
		var play = go.AddComponent<RandomPSPlay>();
		play.startState = RandomPSPlay.State.Playing;
		// Pauses last between 20 and 40, and play spells between 30 and 60, in RandomPSPlay's
		// units.
		play.pauseMin = 20; play.pauseMax = 40;
		play.playMin = 30; play.playMax = 60;
		return ps;
	}

	// a unit icon of the units bar and of the call-ally pane: tappable, its cost and its cooldown fill
	static UnitIcon UnitIcon()
	{
		// Each call makes a new 80 by 80 prefab; the units bar and the unit chooser each get one.
		UnitIcon icon = Ui.Box(Ui.Prefab<UnitIcon>("UnitIcon"), 80, 80);
		// A filled sprite, so its fill amount can show the cooldown.
		Ui.Add<UIFilledSprite>("Foreground", icon.transform);
		Ui.Sprite("Background", icon.transform);
		Ui.Label("HopeCost", icon.transform, "", 20, -30);
		return icon;
	}

	// the camp upgrade choice: Pharos or Command Post, shown after a moment
	static POIUpgradeHandler UpgradePane()
	{
		POIUpgradeHandler pane = Ui.Prefab<POIUpgradeHandler>("POIUpgrade");
		GameObject b1 = Ui.Box(Ui.Sprite("Upgrade1", pane.transform, "pharos", -120, 0), 160, 160).gameObject;
		// The Pharos choice shows both supply and regen; the Command Post below shows only supply.
		Ui.Label("SupplyLabel", b1.transform, "", 0, -60);
		Ui.Label("RegenLabel", b1.transform, "", 40, -60);
		GameObject b2 = Ui.Box(Ui.Sprite("Upgrade2", pane.transform, "commandPost", 120, 0), 160, 160).gameObject;
		Ui.Label("SupplyLabel", b2.transform, "", 0, -60);
		// Both choices start hidden.
		b1.SetActive(false);
		b2.SetActive(false);
		return pane;
	}

	// the pane for short texts and choices; large ones move to the centre panel
	static InfoPane InfoPane(Transform ui)
	{
		InfoPane pane = Ui.Inactive("InfoPane", ui, -100, -250).AddComponent<InfoPane>();
		// The background spans 600 by 90; the close button at x 260 sits near its right end.
		Ui.Add<UISlicedSprite>("Background", pane.transform).transform.localScale = new Vector3(600, 90, 1);
		pane.myCloseButton = Ui.Close(pane.transform, 260, 27).gameObject;
		return pane;
	}

	// notices of new enemy types, each opening the type's info window
	static EnemyUnitInfoGrid EnemyUnitInfoGrid(Transform ui)
	{
		// Stacks notices down from the top-right area.
		EnemyUnitInfoGrid grid = Ui.Go("EnemyUnitInfoGrid", ui, 450, 250).AddComponent<EnemyUnitInfoGrid>();
		UIGrid g = grid.gameObject.AddComponent<UIGrid>();
		g.arrangement = UIGrid.Arrangement.Vertical;
		// Rows are 90 apart for 80-high notices, which leaves a 10-unit gap.
		g.cellHeight = 90;
		grid.enemyUnitInfoNotifPrefab = Ui.Box(Ui.Prefab<EnemyUnitInfoNotif>("EnemyUnitInfoNotif"), 80, 80);
		Ui.Sprite("Icon", grid.enemyUnitInfoNotifPrefab.transform, "EnemyUnitInfo");
		EnemyUnitInfo info = Ui.Prefab<EnemyUnitInfo>("EnemyUnitInfo");
		info.unitModel = Ui.Add<UnitUIModel>("UnitModel", info.transform, -200, 0);
		info.unitModel.gameObject.AddComponent<tk2dAnimatedSprite>();
		info.nameLabel = Ui.Label("NameLabel", info.transform, "", 0, 150);
		info.descriptionLabel = Ui.Label("DescriptionLabel", info.transform, "", 100, 50);
		info.attribLabel = Ui.Label("AttribLabel", info.transform, "", 100, -50);
		Ui.Close(info.transform, 250, 150);
		// Each notice prefab carries the info window prefab it opens.
		grid.enemyUnitInfoNotifPrefab.enemyUnitInfoPrefab = info;
		return grid;
	}

	// the score breakdown after a win
	static VictoryPane VictoryPane(Transform ui)
	{
		VictoryPane pane = Ui.Inactive("VictoryPane", ui, 0, 0).AddComponent<VictoryPane>();
		UIGrid grid = Ui.Add<UIGrid>("ScoreGrid", pane.transform, -150, 200);
		// Two 300-wide cells per row, so a title label and its value can sit side by side.
		grid.maxPerLine = 2;
		grid.cellWidth = 300;
		grid.cellHeight = 40;
		pane.scoreGrid = grid;
		pane.titlePrefab = Ui.Prefab<UILabel>("ScoreTitle");
		// The value labels get a counter component alongside UILabel.
		pane.valuePrefab = Ui.Prefab<UILabel>("ScoreValue").gameObject.AddComponent<UILabelCounter>();
		pane.continueButton = Ui.Button("ContinueButton", pane.transform, "Continue", 0, -300);
		return pane;
	}

	// the end of the battle: the outcome, leftover chests, the boss chest on a win, and back to the map
	static EndGame EndGame(Transform ui)
	{
		GameObject go = Ui.Inactive("EndGame", ui, 0, 0);
		EndGame end = go.AddComponent<EndGame>();
		end.outcomeLabel = Ui.Label("OutcomeLabel", go.transform, "", 0, 300);
		end.endLevelCrystalAward = Ui.Label("CrystalAward", go.transform, "", 0, 250);
		end.remainingLoot = Ui.Go("RemainingLoot", go.transform, 0, 150);
		Ui.Label("Label", end.remainingLoot.transform, "Remaining loot");
		UIGrid grid = Ui.Add<UIGrid>("ChestGrid", go.transform, 0, 80);
		// Six chests per row, each 80 box in a 100 cell.
		grid.maxPerLine = 6;
		grid.cellWidth = grid.cellHeight = 100;
		end.chestGrid = grid;
		end.uiChestPrefab = Ui.Box(Ui.Prefab<UITreasureChest>("UIChest"), 80, 80);
		Ui.Sprite("Sprite", end.uiChestPrefab.transform, "Chest");
		end.crystalsRolledPrefab = Ui.Prefab<UILabel>("CrystalsRolled");
		end.winAward = Ui.Go("WinAward", go.transform, 0, -90);
		Ui.Label("Label", end.winAward.transform, "Battle won!", 0, 60);
		// The boss chest sits under WinAward and carries the highlight id "endbattle.bosschest".
		end.bossChest = Ui.Box(Ui.Add<UITreasureChest>("BossChest", end.winAward.transform), 100, 100);
		end.bossChest.gameObject.AddComponent<Highlight>().id = "endbattle.bosschest";
		end.myContinueButton = Ui.Button("ContinueButton", go.transform, "Continue", 0, -300).gameObject;
		return end;
	}

	// the HUD: units bar, selection tools, warlord, magic, hope and supply, pause and the dev helpers
	static void Hud(Transform ui)
	{
		UnitsBar bar = Ui.Go("UnitsBar", ui, -460, 200).AddComponent<UnitsBar>();
		bar.unitIconPrefab = UnitIcon();
		// The call-ally button sits next to the unit icons, with its cost label at the same offset
		// as an icon's HopeCost.
		bar.addUnit = Ui.Box(Ui.Go("AddUnit", bar.transform).transform, 80, 80).gameObject;
		Ui.Label("Cost", bar.addUnit.transform, "", 20, -30);
		Ui.Sprite("Icon", bar.addUnit.transform, "CallAlly");
		bar.addUnit.AddComponent<CallAlly>();

		SelectionToolManager tools = Ui.Go("SelectionTools", ui).AddComponent<SelectionToolManager>();
		tools.selectionToolPrefab = Ui.Prefab<SelectionTool>("SelectionTool");
		UILabel count = Ui.Label("Count", tools.selectionToolPrefab.transform, "", 20, 20);
		// The tween is added disabled.
		count.gameObject.AddComponent<TweenScale>().enabled = false;
		Ui.Box(Ui.Sprite("Button", tools.selectionToolPrefab.transform), 60, 60);

		HeroActionBar abilities = Ui.Go("HeroActionBar", ui, -460, -100).AddComponent<HeroActionBar>();
		HeroAbilityHandler ability = Ui.Box(Ui.Prefab<HeroAbilityHandler>("HeroAbility"), 80, 80);
		ability.foreground = Ui.Add<UIFilledSprite>("Foreground", ability.transform);
		ability.background = Ui.Sprite("Background", ability.transform);
		ability.skullSprite = Ui.Sprite("Skull", ability.transform, "Skull");
		// The skull and X markers start hidden on every ability.
		ability.skullSprite.gameObject.SetActive(false);
		ability.xLabel = Ui.Label("X", ability.transform, "X");
		ability.xLabel.gameObject.SetActive(false);
		abilities.abilityPrefab = ability;

		HeroIconHandler hero = Ui.Go("HeroIcon", ui, -380, -320).AddComponent<HeroIconHandler>();
		// The hero portrait is drawn in its own 100 by 100 panel; the XP and health bars sit 60
		// and 70 below.
		hero.heroPanel = Ui.Box(Ui.Add<UIPanel>("HeroPanel", hero.transform), 100, 100);
		hero.heroIconBackground = Ui.Sprite("HeroIconBackground", hero.heroPanel.transform);
		hero.heroIconForeground = Ui.Add<UIFilledSprite>("HeroIconForeground", hero.heroPanel.transform);
		hero.xpBar = Ui.Add<UIFilledSprite>("XPBar", hero.transform, 0, -60);
		hero.healthBar = Ui.Add<UIFilledSprite>("HealthBar", hero.transform, 0, -70);
		hero.skull = Ui.Sprite("Skull", hero.transform, "Skull");
		hero.skull.gameObject.SetActive(false);
		hero.heroLevelLabel = Ui.Label("HeroLevel", hero.transform, "", 40, 40);

		MagicBar magic = Ui.Go("MagicBar", ui, 460, 100).AddComponent<MagicBar>();
		UIGrid magicGrid = magic.gameObject.AddComponent<UIGrid>();
		magicGrid.arrangement = UIGrid.Arrangement.Vertical;
		// Magic handlers stack 90 apart down the right side.
		magicGrid.cellHeight = 90;
		GameObject handlerGo = Ui.Prefab("MagicHandler");
		Ui.Box(handlerGo.transform, 200, 200);
		MagicHandler handler = handlerGo.AddComponent<MagicHandler>();
		handler.background = Ui.Sprite("Background", handlerGo.transform);
		handler.foreground = Ui.Add<UIFilledSprite>("Foreground", handlerGo.transform);
		handler.xLabel = Ui.Label("X", handlerGo.transform, "X");
		handler.xLabel.gameObject.SetActive(false);
		handler.countLabel = Ui.Label("Count", handlerGo.transform, "", 60, -60);
		// The prefab itself goes in, not a component.
		magic.magicHandlerPrefab = handlerGo;

		Ui.Label("SupplyLabel", ui, "", -100, -350).gameObject.AddComponent<SupplyLabelHandler>();
		UILabel hope = Ui.Label("HopeLabel", ui, "", 100, -350);
		hope.gameObject.AddComponent<UILabelCounter>();
		// The hope label carries a counter component next to its resource handler.
		hope.gameObject.AddComponent<ResourceLabelHandler>();

		IconButton pause = Ui.Button("PauseButton", ui, "Pause", 460, 340);
		// The pause menu starts inactive, and the pause button is given a reference to it.
		PauseMenuHandler pauseMenu = Ui.Inactive("PauseMenu", ui, 0, 0).AddComponent<PauseMenuHandler>();
		Ui.Button("ResumeButton", pauseMenu.transform, "Resume", 0, 50);
		Ui.Button("QuitButton", pauseMenu.transform, "Quit", 0, -50);
		pause.gameObject.AddComponent<PauseMenuButton>().pauseMenuHandler = pauseMenu;

		Ui.Box(Ui.Sprite("ShiftButton", ui, "ShiftButtonOFF", 380, -320), 80, 80).gameObject.AddComponent<ShiftButtonHandler>();
		UILabel fps = Ui.Label("FPSLabel", ui, "", 400, 300);
		fps.gameObject.AddComponent<DebugLabelNumber>();
		// The FPS label starts hidden; the 40 by 40 DebugSwitch in the top-right corner is given a
		// reference to it.
		fps.gameObject.SetActive(false);
		Ui.Box(Ui.Go("DebugSwitch", ui, 480, 380).transform, 40, 40).gameObject.AddComponent<DebugLabelSwitch>().debugLabel = fps.GetComponent<DebugLabelNumber>();
		// A 40 by 40 restart area in the top-left corner.
		Ui.Box(Ui.Go("RestartLevel", ui, -480, 380).transform, 40, 40).gameObject.AddComponent<UIRestartLevel>();
	}
}
