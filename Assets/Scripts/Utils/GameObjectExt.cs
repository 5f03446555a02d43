/*
 * Transform helpers. One reparents an object with unit local scale and zero local position. The
 * other centres an object between two points, scales its x by their distance and rotates it about
 * z so its x axis points from p1 to p2.
 */
using UnityEngine;

public static class GameObjectExt
{
    public static void AttachAndNormalize(this GameObject obj, GameObject parent)
    {
        // Local rotation is left unchanged.
        obj.transform.parent = parent.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
    }
    
    public static void ScaleBetweenTwoPoints(this GameObject obj, Vector3 p1, Vector3 p2)
    {
        // calculate center point
        obj.transform.position = (p1 + p2)/2;
        
        // calculate distance and set scale
        Vector3 delta = (p2 - p1);
        // The x scale equals the distance between the points; y and z scales are 1.
        float mag = delta.magnitude;
        obj.transform.localScale = new Vector3(mag, 1, 1);
        
        // calculate angle and set rotation
        float angle = Vector3.Angle(delta, Vector3.right);
        
        // find if this angle is negative
        Vector3 cross = Vector3.Cross(delta, Vector3.right);
        float dot = Vector3.Dot(cross, Vector3.forward);
        // Vector3.Angle is unsigned, so the z sign of the cross product supplies the direction.
        // Example: delta (0,1,0) gives cross (0,0,-1) and dot -1, so the angle stays +90; delta
        // (0,-1,0) gives dot +1 and an angle of -90.
        if (dot > 0) angle = -angle;
        
        obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        
    }
}
