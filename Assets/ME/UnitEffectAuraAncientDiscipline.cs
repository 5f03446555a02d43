/*
 * An aura that gives friendly sentient units an AncientDiscipline effect with the aura's power;
 * enemies and non-sentient allies get nothing.
 */
using UnityEngine;

public class UnitEffectAuraAncientDiscipline : MEUnitEffectAura
{
    public UnitEffectAuraAncientDiscipline(float power, float radius)
        : base(power, radius, false)
    {
    }

    protected override MEUnitEffect CreateFriendlyAuraEffect(MEUnit forUnit)
    {
        if (forUnit.stats.sentient)
        {
            return new UnitEffectAncientDiscipline(power);
        }
        return null;
    }
}
