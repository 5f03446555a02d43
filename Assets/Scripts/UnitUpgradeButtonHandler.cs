/*
 * Handles the upgrade button on a unit pane. It clears the pane's highlight and opens the shared
 * unit upgrade window for its unit type, passing UpgradeCallback. On confirm, the callback
 * recomputes the cost and rejects the purchase if coins are short. Otherwise it raises the upgrade
 * level, logs an analytics event, deducts coins and refreshes stats. At level 0 the unit is still
 * locked, so the price is the unlock cost instead of an upgrade cost.
 */
using UnityEngine;
using System.Collections.Generic;


public class UnitUpgradeButtonHandler : MonoBehaviour {

    public string unitType = string.Empty;

    void OnIconButtonClicked(IconButton btn) {
		int upgradeLevel = 0;
        PlayerState ps = MEOutOfGame.instance.playerState;
        upgradeLevel = (int)ps.GetUpgradeLevel(unitType);

        HighlightManager.Clear("menu.army.unit." + unitType);

        // Costs are read from the level-1 stats, with the current level passed to GetUpgradeCost.
        MEUnitStats stats = MEOutOfGame.instance.unitDefinitions.GetStatsAtLevel(unitType, 1);
		float upgradeCost = 0;
		if(upgradeLevel == 0) {
			upgradeCost = stats.unlockCost;
		}
		else {
			upgradeCost = stats.GetUpgradeCost(upgradeLevel);
		}
		
		MEOutOfGame.instance.unitUpgradeWindow.ShowUnit(unitType, UpgradeCallback);
	}

	void UpgradeCallback(bool confirmed) {
		if(confirmed) {
            MEUnitStats stats = MEOutOfGame.instance.unitDefinitions.GetStatsAtLevel(unitType, 1);
            PlayerState ps = MEOutOfGame.instance.playerState;
            float upgradeLevel = ps.GetUpgradeLevel(unitType);
            float upgradeCost = upgradeLevel == 0 ? stats.unlockCost : stats.GetUpgradeCost(upgradeLevel);
            // A cost equal to the coin total is accepted.
            if(upgradeCost > ps.data.goldCoins) {
                MEOutOfGame.instance.infoDialog.Show("Not enough crystals!", true);
                return;
            }
			SoundPlayer.instance.PlaySound("UI", "UpgradeUnit", 1f, false);
            // The level is raised before the event is built, so newLevel holds the level after the
            // upgrade, e.g. 2 when upgrading from 1.
            ps.IncreaseUpgrade(unitType, 1);

            // register analytics event
            string eventName = "UpgradeUnit";
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("unit", unitType);
            parameters.Add("newLevel", ((int)ps.GetUpgradeLevel(unitType)).ToString());
            GameGlobal.RegisterEvent(eventName, parameters);
			
			ps.AddCoins(-upgradeCost);
			MEOutOfGame.instance.UpdateUnitStats();
			// Both branches hide the shared window; it does not hide itself.
			MEOutOfGame.instance.unitUpgradeWindow.gameObject.SetActive(false);
		} else {
			MEOutOfGame.instance.unitUpgradeWindow.gameObject.SetActive(false);
		}
	}
}
