/*
 * Stacking damage-over-time effect in which power is damage per second. Damage is dealt in chunks
 * covering at least half a second, using either the source unit's damage type or one passed in
 * explicitly.
 */
using UnityEngine;

public class UnitEffectDOT : MEUnitEffect 
{
    private float lastTick;
    private MEDamageType damageType;
    
	public UnitEffectDOT(float dps, MEUnit src, float duration) : base(dps, // power
                                                                     duration,
                                                                     true)
    {
        lastTick = Time.time;
        source = src;
        // The source's damage type is read once here, so later changes to the source do not alter
        // this effect.
        damageType = src.stats.damageType;
    }

    public UnitEffectDOT(float dps, MEDamageType damageType, float duration) : base(dps, // power
                                                                     duration,
                                                                     true)
    {
        lastTick = Time.time;

        source = null;
        this.damageType = damageType;
    }


    public override string icon
    {
    	get
    	{
    		return "\u0092";
    	}
    }

    public override void Start()
    {
        // Restarts the tick clock so that time before the effect starts deals nothing.
        lastTick = Time.time;
    }

    public override void End()
    {        
		// Restores an opaque white tint when the effect ends.
		target.gameObject.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    }
    
    public override void Perform()
    {
        float t = Time.time - lastTick;
        
        if(t >= 0.5f)
        {
            // Damage scales with the real elapsed time, so at power 10 a 0.6 s gap deals 6 and
            // long frames lose no damage.
            target.ReceiveDamage(power * t, damageType);
            lastTick = Time.time;
        }
    }

	public override void ApplyAddStats()
	{
	}
}
