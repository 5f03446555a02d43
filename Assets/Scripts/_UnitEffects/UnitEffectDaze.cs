using UnityEngine;

/// <summary>
/// Stacking slow that divides move speed and multiplies attack speed by separate factors, 2 each by
/// default, lasting 5 seconds unless a custom duration is given.
/// </summary>
public class UnitEffectDaze : MEUnitEffect
{
	private float moveSpeedFactor	= 2;
	private float attackSpeedFactor	= 2;

	public UnitEffectDaze() : base(1.0f, // power
									5.0f, // duratin
									true)  // stacks
	{
	}
	
	/// <summary>
	/// Caller-chosen factors and duration, with power fixed at 2.0.
	/// </summary>
	public UnitEffectDaze(float moveSpeedFactor,
						  float attackSpeedFactor,
						  float duration) : base(2.0f, // power
						  					     duration, // duratin
												 true)  // stacks
	{
		this.moveSpeedFactor = moveSpeedFactor;
		this.attackSpeedFactor = attackSpeedFactor;
	}

	public override string icon
	{
		get
		{
			return "\u0091";
		}
	}

	public override void Start() {}
	public override void End() {}

	public override void ApplyMultStats() 
	{
		// A factor of 2 halves movement, for example from 3 to 1.5.
		target.stats.moveSpeed /= moveSpeedFactor;
		target.stats.attackSpeed *= attackSpeedFactor; // increaseing attack speed increases the time between attacks
	}
}
