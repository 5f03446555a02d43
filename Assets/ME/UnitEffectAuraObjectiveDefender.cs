/*
 * An aura with fixed power 1 and radius 3 that grants UnitEffectObjectiveDefender to friendly
 * sentient units only.
 */
using UnityEngine;

public class UnitEffectAuraObjectiveDefender : MEUnitEffectAura
{
	public UnitEffectAuraObjectiveDefender()
		: base (1f,3f,false)
	{
	}
	
	protected override MEUnitEffect CreateFriendlyAuraEffect(MEUnit forUnit)
	{
        if (forUnit.stats.sentient)
        {
            return new UnitEffectObjectiveDefender();
        }
        return null;
    }
}
