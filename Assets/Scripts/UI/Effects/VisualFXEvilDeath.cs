/*
 * Plays the library's evil-death particles 0.4 up, at z -50.
 */
using UnityEngine;

public class VisualFXEvilDeath : VisualFXPS
{
    protected override void InitGraphics()
    {
        this.Hits_InitGraphics(this.library.fxEvilDeath.gameObject, 0.4f, -50f);
    }
}
