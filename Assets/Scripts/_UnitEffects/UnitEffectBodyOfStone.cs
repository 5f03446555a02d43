/*
 * Timed, non-stacking buff that multiplies armor, and attack damage for melee units only, by
 * factors that rise with power.
 */
using UnityEngine;

public class UnitEffectBodyOfStone : MEUnitEffect
{
	float _armorFact		= 2.00f;
	float _armorFactPerLevel	= 0.20f;
	float _damageFact		= 1.50f;
	float _damageFactPerLevel	= 0.10f;
	float _duration			= 6.0f;
	float _durationBonusPerLevel	= 0.5f;

	public UnitEffectBodyOfStone(float power) : base(power, // power
													5.0f,	// duration
													false)	// stacks
	{
		// Replaces the 5-second base duration: power 2 gives 6 + 2 * 0.5 = 7 seconds.
		duration = _duration + power * _durationBonusPerLevel;
	}


	public override string icon
	{
		get
		{
			return "\u009A";
		}
	}

	public override void ApplyMultStats()
	{
		// At power 2, armor is multiplied by 2.4 and melee damage by 1.7.
		target.stats.armor *= _armorFact + power * _armorFactPerLevel;
		
		if(target.stats.melee == true)
		{
			target.stats.attackDamage *= _damageFact + power * _damageFactPerLevel;
		}
	}
}
