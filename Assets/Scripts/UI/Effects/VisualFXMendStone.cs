/*
 * Plays the library's mend-stone particles 0.3 up, at z -50.
 */
using UnityEngine;

public class VisualFXMendStone : VisualFXPS
{
    protected override void InitGraphics()
    {
        this.Hits_InitGraphics(this.library.fxMendStone.gameObject, 0.3f, -50f);
    }
}
