/*
 * Fills a panel with a warlord ability's name, description and icon, using the ability id as the
 * sprite name.
 */
using UnityEngine;

public class WarlordAbilityInfo : MonoBehaviour {

	public UILabel displayName;
	public UILabel description;
	public UISprite icon;

	void Start() {
	}
	
	public void ShowAbility(WarlordAbilityDefinition ad) {
		displayName.text = ad.name;
		description.text = ad.desc;
		icon.spriteName = ad.id;
	}
}
