/*
 * Shows a message dialog with an optional close button. Each Show replaces the close callback, so
 * a callback from an earlier message never fires for a later one. Close hides the dialog before
 * invoking the callback.
 */
using UnityEngine;

public class InfoDialog : MonoBehaviour {

	public UILabel infoLabel;
	public GameObject closeButton;

	public System.Action onClose = null;
 
	public void Show(string msg) {
		Show(msg, true, null);
	}

	public void Show(string msg, bool closeEnabled) {
		Show(msg, closeEnabled, null);
	}

	public void Show(string msg, bool closeEnabled, System.Action onClose) {
		infoLabel.text = msg;
		gameObject.SetActive(true);
		closeButton.SetActive(closeEnabled);
		this.onClose = onClose;
	}

	public void Close() {
		gameObject.SetActive(false);
		if (onClose != null) onClose();
	}

	void OnCloseButtonClicked() {
		Close();
	}
}
