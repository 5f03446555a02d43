/*
 * Plays the library's single-heal particles 0.7 up, at z -50.
 */
using UnityEngine;

public class VisualFXHealSingle : VisualFXPS {
    protected override void InitGraphics()
    {
        this.Hits_InitGraphics(this.library.fxHealSingle.gameObject, 0.7f, -50f);
    }
}
