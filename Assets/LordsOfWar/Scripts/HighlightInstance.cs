/*
 * Hides the pointer sprite and particle while the object's position lies outside the clipping of
 * the nearest scroll view above it, and shows them when it is inside. The ancestor search runs
 * once, on the first Update, starting at this object itself. Without such an ancestor the sprite
 * and particle are never toggled.
 */
using UnityEngine;

public class HighlightInstance : MonoBehaviour {

	public UISprite pointer;
	public GameObject particle;
	UIPanel myDraggableParent;
	bool checkedForDraggableParent = false;

	void Start() {
	}

	void CheckForDraggableParent() {
		for (var trans = transform; trans != null; trans = trans.parent) {
			var uidp = trans.gameObject.GetComponent<UIDraggablePanel>();
			if (uidp != null) {
				myDraggableParent = uidp.panel;
				break;
			}
		}
	}

	void Update() {
		// Check for draggable parents (scroll views)
		if (!checkedForDraggableParent) {
			CheckForDraggableParent();
			checkedForDraggableParent = true;
		}

		if (myDraggableParent != null) {
			if (myDraggableParent.IsVisible(gameObject.transform.position)) {
				// Visible, put active
				pointer.gameObject.SetActive(true);
				particle.SetActive(true);
			}
			else {
				// Not visible, put inactive
				pointer.gameObject.SetActive(false);
				particle.SetActive(false);
			}
		}
	}
}
