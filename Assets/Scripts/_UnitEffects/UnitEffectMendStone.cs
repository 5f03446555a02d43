using UnityEngine;

/// <summary>
/// Two-second, non-stacking effect that shows a visual and heals the target once, at start, by half
/// its max health.
/// </summary>
public class UnitEffectMendStone : MEUnitEffect
{
	static float _duration		= 2.0f;

	public UnitEffectMendStone() : base(1.0f, //power
										_duration, // duration
										false) //stacks
	{
	}

	public override void Start()
	{
		MEVisualFX.CreateVisual<VisualFXMendStone>(target, new Vector2(0.1f, 0.0f), 2.0f);
		// For example, a max health of 200 heals 100.
		float healthAdded = target.stats.maxHealth * 0.5f;
		target.AddHealth(healthAdded);
	}

	public override void Perform() {}
	public override void ApplyAddStats() {}
	public override void End() {}
}
