/*
 * Walks a fresh player by taps from the menu into the first battle, starts a battle directly by
 * its campaign id, and checks which wave steps the level parser accepts or refuses. Each test
 * points PlayerPrefs at an empty temporary path so nothing saved carries over.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The start as a new player meets it: the splash, the campaign map, the first act, the loading panel, the battle.
public class HostTests
{
	public HostTests()
	{
		PlayerLoop.Reset();
		PlayerPrefs.path = Path.GetTempFileName();
		File.Delete(PlayerPrefs.path);
		// Static difficulty and end-game score outlive a test, so they are reset here.
		MEOutOfGame.difficultyMode = 0;
		LevelEngine.endGameScore = new LevelEngine.EndGameScore();
	}

	/// <summary>
	/// Runs the commands and returns everything they printed.
	/// </summary>
	static string Screen(params string[] commands)
	{
		var w = new StringWriter();
		Host.output = w;
		foreach (string c in commands) Host.Do(c);
		Host.output = System.Console.Out;
		return w.ToString();
	}

	[Fact]
	public void NewPlayerReachesTheFirstBattleFromTheMenuWithTaps()
	{
		Host.Start();
		Assert.Contains("CrystalsLabel: 0", Screen("wait 5", "show"));
		Assert.Contains("ActName: The Borderlands", Screen("tap FlagSprite", "show"));
		Assert.Contains("ContinueLabel: Click to continue...", Screen("tap FightButton", "wait 1", "show"));
		// The battle clock counts from the loading panel tap, so three seconds later it reads
		// 00:03.
		Assert.Contains("LevelLabel: Border Watch | 00:03", Screen("tap LoadingPanel", "wait 3", "show"));
		Assert.Contains("LevelLabel: Border Watch | 00:08", Screen("wait 5", "show"));
		Assert.Empty(PlayerLoop.errors);
	}

	[Fact]
	public void BattleStartsDirectlyWithItsCampaignParameters()
	{
		Host.Start("c3-4");
		string screen = Screen("wait 2", "show");
		Assert.Contains("LevelLabel: Fortress of Fire | 00:02", screen);
		// Starting c3-4 selects map Level29.
		Assert.Equal("Level29", LevelEngine.BattleMap);
		Assert.Contains("unit HomeTowerEnemy faction 1", screen);
	}
}

// The wave parser of the battle's level definition, with the battle's unit definitions loaded.
public class WaveDefinitionTests
{
	static string Wave(string steps) { return "<levelDefinition><spawnDefinition waypointName=\"wpNorth\"><wave>" + steps + "</wave></spawnDefinition></levelDefinition>"; }

	static string Refusal(string xml)
	{
		// Assert.Throws wants exactly System.Exception, not a subclass; the message is returned
		// for comparison.
		return Assert.Throws<System.Exception>(() => new MELevelDefinition().LoadLevelDefinition(xml)).Message;
	}

	[Fact]
	public void WaveStepsNeedUnitCountAndDirectionAKnownUnitAndAWaveAtLeastOneStep()
	{
		PlayerPrefs.path = Path.GetTempFileName();
		File.Delete(PlayerPrefs.path);
		Host.Start("c1-1");
		var def = new MELevelDefinition();
		// A "none" step passes the unit check and carries only a notification.
		def.LoadLevelDefinition(Wave("<step unit=\"GoblinSpear\" count=\"2\" direction=\"270\" level=\"3\"/><step unit=\"none\" count=\"1\" direction=\"0\" notification=\"Hold!\"/>"));
		Assert.Equal(new object[] { "GoblinSpear", 2, 270f, 3f, "none", "Hold!" }, new object[] { def.spawns[0].waves[0].steps[0].unitType,
			def.spawns[0].waves[0].steps[0].count, def.spawns[0].waves[0].steps[0].direction, def.spawns[0].waves[0].steps[0].level,
			def.spawns[0].waves[0].steps[1].unitType, def.spawns[0].waves[0].steps[1].notification });

		const string missing = "Wave step missing some of the data (unit, count, direction)";
		Assert.Equal(missing, Refusal(Wave("<step count=\"1\" direction=\"0\"/>")));
		Assert.Equal(missing, Refusal(Wave("<step unit=\"GoblinSpear\" direction=\"0\"/>")));
		Assert.Equal(missing, Refusal(Wave("<step unit=\"GoblinSpear\" count=\"1\"/>")));
		Assert.Equal("Unrecognized unit 'Kraken'!", Refusal(Wave("<step unit=\"Kraken\" count=\"1\" direction=\"0\"/>")));
		Assert.Equal("Wave must have at least one step!", Refusal(Wave("")));
	}
}
