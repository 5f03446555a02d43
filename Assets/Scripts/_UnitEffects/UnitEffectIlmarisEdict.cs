/*
 * Five-second stacking debuff with an attached visual. It all but freezes the target, lowers both
 * resistances by a power-scaled amount and halves armor, and removes the visual on end.
 */
using UnityEngine;

public class UnitEffectIlmarisEdict : MEUnitEffect
{
	private VisualFXIlmarisEdictEffect myFX;

	public UnitEffectIlmarisEdict(float power) : base(power,  	// power
													  5.0f, 	// duration
													  true)  	// stacks
	{
	}

	public override string icon
	{
		get
		{
			return "\u0095";
		}
	}
	
	public override void Start()
	{
		myFX = MEVisualFX.CreateVisual<VisualFXIlmarisEdictEffect>(target, Vector3.zero, 0.0f);
	}
	
	public override void End() 
	{
		if(myFX != null)
		{
			Object.Destroy(myFX.gameObject);
		}
	}

	public override void ApplyAddStats()
	{
		// These three lines assign fixed values rather than adjusting the current ones.
		target.stats.moveSpeed = 0.001f;
		target.stats.attackSpeed = 10000f;
		target.stats.attackRange = 0.001f;
		// Power 2 lowers each resistance by 0.4 + 0.1 = 0.5.
		target.stats.physicalResistance -= 0.4f + power * 0.05f;
		target.stats.elementalResistance -= 0.4f + power * 0.05f;
	}

	public override void ApplyMultStats()
	{
		target.stats.armor /= 2.0f;
	}
}
