/*
 * Hero with per-level gains of 1.10 for health and 1.13 for attack damage. UseAbility routes three
 * named abilities to nested special actions: a round-robin volley at the nearest enemies, an area
 * buff to crit chance and range, and a delayed heavy shot that dazes. Each action stores the
 * previous animation clip in Start and replays it in End.
 */
using UnityEngine;

public class HeroAleana : MEHero
{
	public HeroAleana(UnitManager unitManager, int faction) : base(unitManager, faction, "Aleana", 1.0f) 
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
		// Abilities are refused while the hero has no control or is already in a special action.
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
		
		// DeadlyAim needs a living, sentient, enemy target within the ability's range.
		if(ability.name == "DeadlyAim")
		{
			if(!ability.targettedUnit.IsAlive())
			{
				return false;
			}
			if(ability.targettedUnit.faction == faction || !ability.targettedUnit.stats.sentient)
			{
				return false;
			}
			if(Distance(ability.targettedUnit).magnitude > ability.range)
			{
				return false;
			}
		}
		
		// Activate is reached only after every check passes. A name with no matching branch is
		// still activated and returns true without starting an action.
		ability.Activate();
		
		if(ability.name == "Multishot")
		{
			StartAction(new HeroAction_Multishot());
		}
		else if(ability.name == "ElvenDiscipline")
		{
			StartAction(new HeroAction_ElvenDiscipline());
		}
		else if(ability.name == "DeadlyAim")
		{
			StartAction(new HeroAction_DeadlyAim(ability.targettedUnit));
		}
		
