/*
 * A one-second, non-harmful effect that shows a green "+crit" label on the target while active and
 * destroys it on end. During the additive stat pass it adds 0.05 crit chance per point of power,
 * so power 2 gives +0.1.
 */
using UnityEngine;

public class UnitEffectAncientDiscipline : MEUnitEffect
{
    private VisualFXText text;

    public UnitEffectAncientDiscipline(float power)
        : base(power, 1f, false)
    {
    }
        
    public override void Start()
    {
        text = MEVisualFX.CreateVisual<VisualFXText>(this.target, new Vector2(0f, 0f), 0f);
        text.SetText("+crit", Color.green, new Vector2(4f, 4f));
    }

    public override void End()
    {
        GameObject.Destroy(text.gameObject);
    }

    public override void ApplyAddStats()
    {
        target.stats.critChance += power * 0.05f;
    }
}
