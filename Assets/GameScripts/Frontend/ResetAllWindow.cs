/*
 * Confirmation window. Show stores a callback and opens the window. Any IconButton click hides it
 * and reports true only for "ResetButton". The callback is then dropped, so it fires at most once
 * per Show.
 */
using UnityEngine;

public class ResetAllWindow : MonoBehaviour {
	
	public void Show(ResetDelegate resetDelegate){
		this.resetDelegate = resetDelegate;
		gameObject.SetActive(true);
	}
	
	public delegate void ResetDelegate(bool confirmed);
	private ResetDelegate resetDelegate;
	
	void OnIconButtonClicked(IconButton ib){
		gameObject.SetActive(false);
		
		if (resetDelegate != null){
			if (ib.gameObject.name == "ResetButton"){
				resetDelegate(true);
			}
			else{
				resetDelegate(false);
			}
		}
		resetDelegate = null;
	}
}
