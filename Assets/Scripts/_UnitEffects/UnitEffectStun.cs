using UnityEngine;

public class UnitEffectStun : MEUnitEffect
{
	/// <summary>
	/// Power is set equal to duration.
	/// </summary>
	public UnitEffectStun(float duration) : base(duration, // power
												 duration, // duratin
												 true)  // stacks
	{
	}

	public override string icon
	{
		get
		{
			return "\u0098";
		}
	}

	public override void ApplyMultStats()
	{
		// Zero move speed and a huge attack interval hold the unit in place.
		target.stats.moveSpeed = 0.0f;
		target.stats.attackSpeed = 1000.0f; // This only takes affect if the unit currently has a target and is trying to attack.
	}
}
