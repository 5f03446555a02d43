/*
 * A self-removing copy of a unit's sprite. Init clones the unit's current sprite frame, places it
 * under the same parent, and records the start time. Update then fades its alpha linearly from the
 * start value to zero over the duration and destroys the GameObject.
 */
using UnityEngine;

public class MotionBlurSingle : MonoBehaviour 
{
    private tk2dSprite mySprite;
    private float startTime;
    private float startAlpha;
    private float duration;
    
    private void Start() {}
    
    private void Update()
    {
        // mySprite stays null until Init runs, so an uninitialised object does nothing. It is also
        // cleared before Destroy so no later frame touches it.
        if(mySprite != null)
        {
            float t = Time.time - startTime;
            
            if(t > duration)
            {
                mySprite = null;
                Destroy(gameObject);
            }
            else
            {
                // Only alpha changes. For example, startAlpha 0.8, duration 1.4 and t 0.7 give
                // alpha 0.4.
                mySprite.color = new Color(mySprite.color.r, mySprite.color.g, mySprite.color.b, Mathf.Lerp(startAlpha, 0, t / duration));
            }
        }
    }
    
    public void Init(MEUnit unit, Vector3 position, float startAlpha, float duration)
    {
        startTime = Time.time;
        this.duration = duration;
        this.startAlpha = startAlpha;
        mySprite = tk2dSprite.AddComponent(gameObject, unit.gameObject.Collection, unit.gameObject.spriteId);
        // Using the unit's parent means the position argument is applied in the same local space
        // as the unit's own transform.
        gameObject.transform.parent = unit.gameObject.transform.parent;
        gameObject.transform.localPosition = position;
        mySprite.color = new Color(mySprite.color.r, mySprite.color.g, mySprite.color.b, startAlpha);
    }
}
