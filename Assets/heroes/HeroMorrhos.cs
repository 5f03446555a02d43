/*
 * Morrhos hero: health grows by 1.15 and attack damage by 1.1 per level, and UseAbility maps three
 * ability names to nested timed actions without target checks. Slam hits nearby enemies halfway
 * through, Body of Stone buffs nearby sentient allies when it finishes, and Will of the Mountain
 * puts a scaling effect on the hero and grows it with a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroMorrhos : MEHero 
{
	public HeroMorrhos(UnitManager unitManager,int faction)
		: base(unitManager,faction,"Morrhos",1)
	{
		
	}

	public override float healthGainPerLevel()
	{
		// Example: at level 3, max health is scaled by 1.15^2 ≈ 1.32.
		return 1.15f;
	}
	
	public override float attackDamageGainPerLevel()
	{
		return 1.1f;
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
		if(mode == Mode.NoControl) 
			return false;
		
		if(mode == Mode.SpecialAction)
			return false;
		
		if(!ability.IsReady()) 
			return false;
		
		// Activate runs for any name that passes the mode and readiness checks, even one that
		// matches no branch below.
		ability.Activate();
		
		if(ability.name == "Slam")
			StartAction( new HeroAction_Slam() );
		else if(ability.name == "BodyOfStone")
			StartAction( new HeroAction_BodyOfStone() );
		else if(ability.name == "WillOfTheMountain")
			StartAction( new HeroAction_WillOfTheMountain() );
			
		
		return true;
	}
	
	public class HeroAction_Slam : MEUnitAction
	{
		bool applied;
		bool fxPlayed;
		tk2dSpriteAnimationClip oldClip;
		private float _duration = 1f;
		private float _radius = 2f;
		private float _stunDuration = 2f;
		private float _stunDurationBonusPerLevel = .2f;
		
		public HeroAction_Slam() : base() {}
		
		public override void Start()
		{
			unit.mode = Mode.SpecialAction;
			unit.StopMove();
			
			oldClip = unit.gameObject.CurrentClip;
			unit.gameObject.Play( "Slam");
		
			unit.PlayModelSound("SlamVO");
			unit.PlayModelSound("SlamFX");
		}
		
		public override bool Perform()
		{
			// The checks below are independent, so a long frame can play the effect, land the hit
			// and finish in one call.
			if(!fxPlayed && timePassed >= _duration / 4f)
			{
				fxPlayed = true;
				MEVisualFX.CreateVisual<VisualFXSlamHit>(unit,new Vector3(0,1.2f,-5000),4f);
			}
			
			// The hit lands once, at 0.5 s.
			if(!applied && timePassed >= _duration / 2f)
			{
				applied = true;
				
				// Queries with radius 6, then keeps enemies whose attack distance is under 2.
				IEnumerable<MEUnit> units = unit.unitManager.GetUnitsInCutoffRadius(unit.mapPosition,_radius + 4f);
				foreach(MEUnit u in units )
				{
					if(u.faction != unit.faction)
					{
						if(unit.AttackDistance(u) < _radius)
						{
							DealDamage(u);
							
							// Only sentient targets are stunned, but every enemy in range takes
							// damage.
							if(u.stats.sentient)
								AddEffect(u);
						}
					}
				}
			}
			
			if(timePassed >= _duration)
				return true;
			
			return false;
		}
		
		public override void End ()
		{
			unit.gameObject.Play(oldClip, 0);
		}
		
		private void DealDamage(MEUnit u)
		{
			// Twice base DPS as physical damage.
			unit.ApplyDamage(u,unit.stats.GetBaseDPS()*2f,MEDamageType.Physical);
		}
		
		private void AddEffect(MEUnit u)
		{
			// The stun lasts 2 s plus 0.2 s per level, so 3 s at level 5.
			u.AddEffect(new UnitEffectStun(_stunDuration + unit.xpLevel * _stunDurationBonusPerLevel));
		}
	}
	
	public class HeroAction_BodyOfStone : MEUnitAction
	{
		tk2dSpriteAnimationClip oldClip;
		bool applied;
		private float _duration = 1f;
		private float _radius = 5f;
		
		public HeroAction_BodyOfStone() : base() {}
		
		public override void Start()
		{
			unit.mode = Mode.SpecialAction;
			unit.StopMove();
			
			oldClip = unit.gameObject.CurrentClip;
			unit.gameObject.Play("BodyOfStone");
			unit.PlayModelSound("BodyOfStoneVO");
			unit.PlayModelSound("BodyOfStoneFX");
			
			MEVisualFX.CreateVisual<VisualFXMagicBuff>(unit,new Vector3(0,1.2f,-5000),2f);
		}
		
		public override bool Perform()
		{
			if(timePassed >= _duration)
			{
				// The buff is applied in the same call that finishes the action, to sentient
				// allies strictly within 5.
				if(!applied)
				{
					applied = true;
					IEnumerable<MEUnit> units = unit.unitManager.GetUnitsInCutoffRadius(unit.mapPosition,_radius + 1f);
					foreach(MEUnit u in units )
					{
						if(u.faction == unit.faction)
						{
							if(u.stats.sentient)
							if(unit.Distance(u).magnitude < _radius)
								u.AddEffect(new UnitEffectBodyOfStone(unit.xpLevel));
						}
					}
				}
				
				return true;
			}
			
			return false;
		}
		
		public override void End ()
		{
			unit.gameObject.Play(oldClip, 0);
		}
	}
	
	public class HeroAction_WillOfTheMountain : MEUnitAction
	{
		tk2dSpriteAnimationClip oldClip;
		bool applied;
		private float _duration = 1f;
		private UnitEffectWillOfTheMountain wotmEffect;
		
		public HeroAction_WillOfTheMountain() : base() {}
		
		public override void Start()
		{
			unit.mode = Mode.SpecialAction;
			unit.StopMove();
			
			oldClip = unit.gameObject.CurrentClip;
			unit.gameObject.Play("WillOfTheMountain");
			unit.PlayModelSound("WillOfTheMountainVO");
			unit.PlayModelSound("WillOfTheMountainFX");
			
			// The effect is added at cast start and kept in a field so the coroutine can drive its
			// scale.
			wotmEffect = new UnitEffectWillOfTheMountain(unit.xpLevel);
			unit.AddEffect(wotmEffect);
			unit.UpdateActiveStats();
			
			// The coroutine runs on the game object, independent of this action's Perform and End.
			unit.gameObject.StartCoroutine(UpdateSize());
		}
		
		public override bool Perform()
		{
			if(timePassed >= _duration)
			{
				if(!applied)
				{
					applied = true;
				}
				
				return true;
			}
			
			return false;
		}
		
		public override void End ()
		{
			unit.gameObject.Play(oldClip, 0);
		}
		
		public IEnumerator UpdateSize()
		{
			float pct;
			do
			{
				float passed = Time.time - timeStarted;
				// Growth spans 0.8 s from timeStarted; Mathf.Lerp clamps, so the pass where pct
				// first exceeds 1 sets the full scale before the loop exits.
				pct = passed / .8f;
				wotmEffect.currentScale = Mathf.Lerp(1,UnitEffectWillOfTheMountain._modelScale,pct);
				// Refreshes stats each frame so the new scale takes effect.
				unit.UpdateActiveStats();
				yield return new WaitForEndOfFrame();
			} while (pct <= 1 && wotmEffect != null);
		}
	}
}
