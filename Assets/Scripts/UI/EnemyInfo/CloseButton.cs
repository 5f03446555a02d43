/*
 * A tap on this object plays the close sound and sends OnCloseButtonClicked to its parent, which
 * need not handle it. Start enlarges an attached sphere collider to radius 0.7.
 */
using UnityEngine;

public class CloseButton : MonoBehaviour {

	void Start () {
		SphereCollider c = gameObject.GetComponent<SphereCollider>();
		if(c != null) {
			c.radius = 0.7f;
		}
	}
	
	void OnEnable () {
		EasyTouchExt.On_TapOrDoubleTap += OnSimpleTap;
	}
	
	void OnDisable () {
		EasyTouchExt.On_TapOrDoubleTap -= OnSimpleTap;
	}
	void OnSimpleTap (Gesture gest, bool isDouble) {
		if (gest.pickObject != gameObject) {
			return;
		}
		
		SoundPlayer sound = SoundPlayer.instance;
		
		sound.PlaySound("UI", "WindowClose");
		

		
		// Send message closebutton clicked
		transform.parent.gameObject.SendMessage("OnCloseButtonClicked", this.gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
