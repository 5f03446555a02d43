/*
 * Caps a vector's length and keeps its direction; (3,4) capped at 2 gives (1.2,1.6).
 */
using UnityEngine;

public static class MEVector
{
	public static Vector2 Truncate(this Vector2 vector, float maxMagnitude)
	{
		if (vector.magnitude > maxMagnitude)
		{
			return vector.normalized * maxMagnitude;
		}
		return vector;
	}
}
