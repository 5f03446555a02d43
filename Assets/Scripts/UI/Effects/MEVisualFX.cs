/*
 * Base component for short-lived visual effects. CreateVisual makes a new GameObject carrying the
 * effect type and fills in the engine and library references. It then places the effect, calls the
 * InitGraphics hook that subclasses override, and can schedule destruction. With a unit, the
 * effect becomes the unit's child, shifted by the offset; without one, the offset is used as an
 * absolute world position. With trackFlipping set, Update repositions the effect every frame, so
 * the horizontal offset mirrors whenever the unit is flipped.
 */
using UnityEngine;
using System;

public class MEVisualFX : MonoBehaviour {

    protected LevelEngine levelEngine;
    protected MELibrary library;

    // OPTIONS //
    public bool trackFlipping;

    // STATE //
    private MEUnit unit;
    private Vector3 offset;
	
    // OTHER SIMPLE CREATION
    public static T CreateVisual<T>(MEUnit unit, Vector3 offset, float duration) where T : MEVisualFX
    {
        // CREATE
        T fx = InitGameObject<T>();

        // FILL VALUES
        fx.levelEngine = LevelEngine.instance;
        // library must be set before InitGraphics runs, because subclasses read their prefabs from
        // it.
        fx.library = fx.levelEngine.library;
        fx.unit = unit;
        fx.offset = offset;

        // POSITION
        fx.UpdatePosition();

        // INITIALIZE GRAPHICS
        fx.InitGraphics();

        // DESTROY EFFECT
        if (duration > 0) UnityEngine.Object.Destroy(fx.gameObject, duration);
        // A duration of zero or less schedules no Destroy, so the effect lives until something
        // else removes it.
        return fx;
    }
    private void UpdatePosition()
    {
        if (unit != null)
        {
            gameObject.transform.parent = unit.gameObject.transform;
            // The local position is reset to the unit's origin first, so the offset is added once
            // rather than piling up over repeated calls.
            gameObject.transform.localPosition = new Vector2(0, 0);

            float _offsetX = offset.x;
            if (trackFlipping && unit.gameObject.FlipX) _offsetX = -_offsetX;

            var wp = gameObject.transform.position;
            // Example: a unit at world x 4, offset (0.5, 1, 0), flipped with tracking on, gives x
            // 3.5 and y 1 higher. z is always lowered by 1, plus offset.z.
            Vector3 world = new Vector3(wp.x + _offsetX, wp.y + offset.y, wp.z - 1f + offset.z);
            gameObject.transform.position = world;
        }
        else
        {
            // With no unit, the offset itself is the world position.
            gameObject.transform.position = offset;
        }
    }

    // TICK //
    public void Update()
    {
        if (trackFlipping) UpdatePosition();
    }

    // OVERRIDABLE//
    private static T InitGameObject<T>() where T : MEVisualFX
    {
        GameObject go = new GameObject();
        return go.AddComponent<T>();
    }
    protected virtual void InitGraphics() { }
}
