/*
 * Shows the active warlord's name whenever the label is enabled.
 */
using UnityEngine;

public class HeroName : MonoBehaviour {

	void OnEnable() {
		var label = gameObject.GetComponent<UILabel>();
		label.text = PlayerState.instance.GetActiveWarlord().name;
	}
}
