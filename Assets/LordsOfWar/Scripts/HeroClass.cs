/*
 * Shows the active warlord's class name whenever the label is enabled.
 */
using UnityEngine;

public class HeroClass : MonoBehaviour {
	
	void OnEnable() {
		var label = gameObject.GetComponent<UILabel>();
		label.text = PlayerState.instance.GetActiveWarlord().className;
	}
}
