/*
 * Drives whole battles through the Host command interface: each test starts a campaign battle by
 * id, feeds it taps, long taps, swipes, keys and waits as command strings, then asserts on level
 * engine state, saved player state and the text the "show" command prints. BattleTestBase gives
 * each test an empty PlayerPrefs path and a fixed random seed, so saved progress never carries
 * over and rolls repeat from run to run. Setup such as owned warlords, magic charges or items is
 * written through PlayerState before Host.Start, and the battle picks it up. The helpers turn
 * units into map coordinates for taps, capture screen text, and advance time a second at a time
 * while closing pause messages and camp upgrades so the battle keeps running. Polling loops carry
 * a cap on iterations, so a battle that never reaches the expected state fails an assertion
 * instead of hanging.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Shared by the battle tests: a battle started through the host as the menu starts it, the player's taps and
// waits, and what the screen shows.
public abstract class BattleTestBase
{
	/// <summary>
	/// xUnit builds a new instance for every test, so this setup runs before each one.
	/// </summary>
	protected BattleTestBase()
	{
		PlayerLoop.Reset();
		// GetTempFileName creates a file at a unique path; deleting it at once leaves a path with
		// nothing saved behind it.
		PlayerPrefs.path = Path.GetTempFileName();
		File.Delete(PlayerPrefs.path);
		UnityEngine.Random.seed = 7;
	}

	/// <summary>
	/// Read on every access rather than cached, so after a second Host.Start inside one test these
	/// helpers see the new battle. Faction 0 is the player's side and 1 the enemy's, as the tower
	/// assertions below show.
	/// </summary>
	protected static LevelEngine LE { get { return LevelEngine.instance; } }
	protected static UnitManager UM { get { return LE.GetUnitManager(); } }
	protected static PlayerSpawnerResource Spawner { get { return LE.factions[0].playerSpawner; } }
	protected static MEHero Hero { get { return LE.GetHero(0); } }

	protected static void Do(params string[] lines) { foreach (string l in lines) Host.Do(l); }
	/// <summary>
	/// Invariant culture keeps a dot as the decimal separator in map coordinates put into commands,
	/// whatever the current culture is.
	/// </summary>
	protected static string F(string f, params object[] a) { return string.Format(CultureInfo.InvariantCulture, f, a); }
	// a tap on the unit's sprite, as the player sees it on the map
	protected static void Tap(MEUnit u, string how = "tapmap") { Vector2 p = Seen(u); Do(F("{0} {1} {2}", how, p.x, p.y)); }
	/// <summary>
	/// Converts the sprite's world position back into map coordinates, the units that tapmap takes.
	/// </summary>
	static Vector2 Seen(MEUnit u) { return LE.map.RealToMap(u.gameObject.transform.position); }

	// a tap on the side of a unit's sprite away from another that may stand in front of it
	protected static void TapAwayFrom(MEUnit u, MEUnit other)
	{
		// Steps 0.3 map units along the direction from the other unit. Example: unit at (10, 5)
		// and other at (10, 6) gives a tap at (10, 4.7).
		Vector2 p = Seen(u) + (Seen(u) - Seen(other)).normalized * 0.3f;
		Do(F("tapmap {0} {1}", p.x, p.y));
	}
	protected static bool Shown(string name) { return Host.Find(name) != null; }
	/// <summary>
	/// Matches any text mesh whose text is exactly equal, such as the floating "CONQUERED!" or
	/// "LOST!".
	/// </summary>
	protected static bool Floating(string text) { return UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>().Any(t => t.text == text); }
	protected static MEPOI Poi(string type) { return LE.GetPOIManager().poiList.First(p => p.type == type); }

	// the units on the map of one side (or of a type)
	protected static List<MEUnit> Units(int faction, string type = null)
	{
		// Starts from every animated sprite; sprites that belong to no unit yield null and are
		// dropped. The list is taken at call time, so units spawned later need another call.
		return UnityEngine.Object.FindObjectsOfType<tk2dAnimatedSprite>().Select(s => UM.FindUnitBySpriteObject(s.gameObject))
			.Where(u => u != null && u.faction == faction && (type == null || u.stats.unitType == type)).ToList();
	}

	protected static string Show()
	{
		// Output goes to a private writer for this one command only, then back to the console, so
		// the returned text holds just the "Name: value" lines of this screen.
		var w = new StringWriter();
		Host.output = w;
		Host.Do("show");
		Host.output = Console.Out;
		return w.ToString();
	}

	// plays on for a while as a player who reads the tutorial messages and picks a camp upgrade
	protected static void Play(float seconds, string upgrade = "Upgrade1", Action each = null)
	{
		// Time advances in whole seconds, so Play(0.5f) still runs one full-second step. The
		// callback runs before each wait, and the two checks after it keep a pause message or an
		// upgrade choice from freezing the rest of the test.
		for (float t = 0; t < seconds; t += 1) {
			if (each != null) each();
			Do("wait 1");
			if (Shown("PauseMessage/CloseButton")) Do("tap PauseMessage/CloseButton");
			if (Shown(upgrade)) Do("tap " + upgrade);
		}
	}

	// a battle from the campaign, played up to its first enemies with the first message read
	protected static void StartBattle(string id = "c1-1", float seconds = 9)
	{
		// The default nine seconds reaches the first tutorial message, which Play then closes.
		Host.Start(id);
		Play(seconds);
	}

	protected static void SpawnSwordsmen(int n)
	{
		// Each tap is followed by half a second of play, so n swordsmen take n/2 seconds.
		for (int i = 0; i < n; i++) Do("tap UnitsBar/HumanSwordsman", "wait 0.5");
	}
}

public class BattleStartTests : BattleTestBase
{
	[Fact]
	public void BattleStartsWithMapTowersWarlordMagicLabelWeatherAndMusic()
	{
		// Written before the start so the battle begins with two charges, shown later as "Count:
		// x2".
		new PlayerState().SetMagicAmount("HealMagic", 2);
		Host.Start("c2-4");
		// Right after the start the warlord is already the selected unit but has no sprite on the
		// map yet; two seconds later he shows up.
		Assert.DoesNotContain(Hero, Units(0));
		Assert.Equal(Hero, UM.GetSelectedUnits().Single());
		Assert.Equal(36, LE.map.GetDefinition().width);
		Assert.Contains(Units(0), u => u.stats.unitType == "HomeTowerFriendly");
		Assert.Contains(Units(1), u => u.stats.unitType == "HomeTowerEnemy");
		Do("wait 2");
		Assert.Contains(Units(0), u => u == Hero);
		string screen = Show();
		Assert.Contains("LevelLabel: Snowbound Pass | 00:02", screen);
		Assert.Contains("Count: x2", screen);
		Assert.True(LE.weatherManager.snowParticleSystem.isPlaying);
		Assert.False(LE.weatherManager.rainParticleSystem.gameObject.activeSelf);
		Assert.Contains(GameObject.Find("UICamera").GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "T.Snow.Terrain_Score_1");
		Assert.Empty(PlayerLoop.errors);
	}

	[Fact]
	public void BattleDataReadsTheSameOnADeviceWithACommaDecimalSeparator()
	{
		CultureInfo before = CultureInfo.CurrentCulture;
		// de-DE writes decimals with a comma, so the fractional values below are read back as 0.5
		// and 0.05 only if the level data is parsed independently of the current culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			Host.Start("c3-5");
			Assert.Equal(0.5f, LE.mapDefinition.mapUnits.Single(u => u.name == "WightLord").objectiveScore);
			Assert.Equal(0.5f, LE.levelDefinition.spawns.SelectMany(s => s.waves).SelectMany(w => w.steps).Single(s => s.unitType == "Dragon").objectiveScore);
			Assert.Equal(0.05f, LE.unitDefinition.units["Archer"].baseStats.critChance);
			Assert.Empty(PlayerLoop.errors);
		} finally {
			// Restored in finally so a failed assertion cannot leave later tests in the German
			// culture.
			CultureInfo.CurrentCulture = before;
		}
	}

	[Fact]
	public void HardcoreBattleIsMarkedAndLoadErrorsAreShown()
	{
		Host.Start("c1-1");
		// The flag is static and read when the scene loads, so the battle is reloaded after
		// setting it.
		LevelEngine.HardcoreMode = true;
		Application.LoadLevel("TestScene");
		Do("wait 1");
		Assert.StartsWith("[ff0000]Border Watch (HC)[-]\n", LE.levelLabel.text);
		Assert.Equal(16f, LevelEngine.DifficultyLevel);
		// Cleared before the next load, since a static flag would otherwise stay on for later
		// tests.
		LevelEngine.HardcoreMode = false;
		// A map id the game cannot load; the failure has to show up as an "ERROR: " line on
		// screen.
		LevelEngine.BattleMap = "Level99";
		Application.LoadLevel("TestScene");
		Do("wait 0.1");
		Assert.Contains("ERROR: ", Show());
	}
}

public class BattleOrderTests : BattleTestBase
{
	/// <summary>
	/// Returns the sprite name of the first map marker other than the rally marker, or null when
	/// there is none.
	/// </summary>
	static string Marker() { return UnityEngine.Object.FindObjectsOfType<MapMarker>().Select(m => m.marker.CurrentSprite.name).FirstOrDefault(n => n != "RallyMarker"); }

	[Fact]
	public void TapsCycleGroupTypeSingleNoneAndLongTapSelectsOne()
	{
		StartBattle();
		SpawnSwordsmen(2);
		Do("wait 3");
		MEUnit a = Units(0, "HumanSwordsman")[0];
		var counts = new List<int>();
		// The warlord plus two swordsmen: successive taps on one swordsman select the whole group
		// (3), that type (2), the one unit (1), then nothing (0).
		for (int i = 0; i < 4; i++) { Tap(a); counts.Add(UM.GetSelectedUnits().Count); }
		Assert.Equal(new[] { 3, 2, 1, 0 }, counts);
		Tap(a, "longtapmap");
		Assert.Equal(a, UM.GetSelectedUnits().Single());
		// With Shift held, a tap adds to the current selection instead of replacing it.
		Do("key LeftShift");
		Tap(Units(0, "HumanSwordsman").First(u => u != a));
		Assert.Equal(2, UM.GetSelectedUnits().Count);
		Do("tap DeselectArea");
		Assert.Empty(UM.GetSelectedUnits());
	}

	[Fact]
	public void TapOnMapMovesAroundWaterAndLongTapForceMoves()
	{
		StartBattle();
		// The selected warlord is sent across the map; the test requires any point of the path in
		// columns 14 to 15 to lie at y ≤ 4 or y ≥ 11, and every point to be allowed.
		Do("tapmap 22 8");
		List<Vector2> path = Hero.pathMover.GetPath();
		Assert.Equal(new Vector2(22, 8), path.Last());
		Assert.All(path, p => Assert.True(LE.map.IsAllowedAtPos(p)));
		Assert.Contains(path, p => p.x >= 14 && p.x <= 15 && (p.y <= 4 || p.y >= 11));
		Assert.Equal("AttackMoveMarker", Marker());
		Do("longtapmap 8 12");
		Assert.Equal(MEUnit.Mode.ForceMove, Hero.mode);
		Assert.Equal("ForceMoveMarker", Marker());
		Do("wait 6");
		Assert.True((Hero.mapPosition - new Vector2(8, 12)).magnitude < 1.5f);
	}

	[Fact]
	public void TapOnEnemyWithUnitsSelectedAttacksIt()
	{
		StartBattle();
		// With the nine seconds of StartBattle this is 26 seconds into c1-1, after the first
		// goblins have spawned.
		Play(17);
		MEUnit enemy = Units(1, "GoblinSpear").First();
		Tap(enemy);
		Assert.NotNull(enemy.gameObject.transform.FindChild("targetMarker"));
		// Depending on his distance the warlord is either still chasing the target or already
		// attacking it.
		Assert.Contains(enemy, new[] { Hero.chaseTarget, Hero.attackTarget });
		Play(10);
		Assert.True(enemy.GetHealth() <= 0);
	}

	[Fact]
	public void RallyPointIsSetByLongTapWithNothingSelectedOrCtrlTap()
	{
		StartBattle();
		// Clearing the selection first makes the long tap set the rally point instead of ordering
		// a move.
		Do("tap DeselectArea", "longtapmap 10 4");
		Assert.Equal(new Vector2(10, 4), UM.playerRallyPath.Last());
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<MapMarker>(), m => m.marker.CurrentSprite.name == "RallyMarker");
		SpawnSwordsmen(1);
		// A unit spawned after that walks to the rally point by itself.
		Assert.Equal(new Vector2(10, 4), Units(0, "HumanSwordsman").Single().pathMover.GetPath().Last());
		Do("key LeftControl", "tapmap 8 12");
		Assert.Equal(new Vector2(8, 12), UM.playerRallyPath.Last());
	}

	[Fact]
	public void SwipePansAndPinchOrShiftSwipeZoomsTheCamera()
	{
		StartBattle();
		Camera cam = LE.levelCamera.camera;
		Vector3 before = cam.transform.position;
		// Dragging leftwards, from x 600 to 500, moves the camera to the right.
		Do("swipe 600 400 500 400");
		Assert.True(cam.transform.position.x > before.x);
		float size = cam.orthographicSize;
		// A positive pinch zooms in, which shrinks the orthographic size.
		Do("pinch 100");
		Assert.True(cam.orthographicSize < size);
		size = cam.orthographicSize;
		Do("key LeftShift", "swipe 500 400 600 400");
		Assert.True(cam.orthographicSize > size);
		// the zoom stays within its limits and the view's centre over the map
		Do("pinch 100000");
		Assert.Equal(LE.levelCamera.minZoom, cam.orthographicSize);
		Do("pinch -100000");
		Assert.Equal(LE.levelCamera.maxZoom, cam.orthographicSize);
		// Three full-width drags overshoot on purpose; the camera's x has to stop at the map
		// width.
		Do("swipe 1000 400 0 400", "swipe 1000 400 0 400", "swipe 1000 400 0 400");
		Assert.Equal(LE.map.GetDefinition().width, cam.transform.position.x);
	}
}

public class BattleArmyTests : BattleTestBase
{
	[Fact]
	public void UnitsBarSpawnsForHopeWithinSupply()
	{
		StartBattle();
		float hope = Spawner.GetResources();
		// One swordsman costs 15 hope.
		Do("tap UnitsBar/HumanSwordsman");
		Assert.Single(Units(0, "HumanSwordsman"));
		Assert.Equal(hope - 15, Spawner.GetResources(), 0);
		Assert.Contains("SupplyLabel: 2/7", Show());
		Do("wait 1");
		// Hope is shown truncated to a whole number.
		Assert.Contains(F("HopeLabel: {0}", (int)Spawner.GetResources()), Show());
		SpawnSwordsmen(3);
		Assert.Equal(3, Units(0, "HumanSwordsman").Count);
		Assert.True(Spawner.GetResources() < 15);
		// Tapping the swordsman button every second for a minute fills supply to its maximum.
		Play(60, "Upgrade1", () => Do("tap UnitsBar/HumanSwordsman"));
		int supply = Spawner.GetCurrentSupply();
		Assert.Equal(Spawner.GetMaxSupply(), supply);
		// At full supply a tap spawns nothing and spends nothing, even with at least 15 hope left,
		// so supply alone is the limit here.
		Do("tap UnitsBar/HumanSwordsman");
		Assert.Equal(supply, Spawner.GetCurrentSupply());
		Assert.True(Spawner.GetResources() >= 15);
	}

	[Fact]
	public void CallAllyAddsAnUnlockedUnitForHope()
	{
		// Raising the Archer upgrade before the battle unlocks it for the call-ally list.
		new PlayerState().IncreaseUpgrade("Archer", 1);
		StartBattle();
		SpawnSwordsmen(2);
		// Right after spending on two swordsmen, this tap opens no info pane.
		Do("tap UnitsBar/AddUnit");
		Assert.False(LE.infoPane.gameObject.activeSelf);
		Play(12);
		Do("tap UnitsBar/AddUnit");
		Assert.Contains("Info: Choose a unit! Cost: 20", Show());
		// The game is paused while the unit list waits for a choice.
		Assert.Equal(0, Time.timeScale);
		float hope = Spawner.GetResources();
		Do("tap UnitList/Archer");
		Assert.Equal(hope - 20, Spawner.GetResources(), 0);
		Assert.NotNull(Host.Find("UnitsBar/Archer"));
		Assert.False(LE.infoPane.gameObject.activeSelf);
		// After one call the add-unit button is gone from the bar.
		Assert.False(Shown("UnitsBar/AddUnit"));
		Play(20);
		Do("tap UnitsBar/Archer");
		Assert.Single(Units(0, "Archer"));
	}

	[Fact]
	public void CallAllyShortOfHopeSaysSoInTheSmallPaneBackInItsPlace()
	{
		new PlayerState().IncreaseUpgrade("Archer", 1);
		StartBattle();
		// The pane's starting position, taken before anything moves it.
		Vector3 home = LE.infoPane.transform.localPosition;
		Play(12);
		Do("tap UnitsBar/AddUnit");
		while (Spawner.GetResources() >= 20) Do("tap UnitsBar/HumanSwordsman");
		// With hope below the 20 that a call costs, picking the archer is refused.
		Do("tap UnitList/Archer");
		Assert.Contains("Need more Hope points!", Show());
		// The pane's x and z are its starting ones again.
		Assert.Equal(new Vector3(home.x, 47, home.z), LE.infoPane.transform.localPosition);
	}
}

public class BattleWarlordTests : BattleTestBase
{
	/// <summary>
	/// Map distance from a unit to the warlord.
	/// </summary>
	static float Dist(MEUnit u) { return (u.mapPosition - Hero.mapPosition).magnitude; }

	// a player who owns the warlord and made him the active one
	static void WithWarlord(string id)
	{
		// The product id is built from the lower-cased name, e.g. "Beunor" gives
		// "warlords.warlord_beunor".
		var ps = new PlayerState();
		ps.SetProductOwned("warlords.warlord_" + id.ToLower(), true);
		ps.SetActiveWarlord(id);
	}

	[Theory]
	[InlineData("Beunor")]
	[InlineData("Ilmari")]
	[InlineData("Morrhos")]
	[InlineData("Aleana")]
	public void WarlordUsesHisThreeAbilitiesWithCooldowns(string warlord)
	{
		WithWarlord(warlord);
		StartBattle();
		Assert.Equal(warlord, Hero.stats.unitType);
		Play(17);
		MEUnit enemy = Units(1, "GoblinSpear").OrderBy(Dist).First();
		Tap(enemy);
		// Walks toward the target for at most 15 seconds, stopping once within 4 map units.
		for (int i = 0; i < 15 && Dist(enemy) > 4; i++) Play(1);
		// Button ids are 1-based and the abilities list 0-based, so button 3 is abilities[2].
		foreach (int id in new[] { 3, 1, 2 }) {
			MEHeroAbility ability = Hero.abilities[id - 1];
			Do("tap HeroActionBar/Hero" + id);
			// A targeted ability waits with its X shown until a unit is tapped; tapping the
			// enemy's far side keeps the warlord in front from taking the tap.
			if (ability.abilityTarget == AbilityTarget.TargetsUnit) {
				Assert.True(Shown("Hero" + id + "/X"));
				float health = enemy.GetHealth();
				TapAwayFrom(enemy, Hero);
				Assert.False(Shown("Hero" + id + "/X"));
				Play(2);
				Assert.True(enemy.GetHealth() < health);
			}
			// After use the ability is on cooldown and the button's fill shows it.
			Assert.False(ability.IsReady());
			Do("wait 0.5");
			Assert.True(Host.Find("HeroActionBar/Hero" + id + "/Foreground").GetComponent<UISprite>().fillAmount > 0);
			Play(4);
		}
		Assert.Empty(PlayerLoop.errors);
	}
}

public class BattleMagicTests : BattleTestBase
{
	/// <summary>
	/// The order matches the bar's button indexes: Magic0 is the first entry, Magic4 the last.
	/// </summary>
	static readonly string[] magics = { "RecallMagic", "HealMagic", "FireballMagic", "MendStoneMagic", "TimeWarpMagic" };

	static void WithCharges(int n)
	{
		var ps = new PlayerState();
		foreach (string m in magics) ps.SetMagicAmount(m, n);
	}

	static void Cast(int magic, Vector2 at)
	{
		// Cast presumes a targeted magic: its X must show until the map point is tapped.
		Do("tap MagicBar/Magic" + magic);
		Assert.True(Shown("Magic" + magic + "/X"));
		Do(F("tapmap {0} {1}", at.x, at.y));
	}

	[Fact]
	public void TimeWarpFireballHealAndRecallSpendTheirCharges()
	{
		WithCharges(2);
		StartBattle();
		Play(17);
		MEUnit enemy = Units(1, "GoblinSpear").OrderBy(u => (u.mapPosition - Hero.mapPosition).magnitude).First();
		Tap(enemy);
		Play(8);
		Assert.True(Hero.GetHealth() < Hero.stats.maxHealth);
		// The nearest enemy that is not a tower, taken again since the first goblin may have died.
		enemy = Units(1).Where(u => u.stats.unitClass != MEUnitClass.Tower).OrderBy(u => (u.mapPosition - Hero.mapPosition).magnitude).First();
		Cast(4, enemy.mapPosition);
		Assert.False(Shown("Magic4/X"));
		Do("wait 0.5");
		Assert.NotNull(enemy.FindEffect(typeof(UnitEffectDaze)));
		float health = enemy.GetHealth();
		Cast(2, enemy.mapPosition);
		Do("wait 1");
		Assert.True(enemy.GetHealth() < health);
		// A second fireball tap right after casting leaves it unarmed.
		Do("tap MagicBar/Magic2");
		Assert.False(Shown("Magic2/X"));
		health = Hero.GetHealth();
		Cast(1, Hero.mapPosition);
		Do("wait 1");
		Assert.True(Hero.GetHealth() > health);
		// Recall needs no target; the warlord ends up within 1.5 units of (3, 8).
		Do("tap MagicBar/Magic0");
		Assert.True((Hero.mapPosition - new Vector2(3, 8)).magnitude < 1.5f);
		Do("wait 1");
		Assert.Contains("Count: x1", Show());
		// Starting from two charges each, every magic cast once drops to 1, while the unused
		// MendStone stays at 2.
		Assert.Equal(new[] { 1, 1, 1, 2, 1 }, magics.Select(m => new PlayerState().GetMagicAmount(m)));
	}

	[Fact]
	public void MendStoneRepairsOnlyADamagedOwnTower()
	{
		WithCharges(1);
		// c3-4 with five seconds of play before the test begins.
		StartBattle("c3-4", 5);
		MEUnit home = Units(0, "HomeTowerFriendly").Single();
		// a refused target ends the wait and keeps the charge: an undamaged own tower, then the enemy's
		Cast(3, home.mapPosition);
		Assert.False(Shown("Magic3/X"));
		Do("tap MagicBar/Magic3");
		Tap(Units(1, "HomeTowerEnemy").Single());
		Assert.False(Shown("Magic3/X"));
		Assert.Equal(1, LE.playerState.GetMagicAmount("MendStoneMagic"));
		// Plays for up to 150 seconds until the castle drops below 95% health.
		for (int i = 0; i < 150 && home.GetHealthPct() >= 0.95f; i++) Play(1);
		float health = home.GetHealth();
		Do("tap MagicBar/Magic3");
		Tap(home);
		Assert.False(Shown("Magic3/X"));
		// Accepted on a damaged own tower, the cast spends the last charge.
		Assert.Equal(0, LE.playerState.GetMagicAmount("MendStoneMagic"));
		Do("wait 1");
		Assert.True(home.GetHealth() > health);
	}
}

public class BattlePoiTests : BattleTestBase
{
	/// <summary>
	/// Upgrade1 turns the camp into a pharos and gives a maximum supply of 8; Upgrade2 gives a
	/// command post and 11.
	/// </summary>
	[Theory]
	[InlineData("Upgrade1", "pharos", 8)]
	[InlineData("Upgrade2", "commandPost", 11)]
	public void CampIsTakenByUnitsSentToItAndUpgraded(string button, string type, int supply)
	{
		StartBattle();
		MEPOI camp = Poi("camp");
		Do(F("tapmap {0} {1}", camp.mapPosition.x, camp.mapPosition.y));
		// The move order ends within 3 map units of the camp, not necessarily on it.
		Assert.True((Hero.pathMover.GetPath().Last() - camp.mapPosition).magnitude <= 3);
		bool conquered = false;
		// Polls every half second for up to 30 seconds; the "CONQUERED!" text can fade before the
		// upgrade buttons appear, so any sighting is kept.
		for (int i = 0; i < 60 && !Shown(button); i++) {
			Do("wait 0.5");
			conquered |= Floating("CONQUERED!");
		}
		Assert.True(conquered && camp.isOwnedByPlayer());
		// The game stays paused until an upgrade is chosen.
		Assert.Equal(0, Time.timeScale);
		Do("tap " + button);
		Assert.Equal(type, camp.type);
		Assert.Equal(1, Time.timeScale);
		Do("wait 1");
		Assert.Contains(F("SupplyLabel: 1/{0}", supply), Show());
	}

	[Fact]
	public void PharosGivesHopeAndSupplyUntilEnemiesTakeIt()
	{
		StartBattle("c3-4", 3);
		MEPOI pharos = Poi("pharos");
		Do(F("tapmap {0} {1}", pharos.mapPosition.x, pharos.mapPosition.y));
		Play(8);
		Assert.True(pharos.isOwnedByPlayer());
		Assert.Equal(8, Spawner.GetMaxSupply());
		float hope = Spawner.GetResources();
		Do("wait 5");
		// Five seconds with the pharos held must give at least 6.5 hope.
		Assert.True(Spawner.GetResources() - hope >= 4.5f + 2);
		// Force-moving the warlord away leaves the pharos to the enemy waves.
		Do("longtapmap 3 6");
		bool lost = false;
		// Each Play(0.5f) is a full second, so this waits up to 200 seconds.
		for (int i = 0; i < 200 && !lost; i++) { Play(0.5f); lost = Floating("LOST!"); }
		Assert.True(lost);
		Assert.False(pharos.isOwnedByPlayer());
		Do("wait 0.5");
		// Once the pharos is lost, the maximum supply drops back to 7.
		Assert.Equal(7, Spawner.GetMaxSupply());
	}
}

public class BattleLootTests : BattleTestBase
{
	/// <summary>
	/// Counts the occupied item slots 0 to 50.
	/// </summary>
	static int Stash() { return Enumerable.Range(0, 51).Count(i => LE.playerState.GetItem(i) != null); }

	// the next loot roll falls below the chance, or not
	static void NextRoll(bool below, float chance)
	{
		// Tries seeds 1, 2, … until the first draw of a seed falls on the wanted side of the
		// chance, then sets that seed again so the next draw repeats that value.
		for (int s = 1; ; s++) {
			UnityEngine.Random.seed = s;
			if (UnityEngine.Random.value < chance == below) { UnityEngine.Random.seed = s; return; }
		}
	}

	[Fact]
	public void ChestsDropAndOpenIntoCrystalsOrAnItemToSell()
	{
		// A fixed seed for the battle that drops the chests.
		UnityEngine.Random.seed = 1;
		StartBattle();
		bool crystals = false, item = false;
		// Up to 400 seconds of play, until both a crystal chest and an item chest have been
		// opened.
		for (int i = 0; i < 400 && !(crystals && item); i++) {
			Play(1, "Upgrade1", () => Do("tap UnitsBar/HumanSwordsman"));
			TreasureChest chest = UnityEngine.Object.FindObjectsOfType<TreasureChest>().FirstOrDefault();
			if (chest == null) continue;
			float coins = LE.playerState.data.goldCoins;
			int stash = Stash();
			// Asks for a draw below 0.2 until an item has come out, then for one above it, to
			// reach the crystals case.
			NextRoll(!item, 0.2f);
			Vector2 at = LE.map.RealToMap(chest.transform.position);
			Do(F("tapmap {0} {1}", at.x, at.y));
			// Unity's == reports a destroyed object as null, so this checks that the tap removed
			// the chest.
			Assert.True(chest == null);
			if (Shown("ItemInfo(Clone)")) {
				item = true;
				Assert.Equal(0, Time.timeScale);
				Assert.Equal(stash + 1, Stash());
				Assert.Contains("Label: Sell ", Show());
				Do("tap ItemInfo(Clone)/SellButton");
				Assert.Equal(stash, Stash());
				Assert.True(LE.playerState.data.goldCoins > coins);
				Assert.Equal(1, Time.timeScale);
			} else {
				crystals = true;
				Assert.True(LE.playerState.data.goldCoins > coins);
				Assert.True(Floating(F("{0}\u0084", LE.playerState.data.goldCoins - coins)));
			}
		}
		Assert.True(crystals && item);
	}

	[Fact]
	public void ItemDropsAreAtLeastTheRarityAsked()
	{
		ItemManager.Init();
		for (int i = 0; i < 200; i++) {
			// Two hundred rolls at each floor; any item below the asked rarity fails.
			Assert.True(ItemManager.instance.GenerateItemMinRarity(10, Rarity.Epic).rarity >= Rarity.Epic);
			Assert.True(ItemManager.instance.GenerateItemMinRarity(10, Rarity.Magic).rarity >= Rarity.Magic);
		}
	}
}

public class BattleMessageTests : BattleTestBase
{
	[Fact]
	public void NewEnemyTypeIsNoticedOnceAndItsInfoPausesTheGame()
	{
		// On a fresh save the enemy types of c1-1 have not been seen yet.
		Host.Start("c1-1");
		Do("wait 1");
		Assert.True(Shown("EnemyUnitInfoGrid/EnemyUnitInfoNotif(Clone)"));
		Do("tap EnemyUnitInfoNotif(Clone)", "wait 0.1");
		string screen = Show();
		Assert.Matches("NameLabel: (Enemy Stronghold|Goblin Tower)", screen);
		Assert.Contains("AttribLabel: Ranged", screen);
		Assert.Equal(0, Time.timeScale);
		Do("tap EnemyUnitInfo(Clone)/CloseButton");
		Assert.False(Shown("EnemyUnitInfo(Clone)"));
		Assert.Equal(1, Time.timeScale);
		// The seen flag is saved, so starting the same battle again shows no notice.
		Assert.True(LE.playerState.IsUnitSeen("HomeTowerEnemy"));
		Host.Start("c1-1");
		Do("wait 1");
		Assert.False(Shown("EnemyUnitInfoGrid/EnemyUnitInfoNotif(Clone)"));
	}

	[Fact]
	public void WaveStepsShowPausedTutorialMessagesAndNotifications()
	{
		Host.Start("c1-1");
		Do("wait 9");
		Assert.Contains("Text: Goblins are raiding the border!", Show());
		Assert.Equal(0, Time.timeScale);
		Assert.True(GameObject.Find("UnitsBar").GetComponentInChildren<PlayParticleRealTime>() != null);
		Do("tap PauseMessage/CloseButton");
		Assert.Equal(1, Time.timeScale);
		// Polls for up to 150 seconds until the objective text shows, unpaused.
		for (int i = 0; i < 150 && !Show().Contains("Destroy the goblin stronghold"); i++) Play(1);
		Assert.Contains("UILabel: Destroy the goblin stronghold to win the battle!", Show());
		Assert.Equal(1, Time.timeScale);
		// Fifteen seconds later the objective text is gone again.
		Do("wait 15");
		Assert.DoesNotContain("Destroy the goblin stronghold", Show());
	}

	[Fact]
	public void PauseResumeAndQuitToTheMenu()
	{
		StartBattle();
		Do("tap PauseButton");
		Assert.True(Shown("PauseMenu/ResumeButton"));
		Assert.Equal(0, Time.timeScale);
		Do("tap ResumeButton");
		Assert.False(Shown("PauseMenu"));
		Assert.Equal(1, Time.timeScale);
		// Escape opens the same pause menu as the button.
		Do("key Escape", "wait 0.1");
		Assert.True(Shown("PauseMenu"));
		var log = new StringWriter();
		// The level-end event line is written to the console, so it is captured here and stdout
		// restored afterwards with auto-flush.
		Console.SetOut(log);
		Do("tap QuitButton", "wait 0.1");
		Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
		// Quitting ends the level with winner -1, and the battle is not recorded as completed.
		Assert.Contains("Event LevelEnd c1-1 winner=-1", log.ToString());
		Assert.Equal("OutOfGame", Application.loadedLevelName);
		Assert.Equal(1, Time.timeScale);
		Assert.False(new PlayerState().BattleCompleted("c1-1"));
		Assert.False(LevelEngine.endGameScore.playerWin);
	}

	[Fact]
	public void DevHelpersToggleTheFpsLabelAndGoBackToTheMenu()
	{
		StartBattle();
		Do("tap DebugSwitch");
		Assert.False(Shown("FPSLabel"));
		// Holding the switch for 2.5 seconds turns the FPS label on; a short tap does not.
		Do("hold DebugSwitch 2.5", "wait 1.1");
		Assert.Contains("FPSLabel: 30.0 FPS", Show());
		Do("tap RestartLevel", "wait 0.1");
		Assert.Equal("OutOfGame", Application.loadedLevelName);
	}
}

public class BattleSelectionToolTests : BattleTestBase
{
	[Fact]
	public void SelectionToolsAfterC14FilterHalveAndDeselect()
	{
		// A recorded win of c1-4 unlocks the selection tools.
		new PlayerState().RegisterLevelWin("c1-4", false, 300);
		StartBattle();
		SpawnSwordsmen(3);
		Do("wait 3");
		Tap(Units(0, "HumanSwordsman")[0]);
		// The first tap selects the warlord and the three swordsmen.
		Assert.Equal(4, UM.GetSelectedUnits().Count);
		Do("wait 0.2");
		Assert.Contains("Count: 3", Show());
		Do("tap HumanSwordsmanSelectionTool/Button");
		Assert.Equal(3, UM.GetSelectedUnits().Count);
		// Halving three swordsmen leaves two.
		Do("tap HalveSelectionTool/Button");
		Assert.Equal(2, UM.GetSelectedUnits().Count);
		// A long tap on the type tool keeps a single unit of that type.
		Do("longtap HumanSwordsmanSelectionTool/Button");
		Assert.Single(UM.GetSelectedUnits());
		Do("tap DeselectSelectionTool/Button");
		Assert.Empty(UM.GetSelectedUnits());
		Do("wait 0.2");
		Assert.False(Shown("DeselectSelectionTool/Button"));
	}

	[Fact]
	public void NoSelectionToolsBeforeC14()
	{
		StartBattle();
		SpawnSwordsmen(1);
		Do("wait 0.5");
		Assert.Null(UnityEngine.Object.FindObjectOfType<SelectionTool>());
	}
}

public class BattleWarlordLifeTests : BattleTestBase
{
	[Fact]
	public void WarlordDiesRespawnsAfterTenSecondsAndIsCentredOnTap()
	{
		StartBattle();
		// Sends the warlord at the enemy tower and plays up to 90 seconds until he is out of
		// control, i.e. dead.
		Tap(Units(1, "TowerEnemy").Single());
		for (int i = 0; i < 90 && Hero.mode != MEUnit.Mode.NoControl; i++) Play(1);
		Do("wait 1");
		Assert.True(Shown("HeroIcon/Skull") && Shown("Hero1/Skull"));
		float fill = Host.Find("HeroIcon/HeroPanel/HeroIconForeground").GetComponent<UISprite>().fillAmount;
		Assert.InRange(fill, 0.5f, 0.95f);
		Assert.Equal(1, LevelEngine.heroDeathCounter);
		// Ten more seconds bring him back at full health.
		Play(10);
		Assert.NotEqual(MEUnit.Mode.NoControl, Hero.mode);
		Assert.Equal(Hero.stats.maxHealth, Hero.GetHealth());
		Assert.False(Shown("HeroIcon/Skull"));
		// The camera is swiped away first so the panel tap has to move it back; the warlord must
		// end up within 0.3 world units of the camera's centre.
		Do("tap DeselectArea", "swipe 300 400 900 400", "tap HeroIcon/HeroPanel");
		Assert.Equal(Hero, UM.GetSelectedUnits().Single());
		Assert.InRange(((Vector2)LE.map.MapToReal(Hero.mapPosition) - (Vector2)LE.levelCamera.transform.position).magnitude, 0f, 0.3f);
	}
}

public class BattleEndTests : BattleTestBase
{
	/// <summary>
	/// Single throws unless exactly one looping source plays a clip ending in "_Score_1".
	/// </summary>
	static AudioSource Music() { return GameObject.Find("UICamera").GetComponents<AudioSource>().Single(a => a.loop && a.clip != null && a.clip.name.EndsWith("_Score_1")); }

	[Fact]
	public void ArmyAndWarlordWinTheBattleScoreItAndOpenTheBossChest()
	{
		StartBattle();
		MEUnit home = Units(1, "HomeTowerEnemy").Single(), tower = Units(1, "TowerEnemy").Single();
		bool levelUp = false;
		// Every second a swordsman is tapped; once supply is full and at least 15 seconds have
		// passed since the last order, the army is sent. last starts at -100 so the first full
		// supply sends at once.
		for (int i = 0, last = -100; i < 300 && !LE.gameEnd; i++) {
			Play(1, "Upgrade2", () => { Do("tap UnitsBar/HumanSwordsman"); levelUp |= Floating("LEVEL UP!"); });
			if (Spawner.GetCurrentSupply() < Spawner.GetMaxSupply() || i - last < 15) continue;
			last = i;
			Tap(Units(0, "HumanSwordsman")[0]);
			// Shift adds the warlord to the army's selection when the tap left him out.
			if (!UM.GetSelectedUnits().Contains(Hero)) Do("key LeftShift", F("tapmap {0} {1}", Hero.mapPosition.x, Hero.mapPosition.y));
			// The tower is attacked first, then the stronghold.
			Tap(tower.IsAlive() ? tower : home);
		}
		Do("wait 0.5");
		levelUp |= Floating("LEVEL UP!");
		Assert.True(LE.gameEnd);
		Assert.Equal(0, LE.winner);
		Assert.True(levelUp && Hero.xpLevel >= 2);
		Assert.False(Music().isPlaying);
		float coins = LE.playerState.data.goldCoins;
		Do("wait 9");
		string screen = Show();
		// Rows the victory screen prints, among them the 60-coin battle reward.
		foreach (string row in new[] { "Max Score", "500", "Warlord Deaths", "Time (0", "FINAL SCORE", "NEW HIGH SCORE !!", "Battle win", "+60 [ffffff]\u0084[-]" })
			Assert.Contains(row, screen);
		var saved = new PlayerState();
		Assert.True(saved.BattleCompleted("c1-1"));
		Assert.Equal(LevelEngine.endGameScore.finalScore, saved.GetPlayerBattle("c1-1").score);
		// The 60 coins are saved to the player's state.
		Assert.Equal(coins + 60, saved.data.goldCoins);
		Do("tap VictoryPane/ContinueButton", "wait 0.1");
		Assert.Contains("OutcomeLabel: Victory !", Show());
		Assert.False(Shown("EndGame/ContinueButton"));
		Do("tap BossChest");
		// The boss chest gives at least an Epic item.
		Assert.True(Host.Find("ItemInfo(Clone)").GetComponent<ItemInfo>().myItem.rarity >= Rarity.Epic);
		Do("tap ItemInfo(Clone)/KeepButton");
		// Every remaining end-game chest is opened and its item kept.
		while (Shown("EndGameChest")) {
			Do("tap EndGameChest");
			if (Shown("ItemInfo(Clone)")) Do("tap ItemInfo(Clone)/KeepButton");
		}
		Do("wait 0.1", "tap EndGame/ContinueButton", "wait 0.1");
		Assert.Equal("OutOfGame", Application.loadedLevelName);
		Assert.True(LevelEngine.endGameScore.playerWin);
		Assert.Empty(PlayerLoop.errors);
	}

	[Fact]
	public void WavesDestroyAnIdlePlayersCastleAndTheBattleIsLost()
	{
		StartBattle("c3-4", 3);
		MEUnit castle = Units(0, "HomeTowerFriendly").Single();
		// An idle player is left for up to 300 seconds for the waves to win.
		for (int i = 0; i < 300 && !LE.gameEnd; i++) Play(1);
		Assert.Equal(1, LE.winner);
		Assert.False(castle.IsAlive());
		Assert.False(Music().isPlaying);
		Do("wait 3");
		Assert.False(LE.victoryPane.gameObject.activeSelf);
		Assert.Contains("OutcomeLabel: Defeat !", Show());
		// A defeat offers no boss chest.
		Assert.False(Shown("BossChest"));
		while (Shown("EndGameChest")) {
			Do("tap EndGameChest");
			if (Shown("ItemInfo(Clone)")) Do("tap ItemInfo(Clone)/KeepButton");
		}
		Do("tap EndGame/ContinueButton", "wait 0.1");
		Assert.Equal("OutOfGame", Application.loadedLevelName);
		Assert.False(new PlayerState().BattleCompleted("c3-4"));
		Assert.False(LevelEngine.endGameScore.playerWin);
	}

	[Fact]
	public void AnUpgradedCastleUnderAttackRaisesTheAlert()
	{
		var ps = new PlayerState();
		// Owning the level-2 castle product makes the battle place the HomeTowerFriendly_level2
		// castle.
		ps.SetProductOwned(ps.GetHomeTowerProduct(2), true);
		StartBattle("c3-4", 3);
		MEUnit castle = Units(0, "HomeTowerFriendly_level2").Single();
		for (int i = 0; i < 150 && castle.GetHealthPct() >= 1; i++) Play(1);
		Assert.True(castle.GetHealthPct() < 1);
		// Reads a private field by reflection; a positive value means the attack on the castle was
		// recorded.
		Assert.True((float)typeof(LevelEngine).GetField("_lastHomeBaseAttacked", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LE) > 0);
	}
}

public class BattleRulesTests : BattleTestBase
{
	[Fact]
	public void EquippedSwordAndRingRaiseTheWarlordsStats()
	{
		Host.Start("c1-1");
		Do("wait 1.5");
		MEUnitStats plain = Hero.stats;
		// Copied as plain floats before the items are equipped and the battle restarted.
		float damage = plain.attackDamage, crit = plain.critChance, health = plain.maxHealth;
		var ps = new PlayerState();
		var sword = new Item { name = "Sharp Blade", type = "sword", model = "sword01", level = 5, rarity = Rarity.Epic };
		sword.affixes["Damage"] = 0.3f;
		var ring = new Item { name = "Keen Ring", type = "ring", model = "ring01", level = 5, rarity = Rarity.Magic };
		ring.affixes["Crit"] = 0.04f;
		ring.affixes["Damage"] = 0.1f;
		// Slots 100 and 103 are where this test equips the sword and the ring.
		ps.SetItem(100, sword);
		ps.SetItem(103, ring);
		Host.Start("c1-1");
		Do("wait 1.5");
		// Damage affixes add up rather than multiply: 0.3 + 0.1 gives ×1.4, not 1.3 × 1.1 = 1.43.
		Assert.Equal(damage * 1.4f, Hero.stats.attackDamage, 3);
		Assert.Equal(crit + 0.04f, Hero.stats.critChance, 3);
		Assert.Equal(health, Hero.stats.maxHealth);
		Assert.Equal(Hero.stats.maxHealth, Hero.GetHealth());
	}

	[Fact]
	public void WavesSpawnOnTimeAndWalkAMapPathTowardsTheCastle()
	{
		Host.Start("c1-1");
		// At 16 seconds no goblin has spawned; at 17.5 there is one and at 25.5 there are two.
		Do("wait 9", "tap PauseMessage/CloseButton", "wait 7");
		Assert.Empty(Units(1, "GoblinSpear"));
		Do("wait 1.5");
		MEUnit goblin = Units(1, "GoblinSpear").Single();
		Vector2 spawn = LE.map.allWayPoints[LE.map.FindWPIndexByName("player2Start")].mapPosition;
		Assert.True((goblin.mapPosition - spawn).magnitude < 1.5f);
		Assert.Equal(MEUnit.Mode.Path, goblin.mode);
		List<Vector2> path = goblin.pathMover.GetPath();
		Assert.All(path, p => Assert.True(LE.map.IsAllowedAtPos(p)));
		// The path ends on a map waypoint.
		Assert.True(LE.map.FindWPIndexByPos(path.Last()) >= 0);
		Vector2 castle = Units(0, "HomeTowerFriendly").Single().mapPosition;
		float far = (goblin.mapPosition - castle).magnitude;
		Do("wait 8");
		Assert.Equal(2, Units(1, "GoblinSpear").Count);
		Assert.True((goblin.mapPosition - castle).magnitude < far - 5);
	}

	[Fact]
	public void AWalkerSteersAroundTheNearestFriendInItsWay()
	{
		StartBattle();
		Vector2 p = new Vector2(12, 11);
		// The walker at (12, 11) heads along +x; one friend is 0.9 ahead and 0.1 up, the other 1.8
		// ahead and 0.1 down.
		MEUnit walker = UM.AddUnit("HumanSwordsman", 0, p, 1);
		UM.AddUnit("HumanSwordsman", 0, p + new Vector2(0.9f, 0.1f), 1);
		UM.AddUnit("HumanSwordsman", 0, p + new Vector2(1.8f, -0.1f), 1);
		// away from the nearer one, a little to its left, not from the farther one to its right
		Assert.True(walker.Steer_UnitAvoidance(new Vector2(1, 0), false).y < 0);
	}

	[Fact]
	public void MeleeAndRangedFoesFightWithArrowsAndDamageTypesMeetArmorAndResistances()
	{
		StartBattle();
		bool arrows = false;
		for (int i = 0; i < 60 && !arrows; i++) {
			Play(1);
			// Looks for any sprite playing the ArrowFly clip, for up to 60 seconds.
			arrows = UnityEngine.Object.FindObjectsOfType<tk2dAnimatedSprite>().Any(s => s.CurrentClip != null && s.CurrentClip.name == "ArrowFly");
		}
		Assert.True(arrows);
		MEUnit castle = Units(0, "HomeTowerFriendly").Single();
		float[] taken = new[] { MEDamageType.Physical, MEDamageType.Elemental, MEDamageType.Siege }.Select(type => {
			float before = castle.GetHealth();
			castle.ReceiveDamage(100, type);
			return before - castle.GetHealth();
		}).ToArray();
		// Expected losses from 100 damage: physical is reduced by 20 and by the castle's armor,
		// elemental not at all, siege by armor only.
		Assert.Equal(new[] { 100 - 20 - castle.stats.armor, 100, 100 - castle.stats.armor }, taken);
	}
}