		return true;
	}
	

	//
	// Multishot
	public class HeroAction_Multishot : MEUnitAction
	{
		private float _range = 6.0f;
		private float _numArrows = 5.0f;
		private float _arrowPeriod = 0.15f;
		private float _damageFactor = 2.0f;
		
		/// <summary>
		/// Filled once, in Start; the list is not refreshed afterwards.
		/// </summary>
		private System.Collections.Generic.List<MEUnit> candidates = new System.Collections.Generic.List<MEUnit>();
		private tk2dSpriteAnimationClip oldClip;
		private float lastShot = float.MinValue;
		private float arrowsShot = 0.0f;
		
		private int currentCandidate;
	
		public HeroAction_Multishot()
		{
		}
		
		public override void Start()
		{
			unit.mode = MEUnit.Mode.SpecialAction;
			unit.StopMove();
			oldClip = unit.gameObject.CurrentClip;
			unit.gameObject.Play("Multishot");

			InitCandidates();

			unit.PlayModelSound("MultishotVO");
			unit.PlayModelSound("MultishotFX");
		}
		
		private void InitCandidates()
		{
			// The padded query is filtered by a strict attack distance below 6. Only faction is
			// compared, so non-sentient enemies are included.
			foreach(MEUnit u in unit.unitManager.GetUnitsInCutoffRadius(unit.mapPosition, _range+4.0f))
			{
				if(u.faction != unit.faction && unit.AttackDistance(u) < _range)
				{
					candidates.Add(u);
				}
			}
			
			// Sorted nearest first, so the round-robin begins with the closest enemy.
			candidates.Sort(delegate(MEUnit a, MEUnit b)
			{
				float aDist = unit.Distance(a).magnitude;
				float bDist = unit.Distance(b).magnitude;
				return aDist.CompareTo(bDist);
			});
		}
	
		public override bool Perform()
		{
			// Five arrows fire 0.15 s apart; the first fires on the first Perform because lastShot
			// starts at MinValue.
			if(arrowsShot >= _numArrows)
			{
				return true;
			}
			
			if(Time.time - lastShot >= _arrowPeriod)
			{
				lastShot = Time.time;
				ShootArrow();
			}
			
			return false;
		}
		
		private void ShootArrow()
		{
			// Counted before the empty check, so with no candidates the action still runs through
			// five silent shots.
			arrowsShot ++;
			if(candidates.Count == 0)
			{
				return;
			}
			
			UnitManager.Projectile p = unit.unitManager.AddProjectile(unit, candidates[currentCandidate], 2.0f);
			p.dealDamageCallback = DealArrowDamage;
			
			// Round-robin order: with two candidates, five arrows go A, B, A, B, A.
			currentCandidate ++;
			if(currentCandidate >= candidates.Count)
			{
				currentCandidate = 0;
			}
		}
		
		private void DealArrowDamage(UnitManager.Projectile p)
		{	
			// Runs when the projectile's damage callback fires and deals two seconds of base DPS
			// using the unit's stats at that moment.
			unit.ApplyDamage(p.target, unit.stats.GetBaseDPS() * _damageFactor, unit.stats.damageType);
		}
		
		public override void End()
		{
			unit.gameObject.Play(oldClip, 0);
		}
	}
	
	
	
	//
	// ElvenDiscipline
	public class HeroAction_ElvenDiscipline : MEUnitAction
	{
		private tk2dSpriteAnimationClip oldClip;
		private float _duration = 1.0f;
		private float _radius = 5.0f;
		
		public HeroAction_ElvenDiscipline()
		{
		}

		public override void Start()
		{
			unit.mode = MEUnit.Mode.SpecialAction;
			unit.StopMove();
			oldClip = unit.gameObject.CurrentClip;
			unit.gameObject.Play("ElvenDiscipline");
			
			unit.PlayModelSound("ElvenDisciplineVO");
			unit.PlayModelSound("ElvenDisciplineFX");

			MEVisualFX.CreateVisual<VisualFXMagicBuff>(unit, new Vector3(0.0f,1.2f,-5000.0f), 2.0f);
		}
	
		public override bool Perform()
		{
			if(timePassed >= _duration)
			{
				return true;
			}
			
			return false;
		}
		
		public override void End()
		{
			MEHero hero = unit as MEHero;
			
			// The buff is handed out at the end of the 1 s cast, and only if the hero survived.
			// The 5-unit radius is checked by exact distance after a padded query.
			if(unit.IsAlive())
			{
				foreach(MEUnit u in levelEngine.GetUnitManager().GetUnitsInCutoffRadius(unit.mapPosition, _radius+1.0f))
				{
					if(u.faction == unit.faction && u.stats.sentient)
					{
						float dist = unit.Distance(u).magnitude;
						if(dist <= _radius)
						{
							u.AddEffect(new UnitEffectElvenDiscipline(hero.xpLevel), false);
						}
					}
				}
				
				hero.AddEffect(new UnitEffectElvenDiscipline(hero.xpLevel), false);
			}

			unit.gameObject.Play(oldClip, 0);
		}
	}

	//
	// DeadlyAim
	public class HeroAction_DeadlyAim : MEUnitAction
	{
		private tk2dSpriteAnimationClip oldClip;
		private MEUnit targettedUnit;
		private bool arrowShot = false;
		
		private float _duration = 1.0f;
		private float _damageFactor = 5.0f;
		
		public HeroAction_DeadlyAim(MEUnit targettedUnit)
		{
			this.targettedUnit = targettedUnit;
		}

		public override void Start()
		{
			unit.mode = MEUnit.Mode.SpecialAction;
			unit.StopMove();
			oldClip = unit.gameObject.CurrentClip;
			unit.gameObject.Play("DeadlyAim");

			unit.PlayModelSound("DeadlyAimVO");
		}
	
		public override bool Perform()
		{
			if(timePassed >= _duration)
			{
				return true;
			}
			
			if(!arrowShot)
			{
				// The shot fires once timePassed reaches 0.66 s. If the target is dead by then no
				// arrow flies, but the flag is still set so the shot is not retried.
				if(timePassed >= _duration * 0.66f)
				{
					if(targettedUnit.IsAlive())
					{
						UnitManager.Projectile p = unit.unitManager.AddProjectile(unit, targettedUnit, 1.5f);
						p.dealDamageCallback = DealDamage;
						// The blue tint and 1.3 scale make this projectile look different.
						p.sprite.color = new Color(0.5f, 0.5f, 1.0f, 1.0f);
						p.sprite.transform.localScale = new Vector3(1.3f, 1.3f, 1.0f);
						
						unit.PlayModelSound("DeadlyAimFX");
					}
						
					arrowShot = true;
				}
			}
			
			return false;
		}
		
		private void DealDamage(UnitManager.Projectile p)
		{
			// Deals five seconds of base DPS and adds a default 5-second stacking Daze on impact.
			unit.ApplyDamage(p.target, unit.stats.GetBaseDPS() * _damageFactor, unit.stats.damageType);
			p.target.AddEffect(new UnitEffectDaze(), false);
		}
		
		public override void End()
		{
			unit.gameObject.Play(oldClip, 0);
		}
	}
}
