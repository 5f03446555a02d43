/*
 * Plays the library's tower-explosion particles at the origin, at z -50.
 */
using UnityEngine;

public class VisualFXTowerExplode : VisualFXPS
{
    protected override void InitGraphics()
    {
        this.Hits_InitGraphics(this.library.fxTowerExplode.gameObject, 0f, -50f);
    }
}
