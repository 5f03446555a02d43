/*
 * Returns to the OutOfGame scene as soon as a touch starts on this object, without waiting for a
 * completed tap.
 */
using UnityEngine;

public class UIRestartLevel : MonoBehaviour {

	public UIRestartLevel() {
	}

    void OnEnable() {
        EasyTouch.On_TouchStart += OnTap;
    }

    void OnDisable() {
        EasyTouch.On_TouchStart -= OnTap;
    }

    void OnTap(Gesture gest) {
        if (gest.pickObject != gameObject)
            return;    

        Application.LoadLevel("OutOfGame");
    }
}
