/*
 * Plays the library's heal particles at the effect's own origin.
 */
using UnityEngine;

public class VisualFXHeal : VisualFXPS
{
    protected override void InitGraphics()
    {
        this.Hits_InitGraphics(this.library.fxHeal.gameObject, 0, 0);
    }
}
