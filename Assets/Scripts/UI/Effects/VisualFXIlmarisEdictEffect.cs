/*
 * Plays the library's fxIlmarisEdictEffect particles 0.8 up, at z -1.
 */
using UnityEngine;

public class VisualFXIlmarisEdictEffect : VisualFXPS
{
    protected override void InitGraphics()
    {
        this.Hits_InitGraphics(this.library.fxIlmarisEdictEffect.gameObject, 0.8f, -1f);
    }
}
