/*
 * Flashes a named label: it finds the object, reuses or adds a TweenColor, and bounces the colour
 * once over 0.8 seconds. Nothing happens if no object has that name.
 */
using UnityEngine;

public class UIEffects {

    public static void LabelColorEffect(string name, Color initial, Color target) {
        GameObject labelObject = GameObject.Find(name);
        if (labelObject != null) {

            TweenColor tween = labelObject.GetComponent<TweenColor>();
            if (tween == null)
                tween = labelObject.AddComponent<TweenColor>();

            // from is target and to is initial, so the label jumps to target and settles on
            // initial.
            tween.from = target;
            tween.to = initial;
            tween.duration = 0.8f;
            tween.method = UITweener.Method.BounceOut;
            tween.style = UITweener.Style.Once;
            tween.Reset();
            tween.Play(true);
        }
    }
}
