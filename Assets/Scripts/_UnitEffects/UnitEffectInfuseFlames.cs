using UnityEngine;

/// <summary>
/// Non-stacking 4.5-second effect with a particle visual that follows the unit's facing. After the
/// first half second it turns the target's attacks into elemental fireballs with an area blast.
/// </summary>
public class UnitEffectInfuseFlames : MEUnitEffect
{
	private VisualFXInfuseFlames infuseFX;

	private static float _duration = 4.5f;

	public UnitEffectInfuseFlames() : base(1.0f, //power
											_duration, // duration
											false) //stacks
	{
	}

	public override void Start()
	{
		 infuseFX = MEVisualFX.CreateVisual<VisualFXInfuseFlames>(target, new Vector2(0.8f, 2.0f), 5.0f);
		 infuseFX.trackFlipping = true;
	}

	public override void Perform ()
	{
		
	}

	public override void ApplyAddStats()
	{
		// For the first 0.5 s after startTime, the target keeps its normal attack stats.
		if(Time.time - startTime > 0.5f)
		{
			target.stats.aoeDamageMinFactor	= 1.5f;
			target.stats.aoeDamageMaxFactor	= 1.5f;
			target.stats.aoeRadius		= 2.0f;
			target.stats.impactFX		= "infuseFlamesBlast";
			target.stats.projectileModel	= "Fireball";
			target.stats.damageType		= MEDamageType.Elemental;
		}
	}

	public override void End()
	{
		// Stops and clears the particles, but this method does not destroy the visual's object.
		infuseFX.myParticleSystem.Stop(true);
		infuseFX.myParticleSystem.Clear(true);
	}
}
