/*
 * Shows or removes a pointer object on this element according to the saved highlight state for its
 * id. UpdateState can be called repeatedly: it creates the pointer only when it is missing and
 * destroys it only when it is present.
 */
using UnityEngine;

public class Highlight : MonoBehaviour {
	public string id;
	public Vector3 offset = new Vector3(0, 0, -40);
	public Vector3 scale = new Vector3(1, 1, 1);
	GameObject pointer;

	void Start() {
		UpdateState();
	}

	public void UpdateState() {
		var state = HighlightManager.GetState(id);

		if (!state) {
			if (pointer != null) {
				Destroy(pointer);
				pointer = null;
			}
		}
		else if (pointer == null) {
			pointer = HighlightManager.CreateHighlightInstance();
			pointer.AttachAndNormalize(gameObject);
			pointer.transform.localPosition = offset;
			pointer.transform.localScale = scale;
		}
	}
}
