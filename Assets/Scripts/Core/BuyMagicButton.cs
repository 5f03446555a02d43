/*
 * Forwards its click upward as BuyButtonClicked; a missing receiver is ignored.
 */
using UnityEngine;

public class BuyMagicButton : MonoBehaviour {
	
	void OnClick() {
		gameObject.SendMessageUpwards ("BuyButtonClicked", SendMessageOptions.DontRequireReceiver);
	}
}
