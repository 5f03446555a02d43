/*
 * Plays the library's good-death particles 0.4 up, at z -50.
 */
using UnityEngine;

public class VisualFXGoodDeath : VisualFXPS
{
    protected override void InitGraphics()
    {
        this.Hits_InitGraphics(this.library.fxGoodDeath.gameObject, 0.4f, -50f);
    }
}
