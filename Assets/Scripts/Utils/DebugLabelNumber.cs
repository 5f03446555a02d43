/*
 * Shows the frame rate on a UILabel. When onlyFPS is off, it also shows the count, maximum and
 * average of values reported by any code through RegisterValue.
 */
using UnityEngine;
using System;

public class DebugLabelNumber : MonoBehaviour
{
    public static bool onlyFPS = true;
    
    /// <summary>
    /// These are static, so values from all callers accumulate together and are never reset.
    /// </summary>
    static float maxValue;
    static float count;
    static float sum;
    float frameCount;
    float currentFPS;
    
    UILabel myLabel;
    
    void Start()
    {
        myLabel = gameObject.GetComponent<UILabel>();
    }
    
    public static void RegisterValue(float val)
    {
        if (maxValue < val) maxValue = val;
        sum += val;
        count ++;
    }

    void Update ()
    {
        UpdateFPS();
        float avg = 0;
        if (count > 0) avg = sum/count;
        
        string outputStr = String.Format("{0:0.0} FPS", currentFPS);
        if (!onlyFPS) outputStr += String.Format(" | #:{0}, max:{1:0.000}, avg:{2:0.000}", count, maxValue, avg);

        myLabel.text = outputStr;
    }
    
    float _fpsInterval = 1;
    /// <summary>
    /// Starting at MinValue makes the first Update close a window immediately and begin timing from
    /// that frame.
    /// </summary>
    float lastFPSStart = float.MinValue;
    
    void UpdateFPS()
    {
        float timeSinceLastCalculation = Time.realtimeSinceStartup-lastFPSStart;
        frameCount ++;
        // FPS is frames divided by real time over windows of at least _fpsInterval seconds; for
        // example, 58 frames in 1.02 s gives about 56.9.
        if (timeSinceLastCalculation >= _fpsInterval)
        {
            currentFPS = frameCount/timeSinceLastCalculation;
            frameCount = 0;
            lastFPSStart = Time.realtimeSinceStartup;
        }
    }
}
