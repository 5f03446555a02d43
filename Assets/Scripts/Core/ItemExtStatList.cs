/*
 * Turns each affix of an item into an icon code and a display string; the icon stays empty when
 * the stat has no display entry.
 */
using System.Collections.Generic;

public static class ItemExtStatList {
	public class ItemStat {
		public string icon = string.Empty;
		public string value = string.Empty;
	}

	public static List<ItemStat> GetStatList(Item item) {
		List<ItemStat> stats = new List<ItemStat>();
		foreach(AffixApp app in item.ToStatNameApps().Values) {
			ItemStat stat = new ItemStat();
			UnitStatList.Disp disp = UnitStatList.GetDispForStat(app.statName);
			if(disp != null) {
				stat.icon = disp.iconCode;
			}
			stat.value = app.DisplayValue();
			stats.Add(stat);
		}
		return stats;
	}
}
