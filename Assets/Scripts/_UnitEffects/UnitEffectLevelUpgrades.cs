using UnityEngine;

/// <summary>
/// Adds the faction's armor and attack upgrade levels to the target's stats, looking up the upgrade
/// records lazily on first use.
/// </summary>
public class UnitEffectLevelUpgrades : MEUnitEffect {

	MELevelUpgrades.POIData armorData;
	MELevelUpgrades.POIData attackData;

	public UnitEffectLevelUpgrades() : base(0,  // power
											0, // duration
											false) // stacks
	{
		
	}

	public override void ApplyAddStats()
	{	
		// Retries the lookup whenever either record is still missing, because the level engine or
		// its upgrades may not be available yet.
		if(armorData == null || attackData == null)
		{
			TryGetReferences();
		}

		if(armorData != null)
		{
			// Level is read at every apply, so later changes to it take effect without fetching
			// again.
			target.stats.armor += armorData.level;
		}

		if(attackData != null)
		{
			target.stats.attackDamage += attackData.level;
		}
	}

	void TryGetReferences()
	{
		if(LevelEngine.instance != null)
		{
			MELevelUpgrades levelUpgrades = LevelEngine.instance.GetLevelUpgrades(target.faction);
			if(levelUpgrades != null)
			{
				armorData = levelUpgrades.GetArmor();
				attackData = levelUpgrades.GetAttack();
			}
		}
	}
}
