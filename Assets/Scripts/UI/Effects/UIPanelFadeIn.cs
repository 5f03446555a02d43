/*
 * Fades a UIPanel and its child panels from transparent to opaque each time the object is enabled.
 * OnEnable records the start time, zeroes the alpha and caches the child panels. Update sets the
 * alpha to elapsed seconds divided by 0.4 until it reaches 1, and OnDisable forces the children to
 * full alpha.
 */
using System;
using UnityEngine;

public class UIPanelFadeIn : MonoBehaviour
{
    private UIPanel myPanel;

    private float FadeInTime = 0.4f;

    private DateTime startTime = DateTime.MinValue;

    private UIPanel[] children;

    // LIFECYCLE
    void OnEnable()
    {
        myPanel = this.gameObject.GetComponent<UIPanel>();
        this.startTime = DateTime.Now;

        myPanel.alpha = 0;
        children = transform.GetComponentsInChildren<UIPanel>();

        // Calling Update right away applies the near-zero alpha to the children in the same frame.
        Update();
    }
    void OnDisable()
    {
        foreach (var panel in children) panel.alpha = 1;
    }
    void Update()
    {
        if (myPanel != null && myPanel.alpha < 1f)
        {
            // Example: 0.2 s after enabling, alpha is 0.5; once alpha reaches 1, the guard above
            // stops further changes.
            var alpha = (float)(DateTime.Now - startTime).TotalSeconds / FadeInTime;
            myPanel.alpha = alpha;
            foreach (var panel in children)
            {
                if (panel != null && panel.gameObject != null && this.gameObject != null)
                {
                    // GetComponentsInChildren also returns this object's own panel, which is
                    // skipped here because it was set above.
                    if (panel.gameObject != this.gameObject) panel.alpha = alpha;
                }
            }
        }
    }
}
