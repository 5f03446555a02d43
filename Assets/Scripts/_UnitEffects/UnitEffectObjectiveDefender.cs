using UnityEngine;

/// <summary>
/// One-second, non-stacking effect that widens the target's aggro radius by 1.5 while it is
/// applied.
/// </summary>
public class UnitEffectObjectiveDefender : MEUnitEffect
{
	public UnitEffectObjectiveDefender() : base(1.0f,  // power
												1.0f, // duration
												false) // stacks
	{

	}

	public override void ApplyAddStats()
	{		
		target.stats.aggroRadius += 1.5f;
	}
}
