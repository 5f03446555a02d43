/*
 * Effect that sets the target's sprite color to red whenever additive stats are applied.
 */
using UnityEngine;

public class UnitEffectColorRed : MEUnitEffect 
{
	public UnitEffectColorRed() : base(1.0f,  // power
									   0.0f,  // duration 
									   false) // stacks
	{

	}

	public override void ApplyAddStats()
	{		
		target.gameObject.color = Color.red;
	}
}
