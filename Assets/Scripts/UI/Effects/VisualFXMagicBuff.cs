/*
 * Plays the library's magic-buff particles at the effect's own origin.
 */
using UnityEngine;

public class VisualFXMagicBuff : VisualFXPS
{
    protected override void InitGraphics()
    {
        this.Hits_InitGraphics(this.library.fxMagicBuff.gameObject, 0, 0);
    }
}
