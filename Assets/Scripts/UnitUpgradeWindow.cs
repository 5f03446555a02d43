/*
 * Side-by-side preview of a unit at its current level and at the next, with a confirm button.
 * ShowUnit stores the caller's callback, activates the window and fills both stat lists from the
 * same key list, so their rows line up. The upgraded list uses its own value colour and blank
 * titles. Any IconButton click inside invokes the callback, passing true only for the button named
 * UpgradeButton. Hiding the window is left to the callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitUpgradeWindow : MonoBehaviour {

	public UnitStatList statList;
	public UnitStatList statListUpgraded;
	public UILabel statsLevel;
	public UILabel statsLevelUpgraded;
	public UILabel unitName;
	public UnitUIModel unitUIModel;
	
	
	UpgradeDelegate upgradeCallback;

	/// <summary>
	/// These three keys are shown for every unit; keys parsed from the unit's upgradeStats are
	/// appended, skipping duplicates.
	/// </summary>
	public List<string> defaultStats = new List<string>() {
			"maxHealth",
			"armor",
			"attackDamage"
	};
	
	public delegate void UpgradeDelegate(bool confirmed);
	
	void Start() {
	}
	
	public void ShowUnit(string unitType, UpgradeDelegate upgradeCallback) {
		this.upgradeCallback = upgradeCallback;
		this.gameObject.SetActive(true);
        
        PlayerState ps = MEOutOfGame.instance.playerState;
        int upgradeLevel = (int)ps.GetUpgradeLevel(unitType);
        MEUnitDefinition defs = MEOutOfGame.instance.unitDefinitions;
        MEUnitStats currentStats = defs.GetStatsAtLevel(unitType, upgradeLevel);
        
		statsLevel.text = "lvl " + upgradeLevel;
        // The cast truncates the cost for display, e.g. 149.9 shows as 149.
        int cost = (int)currentStats.GetUpgradeCost(upgradeLevel);
        IconButton upgradeBtn = this.gameObject.transform.FindChild("UpgradeButton").gameObject.GetComponent<IconButton>();
        upgradeBtn.SetLabelText("Upgrade " + cost + "[ffffff]\u0084");
        
        MEUnitStats upgradeStats = defs.GetStatsAtLevel(unitType, upgradeLevel + 1);
		statsLevelUpgraded.text = "lvl " + (upgradeLevel + 1);
		unitName.text = "Upgrade\n" + currentStats.displayName;
		
        // Compile Stat Fields
        List<string> normalStats = new List<string>(defaultStats);
        List<string> extraStats = StringExt.ParseSimpleList(currentStats.upgradeStats);
        foreach(string stat in extraStats) {
            if(!normalStats.Contains(stat))
                normalStats.Add(stat);
        }

		statList.ShowStats(currentStats, normalStats);
		statListUpgraded.SetValueColorCode("[4df037]");
		// An empty replacement title blanks the upgraded side's name column, since the
		// current-level list already shows the names.
		statListUpgraded.SetReplacementTitle(string.Empty);
        statListUpgraded.ShowStats(upgradeStats, normalStats);

		//model

		unitUIModel.SetModel(currentStats.modelName);
		
		// Scale is 80 times modelScale on x and y, e.g. a modelScale of 1.5 gives 120.
		unitUIModel.gameObject.transform.localScale = new Vector3(80 * currentStats.modelScale, 80 * currentStats.modelScale, 1);

	}
	
	//delegate from button
	public void OnIconButtonClicked(IconButton ib) {
		// If no callback has been stored yet, clicks do nothing.
		if(upgradeCallback != null) {
			if(ib.gameObject.name == "UpgradeButton") {
				this.upgradeCallback(true);
			} else {
				this.upgradeCallback(false);
			}
		}
	}
}
