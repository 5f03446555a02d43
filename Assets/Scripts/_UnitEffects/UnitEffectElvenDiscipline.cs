/*
 * Stacking buff that adds crit chance to every target and multiplies attack range for non-melee
 * targets, with both bonuses rising with power.
 */
using UnityEngine;

public class UnitEffectElvenDiscipline : MEUnitEffect
{
	public float _duration			= 6.0f;
	public float _durationPerLevel	= 0.5f;
	public float _critChance		= 0.3f;
	public float _critChancePerLevel	= 0.02f;
	public float _rangeBonus		= 0.2f;
	public float _rangeBonusPerLevel	= 0.01f;
	
	public UnitEffectElvenDiscipline(float power) : base(power,
													 	 5.0f, 
													 	 true)
	{
		// Replaces the 5 s base duration: power 3 gives 6 + 1.5 = 7.5 seconds.
		duration = _duration + _durationPerLevel * power;
	}

	public override string icon
	{
		get
		{
			return "\u0096"; 
		}
	}
	
	public override void ApplyAddStats()
	{
		// Additive: power 3 adds 0.3 + 0.06 = 0.36 to critChance.
		target.stats.critChance += _critChance + power * _critChancePerLevel;
	}
	
	public override void ApplyMultStats()
	{
		if (target.stats.melee == false)
		{
			// At power 3, range is multiplied by 1 + 0.2 + 0.03 = 1.23.
			target.stats.attackRange *= 1.0f + _rangeBonus + power * _rangeBonusPerLevel;
		}
	}
}
