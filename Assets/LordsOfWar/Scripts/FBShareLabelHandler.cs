/*
 * Replays the attached tween from its start whenever the object is enabled, then deactivates the
 * object once more than three seconds of unscaled real time have passed.
 */
using UnityEngine;

public class FBShareLabelHandler : MonoBehaviour {
	float _enabledTime = float.MinValue;

	void OnEnable() {
		_enabledTime = Time.realtimeSinceStartup;

		var tw = gameObject.GetComponent<UITweener>();
		tw.Reset();
		tw.Play(true);
	}

	void Update() {
		// Disable after 3 seconds
		if (Time.realtimeSinceStartup - _enabledTime > 3.0f) {
			gameObject.SetActive(false);
		}
	}
}
