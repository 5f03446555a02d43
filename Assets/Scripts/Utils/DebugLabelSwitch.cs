/*
 * Toggles the debug label's GameObject when this object is held for more than two seconds before
 * release. The EasyTouch handlers are subscribed only while this component is enabled.
 */
using UnityEngine;

public class DebugLabelSwitch : MonoBehaviour
{
    public DebugLabelNumber debugLabel;
    
    float touchStart = float.MinValue;
    
    void OnEnable()
    {
        EasyTouch.On_TouchUp += Clicked;
        EasyTouch.On_TouchStart += ClickStart;
    }
    
    void OnDisable()
    {
        EasyTouch.On_TouchUp -= Clicked;
        EasyTouch.On_TouchStart -= ClickStart;
    }
    
    void ClickStart(Gesture gest)
    {
        // Touches that start on other objects are ignored.
        if (gest.pickObject != gameObject) return; 
        touchStart = Time.realtimeSinceStartup;        
    }
    
    void Clicked(Gesture gest)
    {
        if (gest.pickObject != gameObject) return;
        // Releasing after 2.0 s or less does nothing.
        if (Time.realtimeSinceStartup - touchStart > 2.0f && debugLabel != null)
        {
            debugLabel.gameObject.SetActive(!debugLabel.gameObject.activeSelf);
        }
    }
    
}
