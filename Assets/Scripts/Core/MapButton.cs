/*
 * Routes map button clicks by GameObject name: ArmoryButton opens the menu and SettingsButton
 * opens the settings; other names are ignored.
 */
using UnityEngine;

public class MapButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}

	void OnIconButtonClicked(IconButton btn) {
		if(btn.gameObject.name == "ArmoryButton") {
			MEOutOfGame.instance.OpenMenu();
		} else if (btn.gameObject.name == "SettingsButton") {
			MEOutOfGame.instance.OpenSettings();
		}
	}
}
