/*
 * Modal message: Show fills the label, activates the object and sets timeScale to 0, and Hide
 * reverses both.
 */
using UnityEngine;

public class PauseMessage : MonoBehaviour {

    public UILabel textLabel;
	
	public void Show(string text) {
		textLabel.text = text;
		gameObject.SetActive(true);
		Time.timeScale = 0;
	}
	
	public void OnCloseButtonClicked() {
        Hide();
	}

    public void Hide() {
        gameObject.SetActive(false);
        Time.timeScale = 1;
    }
}
