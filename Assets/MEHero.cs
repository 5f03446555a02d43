/*
 * Hero unit built from a warlord definition: the constructor loads equipped items and creates one
 * ability instance per defined ability, GainXP feeds CheckLevelGain, which rebuilds stats on each
 * new level, and Die hands the hero to a ten-second HeroAction_Spawn. Base stats grow by per-level
 * factors that subclasses supply, and then item bonuses are applied. While controllable, it also
 * pays resources every ten seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class MEHero : MEUnit
{
	public float xpTotal;
	public WarlordDefinition myWarlordDefinition;
	public float _xpGainRadius = 15f;
	public List<MEHeroAbility> abilities = new List<MEHeroAbility>();
	private LevelCost levelCost = new LevelCost(1.5f, 160f, 1);
	private ItemApplicator itemApplicator = new ItemApplicator();

	public MEHero(UnitManager unitManager,int faction,string heroType,float xpLevel) : base(unitManager,faction,heroType,xpLevel)
	{
		// Items are loaded before Init_Stats, so they are already in the applicator if base stats
		// get built during that call.
		InitItemApplicator();
		Init_Stats(heroType); 		
		myWarlordDefinition = WarlordDef.warlords[heroType];
		
		foreach(WarlordAbilityDefinition a in myWarlordDefinition.abilities)
		{
			MEHeroAbility instance = a.CreateInstance();
			instance.Reset();
			abilities.Add( instance );
		}
	}
	
	public virtual float healthGainPerLevel()
	{
		return 0f;
	}
	
	public virtual float attackDamageGainPerLevel()
	{
		return 0f;
	}
	
	private float lastHopeTick = float.MinValue;
	public override void SpecialUnitsUpdateLogic()
	{	
		// Resetting the timer here means the first payout comes a full ten seconds after control
		// returns.
		if(mode == Mode.NoControl)
		{
			lastHopeTick = Time.time;
			return;
		}
		
		if(Time.time - lastHopeTick >= 10)
		{
			lastHopeTick = Time.time;
		
			if(stats.heroResourcePerTick > 0)
			{
				LevelEngine.instance.factions[0].playerSpawner.AddResources(stats.heroResourcePerTick);
			
				VisualFXText vfx = MEVisualFX.CreateVisual<VisualFXText>(this,new Vector3(0,1,0),1.5f);
				vfx.SetText("" + stats.heroResourcePerTick + "\u008E",Color.white,new Vector2(5,5));
				vfx.moving = true;
				vfx.moveSpeed = 1.5f;
			}
		}
	}
	
	private void InitItemApplicator()
	{
		PlayerState playerState = LevelEngine.instance.playerState;
		// Only item ids 100 to 110 inclusive are checked; missing ones are skipped.
		for(int i = 100; i <= 110; i++)
		{
			Item item = playerState.GetItem(i);
			if(item != null)
			{
				itemApplicator.AddItem(item);
			}
		}
	}

	public float xpNextLevelProgress()
	{
		return levelCost.LevelProgress(xpTotal,xpLevel);
	}

	public virtual void Arrived()
	{
		LevelEngine.instance.Event_HeroArrived();
	}

	public virtual void ResetCooldown(int id)
	{
		if(abilities[id] != null)
			abilities[id].Reset();
	}

	public void GainXP(float amount)
	{		
		// A heroXPBonus of 0.25 turns 100 xp into 125.
		xpTotal += amount * (1f + stats.heroXPBonus);
		// Loops so one large gain can grant several levels.
		while(CheckLevelGain()) { }
	}

	public bool CheckLevelGain()
	{
		if(levelCost.LevelProgress(xpTotal, xpLevel) >= 1f)
		{
			xpLevel++;
			OnLevelUp();
			Init_Stats(stats.unitType);
			UpdateActiveStats();
			SetHealth(stats.maxHealth);

            LevelEngine.instance.Event_HeroLevelUp(this);
			return true;
		}
		else
			return false;
	}

	public override void OnBaseStatsInitialized()
	{
		// Example: a factor of 1.10 at level 3 multiplies max health by 1.10^2 = 1.21.
		baseStats.maxHealth *= Mathf.Pow(healthGainPerLevel() , xpLevel-1);
		baseStats.attackDamage *= Mathf.Pow(attackDamageGainPerLevel() , xpLevel-1);
		
		itemApplicator.ApplyAll(baseStats);
	}

	public virtual void OnLevelUp()
	{
		MEVisualFX.CreateVisual<VisualFXHeroLevelUp> (this,new Vector2(0,0),5f);
	}


	public override void Die()
	{
		RemoveAllTimedEffects();

		unitManager.levelEngine.Event_PlayerHeroDied();
		StartAction(new HeroAction_Spawn(10f,true));
	}

	public virtual bool UseAbility(MEHeroAbility ability)
	{
		return false;
	}
}
