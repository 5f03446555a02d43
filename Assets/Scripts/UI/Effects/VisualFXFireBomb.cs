/*
 * Plays the library's fire-bomb particles at the effect's own origin.
 */
using UnityEngine;

public class VisualFXFireBomb : VisualFXPS
{
    protected override void InitGraphics()
    {
        this.Hits_InitGraphics(this.library.fxFireBomb.gameObject, 0, 0);
    }
}
