using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The menu scene "OutOfGame" as a player reaches it: the loader, then the campaign map.
public abstract class MenuTest
{
	protected MenuTest()
	{
		PlayerLoop.Reset();
		PlayerPrefs.path = Path.GetTempFileName();
		File.Delete(PlayerPrefs.path);
		// a fresh player: the store makes itself again, no battle has just ended
		typeof(StoreManager).GetField("_created", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		LevelEngine.endGameScore = new LevelEngine.EndGameScore();
		MEOutOfGame.difficultyMode = 0;
		ScorePane.previousScoreThisSession = -1;
		FB.allowSignIn = false;
		FB.Logout();
	}

	protected static PlayerState Ps { get { return PlayerState.instance; } }

	// battles won before the menu opens; their unlocks already seen unless listed as new
	protected static PlayerState Won(string[] battles, params string[] newUnlocks)
	{
		var ps = new PlayerState();
		foreach (string b in battles) {
			ps.RegisterLevelWin(b, false, 100);
			if (!newUnlocks.Contains(b)) ps.SetBoolTag("_battle_unlock_checked_" + b, true);
		}
		return ps;
	}

	protected static string[] Battles(string from, string to)
	{
		string[] all = { "c1-1", "c1-2", "c1-3", "c1-4", "c1-5", "c2-1", "c2-2", "c2-3", "c2-4", "c2-5", "c3-1", "c3-2", "c3-3", "c3-4", "c3-5", "c4-1", "c4-2", "c4-3", "c4-4" };
		return all.SkipWhile(b => b != from).TakeWhile(b => b != to).Concat(new[] { to }).ToArray();
	}

	protected static void Arrive()
	{
		Host.Start();
		Host.Do("wait 5");
	}

	protected static void Do(params string[] lines) { foreach (string l in lines) Host.Do(l); }
	protected static GameObject Go(string name) { return Host.Find(name); }
	protected static string Text(string name) { return Go(name).GetComponent<UILabel>().text; }
	protected static bool Shown(string name) { return Go(name) != null; }
	protected static MEOutOfGame Menu { get { return MEOutOfGame.instance; } }
	protected static float Crystals { get { return Ps.data.goldCoins; } }

	protected static void OpenTab(string tab, params string[] unlock)
	{
		foreach (string t in unlock.Concat(new[] { tab })) Ps.UnlockFeature(t + "Menu");
		Do("tap ArmoryButton", "tap " + tab, "wait 0.2");
	}

	protected static string Info()
	{
		return Menu.infoDialog.gameObject.activeSelf ? Menu.infoDialog.infoLabel.text : null;
	}
}

public class MenuMapTests : MenuTest
{
	[Fact]
	public void LoaderReachesTheMapWithOneFlagPerActByStateTheCrystalsAndTheMusic()
	{
		PlayerState ps = Won(Battles("c1-1", "c2-5"));
		foreach (string b in Battles("c1-1", "c1-5")) ps.RegisterLevelWin(b, true, 100);
		ps.AddCoins(123);
		Arrive();
		Assert.Equal("OutOfGame", Application.loadedLevelName);
		Assert.Equal(new[] { "FlagDoneHardcore", "FlagDone", "FlagActive", "FlagLocked" }, UnityEngine.Object.FindObjectsOfType<ActFlag>().Select(f => f.mySprite.spriteName));
		Assert.Equal("123", Text("CrystalsLabel"));
		Ps.AddCoins(7);
		Do("wait 0.1");
		Assert.Equal("130", Text("CrystalsLabel"));
		AudioSource music = Go("UICamera").GetComponents<AudioSource>().Single(a => a.loop);
		Assert.True(music.isPlaying);
		Assert.Equal("OOGMusic_IntroScore_0", music.clip.name);
		Assert.Empty(PlayerLoop.errors);
	}

