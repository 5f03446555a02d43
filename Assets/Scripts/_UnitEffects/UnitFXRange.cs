using UnityEngine;

/// <summary>
/// Shows a range indicator around the target while active, instantiating it from the library prefab
/// on start and destroying it on end.
/// </summary>
public class UnitFXRange : MEUnitEffect
{
	private RangeIndicator rangeIndicator;
	private float range;

	public UnitFXRange(float range) : base(1.0f,  // power
											 0.0f, // duration
											 false) // stacks
	{
		this.range = range;
	}

	public override void Start()
	{
		rangeIndicator = Object.Instantiate(MELibrary.instance.rangeIndicatorPrefab) as RangeIndicator;
		rangeIndicator.Init(target, range);
	}

	public override void End()
	{
		Object.Destroy(rangeIndicator.gameObject);
	}
}
