/*
 * Plays the library's hero level-up particles 0.5 up, at z -50.
 */
using UnityEngine;

public class VisualFXHeroLevelUp : VisualFXPS
{
    protected override void InitGraphics()
    {
        this.Hits_InitGraphics(this.library.fxHeroLevelUp.gameObject, 0.5f, -50f);
    }
}
