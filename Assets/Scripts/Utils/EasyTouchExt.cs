/*
 * Turns EasyTouch taps into two derived events. On_TapOrDoubleTap fires on each simple or double
 * tap with the result of IsSmartDoubleTap. On_SimpleTapDelayed fires from Update 0.3 s after a
 * simple tap, unless a double tap arrives first and cancels it. The static instance set in Start
 * lets ResetSmartDoubleTap clear the tap counter from other code.
 */
using UnityEngine;

public class EasyTouchExt : MonoBehaviour
{
    public delegate void SimpleTapDelayedHandler(Gesture gesture);
    public static event SimpleTapDelayedHandler On_SimpleTapDelayed;

    public delegate void TapOrDoubleTapHandler(Gesture gesture, bool isDouble);
    public static event TapOrDoubleTapHandler On_TapOrDoubleTap;
    
    float simpleTapTime = 0f;
    /// <summary>
    /// The gesture that the delayed event passes on.
    /// </summary>
    Gesture lastGesture;
    
    public static EasyTouchExt instance;
    
    static float _delayTime = .3f;
    
    void Start()
    {
        instance = this;
    }
    
    void OnEnable()
    {
        EasyTouch.On_SimpleTap += On_SimpleTap;
        EasyTouch.On_DoubleTap += On_DoubleTap;
    }
    
    void OnDisable()
    {
        EasyTouch.On_SimpleTap -= On_SimpleTap;
        EasyTouch.On_DoubleTap -= On_DoubleTap;
    }
    
    //-------------------------------------------------------
    void On_SimpleTap(Gesture gest)
    {
        simpleTapTime = Time.realtimeSinceStartup;
        lastGesture = gest;
        
        bool isDoubleTap = IsSmartDoubleTap(gest);
    	if (On_TapOrDoubleTap != null) On_TapOrDoubleTap(gest, isDoubleTap);
    }
    
    void On_DoubleTap(Gesture gest)
    {
        // Cancels any pending delayed simple tap.
        simpleTapTime = 0f;
        
        bool isDoubleTap = IsSmartDoubleTap(gest);
    	if (On_TapOrDoubleTap != null) On_TapOrDoubleTap(gest, isDoubleTap);
    }
    
    //------------------------------------------------------------------------
    
    static float _doubleTapMaxInterval = 0.3f;
    
    float lastSmartTapTime = float.MinValue;
    int smartTapCount = 0;
    Vector2 lastTapPos = Vector2.zero;
    
    /// <summary>
    /// A window opens at the first tap that comes more than 0.3 s after the window start and is not
    /// extended by later taps. A tap more than 50 units from the previous one restarts the count at
    /// 1. Example: taps at 0.0 s and 0.2 s a few units apart count 1, then 2, returning true and
    /// resetting the counter. A tap at 0.4 s would instead open a new window.
    /// </summary>
    bool IsSmartDoubleTap(Gesture gest)
    {
        if (Time.realtimeSinceStartup - lastSmartTapTime > _doubleTapMaxInterval)
        {
            lastSmartTapTime = Time.realtimeSinceStartup;
            smartTapCount = 0;
        }
        
        float diff = (gest.position - lastTapPos).magnitude;
        lastTapPos = gest.position;
        if (diff > 50)
        {
            smartTapCount = 1;
            return false;
        }
        
        smartTapCount++;
        if (smartTapCount == 2)
        {
            ResetSmartDoubleTap();
            return true;
        } else return false;
    }
    
    public static void ResetSmartDoubleTap()
    {
        // Uses the instance registered in Start.
        instance.smartTapCount = 0;
        instance.lastSmartTapTime = float.MinValue; 
    }

    
    //------------
    void Update()
    {
        // A simpleTapTime of 0 means no delayed tap is pending.
        if (simpleTapTime > 0 && Time.realtimeSinceStartup - simpleTapTime > _delayTime)
        {
            if (On_SimpleTapDelayed != null) On_SimpleTapDelayed(lastGesture);
            simpleTapTime = 0f;
        }
    }
}
