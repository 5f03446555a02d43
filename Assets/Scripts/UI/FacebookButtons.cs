/*
 * Drives the panel's login buttons through a FacebookStateManager built fresh in OnEnable from the
 * inspector objects, and OnDisable clears its state. Icon clicks are mapped by object name to
 * events for the current state.
 */
using UnityEngine;
using System.Collections;

public class FacebookButtons : MonoBehaviour {
	public GameObject logIn;
	public GameObject logOut;
	public GameObject FBSharedLabel;
	public UILabel FBFreeCrystals;
	private FacebookStateManager fsm;
	private float lastUpdate = float.MinValue;
	
	void OnEnable() {
		FBFreeCrystals.text = "+300 [ffffff]" + "\u0084";

		fsm = new FacebookStateManager();
		fsm.FBLogIn = logIn.GetComponent<UISprite>();
		fsm.FBLogOut = logOut;
		fsm.FBCrystalAward = FBFreeCrystals.gameObject;
		fsm.FBSharedLabel = FBSharedLabel;
		fsm.InitState();
	}
	
	void OnDisable() {
		fsm.state = null;
	}
	
	void Update () {
		// Uses real time, so the manager is ticked about once per second even while timeScale is
		// 0.
		if(Time.realtimeSinceStartup - lastUpdate > 1) {
			lastUpdate = Time.realtimeSinceStartup;
			fsm.Update();
		}
	}

	// events received
	void OnIconButtonClicked(IconButton ib) {
		if(ib.gameObject.name == "FBLogIn" || ib.gameObject.name == "FBFreeCrystals") {
			fsm.SendEventToCurrentState("OnClick");
		} else if(ib.gameObject.name == "FBLogOut") {
			fsm.SendEventToCurrentState("OnLogout");
		}
	}
	
	IEnumerator HideFBSharedLabel() {
		yield return new WaitForSeconds(3);
		FBSharedLabel.SetActive(false);		
	}
}
