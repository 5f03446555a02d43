/*
 * Plays the library's fire-hit particles 0.7 up, at z -50.
 */
using UnityEngine;

public class VisualFXFireHit : VisualFXPS {
    protected override void InitGraphics()
    {
        this.Hits_InitGraphics(this.library.fxFireHit.gameObject, 0.7f, -50f);
    }
}
