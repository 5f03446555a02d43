/*
 * Builds the unit catalogue from XML. An optional default element supplies starting values. Each
 * unit element is read over a copy of those defaults as its base stats, and an optional
 * perLevelStats child supplies growth per level. GetStatsAtLevel combines the two into a new stats
 * object for a requested level, floors attack speed and applies caps. Several documents can be
 * added, and a unit with an existing name replaces the earlier entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class MEUnitDefinition
{
	public string logText = string.Empty;
	
	public class UnitInfo
	{
		public MEUnitStats baseStats;
		public MEUnitStats perLevel;
	}
	public Dictionary<string, UnitInfo> units = new Dictionary<string,UnitInfo>();

	private MEUnitStats _default = new MEUnitStats();

	/// <summary>
	/// Returns null for an unknown type. Clones keep the stored base and per-level objects
	/// untouched by Multiply and Add. Example: level 4 scales the per-level copy by 3 before adding
	/// it, while any level below 1 counts as 1 and scales it by 0.
	/// </summary>
	public MEUnitStats GetStatsAtLevel(string type, float level)
	{
		if (!units.ContainsKey(type))
		{
			return null;
		}

		if (level < 1f)
			level = 1f;

		MEUnitStats stats = units[type].baseStats.Clone();
		if (units[type].perLevel != null)
		{
			MEUnitStats msLevel = units[type].perLevel.Clone();
			msLevel.Multiply(level - 1f);
			stats.Add(msLevel);
		}

		// Custom caps
		if (stats.attackSpeed < 0.2f)
		{
			stats.attackSpeed = 0.2f;
		}

		stats.ApplyCaps();

		return stats;
	}		

	public void AddDefinitions(string xmlText)
	{
		// logText is cleared on each call, so it only describes the latest document.
		logText = string.Empty;
		XDocument doc = XDocument.Parse(xmlText);
		// The default element is read before any unit wherever it sits in the document. It stays
		// in effect for later calls whose document has no default.
		XElement def = doc.Descendants("MEUnits").Descendants("default").FirstOrDefault();
		if (def != null)
		{
			_default = LoadStats(def, false, false);
			Log("Loaded default stats...\n");
		}
		IEnumerable<XElement> eunits = doc.Descendants("MEUnits").Descendants("unit");
		Log("Found "+eunits.Count().ToString()+" units in unit definition xml\n");
		Log("Loading units: ");
		int lineCount = 0;
		foreach (XElement cel in eunits)
		{
			MEUnitStats stats = LoadStats(cel, true, false);
			// Storing as base also clears per-level stats left by an earlier definition of the
			// same unit.
			AddUnitStats(stats, true);
			XElement oel = cel.Descendants("perLevelStats").FirstOrDefault();
			if (oel != null)
			{
				MEUnitStats ostats = LoadStats(oel, false, true);
				// The per-level element is read as a partial object and takes its name from the
				// base element, so it need not repeat the name.
				ostats.unitType = stats.unitType;
				AddUnitStats(ostats, false);
			}
			Log(stats.unitType+", ");
			// The post-increment compares the old count, so a line break is logged after every
			// seventh name.
			if (lineCount++ > 5)
			{
				Log("\n"); lineCount = 0;
			}
		}
	}

	private void AddUnitStats(MEUnitStats us, bool asBase)
	{
		// Add to dictionary
		if (!units.ContainsKey(us.unitType))
		{
			UnitInfo ui = new UnitInfo();
			// A new entry starts with a copy of the defaults as its base.
			ui.baseStats = _default.Clone();
			
			units.Add(us.unitType, ui);

		}

		if (asBase)
		{
			units[us.unitType].baseStats = us;
			units[us.unitType].perLevel = null;
		}
		else
		{
			units[us.unitType].perLevel = us;
		}
	}
	
	public MEUnitStats LoadStats(XElement el, bool initModel, bool partial)
	{
		MEUnitStats stats;
		// Per-level stats start from a new object with the model colour zeroed, not from the
		// defaults.
		if (partial)
		{
			stats = new MEUnitStats();
			stats.modelColor = new Color(0f, 0f, 0f, 0f);
		}
		else
		{
			stats = _default.Clone();
		}
		XMLReader.ReadAttribute(el, "name", ref stats.unitType);
		LoadUnitClass(el, "unitClass", ref stats.unitClass);
		XMLReader.ReadAttribute(el, "modelName", ref stats.modelName);
		// Only full unit elements require a model name. The default and per-level elements skip
		// this check and the model setup.
		if (initModel)
		{
			if (string.IsNullOrEmpty(stats.modelName))
			{
				throw new Exception("Unit missing model name!");
			}
			stats.InitModelData();
		}
		XMLReader.ReadAttribute(el, "projectileModel", ref stats.projectileModel);
		XMLReader.ReadAttribute(el, "projectileNeedsTarget", ref stats.projectileNeedsTarget);

		XMLReader.ReadAttribute(el, "projectileSpeed", ref stats.projectileSpeed);
		XMLReader.ReadAttribute(el, "projectileScale", ref stats.projectileScale);


		// The colour channels are copied into locals seeded from the current colour, passed to the
		// four attribute reads, then rebuilt into one Color.
		float modelR = stats.modelColor.r;
		float modelG = stats.modelColor.g;
		float modelB = stats.modelColor.b;
		float modelA = stats.modelColor.a;
		XMLReader.ReadAttribute(el, "modelColorR", ref modelR);
		XMLReader.ReadAttribute(el, "modelColorG", ref modelG);
		XMLReader.ReadAttribute(el, "modelColorB", ref modelB);
		XMLReader.ReadAttribute(el, "modelColorA", ref modelA);
		stats.modelColor = new Color(modelR, modelG, modelB, modelA);

		XMLReader.ReadAttribute(el, "healthBarOffset", ref stats.healthBarOffset);
		XMLReader.ReadAttribute(el, "modelScale", ref stats.modelScale);
		XMLReader.ReadAttribute(el, "walkDurationAtNormalSpeed", ref stats.walkDurationAtNormalSpeed);
		XMLReader.ReadAttribute(el, "attackDurationAtNormalSpeed", ref stats.attackDurationAtNormalSpeed);
		XMLReader.ReadAttribute(el, "attackDealDamageTimePoint", ref stats.attackDealDamageTimePoint);
		XMLReader.ReadAttribute(el, "friendlyCollisionRadius", ref stats._friendlyCollisionRadius);
		XMLReader.ReadAttribute(el, "enemyCollisionRadius", ref stats._enemyCollisionRadius);
		XMLReader.ReadAttribute(el, "aggroRadius", ref stats.aggroRadius);
		XMLReader.ReadAttribute(el, "attackRange", ref stats.attackRange);
		XMLReader.ReadAttribute(el, "attackDamage", ref stats.attackDamage);
		XMLReader.ReadAttribute(el, "attackSpeed", ref stats.attackSpeed);
		XMLReader.ReadAttribute(el, "melee", ref stats.melee);

		LoadDamageType(el, "damageType", ref stats.damageType);

		XMLReader.ReadAttribute(el, "aoeRadius", ref stats.aoeRadius);
		XMLReader.ReadAttribute(el, "aoeDamageMaxFactor", ref stats.aoeDamageMaxFactor);
		XMLReader.ReadAttribute(el, "aoeDamageMinFactor", ref stats.aoeDamageMinFactor);
		XMLReader.ReadAttribute(el, "maxHealth", ref stats.maxHealth);
		XMLReader.ReadAttribute(el, "armor", ref stats.armor);
		XMLReader.ReadAttribute(el, "moveSpeed", ref stats.moveSpeed);
		XMLReader.ReadAttribute(el, "inertia", ref stats.inertia);
		XMLReader.ReadAttribute(el, "dazeChance", ref stats.dazeChance);
		XMLReader.ReadAttribute(el, "critChance", ref stats.critChance);
		XMLReader.ReadAttribute(el, "burnChance", ref stats.burnChance);
		XMLReader.ReadAttribute(el, "physicalResistance", ref stats.physicalResistance);
		XMLReader.ReadAttribute(el, "elementalResistance", ref stats.elementalResistance);
		XMLReader.ReadAttribute(el, "spiritualResistance", ref stats.spiritualResistance);
		XMLReader.ReadAttribute(el, "siegeResistance", ref stats.siegeResistance);
		XMLReader.ReadAttribute(el, "movable", ref stats.movable);
		XMLReader.ReadAttribute(el, "sentient", ref stats.sentient);
		XMLReader.ReadAttribute(el, "spawnCost", ref stats.spawnCost);
		XMLReader.ReadAttribute(el, "xpWorth", ref stats.xpWorth);
		// The XML attribute unlockMinLvl fills the unlockBattle field.
		XMLReader.ReadAttribute(el, "unlockMinLvl", ref stats.unlockBattle);
		XMLReader.ReadAttribute(el, "unlockCost", ref stats.unlockCost);
		XMLReader.ReadAttribute(el, "suicides", ref stats.suicides);
		XMLReader.ReadAttribute(el, "buffer", ref stats.buffer);
		XMLReader.ReadAttribute(el, "buffType", ref stats.buffType);
		XMLReader.ReadAttribute(el, "aggressive", ref stats.aggressive);
		XMLReader.ReadAttribute(el, "impactFX", ref stats.impactFX);
		// For hud and help
		XMLReader.ReadAttribute(el, "displayName", ref stats.displayName);
		XMLReader.ReadAttribute(el, "shortDescription", ref stats.shortDescription);
		XMLReader.ReadAttribute(el, "attributeList", ref stats.attributeList);
		XMLReader.ReadAttribute(el, "upgradeDescription", ref stats.upgradeDescription);

		// Hero warlord specific stats
		XMLReader.ReadAttribute(el, "heroXPBonus", ref stats.heroXPBonus);
		XMLReader.ReadAttribute(el, "heroCommandBonus", ref stats.heroCommandBonus);
		XMLReader.ReadAttribute(el, "heroResourcePerTick", ref stats.heroResourcePerTick);

		XMLReader.ReadAttribute(el, "upgradeStats", ref stats.upgradeStats);
		return stats;
	}

	public MEDamageType ParseDamageType(string s)
	{
		// Any unrecognised string maps to None, whereas LoadUnitClass throws on an unknown class.
		if (s == "elemental") return MEDamageType.Elemental;
		if (s == "spiritual") return MEDamageType.Spiritual;
		if (s == "physical") return MEDamageType.Physical;
		if (s == "siege") return MEDamageType.Siege;
		return MEDamageType.None;
	}

	public void LoadDamageType(XElement el, string attributeName, ref MEDamageType res)
	{
		// A missing attribute leaves res unchanged.
		XAttribute attr = el.Attribute(attributeName);
		if (attr != null)
		{
			res = ParseDamageType(attr.Value);
		}
	}
	
	public void LoadUnitClass(XElement el, string attributeName, ref MEUnitClass res)
	{
		XAttribute attr = el.Attribute(attributeName);
		if (attr == null)
			return;
		if (attr.Value == "Unit") res = MEUnitClass.Unit; else
		if (attr.Value == "Tower") res = MEUnitClass.Tower; else
		if (attr.Value == "Hero") res = MEUnitClass.Hero; else
			throw new Exception("Invalid class for unit!");
	}
	
	public void Log(string text)
	{
		logText += text;
	}
	
}
