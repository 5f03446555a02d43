using UnityEngine;

public class VisualFXSmokeBlast : VisualFXPS
{
    protected override void InitGraphics()
    {
        // Requires library.fxSmokeBlast to be set, or this line throws.
        this.Hits_InitGraphics(this.library.fxSmokeBlast.gameObject, 0, 0);
    }
}
