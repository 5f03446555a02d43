/*
 * Drives the Facebook panel as two states, chosen at start from FB.IsLoggedIn. Each state's Update
 * returns the other state once the sign-in status changes. The one-time crystal award is tracked
 * by a player bool tag, so it survives across sessions and across both states.
 */
using UnityEngine;

public class FacebookStateManager : StateManager {
	public UISprite FBLogIn;
	public GameObject FBLogOut;
	public GameObject FBCrystalAward;
	public GameObject FBSharedLabel;

	public static string _crystalAwardTag = "tag_fbCrystalsAwarded";
	public static float _crystalAward = 300;

	public override void InitState() {
		// The cast to State gives both branches of the conditional one common type.
		state = FB.IsLoggedIn ? (State)new FBSignedInState() : new FBSignedOutState();
	}

	public void ShowButtons(bool signedIn) {
		FBLogIn.gameObject.SetActive(!signedIn);
		FBLogOut.SetActive(signedIn);
		// The award offer hides once the tag is set, whichever state shows the buttons.
		FBCrystalAward.SetActive(!PlayerState.instance.GetBoolTag(_crystalAwardTag));
	}
}

// the login sprite and the free-crystal offer; a tap signs in
public class FBSignedOutState : State {
	/// <summary>
	/// Set by the FB.Login callback; Update acts on it the next time it runs.
	/// </summary>
	bool signedIn = false;

	public override void OnEnter() {
		((FacebookStateManager)stateManager).ShowButtons(false);
	}

	public override State Update() {
		if(signedIn || FB.IsLoggedIn) return new FBSignedInState();
		return null;
	}

	public override void OnEvent(string eventName) {
		// The callback stores whether login succeeded; a failed login leaves this state in place.
		if(eventName == "OnClick") FB.Login(ok => signedIn = ok);
	}
}

// the logout button and, until taken, the free-crystal award
public class FBSignedInState : State {
	bool signedOut = false;

	public override void OnEnter() {
		((FacebookStateManager)stateManager).ShowButtons(true);
	}

	public override State Update() {
		if(signedOut || !FB.IsLoggedIn) return new FBSignedOutState();
		return null;
	}

	public override void OnEvent(string eventName) {
		var fsm = (FacebookStateManager)stateManager;
		// A click grants 300 coins only while the tag is unset; setting the tag right after makes
		// repeat clicks do nothing.
		if(eventName == "OnClick" && !PlayerState.instance.GetBoolTag(FacebookStateManager._crystalAwardTag)) {
			PlayerState.instance.AddCoins(FacebookStateManager._crystalAward);
			PlayerState.instance.SetBoolTag(FacebookStateManager._crystalAwardTag, true);
			fsm.FBCrystalAward.SetActive(false);
			fsm.FBSharedLabel.SetActive(true);
		} else if(eventName == "OnLogout") {
			// The flag makes the next Update switch to the signed-out state.
			FB.Logout();
			signedOut = true;
		}
	}
}
