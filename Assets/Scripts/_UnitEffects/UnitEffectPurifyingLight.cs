using UnityEngine;

/// <summary>
/// Non-stacking buff that strips harmful effects from the target on start. It then grants elemental
/// resistance and half as much physical resistance, both growing with power.
/// </summary>
public class UnitEffectPurifyingLight : MEUnitEffect
{

	public static float _resistBonus		= 0.5f;
	public static float _resistBonusPerLevel= 0.03f;
	public static float _duration			= 5.0f;
	public static float _durationPerLevel	= 0.5f;

	public UnitEffectPurifyingLight(float power) : base(power,  	// power
													5.0f, 			// duration
													false)  		// stacks
	{
		// Power 2 lasts 5 + 1 = 6 seconds.
		duration = _duration + power * _durationPerLevel;
	}

	public override string icon
	{
		get
		{
			return "\u0097";
		}
	}
	
	public override void Start()
	{
		target.RemoveHarmfulEffects();
	}
	
	public override void End() {}

	public override void ApplyAddStats()
	{
		float resistBonus = _resistBonus + power * _resistBonusPerLevel;

		target.stats.elementalResistance += resistBonus;
		// At power 2 this adds 0.56 elemental and 0.28 physical resistance.
		target.stats.physicalResistance += resistBonus / 2;
	}
}
