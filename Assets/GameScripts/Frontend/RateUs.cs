/*
 * Rate prompt that hides itself when either of its buttons is pressed; the button named
 * "RateButton" also opens the Android store page.
 */
using UnityEngine;

public class RateUs : MonoBehaviour {

	void OnIconButtonClicked(IconButton btn){
		if (btn.gameObject.name == "NoThanksButton"){
			Close();
		}
		if (btn.gameObject.name == "RateButton"){
			Close();
			Application.OpenURL(MEOutOfGame._StorePath_Android);
		}
	}
	
	void OnCloseButtonClicked(){
		Close();
	}
	
	void Close(){
		gameObject.SetActive(false);
	}
}
