/*
 * Prices items and gives their affixes as display objects. Sell value grows with item level and a
 * rarity factor, and buy value is five times sell value.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ItemExt
{
	public static Dictionary<Rarity, Color> rarityColors = new Dictionary<Rarity, Color>() {
		{ Rarity.Magic, new Color( 0.3f, 0.9f, 0.3f ) },
		{ Rarity.Epic, new Color( 0.7f, 0.4f, 1.0f ) },
		{ Rarity.Legendary, new Color( 1.0f, 0.55f, 0.0f ) },
		{ Rarity.Artifact, new Color( 0.9f, 0.8f, 0.5f ) }
	};
	
	static Dictionary<Rarity, float> raritySellFactors = new Dictionary<Rarity, float>() {
		{ Rarity.Magic, 1.0f },
		{ Rarity.Epic, 2.0f },
		{ Rarity.Legendary, 4.0f },
		{ Rarity.Artifact, 14.0f }
	};
	
	// buying costs as much as StoreManager.GetItemPriceCrystals
	static float buyFactor = 5.0f;
	
	public static float GetSellValue( this Item item )
	{
		return GetSellValue( item.level, item.rarity );
	}
	
	public static float GetSellValue( float level, Rarity rarity )
	{
		// Example: level 10 Epic sells for (5 + 10) × 2 = 30, so it buys for 150. A rarity missing
		// from the table throws KeyNotFoundException.
		return Mathf.Round( (5.0f + level) * raritySellFactors[ rarity ] );
	}
	
	public static float GetBuyValue( this Item item )
	{
		return GetSellValue( item ) * buyFactor;
	}
	
	public static Dictionary<string, AffixApp> ToStatNameApps( this Item item )
	{
		Dictionary<string, AffixApp>	apps = new Dictionary<string, AffixApp>();
		foreach( KeyValuePair<string, float> affix in item.affixes ) {
			AffixApp	app = AffixDef.AffixApp( affix.Key );
			// The value stored on the item replaces InitBonusValue's roll, so display shows the
			// item's own bonus.
			app.bonusValue = affix.Value;
			// Keys are affix names, unique in item.affixes, so Add cannot collide.
			apps.Add( affix.Key, app );
		}
		return apps;
	}
}
