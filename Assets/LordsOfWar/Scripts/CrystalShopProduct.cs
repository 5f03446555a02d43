/*
 * Displays one crystal pack and buys it. SetInfo fills the labels and remembers the product ID and
 * crystal amount, a click starts a store purchase, and the completion callback grants the
 * remembered amount only when the purchase succeeded.
 */
using UnityEngine;

public class CrystalShopProduct : MonoBehaviour {

	public UILabel amountLabel;
	public UILabel titleLabel;
	public UILabel discountLabel;
	public UILabel priceLabel;
	public UISprite artwork;
	public UILabel freeLabel;

	string productID = string.Empty;
	int amount = 0;

	void Start() {
	
	}

	public void SetInfo(string productID, string title, int amount, string discount, string price) {
		this.productID = productID;
		this.amount = amount;

		artwork.spriteName = productID;
		titleLabel.text = title;
		amountLabel.text = amount.ToString();
		// With no discount the free label is hidden as well, and nothing here shows it again.
		if (string.IsNullOrEmpty(discount)) {
			freeLabel.gameObject.SetActive(false);
			discountLabel.text = string.Empty;
		}
		else
			discountLabel.text = discount;
		priceLabel.text = price;
	}

	public void OnIconButtonClicked(IconButton btn) {
		StoreManager.instance.Purchase(productID, true, PurchaseComplete);
	}

	public void PurchaseComplete(string productID, bool success) {
		if (success) {
			PlayerState.instance.AddCoins(amount);
		}
	}
}
