/*
 * Plays the library's time-warp particles at the effect's own origin.
 */
using UnityEngine;

public class VisualFXTimeWarp : VisualFXPS {
    protected override void InitGraphics()
    {
        this.Hits_InitGraphics(this.library.fxTimeWarp.gameObject, 0, 0);
    }
}
