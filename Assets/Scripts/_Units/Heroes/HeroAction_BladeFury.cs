/*
 * Special action that stops the unit, plays a whirlwind animation and deals up to two rounds of
 * physical damage to nearby enemies, then restores the previous clip.
 */
using UnityEngine;

public class HeroAction_BladeFury : MEUnitAction
{
	private float _range = 2.0f;
	
	private float _duration = 0.56f;
	private float nextAttack = 0.0f;
	private tk2dSpriteAnimationClip oldClip;
	
	private int attacks = 0;

	public HeroAction_BladeFury()
	{
	}

	public override void Start()
	{
		nextAttack = 0.0f;
		attacks = 0;
		unit.mode = MEUnit.Mode.SpecialAction;
		unit.StopMove();
		
		oldClip = unit.gameObject.CurrentClip;
		unit.gameObject.Play("Whirlwind");
		
		unit.PlayModelSound("BladeFlurryVO");
		unit.PlayModelSound("BladeFlurryFX");
	}
	
	public override bool Perform()
	{
		// At most one hit per call: hits are due once timePassed passes 0 and then 0.25, so up to
		// two rounds land before the action ends at 0.56 s.
		if(timePassed > nextAttack && attacks < 2)
		{
			Attack();
			attacks ++;
			nextAttack += 0.25f;
		}
		
		
		if(timePassed >= _duration)
		{
			return true;
		}
			
		return false;
	}
	
	public override void End()
	{
		unit.gameObject.Play(oldClip, 0);
	}
	
	private void Attack()
	{
		unit.PlayModelSound("MeleeClang");
		// The coarse query radius is padded by 4, then each unit is filtered by attack distance
		// against the 2.0 range.
		foreach(MEUnit u in unit.unitManager.GetUnitsInCutoffRadius(unit.mapPosition, _range+4.0f))
		{
			if(u != unit && u.faction != unit.faction && unit.AttackDistance(u) <= _range)
			{
				// Each hit deals one second's worth of base DPS.
				unit.ApplyDamage(u, unit.stats.GetBaseDPS(), MEDamageType.Physical);
			}
		}
	}
}
