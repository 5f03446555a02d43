/*
 * Collects items and, in ApplyAll, sums each affix's value per stat into an additive total or a
 * fractional total. It then writes (base + added) × (1 + fraction) into the matching MEUnitStats
 * field by reflection, and caps the result. Both passes look up affix definitions in
 * ItemManager.instance.affixes by affix name, so every affix key must be registered there.
 */
using System.Collections.Generic;
using System.Reflection;

// Applies the affixes of equipped items to a warlord's stats
public class ItemApplicator
{
	private List<Item> items = new List<Item>();
	
	public void AddItem(Item item)
	{
		items.Add(item);
	}
	
	// additive affixes add to the stat, the others raise it by their fraction
	public void ApplyAll(MEUnitStats stats)
	{
		// Every affected stat starts at zero in both tables, so the += below never meets a missing
		// key.
		Dictionary<string, float> added = new Dictionary<string, float>();
		Dictionary<string, float> percent = new Dictionary<string, float>();
		foreach(string stat in GetAffectedStats())
		{
			added.Add(stat, 0f);
			percent.Add(stat, 0f);
		}
		
		foreach(Item item in items)
		{
			foreach(KeyValuePair<string, float> affix in item.affixes)
			{
				AffixDef def = ItemManager.instance.affixes[affix.Key];
				foreach(string stat in def.affectedStats)
				{
					if(def.additive)
						added[stat] += affix.Value;
					else
						percent[stat] += affix.Value;
				}
			}
		}
		
		foreach(string stat in added.Keys)
		{
			// Each stat name must be a public float field of MEUnitStats; GetField returns null
			// for any other name.
			FieldInfo field = typeof(MEUnitStats).GetField(stat);
			float value = (float)field.GetValue(stats);
			// Example: base 10, additive +2, fractions 0.1 and 0.05 give (10 + 2) × 1.15 = 13.8.
			field.SetValue(stats, (value + added[stat]) * (1f + percent[stat]));
		}
		
		stats.ApplyCaps();
	}
	
	public List<string> GetAffectedStats()
	{
		List<string> result = new List<string>();
		foreach(Item item in items)
		{
			foreach(string affixName in item.affixes.Keys)
			{
				foreach(string stat in ItemManager.instance.affixes[affixName].affectedStats)
				{
					if(!result.Contains(stat))
						result.Add(stat);
				}
			}
		}
		return result;
	}
}
