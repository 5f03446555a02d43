/*
 * Holds a faction's upgrade progress for an armor line and an attack line. Each line is a POIData
 * keyed by name and created in the constructor, so GetArmor and GetAttack always find their entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MELevelUpgrades
{
	public MEFaction faction;
	
	POIManager poiManager;

	Dictionary<string, POIData> poiData = new Dictionary<string, POIData>();


	public MELevelUpgrades(MEFaction faction)
	{
		this.faction = faction;
		this.poiManager = faction.levelEngine.GetPOIManager();
		InitPOITypes();
	}
	
	// The POI Data interface
	public POIData GetArmor()
	{
		return poiData["armory"];
	}
	
	public POIData GetAttack()
	{
		return poiData["blacksmith"];
	}
	
	float lastUpdateTime = float.MinValue;
	
	void InitPOITypes()
	{
		poiData.Add("armory", new POIData() { levelCost = new LevelCost(2f, 12, 0.00f), eventMessage="armor" });
		poiData.Add("blacksmith", new POIData() { levelCost = new LevelCost(2f, 12, 0.00f), eventMessage="attack damage" });
	}

	public class POIData {
		
		public LevelCost levelCost;
		public float totalResources;
		public float level;
		public string eventMessage = string.Empty;

		/// <summary>
		/// Hands the accumulated resources and current level to this entry's LevelCost.
		/// </summary>
		public float Progress()
		{
			return levelCost.LevelProgress(totalResources, level);
		}
	}
	
	
}
