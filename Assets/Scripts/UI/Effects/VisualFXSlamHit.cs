using UnityEngine;

public class VisualFXSlamHit : VisualFXPS
{
    protected override void InitGraphics()
    {
        // Requires library.fxSlamHit to be assigned; a null reference throws here.
        this.Hits_InitGraphics(this.library.fxSlamHit.gameObject, 0, 0);
    }
}
