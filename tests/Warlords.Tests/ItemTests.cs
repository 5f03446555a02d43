/*
 * Generates the market stock twice in a row for the same player and checks that both runs give the
 * same non-empty list. Items are compared by a string built from each one's name, level, rarity
 * and affixes.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ItemTests
{
	[Fact]
	public void TheMarketStockIsTheSameThroughoutItsRestockPeriod()
	{
		PlayerLoop.Reset();
		PlayerPrefs.path = Path.GetTempFileName();
		File.Delete(PlayerPrefs.path);
		var ps = new PlayerState();
		ps.RegisterLevelWin("c1-1", false, 100);
		ps.GenerateStock();
		var first = ps.GetStockItems().Select(i => i.name + i.level + i.rarity + string.Join(",", i.affixes.Select(a => a.Key + a.Value))).ToList();
		ps.GenerateStock();
		Assert.NotEmpty(first);
		Assert.Equal(first, ps.GetStockItems().Select(i => i.name + i.level + i.rarity + string.Join(",", i.affixes.Select(a => a.Key + a.Value))));
	}
}
