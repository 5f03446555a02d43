/*
 * Short-lived target marker shown on a unit. AddToUnit removes any earlier marker on that unit,
 * parents this one above it and sizes it from the model scale. Update keeps it opaque for half a
 * second, fades it over the next half and destroys it after one second.
 */
using UnityEngine;

public class TargetUnit : MonoBehaviour {

    private float startTime;
    private tk2dSprite sprite;

	void Start () {
        // ClearTargetFromUnit finds earlier markers by this name.
        gameObject.name = "targetMarker";
        startTime = Time.time;
        sprite = gameObject.GetComponent<tk2dSprite>();
	}
	
	void Update () {

        if (Time.time - startTime > 1f)
            Destroy(gameObject);
        else if (Time.time - startTime > 0.5f) {
            // Alpha falls linearly from 1 at 0.5 s to 0 at 1 s; at 0.75 s it is 1 - 0.25 * 2 =
            // 0.5.
            float alpha = 1 - (Time.time - startTime - 0.5f) * 2;
            sprite.color = new Color(1f, 1f, 1f, alpha);
        }
	}

    public void AddToUnit(MEUnit unit) {

        // Remove a previous one if it exists
        ClearTargetFromUnit(unit);

        gameObject.AttachAndNormalize(unit.gameObject.gameObject);
        gameObject.transform.localPosition = new Vector3(0, 1, -1);

        // Do some clever scaling relative what the model is
        Vector3 scale = 2 * Vector3.one / unit.stats.modelScale;
        // Scale is inversely proportional to modelScale; with 0.5 the marker gets scale 4 and the
        // tween shrinks it from 7.2 to 4.
        gameObject.transform.localScale = scale;

        // Set up the appearance tween
        TweenScale tween = gameObject.GetComponent<TweenScale>();
        tween.from = scale * 1.8f;
        tween.to = scale;
    }

    public void ClearTargetFromUnit(MEUnit unit) {

        Transform oldTarget = unit.gameObject.gameObject.transform.FindChild("targetMarker");
        // DestroyImmediate removes the old marker at once instead of at the end of the frame.
        if (oldTarget != null)
            DestroyImmediate(oldTarget.gameObject);
    }
}
