/*
 * Spawns a trail of fading sprite copies of a unit along a straight map-space path, placing one
 * MotionBlurSingle for every 0.8 map units travelled.
 */
using UnityEngine;

public class MotionBlur 
{
    public static void Init(MEUnit unit, Vector2 startMapPos, Vector2 endMapPos)
    {
		LevelEngine le = unit.unitManager.levelEngine;
		
        float dist = (endMapPos-startMapPos).magnitude;
        // The count is truncated, so a 4-unit move gives 5 ghosts and a move shorter than 0.8
        // gives none.
        int segments = (int)(dist / 0.8f);
        float z = unit.gameObject.transform.localPosition.z;
        Vector3 startReal = le.map.MapToReal(startMapPos, z);
        Vector3 endReal = le.map.MapToReal(endMapPos, z + segments);

		for(int i=0; i<segments; i++)
		{
			GameObject go = new GameObject();
			MotionBlurSingle blur = go.AddComponent<MotionBlurSingle>();
			float f = ((float)i) / segments;
			// f stays below 1, so later ghosts start more opaque and last longer, approaching
			// alpha 0.8 and 1.4 seconds.
			blur.Init(unit, Vector3.Lerp(startReal, endReal, f), Mathf.Lerp(0.5f, 0.8f, f), Mathf.Lerp(0.75f, 1.4f, f));
		}
    }
}
