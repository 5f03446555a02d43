/*
 * Shows the home tower's name, description, attributes, icon and level, and opens an upgrade
 * window for the next tower tier. UpdateStats reads the current tower unit and level from
 * PlayerState; it runs on Start and again when UnitPanelManager refreshes its panes. The click
 * handler instantiates the upgrade window prefab, hands it the next level's unit type and product
 * ID, and parents it under the camera named "UICamera". Both methods treat level 3 as the cap.
 */
using UnityEngine;
using System.Linq;

public class TowerPane : MonoBehaviour {

    public IconButton upgradeButton;
    public UILabel description;
    public UILabel displayName;
    public UILabel attributes;
    public UILabel levelLabel;
    public UISprite towerIcon;
	public GameObject towerUpgradeWindowPrefab;

    void Start( ) {
        UpdateStats();
        upgradeButton.SetIconSprite("UpgradeIKON26.4");
    }

	/// <summary>
	/// Set by UpdateStats and only read by the debug log in the click handler.
	/// </summary>
	string myUnitType = string.Empty;

    public void UpdateStats() {
		string unitType = PlayerState.instance.GetHomeTowerUnit();
		myUnitType = unitType;
		// Text and icon come from level 1 of the tower's unit type; the tower's own level is shown
		// separately in levelLabel.
		MEUnitStats stats = MEOutOfGame.instance.unitDefinitions.GetStatsAtLevel(unitType, 1);
        description.text = stats.shortDescription;
        displayName.text = stats.displayName;
        attributes.text = stats.attributeList;
        towerIcon.spriteName = stats.modelName + "_Icon";

        int towerLevel = PlayerState.instance.GetHomeTowerLevel();
        levelLabel.text = "Lvl: [ffffff]" + towerLevel;
		// At level 3 or above the button reads MAX, and the click handler uses the same threshold
		// to refuse to open the window.
		if(towerLevel >= 3) {
			upgradeButton.SetLabelText("MAX");
		}
		else {
			upgradeButton.SetLabelText("Upgrade");
		}
    }

    public void OnIconButtonClicked(IconButton btn) {
        if(btn != upgradeButton)
            return;
		if(PlayerState.instance.GetHomeTowerLevel() >= 3) {
			return;
		}
		GameObject tuwObj = Instantiate(towerUpgradeWindowPrefab) as GameObject;
		Debug.Log(myUnitType);

		int towerLevel = PlayerState.instance.GetHomeTowerLevel();
		// Both lookups ask for the tier above the current one, e.g. level 3's unit and product
		// when the tower is at level 2.
		string unitType = PlayerState.instance.GetHomeTowerUnit(towerLevel + 1);
		string productID = PlayerState.instance.GetHomeTowerProduct(towerLevel + 1);
		tuwObj.GetComponent<TowerUpgradeWindow>().SetUnit(unitType, productID);
		GameObject uiCamera = GameObject.FindGameObjectsWithTag("MainCamera").Where(a => a.name == "UICamera").First();
        if(tuwObj == null || uiCamera == null) {
			Debug.Log("Critical ERROR showing TowerUpgradeWindow!");
            return;
        }
		tuwObj.AttachAndNormalize(uiCamera);
		tuwObj.transform.localPosition = new Vector3(0, 0, -500);
    }

}
