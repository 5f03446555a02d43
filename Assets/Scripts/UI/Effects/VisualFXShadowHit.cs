using UnityEngine;

public class VisualFXShadowHit : VisualFXPS
{
    protected override void InitGraphics()
    {
        // Requires library.fxShadowHit to be set, or this line throws.
        this.Hits_InitGraphics(this.library.fxShadowHit.gameObject, 0.7f, -50f);
    }
}
