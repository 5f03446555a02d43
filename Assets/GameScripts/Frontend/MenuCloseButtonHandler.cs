/*
 * Forwards a click on this object to MEOutOfGame.instance.CloseMenu.
 */
using UnityEngine;

public class MenuCloseButtonHandler : MonoBehaviour {
	
	void OnClick(){
		MEOutOfGame.instance.CloseMenu();	
	}
}
