/*
 * Plays the library's fxIlmarisEdict particles at the origin. SetPoints passes two points to the
 * particle object's ScaleBetweenTwoPoints.
 */
using UnityEngine;

public class VisualFXIlmarisEdict : VisualFXPS
{
    protected override void InitGraphics()
    {
        this.Hits_InitGraphics(this.library.fxIlmarisEdict.gameObject, 0f, 0f);
    }
    public void SetPoints(Vector3 p1, Vector3 p2)
    {
        ParticleSystem wand = this.myParticleSystem;
        wand.gameObject.ScaleBetweenTwoPoints(p1, p2);
    }
}
