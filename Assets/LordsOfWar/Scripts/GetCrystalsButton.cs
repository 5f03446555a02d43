/*
 * Starts hidden by deactivating itself in Awake. Once activated elsewhere, it sets its label and
 * opens the crystal shop when clicked.
 */
using UnityEngine;

public class GetCrystalsButton : MonoBehaviour
{
	void Awake() {
		this.gameObject.SetActive(false);
	}

	void Start() {
		GetComponent<IconButton>().SetLabelText("Get [ffffff]\u0084[-]");
	}
	
	void OnIconButtonClicked(IconButton btn) {
		MEOutOfGame.instance.ShowCrystalShop();
	}
}
