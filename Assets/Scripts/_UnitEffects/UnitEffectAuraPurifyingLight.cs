/*
 * Aura effect that grows a light visual to the aura's diameter around its target and shrinks and
 * destroys it on end. Sentient friendly units covered by the aura receive a
 * UnitEffectPurifyingLight of the same power.
 */
using UnityEngine;

public class UnitEffectAuraPurifyingLight : MEUnitEffectAura
{
	private VisualFXPurifyingLight myFX;
	
	public static float _duration		= 5.0f;
	public static float _durationPerLevel	= 0.5f;
	public static float _radius		= 6.0f;

	public UnitEffectAuraPurifyingLight(float power) : base(power,  // power
															_radius, // radius
															false)  // stacks
	{
		// Duration grows with power: power 4 gives 5 + 4 * 0.5 = 7 seconds.
		duration = _duration + power * _durationPerLevel;
	}
	
	public override void Start()
	{
		myFX = MEVisualFX.CreateVisual<VisualFXPurifyingLight>(target, Vector3.zero, 0.0f);
		myFX.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		
		// The visual grows from 0.1 to the diameter, 12 for radius 6, over 0.3 s after a 0.3 s
		// delay.
		float s = _radius * 2.0f;
		TweenScale t = TweenScale.Begin(myFX.gameObject, 0.3f, new Vector3(s, s, s));
		t.delay = 0.3f;
	}
	
	public override void End() 
	{
		TweenScale.Begin(myFX.gameObject, 0.3f, new Vector3(0.1f, 0.1f, 0.1f));
		// The 0.5 s destroy delay outlasts the 0.3 s shrink tween.
		Object.Destroy(myFX.gameObject, 0.5f);
	}

	protected override MEUnitEffect CreateFriendlyAuraEffect(MEUnit forUnit)
	{
		MEUnitEffect e = null;
		// Returning null means non-sentient friends get no effect.
		if(forUnit.stats.sentient == true)
		{
			e = new UnitEffectPurifyingLight(power);
		}
		return e;
	}
}
