/*
 * Ilmari hero: health grows by 1.10 and attack damage by 1.13 per level, and UseAbility turns one
 * of three ability names into a timed nested action. Each action switches the unit to
 * SpecialAction, which blocks further ability use, plays its clip and sounds, and on End restores
 * the clip it interrupted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroIlmari : MEHero
{

	public HeroIlmari(UnitManager unitManager,int faction)
		: base(unitManager,faction,"Ilmari",1)
	{
		
	}

	public override float healthGainPerLevel()
	{
		return 1.10f;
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
		// Checks run before Activate, so a refused use costs no cooldown or charge; a name that
		// matches no branch below still activates and returns true.
		if(mode == Mode.NoControl) 
			return false;
		
		if(mode == Mode.SpecialAction)
			return false;
		
		if(!ability.IsReady()) 
			return false;
		
		// Edict needs a living, enemy, sentient target within the ability's range.
		if(ability.name == "IlmarisEdict")
		{
			if(!ability.targettedUnit.IsAlive())
				return false;
			
			if(ability.targettedUnit.faction == faction)
				return false;
			
			if(!ability.targettedUnit.stats.sentient)
				return false;
			
			// Range is compared against the straight-line length of Distance.
			if(Distance(ability.targettedUnit).magnitude > ability.range)
				return false;
		}
		
		ability.Activate();
		
		if(ability.name == "InfuseFlames")
			StartAction( new HeroAction_InfuseFlames() );
		else if(ability.name == "PurifyingLight")
			StartAction( new HeroAction_PurifyingLight() );
		else if(ability.name == "IlmarisEdict")
			StartAction( new HeroAction_IlmarisEdict(ability.targettedUnit) );
		
		return true;
	}
	
	public class HeroAction_InfuseFlames : MEUnitAction
	{
		private tk2dSpriteAnimationClip oldClip;
		private float _duration = 0.66f;
		
		public HeroAction_InfuseFlames() : base() {}
		
		public override void Start()
		{
			unit.mode = Mode.SpecialAction;
			unit.StopMove();
			
			oldClip = unit.gameObject.CurrentClip;
			unit.gameObject.Play( "InfuseFlames");
			
			// The buff goes on immediately at cast start, not when the 0.66 s animation ends.
			unit.AddEffect(new UnitEffectInfuseFlames() );
			unit.PlayModelSound("InfuseFlamesVO");
			unit.PlayModelSound("InfuseFlamesFX");
		}
		
		public override bool Perform()
		{
			if(timePassed >= _duration)
			{
				return true;
			}
				
			
			return false;
		}
		
		public override void End ()
		{
			unit.ResetLastAttackTime();
			// Restores the clip that was playing before the cast, restarting it from time 0.
			unit.gameObject.Play(oldClip, 0);
		}
	}
	
	public class HeroAction_PurifyingLight : MEUnitAction
	{
		private tk2dSpriteAnimationClip oldClip;
		private float _duration = 1f;
		private float _radius = 6f;
		
		public HeroAction_PurifyingLight() : base() {}
		
		public override void Start()
		{
			unit.mode = Mode.SpecialAction;
			unit.StopMove();
			
			oldClip = unit.gameObject.CurrentClip;
			unit.gameObject.Play( "PurifyingLight");
			
			unit.PlayModelSound("PurifyingLightVO");
			unit.PlayModelSound("PurifyingLightFX");
			
			MEVisualFX.CreateVisual<VisualFXMagicBuff>(unit,new Vector3(0,1.2f,-5000),2f);
		}
		
		public override bool Perform()
		{
			if(timePassed >= _duration)
				return true;
			
			return false;
		}
		
		public override void End ()
		{
			// Allies are only buffed if the hero survived the one-second cast.
			if(unit.IsAlive())
			{
				// Queries with a radius one unit wider, then keeps allies strictly closer than 6
				// by exact distance.
				IEnumerable<MEUnit> units = unit.unitManager.GetUnitsInCutoffRadius(unit.mapPosition,_radius + 1f);
				foreach(MEUnit u in units )
				{
					if(u.faction == unit.faction)
					{
						if(unit.Distance(u).magnitude < _radius)
							u.AddEffect(new UnitEffectPurifyingLight(unit.xpLevel));
					}
				}
			}
			unit.gameObject.Play(oldClip, 0);
		}
	}
	
	public class HeroAction_IlmarisEdict : MEUnitAction
	{
		private tk2dSpriteAnimationClip oldClip;
		/// <summary>
		/// Guards the 0.3 s strike so it happens only once.
		/// </summary>
		private bool particleStarted = false;
		private MEUnit targettedUnit;
		private float _duration = 1f;
		private float _dpsMultiplier = 4f;
		
		public HeroAction_IlmarisEdict(MEUnit targettedUnit) : base() 
		{
			this.targettedUnit = targettedUnit;
		}
		
		public override void Start()
		{
			unit.mode = Mode.SpecialAction;
			unit.StopMove();
			
			oldClip = unit.gameObject.CurrentClip;
			unit.gameObject.Play( "IlmarisEdict");
			
			// Turning to face is skipped when the target is already dead.
			if(targettedUnit.IsAlive())
				unit.FaceTowards(targettedUnit.mapPosition);
			
			unit.PlayModelSound("IlmarisEdictVO");
			unit.PlayModelSound("IlmarisEdictFX");
		}
		
		public override bool Perform()
		{
			if(timePassed >= _duration)
				return true;
			
			// Fires once, 0.3 s in; if the target has died by then, the action ends early without
			// damage.
			if(timePassed >= .3f && !particleStarted)
			{
				if(targettedUnit.IsAlive())
				{
					VisualFXIlmarisEdict vfx = MEVisualFX.CreateVisual<VisualFXIlmarisEdict>(unit,Vector2.zero,2f);
					MEMap map = unit.unitManager.levelEngine.map;
					// Both beam endpoints get the same offset and depth.
					Vector2 offset = new Vector2(0,-.8f);
					vfx.SetPoints(map.MapToReal(unit.mapPosition + offset,-10000),map.MapToReal(targettedUnit.mapPosition + offset,-10000));
				
					targettedUnit.AddEffect(new UnitEffectIlmarisEdict(unit.xpLevel));
					// Stats are refreshed right after the effect is added, before the damage call.
					targettedUnit.UpdateActiveStats();
					// Four times base DPS as elemental damage; for example, a base DPS of 30 deals
					// 120.
					unit.ApplyDamage(targettedUnit,unit.stats.GetBaseDPS()*_dpsMultiplier,MEDamageType.Elemental);
					particleStarted = true;
				}
				else
				{
					return true;
				}
			}
			
			return false;
		}
		
		public override void End ()
		{
			unit.gameObject.Play(oldClip, 0);
		}
	}
}
