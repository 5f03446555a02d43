/*
 * Stacking effect that multiplies the target's model scale by 1.2, since power is fixed at 1, for
 * a duration chosen by the caller.
 */
using UnityEngine;

public class UnitEffectGrow : MEUnitEffect
{
	public UnitEffectGrow(float duration) : base(1.0f, // power
												 duration, // duration
												 true)  // stacks
	{
	}

	public override void ApplyMultStats()
	{
		target.stats.modelScale *= 1.2f * power;
	}
}