	[Fact]
	public void TotalScoreSumsTheBestBattleScores()
	{
		PlayerState ps = Won(Battles("c1-1", "c1-2"));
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
		Assert.Equal(1, MEOutOfGame.nextLevelToPlay);
		Assert.False(Shown("ChooseLevelWindow(Clone)"));
		var log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		Do("longtap CheatStep1", "longtap CheatStep2", "longtap CheatStep3");
		Console.SetOut(console);
		Assert.Equal(new[] { "1", "2", "3" }, log.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()));
	}
}

public class MenuUnlockTests : MenuTest
{
	[Fact]
	public void NewUnitAfterABattleShowsItsInfoUntilClosedThenTheMenuOpensOnAWinTab()
	{
		Won(new[] { "c1-1" }, "c1-1");
		LevelEngine.endGameScore.battleID = "c1-1";
		LevelEngine.endGameScore.playerWin = true;
		Arrive();
		Assert.Equal(1f, Ps.GetUpgradeLevel("Archer"));
		Assert.Equal("Archer", Text("UnitInfo(Clone)/UnitName"));
		Assert.Equal("New Unit Unlocked !", Text("FlyingNews(Clone)/Text"));
		Assert.True(HighlightManager.GetState("menu.item.Army") && HighlightManager.GetState("menu.army.unit.Archer"));
		Do("wait 2");
		Assert.False(Menu.menuPanel.activeSelf);
		Do("tap OkButton", "wait 0.2");
		Assert.False(Shown("UnitInfo(Clone)"));
		Assert.True(Menu.menuPanel.activeSelf);
		Assert.Equal("Inventory", Menu.currentMenuTab);
		Assert.True(Menu.heroPanel.activeSelf);
		Assert.Empty(PlayerLoop.errors);
	}

	[Fact]
	public void AfterALossTheMenuOpensOnAnUnlockedLossTab()
	{
		Won(Battles("c1-1", "c2-1"));
		LevelEngine.endGameScore.battleID = "c2-2";
		Arrive();
		Do("wait 0.2");
		Assert.False(Ps.FeatureUnlocked("MagicMenu"));
		Assert.Equal("Warlords", Menu.currentMenuTab);
	}

	[Fact]
	public void BattlesUnlockTabsMagicChargesAndWarlordsOnce()
	{
		Won(Battles("c1-1", "c2-5"), "c1-5", "c2-2", "c2-5");
		Arrive();
		Assert.Equal(3, Ps.GetMagicAmount("RecallMagic"));
		Assert.Equal(-1, Ps.GetMagicAmount("HealMagic"));
		Assert.True(Ps.FeatureUnlocked("MarketMenu") && Ps.FeatureUnlocked("GambleMenu") && !Ps.FeatureUnlocked("MagicMenu"));
		Assert.Equal(new[] { true, true, true, false }, new[] { "Beunor", "Ilmari", "Morrhos", "Aleana" }.Select(w => Ps.WarlordOwned(w)));
		Do("tap ArmoryButton", "wait 0.1");
		Assert.Equal(new[] { "TabScroll", "TabScroll", "TabScrollLock", "TabScroll", "TabScrollLock", "TabScroll" },
			Menu.menuGrid.GetComponentsInChildren<MainMenuItem>().OrderBy(m => m.name).Select(m => m.tab.spriteName));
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
		Assert.Equal("[ff0000]Hardcore[-] mode unlocked!", Text("RichDialog(Clone)/Title"));
		Assert.False(Menu.menuPanel.activeSelf);
		Do("tap RichDialog(Clone)/CloseButton", "wait 0.2");
		Assert.False(Shown("RichDialog(Clone)"));
		Assert.True(Menu.menuPanel.activeSelf);
	}
}

public class MenuBattleTests : MenuTest
{
	static BattleChoice[] Choices { get { return UnityEngine.Object.FindObjectsOfType<BattleChoice>().Where(c => c.name == "BattleChoice(Clone)").ToArray(); } }

