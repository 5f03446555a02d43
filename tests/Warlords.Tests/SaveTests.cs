/*
 * Checks that PlayerState is saved to PlayerPrefs and read back. The constructor resets the loop
 * and points the prefs at a fresh temporary path, so each test starts with nothing saved. A second
 * PlayerState built from the same prefs acts as a restart. One test restores coins, upgrades,
 * magic, a hardcore win, the active warlord and items. The other checks how a changed dataVersion
 * and a saved maxLevelDefeated are handled on load.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests
{
	public SaveTests()
	{
		PlayerLoop.Reset();
		PlayerPrefs.path = Path.GetTempFileName();
		File.Delete(PlayerPrefs.path);
	}

	[Fact]
	public void NewPlayerIsSavedAndRestoredAfterARestart()
	{
		var ps = new PlayerState();
		Assert.True(ps.WarlordOwned("Beunor"));
		Assert.Equal(0.5f, ps.data.musicVolume);

		ps.AddCoins(123);
		ps.IncreaseUpgrade("Dwarf", 2);
		ps.SetMagicAmount("HealMagic", 3);
		ps.RegisterLevelWin("c1-1", true, 420);
		ps.SetActiveWarlord("Ilmari");
		var item = new Item { name = "Sharp Blade", type = "sword", model = "sword01", level = 7, rarity = Rarity.Artifact };
		item.affixes["Damage"] = 4.5f;
		ps.SetItem(100, item);
		ps.AddToStash(new Item { name = "Ring", type = "ring", model = "ring02", level = 3, rarity = Rarity.Epic });

		var restored = new PlayerState();
		Assert.Equal(ps.data.goldCoins, restored.data.goldCoins);
		Assert.Equal(2f, restored.GetUpgradeLevel("Dwarf"));
		Assert.Equal(3, restored.GetMagicAmount("HealMagic"));
		Assert.True(restored.BattleCompleted("c1-1", true));
		Assert.Equal(420f, restored.GetPlayerBattle("c1-1").score);
		Assert.Equal("Ilmari", restored.GetActiveWarlord().id);
		Item back = restored.GetItem(100);
		Assert.Equal(new object[] { "Sharp Blade", "sword", "sword01", 7f, Rarity.Artifact, 4.5f },
			new object[] { back.name, back.type, back.model, back.level, back.rarity, back.affixes["Damage"] });
		// FindItem returns the slot holding the stashed ring, and GetItem reads it back to check
		// its rarity.
		Assert.Equal(Rarity.Epic, restored.GetItem(restored.FindItem(restored.GetItem(0))).rarity);
	}

	[Fact]
	public void OldVersionIsReplacedAndMaxLevelDefeatedBecomesCompletedBattles()
	{
		var ps = new PlayerState();
		ps.AddCoins(500);
		// With dataVersion set to 8999, the next load comes back with 0 coins instead of the saved
		// 500.
		PlayerPrefs.SetInt("dataVersion", 8999);
		Assert.Equal(0f, new PlayerState().data.goldCoins);

		ps = new PlayerState();
		ps.data.maxLevelDefeated = 3;
		// A saved maxLevelDefeated of 3 loads as wins of the first three battles, with the field
		// reset to 0; a further load still sees c1-3 completed.
		ps.SaveData();
		var converted = new PlayerState();
		Assert.Equal(0, converted.data.maxLevelDefeated);
		Assert.True(converted.BattleCompleted("c1-1") && converted.BattleCompleted("c1-2") && converted.BattleCompleted("c1-3"));
		Assert.False(converted.BattleCompleted("c1-4"));
		Assert.True(new PlayerState().BattleCompleted("c1-3"));
	}
}
