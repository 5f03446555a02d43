/*
 * An untimed effect (duration 0) that, every half second, visits units near its target and builds
 * a per-unit friendly or enemy effect through subclass factories. Each unit gets the effect added
 * while the target is alive, the unit is within the aura radius and the unit is a valid target.
 * Otherwise the effect is removed.
 */
using UnityEngine;

public class MEUnitEffectAura : MEUnitEffect
{
    private float auraRadius;

    private float lastAuraApply = float.MinValue;
    private float _auraApplyInterval = 0.5f;

    public MEUnitEffectAura(float power, float auraRadius, bool harmful)
        : base(power, 0f, harmful)
    {
        this.auraRadius = auraRadius;
    }

    public override void Perform()
    {
        if (Time.time - this.lastAuraApply >= _auraApplyInterval)
        {
            this.lastAuraApply = Time.time;
            // The search reaches one unit further than the aura, so units that just stepped
            // outside are still visited and lose the effect.
            foreach (MEUnit unit in target.unitManager.GetUnitsInCutoffRadius(target.mapPosition, this.auraRadius + 1.0f))
            {
                MEUnitEffect effect;
                if (target.faction == unit.faction)
                {
                    effect = CreateFriendlyAuraEffect(unit);
                }
                else
                {
                    effect = this.CreateEnemyAuraEffect(unit);
                }

                // Units whose factory returns null are left untouched.
                if (effect != null)
                {
                    // Modes below Dead count as alive; after the target dies, the visited units
                    // lose the effect.
                    if (this.target.mode < MEUnit.Mode.Dead
                        && this.target.Distance(unit).magnitude < this.auraRadius
                        && unit.IsValidTarget())
                    {
                        unit.AddEffect(effect, false);
                    }
                    else
                    {
                        unit.RemoveEffect(effect);
                    }
                }
            }
        }
    }

    protected virtual MEUnitEffect CreateFriendlyAuraEffect(MEUnit forUnit)
    {
        return null;
    }

    protected virtual MEUnitEffect CreateEnemyAuraEffect(MEUnit forUnit)
    {
        return null;
    }
}
