/*
 * Settings window that shows the version text and acts on IconButton clicks by object name:
 * restore purchases, open the credits scene, or reset all, which asks ResetAllWindow first. A
 * confirmed reset clears and saves player data, calls LoadCheat and reloads the OutOfGame scene.
 */
using UnityEngine;

public class SettingsMenu : MonoBehaviour 
{
	public UILabel versionLabel;
	
	// Use this for initialization
	void Start () {	
		versionLabel.text = MEOutOfGame._WCOT_Version;
	}
	
	void OnIconButtonClicked(IconButton btn){
		if (btn.gameObject.name == "RestorePurchasesButton"){
			StoreManager.instance.RestorePurchases();
		}
		
		if (btn.gameObject.name == "ResetAllButton"){
			MEOutOfGame.instance.resetAllWindow.Show(ResetAllCallback);
		}
		
		if (btn.gameObject.name == "CreditsButton"){
			Application.LoadLevel("CreditsScene");
		}
	}
	
	void OnCloseButtonClicked()
	{
		gameObject.SetActive(false);
	}
	
	void ResetAllCallback(bool answer){
		if (answer == true){
			PlayerState.instance.ClearAndSaveData();
			MEOutOfGame.instance.LoadCheat();
			
			Application.LoadLevel("OutOfGame");
		}
	}

}
