/*
 * Shows the active warlord's head sprite, named by the warlord ID plus "Head". A tap on this
 * portrait advances the active warlord through a fixed four-hero cycle.
 */
using UnityEngine;

public class HeroPortrait : MonoBehaviour {
	
	void OnEnable() {
		var sprite = gameObject.GetComponent<UISprite>();
		sprite.spriteName = PlayerState.instance.GetActiveWarlord().id+"Head";
	}
	
	void OnDisable() {
	}
	
	void OnTap(Gesture gest) {
		if (gest.pickObject != gameObject) return;
		
		var hero = PlayerState.instance.GetActiveWarlord();
		if (hero.id == "Beunor")
		{
			PlayerState.instance.SetActiveWarlord("Ilmari");
		}
		else if (hero.id == "Ilmari")
		{
			PlayerState.instance.SetActiveWarlord("Morrhos");
		}
		else if (hero.id == "Morrhos")
		{
			PlayerState.instance.SetActiveWarlord("Aleana");
		}
		else if (hero.id == "Aleana")
		{
			PlayerState.instance.SetActiveWarlord("Beunor");
		}

		// Toggling the hero panel off and on reruns the OnEnable handlers beneath it, so the
		// panel's views read the new warlord. An ID outside the cycle still refreshes but leaves
		// the warlord unchanged.
		MEOutOfGame.instance.heroPanel.gameObject.SetActive(false);
		MEOutOfGame.instance.heroPanel.gameObject.SetActive(true);
	}
}