	[Fact]
	public void AnActOpensOnItsNextBattleAndOnlyPlayedOrNextBattlesCanBePicked()
	{
		PlayerState ps = Won(Battles("c1-1", "c1-2"));
		ps.RegisterLevelWin("c1-1", true, 420);
		Arrive();
		Do("tap FlagSprite#2", "wait 0.1");
		Assert.False(Menu.actWindow.gameObject.activeSelf);
		Do("tap FlagSprite", "wait 0.1");
		Assert.Equal("The Borderlands", Text("ActName"));
		Assert.Equal("act1Artwork", Menu.actWindow.artworkSprite.spriteName);
		Assert.Equal(new[] { "\u0094", "\u0093", "", "", "" }, Choices.Select(c => c.completedLabel.text));
		Assert.Equal(new[] { Color.green, Color.green, Color.yellow, Color.gray, Color.gray }, Choices.Select(c => c.titleLabel.color));
		Assert.Equal("The Goblin Wall\n\nYour High Score: 0", Text("BattleInfo"));
		Do("tap BattleChoice(Clone)#4", "wait 0.1");
		Assert.Equal(2, Menu.actWindow.battleMenu.currentSelected);
		Do("tap BattleChoice(Clone)#1", "wait 0.1");
		Assert.Equal("Border Watch\n\nYour High Score: 420", Text("BattleInfo"));
		Assert.True(Choices[0].Selected() && !Choices[2].Selected());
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
		Do("tap FlagSprite", "tap BattleChoice(Clone)#1", "wait 0.1", "tap ModeHardcore", "wait 0.1");
		Assert.Equal(0, MEOutOfGame.difficultyMode);
		Assert.Equal("Unlocks after 4-1", Text("HardcoreLock"));
		Ps.UnlockFeature("HardcoreMode");
		Do("tap ActWindow/CloseButton", "tap FlagSprite", "wait 0.1", "tap ModeHardcore", "wait 0.1");
		Assert.Equal(0, MEOutOfGame.difficultyMode);
		Assert.Equal("Finish on normal first!", Text("HardcoreLock"));
		Do("tap BattleChoice(Clone)#2", "wait 0.1", "tap ModeHardcore", "wait 1");
		Assert.Equal(1, MEOutOfGame.difficultyMode);
		Assert.False(Shown("HardcoreLock"));
		Assert.True(Go("ModeHardcore/Selected").activeSelf && !Shown("ModeNormal/Selected"));
		Assert.Equal(Color.red, Go("BattleInfoBG").GetComponent<UISprite>().color);
		Do("tap ModeNormal", "wait 1");
		Assert.Equal(0, MEOutOfGame.difficultyMode);
		Assert.Equal(Color.white, Go("BattleInfoBG").GetComponent<UISprite>().color);
	}

	[Fact]
	public void FightShowsTheLoadingPanelWithATipAndATapStartsTheBattle()
	{
		PlayerState ps = Won(Battles("c1-1", "c1-1"));
		ps.UnlockFeature("HardcoreMode");
		Arrive();
		Do("tap FlagSprite", "tap BattleChoice(Clone)#1", "wait 0.1", "tap ModeHardcore", "tap FightButton", "wait 0.1");
		Assert.False(Menu.actWindow.gameObject.activeSelf);
		Assert.Equal("Border Watch", Text("BattleTitle"));
		Assert.Equal("act1Artwork", Menu.loadingPanel.artwork.spriteName);
		Assert.StartsWith("TIP: ", Text("TipLabel"));
		Do("tap LoadingPanel", "wait 0.1");
		Assert.Equal("OutOfGame", Application.loadedLevelName);
		Do("wait 0.5");
		Assert.Equal("Click to continue...", Text("ContinueLabel"));
		LoadingPanel loading = Menu.loadingPanel;
		Assert.Equal(800f, loading.progressBar.transform.localScale.x);
		Do("tap LoadingPanel");
		Assert.Equal("Starting battle...", loading.continueLabel.text);
		Assert.Equal("TestScene", Application.loadedLevelName);
		Assert.Equal(new object[] { "c1-1", "Level01", true }, new object[] { LevelEngine.BattleID, LevelEngine.BattleMap, LevelEngine.HardcoreMode });
	}
}
