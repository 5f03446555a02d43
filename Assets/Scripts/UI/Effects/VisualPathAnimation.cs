/*
 * Fades a line renderer over a set duration, then destroys its GameObject. Run stores the colours
 * and start time and starts the animation. Update keeps the start colour for the first half,
 * blends linearly to the end colour over the second half, and calls DestroyImmediate once the
 * duration has passed.
 */
using UnityEngine;

public class VisualPathAnimation : MonoBehaviour {
    private LineRenderer lineRenderer;

    // ANIMATION //
    private float animationStart;
    private float duration;
    private bool running = false;
    private Color startColor;
    private Color endColor;

    public void Run(Color start, Color end, float duration)
    {
        this.duration = duration;
        animationStart = Time.time;
        startColor = start;
        endColor = end;
        running = true;
    }
	// Use this for initialization
	void Start () {
        // Start runs before the first Update, so lineRenderer is set even when Run is called right
        // after instantiation.
        lineRenderer = this.gameObject.GetComponent<LineRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
        if (running)
        {
            float currentStep = Time.time - animationStart;
            if (currentStep > duration)
            {
                GameObject.DestroyImmediate(this.gameObject);
                return;
            }

            float progress = currentStep / duration;
            Color color = startColor;
            // Example: with a duration of 1, at 0.75 s progress is 0.75 and the blend factor is
            // 0.5.
            if (progress > 0.5f) color = Color.Lerp(startColor, endColor, (progress - 0.5f) * 2);
            lineRenderer.SetColors(color, color);
        }
	}
}
