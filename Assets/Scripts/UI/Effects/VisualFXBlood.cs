/*
 * Plays the library's blood particles 0.7 above the effect, at z -50.
 */
using UnityEngine;

public class VisualFXBlood : VisualFXPS {
    protected override void InitGraphics()
    {
        this.Hits_InitGraphics(this.library.fxBlood.gameObject, 0.7f, -50f);
    }
}
