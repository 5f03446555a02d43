/*
 * Plays the library's infuse-flames particles at the effect's own origin.
 */
using UnityEngine;

public class VisualFXInfuseFlames : VisualFXPS
{
    protected override void InitGraphics()
    {
        this.Hits_InitGraphics(this.library.fxInfuseFlames.gameObject, 0, 0);
    }
}
