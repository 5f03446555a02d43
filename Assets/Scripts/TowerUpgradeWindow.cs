/*
 * Popup that describes the next home tower tier and sells it for gold coins. TowerPane
 * instantiates it and calls SetUnit, which stores the stats and product ID that a later buy click
 * reads. A successful buy deducts the cost, marks the product owned, refreshes the unit panel and
 * destroys the window; the back button only destroys it.
 */
using UnityEngine;

public class TowerUpgradeWindow : MonoBehaviour {
	
	public UnitUIModel unitModel;
	public UILabel unitName;
	public UILabel upgradeDescription;
	public UILabel attributeList;
	public IconButton buyButton;

	MEUnitStats myStats;
	string productID = string.Empty;

	void Start() {
	}
	
	public void SetUnit(string unitType, string productID) {
		this.productID = productID;
		MEUnitStats stats = MEOutOfGame.instance.unitDefinitions.GetStatsAtLevel(unitType, 1);
		myStats = stats;
		unitModel.SetModel(stats.modelName);
		unitName.text = stats.displayName;
		upgradeDescription.text = stats.upgradeDescription;
        attributeList.text = stats.attributeList;
		// The label casts the cost to int for display; the buy click recomputes it from the tower
		// level at click time rather than reusing this value.
		int cost = (int)stats.GetUpgradeCost(PlayerState.instance.GetHomeTowerLevel());
		buyButton.SetIconSprite("UpgradeIKON26.4");
        buyButton.SetLabelText("Upgrade " + cost + "[ffffff]\u0084");
	}

    void OnIconButtonClicked (IconButton btn) {
        if (btn.name == "BackButton") {
            Destroy(gameObject);
        } else if (btn.name == "BuyButton") {
			float cost = myStats.GetUpgradeCost(PlayerState.instance.GetHomeTowerLevel());
			// The check is inclusive, so a balance exactly equal to the cost is enough.
			if(cost <= PlayerState.instance.data.goldCoins) {
				PlayerState.instance.AddCoins(-cost);
				PurchaseCallback(productID, true);
			}
			else {
				MEOutOfGame.instance.infoDialog.Show("Not enough crystals!", true);
			}
        }
    }

    void PurchaseCallback(string productID, bool success) {
        if (success) {
            PlayerState.instance.SetProductOwned(productID, true);
			MEOutOfGame.instance.unitPanel.GetComponent<UnitPanelManager>().RefreshUnitStats();
        }
        Destroy(gameObject);
    }

}
