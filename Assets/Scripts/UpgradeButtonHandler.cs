/*
 * Opens the out-of-game menu through MEOutOfGame for any IconButton click that reaches this
 * object.
 */
using UnityEngine;

public class UpgradeButtonHandler : MonoBehaviour {

	void OnIconButtonClicked(IconButton ib) {
        MEOutOfGame.instance.OpenMenu();
	}
}
