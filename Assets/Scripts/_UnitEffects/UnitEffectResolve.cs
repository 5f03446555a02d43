using UnityEngine;

/// <summary>
/// Non-stacking buff that heals heroes and ordinary units once by a percentage of max health. For
/// its duration it raises move speed and shortens the time between attacks.
/// </summary>
public class UnitEffectResolve : MEUnitEffect
{
	float _duration		= 5.0f;
	float _durationBonusPerLevel	= 0.5f;
	float _healPctInitial		= 0.15f;
	float _healPctPerLevel		= 0.04f;
	float _speedFactor		= 1.4f;
	float _speedFactorBonusPerLevel	= 0.06f;

	public UnitEffectResolve(float power) : base(power, // power
													5.0f, // duration
													false)  // stacks
	{
		duration = _duration + _durationBonusPerLevel * power;
	}

	public override string icon
	{
		get
		{
			return "\u0090"; 
		}
	}
	
	public override void Start()
	{
		// Units of other classes get the speed changes but no heal.
		if(target.stats.unitClass == MEUnitClass.Hero || target.stats.unitClass == MEUnitClass.Unit)
		{
			// Power 2 heals 0.15 + 0.08 = 23% of max health.
			target.AddHealth(target.stats.maxHealth * (_healPctInitial + _healPctPerLevel * power));
		}
	}
	
	public override void End() 
	{
	}
	
	public override void ApplyMultStats()
	{		
		float speedFactor = _speedFactor + _speedFactorBonusPerLevel * power;
		
		// At power 2 the factor is 1.52, so move speed is multiplied by 1.22 and the attack-speed
		// value is divided by 1.52.
		target.stats.moveSpeed *= speedFactor - 0.3f;
		target.stats.attackSpeed /= speedFactor; // increasing attack speed increases time between attacks
	}
}
