/*
 * Listens for taps only while enabled. When the tapped object is this chest, it sends
 * OnGamblerChestClicked up the hierarchy so the manager can open it.
 */
using UnityEngine;

public class GamblerChest : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	void OnEnable() {
		EasyTouchExt.On_TapOrDoubleTap += OnSimpleTap;
	}
	
	void OnDisable() {
		EasyTouchExt.On_TapOrDoubleTap -= OnSimpleTap;
	}
	
	void OnSimpleTap(Gesture gest, bool isDouble) {
		if (gest.pickObject != gameObject) return;

		SendMessageUpwards("OnGamblerChestClicked", this);
	}
}							
