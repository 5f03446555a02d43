/*
 * Plays the library's infuse-flames blast particles at the effect's own origin.
 */
using UnityEngine;

public class VisualFXInfuseFlamesBlast : VisualFXPS
{
    protected override void InitGraphics()
    {
        this.Hits_InitGraphics(this.library.fxInfuseFlamesBlast.gameObject, 0, 0);
    }
}
