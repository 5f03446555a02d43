using UnityEngine;

/// <summary>
/// Non-stacking buff that adds 0.5 to both resistances and doubles attack damage, and multiplies
/// model scale by the public currentScale, which starts at 1.
/// </summary>
public class UnitEffectWillOfTheMountain : MEUnitEffect
{
	public static float _modelScale	= 1.2f;

	float _duration		= 10.0f;
	float _durationPerLevel	= 1.0f;
	public float currentScale = 1.0f;

	public UnitEffectWillOfTheMountain(float power) : base(power,  // power
															5.0f, // duration
															false)  // stacks
	{
		// Power 3 lasts 10 + 3 = 13 seconds.
		duration = _duration + power * _durationPerLevel;
	}

	public override string icon
	{
		get
		{
			return "\u0099";
		}
	}
	
	public override void ApplyAddStats()
	{
		target.stats.physicalResistance += 0.5f;
		target.stats.elementalResistance += 0.5f;
	}
	
	public override void ApplyMultStats()
	{		
		target.stats.modelScale *= currentScale;
		target.stats.attackDamage *= 2.0f;
	}
}
