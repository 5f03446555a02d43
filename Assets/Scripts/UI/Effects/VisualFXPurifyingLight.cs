/*
 * Instantiates the library's purifying-light prefab as a child of the effect, shifted 1000 units
 * lower in local z.
 */
using System;
using UnityEngine;

public class VisualFXPurifyingLight : MEVisualFX
{
    protected override void InitGraphics()
    {
        GameObject nova = (UnityEngine.Object.Instantiate(library.fxPurifyingLight) as GameObject);
        nova.transform.parent = this.transform;
        nova.transform.localPosition = new Vector3(0, 0, -1000f);
    }
}
