/*
 * Animates an integer shown on a UILabel on the same object by stepping toward a target. Setting
 * value only records the target. Update, at most once per 0.05 s of real time, moves currentValue
 * part of the way and rewrites the label. SkipCount jumps straight to the target. needFirstUpdate
 * forces one write even when the numbers already match, so the label is filled on the first tick.
 */
using System;
using UnityEngine;

public class UILabelCounter : MonoBehaviour
{
    private UILabel myLabel;

    // OPTIONS //
    private float _interval = 0.05f;
    private float _step = 1f;
    public bool useThousandSeparator = false;

    // STATE //
    private int targetValue;
    private int currentValue;

    // SERVICE //
    private bool needFirstUpdate = true;
    /// <summary>
    /// MinValue makes the first Update pass the interval check.
    /// </summary>
    private float lastUpdate = float.MinValue;

    // PROPERTIES //
    public int value
    {
        get { return this.targetValue; }
        set { this.SetValue(value); }
    }

    // LIFECYCLE //
    void OnValidate()
    {
        // ABSOLUTE ERROR
        if (this.gameObject.GetComponent<UILabel>() == null)
        {
            // Throwing in OnValidate reports in the editor that this component needs a UILabel on
            // the same object.
            throw new Exception("Must be attached to Game Object with UILabel on it!");
        }
    }
    void Start()
    {
        myLabel = this.gameObject.GetComponent<UILabel>();
    }
    void Update()
    {
        // realtimeSinceStartup ignores Time.timeScale, so counting continues while the game is
        // paused.
        if (Time.realtimeSinceStartup - lastUpdate > _interval)
        {
            lastUpdate = Time.realtimeSinceStartup;

            if (currentValue != targetValue || needFirstUpdate)
            {
                UpdateValue();
                needFirstUpdate = false;
            }
        }
    }

    // UTILS //
    private void SetValue(int value)
    {
        targetValue = value;
        needFirstUpdate = true;
    }
    public void SkipCount()
    {
        currentValue = targetValue;
        needFirstUpdate = true;
    }
    private void UpdateValue()
    {
        float diff = (targetValue - currentValue);

        // A gap of one or less snaps to the target, which ends the counting.
        if (Mathf.Abs(diff) <= _step)
        {
            currentValue = targetValue;
        }
        else
        {
            // Each tick covers 35% of the remaining gap, but never less than one step. Example:
            // counting from 0 to 100 goes to 35, then to 57 (65 × 0.35 = 22.75, truncated to 22).
            diff = (70f / 200f) * diff;

            if (diff < 0 && diff > -_step) diff = -_step;
            if (diff > 0 && diff < _step) diff = _step;

            currentValue = currentValue + (int)diff;
        }

        if (useThousandSeparator)
        {
            // "#,##0" groups digits using the current culture, so 12345 shows as 12,345.
            myLabel.text = currentValue.ToString("#,##0");
        }
        else
        {
            myLabel.text = currentValue.ToString();
        }
    }
}
