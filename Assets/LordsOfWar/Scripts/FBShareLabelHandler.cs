using UnityEngine;

public class FBShareLabelHandler : MonoBehaviour {
	float _enabled = float.MinValue;

	void OnEnable() {
		_enabled = Time.realtimeSinceStartup;

		var tw = gameObject.GetComponent<UITweener>();
		tw.Reset();
		tw.Play(true);
	}

	void Update() {
		// Disable after 3 seconds
		if (Time.realtimeSinceStartup - _enabled > 3.0f) {
			gameObject.SetActive(false);
		}
	}
}
