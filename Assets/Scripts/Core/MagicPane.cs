/*
 * Shows one magic's name, description, icon, price and owned count, and handles buying it.
 * FillData re-reads everything from MagicDef and the player state, so it is called again after
 * each purchase. A negative owned amount hides the buy button and shows the lock.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagicPane : MonoBehaviour {
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UISprite icon;
	public string magicName = string.Empty;
	public UILabel amountOwnedLabel;
	public IconButton upgradeButton;
	public GameObject lockSprite;
	
	// Use this for initialization
	void Start () {
	}
	
	public void SetMagic(string magicName) {
		this.magicName = magicName;
		FillData ();
	}
	
	public void FillData() {
		MagicDescription md = MagicDef.magics [magicName];
		icon.spriteName = magicName + "Icon";
		nameLabel.text = md.displayName;
		descriptionLabel.text = md.description;
		upgradeButton.SetLabelText ("Buy " + md.purchaseCost + "[ffffff]" + "\x84");
		
		int amount = MEOutOfGame.instance.playerState.GetMagicAmount (magicName);
		if(amount >= 0) {
			upgradeButton.gameObject.SetActive (true);
			lockSprite.SetActive(false);
			amountOwnedLabel.text = "You have:  [ffffff]" + amount + "[-]";
		} else {
			upgradeButton.gameObject.SetActive (false);
			lockSprite.SetActive(true);
			amountOwnedLabel.text = "Not yet available!";
		}
	}
	
	public void OnIconButtonClicked(IconButton ib) {
		MagicDescription magic = MagicDef.magics[magicName];
		PlayerState ps = MEOutOfGame.instance.playerState;
		int amount = ps.GetMagicAmount(magicName);
		// The cap is checked before the price, so a player who owns 5 gets the cap message even
		// without enough crystals. For example, owning 4 with enough crystals buys the fifth, and
		// every later click is refused.
		if(amount >= 5) {
			MEOutOfGame.instance.infoDialog.Show("You can not own more than 5 !");
		} else if(ps.data.goldCoins < magic.purchaseCost) {
			MEOutOfGame.instance.infoDialog.Show("Not enough crystals!", true);
		} else {
			SoundPlayer.instance.PlaySound("UI", "BuyMagic");
			ps.AddCoins (-magic.purchaseCost);
			ps.SetMagicAmount(magicName, amount + 1);

			string eventID = "BuyMagic";
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("magic", magicName);
			parameters.Add("newAmount", (amount + 1).ToString());
			// Records the purchase with the magic name and the new count.
			GameGlobal.RegisterEvent(eventID, parameters);

			FillData();
		}
	}
}
