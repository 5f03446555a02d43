/*
 * Drives the out-of-game menu through Host, which runs command lines such as "tap Name",
 * "longtap", "drag", "key Escape" and "wait n", and asserts on scene objects, label texts and the
 * saved PlayerState. MenuTest's constructor resets the player loop, the prefs file and the game's
 * statics, so each test starts as a new player. A test seeds progress with Won or a new
 * PlayerState, or sets endGameScore, before calling Arrive, which runs the loader into the
 * campaign map. Subclasses group tests by menu area: map, unlocks, battle choice, armoury panels,
 * items, shops and settings. Dispose fails any test that leaves a logged error.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The menu scene "OutOfGame" as a player reaches it: the loader, then the campaign map.
public abstract class MenuTest : IDisposable
{
	/// <summary>
	/// GetTempFileName creates a file and the delete leaves only its unused path, so the next
	/// PlayerState finds nothing saved. The statics reset below would otherwise carry over between
	/// tests, which run one at a time in one process.
	/// </summary>
	protected MenuTest()
	{
		PlayerLoop.Reset();
		PlayerPrefs.path = Path.GetTempFileName();
		File.Delete(PlayerPrefs.path);
		// a fresh player: the store makes itself again, no battle has just ended
		typeof(StoreManager).GetField("_created", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		// Unlock tests fill battleID and playerWin on this object before Arrive, so that the menu
		// reacts to a battle result.
		LevelEngine.endGameScore = new LevelEngine.EndGameScore();
		MEOutOfGame.difficultyMode = 0;
		ScorePane.previousScoreThisSession = -1;
		// Sign-in is refused unless a test sets allowSignIn to true before Arrive, and Logout
		// clears a session left by an earlier test.
		FB.allowSignIn = false;
		FB.Logout();
	}

	// no job may leave an error or exception logged
	public void Dispose() { Assert.Empty(PlayerLoop.errors); }

	protected static PlayerState Ps { get { return PlayerState.instance; } }

	// battles won before the menu opens; their unlocks already seen unless listed as new
	protected static PlayerState Won(string[] battles, params string[] newUnlocks)
	{
		// The second argument of RegisterLevelWin marks a hardcore win; Won records normal-mode
		// wins with a score of 100 each.
		var ps = new PlayerState();
		foreach (string b in battles) {
			ps.RegisterLevelWin(b, false, 100);
			// Marking the unlock as checked stops the menu from presenting it again on arrival.
			// Battles named in newUnlocks stay unchecked, so their unlock effects, dialogs and
			// news show, as in the Archer and Hardcore tests.
			if (!newUnlocks.Contains(b)) ps.SetBoolTag("_battle_unlock_checked_" + b, true);
		}
		return ps;
	}

	protected static string[] Battles(string from, string to)
	{
		string[] all = { "c1-1", "c1-2", "c1-3", "c1-4", "c1-5", "c2-1", "c2-2", "c2-3", "c2-4", "c2-5", "c3-1", "c3-2", "c3-3", "c3-4", "c3-5", "c4-1", "c4-2", "c4-3", "c4-4" };
		// Returns the battles from from to to, both included, in campaign order. SkipWhile drops
		// those before from, TakeWhile stops just before to, and to is appended, so
		// Battles("c1-4", "c2-1") gives c1-4, c1-5, c2-1. With equal ends, as in Battles("c1-1",
		// "c1-1"), TakeWhile takes nothing and the result is that one battle. An unknown from
		// skips everything and leaves only to.
		return all.SkipWhile(b => b != from).TakeWhile(b => b != to).Concat(new[] { to }).ToArray();
	}

	protected static void Arrive()
	{
		// Everything a test seeds must be in place before this, because the loader and the map
		// read the player state as they open. The wait of 5 lets the map scene finish loading
		// before the next command.
		Host.Start();
		Host.Do("wait 5");
	}

	protected static void Do(params string[] lines) { foreach (string l in lines) Host.Do(l); }

	// what the game logged while the commands ran
	protected static string Logged(params string[] lines)
	{
		// Console output goes to a StringWriter only while the commands run. The finally restores
		// it even when a command throws, so later output is not captured. Calls the game makes,
		// such as opening a store page or quitting, show up in this text.
		var log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try { Do(lines); } finally { Console.SetOut(console); }
		return log.ToString();
	}

	protected static GameObject Go(string name) { return Host.Find(name); }
	protected static string Text(string name) { return Go(name).GetComponent<UILabel>().text; }
	/// <summary>
	/// Shown is only whether Find returns an object. Text expects the object to exist and to carry
	/// a UILabel.
	/// </summary>
	protected static bool Shown(string name) { return Go(name) != null; }

	// the saved progress, as a restart would read it
	protected static PlayerState Saved()
	{
		// A new PlayerState reads the prefs file, so its data is what a restart would load.
		// instance is then set back to the live state in case the constructor replaced it, so Ps
		// and the running menu keep using the live one.
		PlayerState live = Ps, saved = new PlayerState();
		PlayerState.instance = live;
		return saved;
	}

	protected static MEOutOfGame Menu { get { return MEOutOfGame.instance; } }
	/// <summary>
	/// goldCoins is the crystal count that CrystalsLabel shows.
	/// </summary>
	protected static float Crystals { get { return Ps.data.goldCoins; } }

	protected static void OpenTab(string tab)
	{
		// The tab's feature (tab name plus "Menu", such as MarketMenu) is unlocked first, so the
		// tab opens even when the seeded battles would leave it locked.
		Ps.UnlockFeature(tab + "Menu");
		Do("tap ArmoryButton", "tap " + tab, "wait 0.2");
	}

	protected static string Info()
	{
		// Null while the info dialog is inactive, so tests can check that a message has closed.
		return Menu.infoDialog.gameObject.activeSelf ? Menu.infoDialog.infoLabel.text : null;
	}
}

public class MenuMapTests : MenuTest
{
	[Fact]
	public void LoaderReachesTheMapWithOneFlagPerActByStateTheCrystalsAndTheMusic()
	{
		PlayerState ps = Won(Battles("c1-1", "c2-5"));
		// Winning the act 1 battles again on hardcore, on top of the normal wins through c2-5, is
		// what makes the FlagDoneHardcore flag differ from the FlagDone one. The act after the
		// last won battle is FlagActive and the next one FlagLocked.
		foreach (string b in Battles("c1-1", "c1-5")) ps.RegisterLevelWin(b, true, 100);
		ps.AddCoins(123);
		Arrive();
		Assert.Equal("OutOfGame", Application.loadedLevelName);
		Assert.Equal(new[] { "FlagDoneHardcore", "FlagDone", "FlagActive", "FlagLocked" }, UnityEngine.Object.FindObjectsOfType<ActFlag>().Select(f => f.mySprite.spriteName));
		Assert.Equal("123", Text("CrystalsLabel"));
		// Coins added after arrival reach the label within a wait of 0.1: 123 + 7 = 130.
		Ps.AddCoins(7);
		Do("wait 0.1");
		Assert.Equal("130", Text("CrystalsLabel"));
		// The looping source is the music; Single fails unless exactly one looping source exists.
		AudioSource music = Go("UICamera").GetComponents<AudioSource>().Single(a => a.loop);
		Assert.True(music.isPlaying);
		Assert.Equal("OOGMusic_IntroScore_0", music.clip.name);
	}

	[Fact]
	public void TotalScoreSumsTheBestBattleScores()
	{
		PlayerState ps = Won(Battles("c1-1", "c1-2"));
		// Both battles first score 100, and the 450 win replaces c1-2's best, so the total is 100
		// + 450 = 550, not 650.
		ps.RegisterLevelWin("c1-2", false, 450);
		Arrive();
		Do("wait 1");
		Assert.Equal("550", Text("ScoreValue"));
	}

	[Fact]
	public void TutorialPointersShowOnSetHighlightsAndGoWhenUsed()
	{
		Arrive();
		ActFlag act1 = UnityEngine.Object.FindObjectsOfType<ActFlag>().First();
		Assert.NotNull(act1.GetComponentInChildren<HighlightInstance>());
		// A new player sees the act 1 pointer. Tapping the flag clears the _ActFlag_act1 state,
		// removes that pointer and puts the next one on the fight button.
		Do("tap FlagSprite", "wait 0.1");
		Assert.False(HighlightManager.GetState("_ActFlag_act1"));
		Assert.Null(act1.GetComponentInChildren<HighlightInstance>());
		Assert.NotNull(Go("FightButton").GetComponentInChildren<HighlightInstance>());
	}

	[Fact]
	public void DevLevelPickerAndCheatSequence()
	{
		Arrive();
		Do("tap ChooseLevelButton", "wait 0.1");
		Assert.Single(UnityEngine.Object.FindObjectsOfType<LevelChooseButton>());
		Do("tap LevelChooseButton(Clone)", "wait 0.1");
		// Only one level is listed in the picker, and choosing it sets nextLevelToPlay to 1 and
		// closes the window.
		Assert.Equal(1, MEOutOfGame.nextLevelToPlay);
		Assert.False(Shown("ChooseLevelWindow(Clone)"));
		// Each step of the long-tap cheat sequence logs its step number. Carriage returns are
		// stripped, so the check holds whatever newline the console writer uses.
		Assert.Equal("1\n2\n3\n", Logged("longtap CheatStep1", "longtap CheatStep2", "longtap CheatStep3").Replace("\r", ""));
	}

	[Fact]
	public void StoreLinksOpenAndEscapeQuits()
	{
		Arrive();
		Do("tap SettingsButton");
		// Store buttons are checked through the output they log, not by opening anything.
		Assert.Contains("window.open('https://play.google.com/store/apps/details?id=com.cylevex.warlords_rts','_blank')", Logged("tap GooglePlay"));
		Assert.Contains("itunes.apple.com", Logged("tap AppStore"));
		// The wait inside Logged gives Escape time to reach the quit call.
		Assert.Contains("Application.Quit", Logged("key Escape", "wait 0.1"));
	}
}

public class MenuUnlockTests : MenuTest
{
	[Fact]
	public void NewUnitAfterABattleShowsItsInfoUntilClosedThenTheMenuOpensOnAWinTab()
	{
		// c1-1 is passed as a new unlock and the score marks a c1-1 win, so arrival grants the
		// Archer and presents it with its unit info and news.
		Won(new[] { "c1-1" }, "c1-1");
		LevelEngine.endGameScore.battleID = "c1-1";
		LevelEngine.endGameScore.playerWin = true;
		Arrive();
		Assert.Equal(1f, Ps.GetUpgradeLevel("Archer"));
		Assert.Equal("Archer", Text("UnitInfo(Clone)/UnitName"));
		Assert.Equal("New Unit Unlocked !", Text("FlyingNews(Clone)/Text"));
		Assert.True(HighlightManager.GetState("menu.item.Army") && HighlightManager.GetState("menu.army.unit.Archer"));
		// The menu panel stays closed while the unit info is open, even after waiting 2. Tapping
		// OK closes the info and lets the menu open on Inventory.
		Do("wait 2");
		Assert.False(Menu.menuPanel.activeSelf);
		Do("tap OkButton", "wait 0.2");
		Assert.False(Shown("UnitInfo(Clone)"));
		Assert.True(Menu.menuPanel.activeSelf);
		Assert.Equal("Inventory", Menu.currentMenuTab);
		Assert.True(Menu.heroPanel.activeSelf);
	}

	[Fact]
	public void AfterALossTheMenuOpensOnAnUnlockedLossTab()
	{
		Won(Battles("c1-1", "c2-1"));
		// playerWin stays false, so c2-2 counts as lost. The tab picked for a loss must be
		// unlocked; MagicMenu is still locked, so the menu lands on Warlords.
		LevelEngine.endGameScore.battleID = "c2-2";
		Arrive();
		Do("wait 0.2");
		Assert.False(Ps.FeatureUnlocked("MagicMenu"));
		Assert.Equal("Warlords", Menu.currentMenuTab);
	}

	[Fact]
	public void BattlesUnlockTabsMagicChargesAndWarlordsOnce()
	{
		// Only c1-5, c2-2 and c2-5 are left unchecked, and applying the unlocks through c2-5
		// yields three RecallMagic charges, the Market and Gamble tabs and three warlords.
		// HealMagic stays at -1.
		Won(Battles("c1-1", "c2-5"), "c1-5", "c2-2", "c2-5");
		Arrive();
		Assert.Equal(3, Ps.GetMagicAmount("RecallMagic"));
		Assert.Equal(-1, Ps.GetMagicAmount("HealMagic"));
		Assert.True(Ps.FeatureUnlocked("MarketMenu") && Ps.FeatureUnlocked("GambleMenu") && !Ps.FeatureUnlocked("MagicMenu"));
		Assert.Equal(new[] { true, true, true, false }, new[] { "Beunor", "Ilmari", "Morrhos", "Aleana" }.Select(w => Ps.WarlordOwned(w)));
		Do("tap ArmoryButton", "wait 0.1");
		// Tabs are ordered by object name; two of the six show the locked sprite.
		Assert.Equal(new[] { "TabScroll", "TabScroll", "TabScrollLock", "TabScroll", "TabScrollLock", "TabScroll" },
			Menu.menuGrid.GetComponentsInChildren<MainMenuItem>().OrderBy(m => m.name).Select(m => m.tab.spriteName));
		// A second arrival must not apply the unlocks again: a charge count set to 1 stays 1
		// instead of going back to 3.
		Ps.SetMagicAmount("RecallMagic", 1);
		Arrive();
		Assert.Equal(1, Ps.GetMagicAmount("RecallMagic"));
	}

	[Fact]
	public void HardcoreUnlocksAfter4_1WithADialogThatHoldsTheFlow()
	{
		Won(Battles("c1-1", "c4-1"), "c4-1");
		LevelEngine.endGameScore.battleID = "c4-1";
		LevelEngine.endGameScore.playerWin = true;
		Arrive();
		Assert.True(Ps.FeatureUnlocked("HardcoreMode"));
		// Labels use NGUI colour markup: [rrggbb] starts a colour and [-] ends it. The dialog
		// keeps the menu panel closed until its close button is tapped.
		Assert.Equal("[ff0000]Hardcore[-] mode unlocked!", Text("RichDialog(Clone)/Title"));
		Assert.False(Menu.menuPanel.activeSelf);
		Do("tap RichDialog(Clone)/CloseButton", "wait 0.2");
		Assert.False(Shown("RichDialog(Clone)"));
		Assert.True(Menu.menuPanel.activeSelf);
	}
}

public class MenuBattleTests : MenuTest
{
	/// <summary>
	/// Keeps only the objects named exactly BattleChoice(Clone), the battle entries created for the
	/// open act.
	/// </summary>
	static BattleChoice[] Choices { get { return UnityEngine.Object.FindObjectsOfType<BattleChoice>().Where(c => c.name == "BattleChoice(Clone)").ToArray(); } }

	[Fact]
	public void AnActOpensOnItsNextBattleAndOnlyPlayedOrNextBattlesCanBePicked()
	{
		// c1-1 and c1-2 are won on normal, and c1-1 also on hardcore with 420, so act 1 has two
		// played battles and c1-3 as its next one.
		PlayerState ps = Won(Battles("c1-1", "c1-2"));
		ps.RegisterLevelWin("c1-1", true, 420);
		Arrive();
		// FlagSprite#2 belongs to an act that is still locked, so tapping it leaves the act window
		// closed.
		Do("tap FlagSprite#2", "wait 0.1");
		Assert.False(Menu.actWindow.gameObject.activeSelf);
		Do("tap FlagSprite", "wait 0.1");
		Assert.Equal("The Borderlands", Text("ActName"));
		Assert.Equal("act1Artwork", Menu.actWindow.artworkSprite.spriteName);
		// The battle won on hardcore gets a different completed mark from the one won on normal,
		// and unplayed battles get none.
		Assert.Equal(new[] { "\u0094", "\u0093", "", "", "" }, Choices.Select(c => c.completedLabel.text));
		// Played battles are green, the next playable one is yellow and the rest are gray.
		Assert.Equal(new[] { Color.green, Color.green, Color.yellow, Color.gray, Color.gray }, Choices.Select(c => c.titleLabel.color));
		// The window opens on the next battle, c1-3, which has no score yet.
		Assert.Equal("The Goblin Wall\n\nYour High Score: 0", Text("BattleInfo"));
		// Tapping a gray battle is refused and the selection stays at index 2, the next battle.
		Do("tap BattleChoice(Clone)#4", "wait 0.1");
		Assert.Equal(2, Menu.actWindow.battleMenu.currentSelected);
		Do("tap BattleChoice(Clone)#1", "wait 0.1");
		// The high score shown is c1-1's best, the 420 hardcore win rather than the 100 normal
		// one.
		Assert.Equal("Border Watch\n\nYour High Score: 420", Text("BattleInfo"));
		Assert.True(Choices[0].Selected() && !Choices[2].Selected());
		// The story text is checked only after waiting 3, once the label has filled in.
		Do("wait 3");
		Assert.StartsWith("Goblin raiders have crossed the river", Text("ActStory"));
		Do("tap ActWindow/CloseButton", "wait 0.1");
		Assert.False(Menu.actWindow.gameObject.activeSelf);
	}

	[Fact]
	public void HardcoreIsRefusedUntilUnlockedAndTheBattleWonOnNormal()
	{
		Won(Battles("c1-1", "c1-2"));
		Arrive();
		// While the HardcoreMode feature is locked, tapping hardcore leaves difficultyMode at 0
		// and shows the unlock hint.
		Do("tap FlagSprite", "tap BattleChoice(Clone)#1", "wait 0.1", "tap ModeHardcore", "wait 0.1");
		Assert.Equal(0, MEOutOfGame.difficultyMode);
		Assert.Equal("Unlocks after 4-1", Text("HardcoreLock"));
		Ps.UnlockFeature("HardcoreMode");
		// Reopening the act selects its next battle, c1-3, which has not been won on normal, so
		// hardcore is refused again with a different message.
		Do("tap ActWindow/CloseButton", "tap FlagSprite", "wait 0.1", "tap ModeHardcore", "wait 0.1");
		Assert.Equal(0, MEOutOfGame.difficultyMode);
		Assert.Equal("Finish on normal first!", Text("HardcoreLock"));
		// Selecting c1-2, which has been won on normal, lets hardcore through: difficultyMode
		// becomes 1 and the lock hint goes away.
		Do("tap BattleChoice(Clone)#2", "wait 0.1", "tap ModeHardcore", "wait 1");
		Assert.Equal(1, MEOutOfGame.difficultyMode);
		Assert.False(Shown("HardcoreLock"));
		Assert.True(Go("ModeHardcore/Selected").activeSelf && !Shown("ModeNormal/Selected"));
		// Hardcore tints the battle info background red, and choosing normal brings back white.
		Assert.Equal(Color.red, Go("BattleInfoBG").GetComponent<UISprite>().color);
		Do("tap ModeNormal", "wait 1");
		Assert.Equal(0, MEOutOfGame.difficultyMode);
		Assert.Equal(Color.white, Go("BattleInfoBG").GetComponent<UISprite>().color);
	}

	[Fact]
	public void FightShowsTheLoadingPanelWithATipAndATapStartsTheBattle()
	{
		// Battles("c1-1", "c1-1") is just c1-1, so that battle is won on normal and can be started
		// on hardcore once the feature is unlocked.
		PlayerState ps = Won(Battles("c1-1", "c1-1"));
		ps.UnlockFeature("HardcoreMode");
		Arrive();
		Do("tap FlagSprite", "tap BattleChoice(Clone)#1", "wait 0.1", "tap ModeHardcore", "tap FightButton", "wait 0.1");
		Assert.False(Menu.actWindow.gameObject.activeSelf);
		Assert.Equal("Border Watch", Text("BattleTitle"));
		Assert.Equal("act1Artwork", Menu.loadingPanel.artwork.spriteName);
		Assert.StartsWith("TIP: ", Text("TipLabel"));
		// A tap while the panel is still loading does not leave the scene.
		Do("tap LoadingPanel", "wait 0.1");
		Assert.Equal("OutOfGame", Application.loadedLevelName);
		Do("wait 0.5");
		Assert.Equal("Click to continue...", Text("ContinueLabel"));
		LoadingPanel loading = Menu.loadingPanel;
		// After waiting 0.5 the bar's x scale has reached 800, and the continue prompt shows. The
		// next tap starts the battle scene.
		Assert.Equal(800f, loading.progressBar.transform.localScale.x);
		Do("tap LoadingPanel");
		Assert.Equal("Starting battle...", loading.continueLabel.text);
		Assert.Equal("TestScene", Application.loadedLevelName);
		// The chosen battle, its map and the hardcore choice are passed to the battle through
		// LevelEngine's statics.
		Assert.Equal(new object[] { "c1-1", "Level01", true }, new object[] { LevelEngine.BattleID, LevelEngine.BattleMap, LevelEngine.HardcoreMode });
	}
}

public class MenuPanelTests : MenuTest
{
	[Fact]
	public void TheArmouryMenuOpensOnWarlordsAndCloses()
	{
		Arrive();
		// The menu button opens the panel together with the map mask, on the Warlords panel.
		Do("tap MenuButton", "wait 0.1");
		Assert.True(Menu.menuPanel.activeSelf && Menu.mapMask.activeSelf && Menu.warlordsPanel.activeSelf);
		Do("tap MenuPanel/CloseButton", "wait 0.1", "tap ArmoryButton", "wait 0.1");
		Assert.Equal("Warlords", Menu.currentMenuTab);
		Do("tap MenuPanel/CloseButton", "wait 0.1");
		// Closing hides the panel and the mask and resets currentMenuTab to an empty string.
		Assert.False(Menu.menuPanel.activeSelf || Menu.mapMask.activeSelf);
		Assert.Equal("", Menu.currentMenuTab);
	}

	[Fact]
	public void TabsSwitchPanelsAndLockedTabsRefuse()
	{
		Arrive();
		// Army is locked for a new player, so tapping it leaves Warlords as the current tab and
		// the unit panel hidden.
		Do("tap ArmoryButton", "tap Army", "wait 0.1");
		Assert.Equal("Warlords", Menu.currentMenuTab);
		Assert.False(Menu.unitPanel.activeSelf);
		Do("tap Inventory", "wait 0.1");
		Assert.True(Menu.heroPanel.activeSelf && !Menu.warlordsPanel.activeSelf);
		// The current tab gets a dark tint and the other tabs stay white.
		Assert.Equal(new Color(0.4f, 0.3f, 0.3f, 1f), Go("Inventory").GetComponent<UISprite>().color);
		Assert.Equal(Color.white, Go("Warlords").GetComponent<UISprite>().color);
	}

	[Fact]
	public void ArmyListsTheUnitsWithTheirStatsAndTheTower()
	{
		Won(new[] { "c1-1" });
		Arrive();
		OpenTab("Army");
		// The grid holds eight entries, with the tower in entry 7. Entry 0 is the swordsman, shown
		// with its icon button, while entry 1 shows a lock.
		Assert.Equal(8, Menu.unitPanel.GetComponent<UnitPanelManager>().unitGrid.transform.childCount);
		Assert.Equal(new[] { "Swordsman", "Lvl: [ffffff]1", "15", "\u0089 140", "\u0081 11", "\u0080 1", "Melee, Cheap" },
			new[] { "NameLabel", "LevelLabel", "HopeCostLabel", "HealthLabel", "DPSLabel", "ArmorLabel", "AttributesLabel" }.Select(l => Text("UnitGrid/0/" + l)));
		Assert.True(Shown("UnitGrid/0/IconButton") && !Shown("UnitGrid/0/LockSprite"));
		Assert.True(Shown("UnitGrid/1/LockSprite") && !Shown("UnitGrid/1/IconButton"));
		Assert.Equal("Castle", Text("UnitGrid/7/NameLabel"));
		Assert.Equal("Lvl: [ffffff]1", Text("UnitGrid/7/LevelLabel"));
	}

	[Fact]
	public void UpgradingAUnitCostsCrystalsAndIsRefusedWithoutThem()
	{
		Arrive();
		OpenTab("Army");
		// The level 1 upgrade cost is read from the same unit definitions the window uses, so the
		// expected label and balance follow the data.
		float cost = Menu.unitDefinitions.GetStatsAtLevel("HumanSwordsman", 1).GetUpgradeCost(1);
		Do("tap UnitGrid/0/IconButton", "wait 0.1");
		Assert.Equal("Upgrade " + cost + "[ffffff]\u0084", Text("UnitUpgradeWindow/UpgradeButton/Label"));
		Assert.Equal(new[] { "lvl 1", "lvl 2" }, new[] { Text("StatsLevel"), Text("StatsLevelUpgraded") });
		// A new player has no crystals, so the upgrade is refused and the level stays 1.
		Do("tap UnitUpgradeWindow/UpgradeButton", "wait 0.1");
		Assert.Equal("Not enough crystals!", Info());
		Assert.Equal(1f, Ps.GetUpgradeLevel("HumanSwordsman"));
		Do("tap InfoDialog/CloseButton", "tap UnitUpgradeWindow/CancelButton", "wait 0.1");
		Assert.False(Shown("InfoDialog") || Shown("UnitUpgradeWindow"));
		Ps.AddCoins(1000);
		Do("tap UnitGrid/0/IconButton", "tap UnitUpgradeWindow/UpgradeButton", "wait 0.1");
		// The upgrade is written to prefs at once, and the balance drops by exactly the level 1
		// cost.
		Assert.Equal(2f, Saved().GetUpgradeLevel("HumanSwordsman"));
		Assert.Equal(1000 - cost, Crystals);
		Assert.False(Shown("UnitUpgradeWindow"));
		Assert.Equal("Lvl: [ffffff]2", Text("UnitGrid/0/LevelLabel"));
	}

	[Fact]
	public void TheHomeTowerUpgradesToLevels2And3()
	{
		Arrive();
		OpenTab("Army");
		// Entry 7 is the tower; with no crystals, buying it is refused.
		Do("tap UnitGrid/7/UpgradeButton", "tap TowerUpgradeWindow(Clone)/BuyButton", "wait 0.1");
		Assert.Equal("Not enough crystals!", Info());
		Do("tap InfoDialog/CloseButton", "tap BackButton", "wait 0.1");
		Assert.False(Shown("TowerUpgradeWindow(Clone)"));
		Ps.AddCoins(100000);
		Do("tap UnitGrid/7/UpgradeButton", "wait 0.1");
		Assert.Equal("Fortified Castle", Text("TowerUpgradeWindow(Clone)/UnitName"));
		Do("tap TowerUpgradeWindow(Clone)/BuyButton", "wait 0.1");
		Assert.Equal(2, Ps.GetHomeTowerLevel());
		Do("tap UnitGrid/7/UpgradeButton", "tap TowerUpgradeWindow(Clone)/BuyButton", "wait 0.1");
		Assert.Equal(3, Saved().GetHomeTowerLevel());
		// Level 2 costs GetUpgradeCost(1) of the level 2 definition, and level 3 costs
		// GetUpgradeCost(2) of the level 3 definition. Both are taken from the 100000 added
		// before.
		Func<string, int, float> cost = (unit, level) => Menu.unitDefinitions.GetStatsAtLevel(unit, 1).GetUpgradeCost(level);
		Assert.Equal(100000 - cost("HomeTowerFriendly_level2", 1) - cost("HomeTowerFriendly_level3", 2), Crystals);
		// At level 3 the button reads MAX and no longer opens the upgrade window.
		Assert.Equal("MAX", Text("UnitGrid/7/UpgradeButton/Label"));
		Do("tap UnitGrid/7/UpgradeButton", "wait 0.1");
		Assert.False(Shown("TowerUpgradeWindow(Clone)"));
	}
}

public class MenuItemTests : MenuTest
{
	/// <summary>
	/// The sword is a level 3 Epic with a Damage affix of 2; the tests expect its sell price to
	/// show as 16.
	/// </summary>
	static Item Sword() { var i = new Item { name = "Old Sword", type = "sword", model = "sword01", level = 3, rarity = Rarity.Epic }; i.affixes["Damage"] = 2; return i; }
	static Item Ring() { return new Item { name = "Ring", type = "ring", model = "ring01", level = 2, rarity = Rarity.Magic }; }

	[Fact]
	public void InventoryShowsTheWarlordTheStashAndTheEquipment()
	{
		PlayerState ps = new PlayerState();
		ps.AddToStash(Sword());
		ps.AddToStash(Ring());
		// Slot ids as these tests use them: 0 and up are stash places, 100 is the weapon slot and
		// 101 the armour slot.
		ps.SetItem(101, new Item { name = "Mail", type = "armor", model = "armor01", level = 1, rarity = Rarity.Magic });
		Arrive();
		OpenTab("Inventory");
		Assert.Equal(new[] { "Beunor", "Ranger" }, new[] { Text("HeroName"), Text("HeroClass") });
		Assert.Equal("BeunorHead", Go("HeroPortrait").GetComponent<UISprite>().spriteName);
		// 18 of the slots have ids below 18; these are the stash places.
		Assert.Equal(18, Menu.heroPanel.GetComponentsInChildren<InventorySlot>().Count(s => s.id < 18));
		Assert.Equal(new[] { "slotBGStash", "slotBGStash", "slotBGArmor" }, new[] { "StashSlot(Clone)/SlotBG", "StashSlot(Clone)/SlotBG#2", "ArmorSlot/SlotBG" }.Select(s => Go(s).GetComponent<UISprite>().spriteName));
		Assert.Equal(new[] { "sword01", "ring01", "armor01" }, new[] { "StashSlot(Clone)/ItemIcon(Clone)/Icon", "StashSlot(Clone)/ItemIcon(Clone)/Icon#2", "ArmorSlot/ItemIcon(Clone)/Icon" }.Select(s => Go(s).GetComponent<UISprite>().spriteName));
		Assert.False(Shown("RichDialog(Clone)"));
	}

	[Fact]
	public void FirstTimeADialogTeachesDraggingWhichEquipsAnItemOnlyInItsSlot()
	{
		new PlayerState().AddToStash(Sword());
		Arrive();
		OpenTab("Inventory");
		Assert.Equal("Equip items by dragging them!", Text("RichDialog(Clone)/Title"));
		// The DPS label is read before equipping so it can be compared after the drag.
		string dps = Text("HeroStats/New Game Object#4");
		// Dropping the sword on the armour slot is refused: it stays in stash place 0 and slot 101
		// stays empty.
		Do("tap RichDialog(Clone)/CloseButton", "drag StashSlot(Clone)/ItemIcon(Clone) ArmorSlot", "wait 0.1");
		Assert.Equal("Old Sword", Ps.GetItem(0).name);
		Assert.Null(Ps.GetItem(101));
		Do("drag StashSlot(Clone)/ItemIcon(Clone) WeaponSlot", "wait 0.1");
		Assert.Null(Saved().GetItem(0));
		Assert.Equal("Old Sword", Ps.GetItem(100).name);
		Assert.True(Shown("WeaponSlot/ItemIcon(Clone)") && !Shown("StashSlot(Clone)/ItemIcon(Clone)"));
		Assert.False(Shown("WeaponSlot/Glow"));
		// The hero shows 23.3 before the sword is equipped and 70 after.
		Assert.Equal("[ffffff]\u0081[-] [ffffff]23.3[-]", dps);
		Assert.Equal("[ffffff]\u0081[-] [ffffff]70[-]", Text("HeroStats/New Game Object#4"));
	}

	[Fact]
	public void AnItemIsInspectedComparedAndSold()
	{
		PlayerState ps = new PlayerState();
		ps.AddToStash(Sword());
		// The blade already in the weapon slot is what Compare measures the stash sword against.
		// The difference shows as +5% only while comparing.
		ps.SetItem(100, new Item { name = "Blade", type = "sword", model = "sword02", level = 1, rarity = Rarity.Magic, affixes = { { "Crit", 0.05f } } });
		Arrive();
		OpenTab("Inventory");
		Do("tap StashSlot(Clone)/ItemIcon(Clone)", "wait 0.1");
		Assert.Equal("Old Sword", Text("ItemInfo(Clone)/LabelName"));
		Assert.Equal("Epic Sword\nLevel 3", Text("ItemInfo(Clone)/LabelRarity"));
		// Selling the sword adds exactly this 16 to a balance of 0, as checked after the sale.
		Assert.Equal("Sell 16[ffffff]\u0084", Text("ItemInfo(Clone)/SellButton/Label"));
		Assert.DoesNotContain("+", Text("InfoTextValues2"));
		Do("tap CompareButton", "wait 0.1");
		Assert.Equal("Sword", Text("CompareButton/Label"));
		Assert.Contains("+5%", Text("InfoTextValues2"));
		Do("tap CompareButton", "wait 0.1");
		Assert.Equal("Compare", Text("CompareButton/Label"));
		Do("tap KeepButton", "wait 0.1");
		Assert.False(Shown("ItemInfo(Clone)"));
		Do("tap StashSlot(Clone)/ItemIcon(Clone)", "tap ItemInfo(Clone)/SellButton", "wait 0.1");
		Assert.Null(Saved().GetItem(0));
		Assert.Equal(16f, Crystals);
		Assert.False(Shown("StashSlot(Clone)/ItemIcon(Clone)") || Shown("ItemInfo(Clone)"));
	}
}

public class MenuShopTests : MenuTest
{
	[Fact]
	public void MagicChargesAreBoughtUpTo5WithCrystals()
	{
		// With 3 charges and 7 crystals, one buy costs 5: 7 - 5 = 2 crystals left and 4 charges. A
		// second buy with 2 crystals is refused.
		PlayerState ps = new PlayerState();
		ps.SetMagicAmount("RecallMagic", 3);
		ps.AddCoins(7);
		Arrive();
		OpenTab("Magic");
		Assert.Equal("You have:  [ffffff]3[-]", Text("MagicPane0/AmountLabel"));
		Assert.Equal("Not yet available!", Text("MagicPane1/AmountLabel"));
		Assert.True(Shown("MagicPane1/LockSprite") && !Shown("MagicPane1/BuyButton"));
		Do("tap MagicPane0/BuyButton", "wait 0.1");
		Assert.Equal(4, Saved().GetMagicAmount("RecallMagic"));
		Assert.Equal(2f, Crystals);
		Assert.Equal("You have:  [ffffff]4[-]", Text("MagicPane0/AmountLabel"));
		Do("tap MagicPane0/BuyButton", "wait 0.1");
		Assert.Equal("Not enough crystals!", Info());
		Ps.AddCoins(100);
		// At the cap of 5 the buy is refused before any charge is made, so the balance stays 2 +
		// 100 = 102.
		Ps.SetMagicAmount("RecallMagic", 5);
		Do("tap InfoDialog/CloseButton", "tap MagicPane0/BuyButton", "wait 0.1");
		Assert.Equal("You can not own more than 5 !", Info());
		Assert.Equal(5, Ps.GetMagicAmount("RecallMagic"));
		Assert.Equal(102f, Crystals);
	}

	[Fact]
	public void TheMarketStocksItemsForThePlayersLevelAndRestocksOnTime()
	{
		// With c1-1 to c1-3 won, the market shows only items of level 3 to 5. The stock may hold
		// others, so the count is taken over the filtered stock.
		Won(Battles("c1-1", "c1-3"));
		Arrive();
		OpenTab("Market");
		MarketItem[] items = UnityEngine.Object.FindObjectsOfType<MarketItem>();
		Assert.NotEmpty(items);
		Assert.All(items, i => Assert.InRange(i.item.level, 3f, 5f));
		Assert.Equal(Ps.GetStockItems().Count(i => i.level >= 3 && i.level <= 5), items.Length);
		// The countdown starts below 3 hours.
		Assert.Matches(@"^Time to new stock - 0[0-2]:\d\d:\d\d$", Text("RestockLabel"));
		Assert.Contains(items[0].item.name, items[0].itemName.text);
		// Moving the last restock 3 hours back makes a restock due. The label briefly shows
		// restocking, then a new countdown with time left.
		Ps.data.lastRestockTime = Ps.data.lastRestockTime.AddHours(-3);
		Do("wait 0.03");
		Assert.Equal("Restocking, please wait...", Text("RestockLabel"));
		Do("wait 0.1");
		Assert.True(Ps.TimeToRestock().TotalHours > 0);
		Assert.StartsWith("Time to new stock - ", Text("RestockLabel"));
	}

	[Fact]
	public void AMarketItemIsBoughtWithCrystalsIntoTheStash()
	{
		Won(Battles("c1-1", "c1-3"));
		Arrive();
		OpenTab("Market");
		Item item = Host.Find("BuyButton").GetComponentInParent<MarketItem>().item;
		// In the market the item info's SellButton is the purchase button; with no crystals it is
		// refused and the stash stays empty.
		Do("tap BuyButton", "wait 0.1", "tap ItemInfo(Clone)/SellButton", "wait 0.1");
		Assert.Equal("Not enough crystals!", Info());
		Assert.Null(Ps.GetItem(0));
		// The buy value plus 1, so exactly 1 crystal is left after the purchase.
		Ps.AddCoins(item.GetBuyValue() + 1);
		Do("tap InfoDialog/CloseButton", "tap BuyButton", "wait 0.1");
		Assert.Equal(item.GetBuyValue() + "[ffffff]\u0084[-]", Text("ItemInfo(Clone)/SellButton/Label"));
		Do("tap ItemInfo(Clone)/SellButton", "wait 0.1");
		Assert.Equal("Item added to stash! Thank you!", Info());
		// The same Item object moves from the stock into stash place 0.
		Assert.Same(item, Ps.GetItem(0));
		Assert.DoesNotContain(item, Ps.GetStockItems());
		Assert.Equal(1f, Crystals);
		// The thank-you message closes by itself within 1.1, and the bought item's entry leaves
		// the market.
		Do("wait 1.1");
		Assert.Null(Info());
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<MarketItem>(), m => m.item == item);
	}

	[Fact]
	public void MysteryChestsAreBoughtUpTo5AndOpenToAnItemToSellOrKeep()
	{
		Won(Battles("c1-1", "c1-3"));
		Arrive();
		OpenTab("Gamble");
		// A chest costs 30, so 200 - 30 = 170 after one purchase.
		Assert.Equal("[ffffff]\u0084[-] 30", Text("BuyChestButton/Label"));
		Do("tap BuyChestButton", "wait 0.1");
		Assert.Equal("Not enough crystals!", Info());
		Ps.AddCoins(200);
		Do("tap InfoDialog/CloseButton", "tap BuyChestButton", "wait 0.1");
		Assert.Equal(170f, Crystals);
		// The number of unopened chests is saved as a stat, and opening the chest brings it back
		// to 0.
		Assert.Equal(1f, Saved().data.stats["gamblerChestCount"]);
		Assert.True(Shown("GamblerChest(Clone)") && Shown("InfoChests") && !Shown("InfoNoChests"));
		Do("tap GamblerChest(Clone)", "wait 0.1");
		Assert.Equal(0f, Ps.data.stats["gamblerChestCount"]);
		Item item = Ps.GetItem(0);
		// With c1-1 to c1-3 won, the opened item's level falls between 2 and 4.
		Assert.InRange(item.level, 2f, 4f);
		Assert.Equal(item.name, Text("ItemInfo(Clone)/LabelName"));
		Do("tap KeepButton", "wait 0.1");
		Assert.Same(item, Ps.GetItem(0));
		Assert.True(HighlightManager.GetState("menu.item.Inventory"));
		Do("tap BuyChestButton", "wait 0.1", "tap GamblerChest(Clone)", "wait 0.1");
		// The second chest costs another 30 (170 - 30 = 140), and selling its item adds its sell
		// value on top.
		float value = Ps.GetItem(1).GetSellValue();
		Do("tap ItemInfo(Clone)/SellButton", "wait 0.1");
		Assert.Null(Ps.GetItem(1));
		Assert.Equal(140f + value, Crystals);
		// With five unopened chests, buying another is refused.
		Ps.data.stats["gamblerChestCount"] = 5;
		Do("tap BuyChestButton", "wait 0.1");
		Assert.Equal("Cannot buy more! Open some chests first!", Info());
	}

	[Fact]
	public void WarlordsTabMarksTheActiveOneAndTheInventoryShowsIt()
	{
		Arrive();
		OpenTab("Warlords");
		// Only the first entry, the active Beunor, carries the chosen mark.
		Assert.Equal(new[] { "\u0093", "", "", "" }, Menu.warlordsPanel.GetComponentsInChildren<WarlordChoice>().Select(w => w.chosenLabel.text));
		Do("tap Inventory", "wait 0.1");
		Assert.Equal("Beunor", Text("HeroName"));
		Assert.Equal("BeunorHead", Go("HeroPortrait").GetComponent<UISprite>().spriteName);
	}
}

public class MenuSettingsTests : MenuTest
{
	[Fact]
	public void SettingsOpenWithTheVersionAndClose()
	{
		Arrive();
		Do("tap SettingsButton", "wait 0.1");
		Assert.Equal("Warlords RTS, r1.031-web", Text("VersionLabel"));
		// Purchase restore and crystal buying buttons are absent from the settings menu here.
		Assert.False(Shown("RestorePurchasesButton") || Shown("GetCrystalsButton"));
		Do("tap SettingsMenu/CloseButton", "wait 0.1");
		Assert.False(Menu.settingsMenu.activeSelf);
	}

	[Fact]
	public void MusicAndSoundVolumesAreAppliedAndSaved()
	{
		Arrive();
		Do("tap SettingsButton", "wait 0.1");
		Assert.Equal(0.5f, Go("MusicSlider").GetComponent<UISlider>().sliderValue);
		// Slider drags are saved straight away. The music plays at 0.8 of its setting, 0.25 * 0.8
		// = 0.2, compared to 3 decimals.
		Do("drag MusicSlider 0.25", "drag SoundSlider 0.75");
		Assert.Equal(new[] { 0.25f, 0.75f }, new[] { Saved().data.musicVolume, Saved().data.fxVolume });
		AudioSource music = Go("UICamera").GetComponents<AudioSource>().Single(a => a.loop);
		Assert.Equal(0.25f * 0.8f, music.volume, 3);
		Do("tap SettingsMenu/CloseButton", "tap SettingsButton", "wait 0.1");
		Assert.Equal(0.75f, Go("SoundSlider").GetComponent<UISlider>().sliderValue);
	}

	[Fact]
	public void ResetAllAsksFirstThenWipesTheProgressAndReloadsTheMap()
	{
		Won(Battles("c1-1", "c1-2")).AddCoins(500);
		Arrive();
		// Cancelling the question leaves the progress and the 500 crystals untouched.
		Do("tap SettingsButton", "tap ResetAllButton", "wait 0.1");
		Assert.Equal("Reset all progress?", Text("Question"));
		Do("tap CancelButton", "wait 0.1");
		Assert.False(Shown("ResetAllWindow"));
		Assert.Equal(500f, Crystals);
		MEOutOfGame before = Menu;
		// Confirming reloads the map, so Menu is a new instance. The player is back to 0 crystals,
		// no won battles, the first warlord, the act 1 pointer and an active first flag.
		Do("tap ResetAllButton", "tap ResetButton", "wait 0.2");
		Assert.NotSame(before, Menu);
		Assert.Equal(0f, Saved().data.goldCoins);
		Assert.False(Ps.BattleCompleted("c1-1"));
		Assert.True(Ps.WarlordOwned("Beunor") && HighlightManager.GetState("_ActFlag_act1"));
		Assert.Equal("FlagActive", UnityEngine.Object.FindObjectsOfType<ActFlag>().First().mySprite.spriteName);
	}

	[Fact]
	public void CreditsAndBack()
	{
		Arrive();
		// Credits load their own scene, and closing them reloads OutOfGame with a menu instance.
		Do("tap SettingsButton", "tap CreditsButton", "wait 0.1");
		Assert.Equal("CreditsScene", Application.loadedLevelName);
		Do("tap CloseButton", "wait 0.1");
		Assert.Equal("OutOfGame", Application.loadedLevelName);
		Assert.NotNull(Menu);
	}

	[Fact]
	public void FacebookSignInIsRefusedByTheStandInAndNoCrystalsAreGiven()
	{
		Arrive();
		Do("tap SettingsButton", "wait 0.1");
		Assert.Equal("+300 [ffffff]\u0084", Text("FBFreeCrystals"));
		// With sign-in refused, the log-in button stays and tapping the free crystals pays
		// nothing.
		Do("tap FBLogIn", "wait 1.5", "tap FBFreeCrystals", "wait 1.5");
		Assert.True(Shown("FBLogIn") && !Shown("FBLogOut") && Shown("FBFreeCrystals"));
		Assert.Equal(0f, Crystals);
	}

	[Fact]
	public void FacebookSignInAllowedGivesTheFreeCrystalsOnce()
	{
		// Must be set before Arrive, so the settings menu starts with sign-in allowed.
		FB.allowSignIn = true;
		Arrive();
		Do("tap SettingsButton", "tap FBLogIn", "wait 1.5");
		Assert.True(Shown("FBLogOut") && !Shown("FBLogIn"));
		Do("tap FBFreeCrystals", "wait 0.1");
		Assert.Equal(300f, Saved().data.goldCoins);
		Assert.True(Shown("FBSharedLabel") && !Shown("FBFreeCrystals"));
		// The shared notice hides itself after waiting 3.5.
		Do("wait 3.5");
		Assert.False(Shown("FBSharedLabel"));
		// Signing out and in again does not pay the 300 a second time.
		Do("tap FBLogOut", "wait 1.5", "tap FBLogIn", "wait 1.5", "tap FBFreeCrystals", "wait 0.1");
		Assert.True(Shown("FBLogOut"));
		Assert.Equal(300f, Crystals);
	}

	[Fact]
	public void TheCrystalShopSellsPacksForCrystalsAndAFailedPurchaseSaysSo()
	{
		Arrive();
		// The crystal shop opens with six products.
		Menu.ShowCrystalShop();
		Do("wait 0.1");
		Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<CrystalShopProduct>().Length);
		Do("tap CrystalShop/ProductGrid/CrystalShopProduct(Clone)/BuyButton", "wait 0.1");
		Assert.Equal("Starting store purchase, please wait...", Info());
		Do("wait 1");
		// With no crystals the purchase fails after its start message.
		Assert.Equal("Purchase failed! Sorry :(", Info());
		Do("tap InfoDialog/CloseButton", "wait 0.1");
		Assert.Equal(0f, Crystals);
		Ps.AddCoins(300);
		// With 300 crystals added, the purchase completes and the saved balance ends at 501, 201
		// more.
		Do("tap CrystalShop/ProductGrid/CrystalShopProduct(Clone)/BuyButton", "wait 1.2");
		Assert.Null(Info());
		Assert.Equal(501f, Saved().data.goldCoins);
		Do("tap CrystalShop/CloseButton", "wait 0.1");
		Assert.False(Menu.crystalShop.gameObject.activeSelf);
	}
}
