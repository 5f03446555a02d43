/*
 * Hero with per-level gains of 1.15 for health and 1.13 for attack damage. After checks on mode,
 * readiness and target, it maps BladeFury, Resolve and Nemesis to their special actions.
 */
using UnityEngine;

public class HeroBeunor : MEHero
{
	public HeroBeunor(UnitManager unitManager, int faction) : base(unitManager, faction, "Beunor", 1.0f) 
	{
	}
	
	
	public override float healthGainPerLevel()
	{
		return 1.15f;
	}
	
	public override float attackDamageGainPerLevel()
	{
		return 1.13f;
	}

	public override void OnBaseStatsInitialized()
	{
		base.OnBaseStatsInitialized();
	}
	
	public override void OnLevelUp()
	{
		base.OnLevelUp();
	}
	
	public override void Die()
	{
		PlayModelSound("Death");
		base.Die();
	}
	
	public override void Arrived()
	{
		PlayModelSound("Arrive");
		base.Arrived();
	}
	
	public override bool UseAbility(MEHeroAbility ability)
	{
		if(mode == MEUnit.Mode.NoControl)
		{
			return false;
		}
		
		if(mode == MEUnit.Mode.SpecialAction)
		{
			return false;
		}
		
		if(!ability.IsReady())
		{
			return false;
		}
	
		// Nemesis needs a sentient enemy within the ability's range.
		if(ability.name == "Nemesis")
		{
			if(ability.targettedUnit.faction == faction || !ability.targettedUnit.stats.sentient)
			{
				return false;
			}
			if(Distance(ability.targettedUnit).magnitude > ability.range)
			{
				return false;
			}
		}

		ability.Activate();
		
		// These are separate ifs rather than else-ifs; the names differ, so at most one action
		// starts.
		if(ability.name == "BladeFury")
		{
			StartAction(new HeroAction_BladeFury());
		}
		
		if(ability.name == "Resolve")
		{
			StartAction(new HeroAction_Resolve());
		}
		
		if(ability.name == "Nemesis")
		{
			StartAction(new HeroAction_Nemesis(ability.targettedUnit));
		}
		
		return true;
	}
}
