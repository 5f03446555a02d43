/*
 * Builds the army panel: one pane for each entry in PlayerState.playerUnits, then a single tower
 * pane, all parented under a UIGrid. Each pane is named with its order index, which the grid uses
 * once sorted is set. RefreshUnitStats walks the grid's children and updates each pane from the
 * player's current upgrade levels. It runs on enable and is also called by TowerUpgradeWindow
 * after a purchase. Unit panes are recognised by their UnitPaneData component, and any other child
 * with a TowerPane is refreshed through that instead.
 */
using UnityEngine;

public class UnitPanelManager : MonoBehaviour {

	public GameObject unitPanePrefab;
	public GameObject towerPanePrefab;
	public UIGrid unitGrid;

	/// <summary>
	/// Panes are built in Awake, which runs before OnEnable, so they exist when OnEnable's first
	/// refresh fills them.
	/// </summary>
	void Awake() {
		InitUnitPanes();
	}
	
	void InitUnitPanes() {
		int order = 0;
		foreach(string unitType in PlayerState.playerUnits) {
            GameObject pane = Instantiate(unitPanePrefab) as GameObject;
			InitUnitPane_Single(pane, unitType, order++);
            AttachPaneToGrid(pane);
		}
		// The tower pane takes the index after the last unit pane, e.g. with four units it is
		// named "4".
		AddTowerPane(order++);
        unitGrid.sorted = true;
        unitGrid.Reposition();
	}

	void AddTowerPane(int order) {
        GameObject pane = Instantiate(towerPanePrefab) as GameObject;
        pane.name = order.ToString();
        AttachPaneToGrid(pane);
	}
    void AttachPaneToGrid(GameObject pane) {
        pane.transform.parent = unitGrid.transform;
        pane.transform.localPosition = new Vector3(0, 0, -1);
        pane.transform.localScale = new Vector3(1, 1, 1);
    }

	void InitUnitPane_Single(GameObject pane, string unitType, int order) {
		// UnitPaneData is only added here at runtime, so only unit panes carry it;
		// RefreshUnitStats relies on this to tell them from the tower pane.
		UnitPaneData data = pane.AddComponent<UnitPaneData>();
		data.unitType = unitType;
		pane.name = order.ToString();
		// Starts as the raw unit type; FillStats overwrites it with the display name on the next
		// refresh.
		SetLabelValue(pane, "NameLabel", unitType);
		AttachIcon(pane, unitType);
		var buttonTransform = pane.transform.FindChild("IconButton");
		var uub = buttonTransform.gameObject.GetComponentInChildren<UnitUpgradeButtonHandler>();
		// The upgrade button handler reads this unit type when clicked to look up levels and
		// costs.
		uub.unitType = unitType;
	}

	public void RefreshUnitStats() {
		int count = unitGrid.transform.childCount;
		for(int i = 0; i < count; ++i) {
			RefreshUnitStats(unitGrid.transform.GetChild(i).gameObject);
		}
	}
	
	/// <summary>
	/// Non-unit panes are handed to TowerPane.UpdateStats. Unit panes get the stats for the
	/// player's current upgrade level.
	/// </summary>
	void RefreshUnitStats(GameObject pane) {
		UnitPaneData data = pane.GetComponent<UnitPaneData>();
		if(data == null) {
            TowerPane tp = pane.GetComponent<TowerPane>();
            if(null != tp) {
                tp.UpdateStats();
            }
			return;
		}
		string unitType = data.unitType;
		
		// find out current stats for unit
		int upgradeLevel = 0;
        PlayerState ps = MEOutOfGame.instance.playerState;
        // Level 0 means locked: the lock sprite is shown, the upgrade button is hidden and the
        // level label is blank. Any higher level shows "Lvl" plus the level and an active button.
        upgradeLevel = (int)ps.GetUpgradeLevel(unitType);
		MEUnitStats stats = MEOutOfGame.instance.unitDefinitions.GetStatsAtLevel(unitType, upgradeLevel);
		
		// level label
		string levelString;
		var lockGameObject = pane.transform.FindChild("LockSprite").gameObject;
		var buttonGameObject = pane.transform.FindChild("IconButton").gameObject;
		
		if(upgradeLevel > 0) {
			levelString = "Lvl: [ffffff]" + upgradeLevel;
			buttonGameObject.SetActive(true);
			var iconButton = buttonGameObject.GetComponent<IconButton>();
			iconButton.SetLabelText("Upgrade");
			lockGameObject.SetActive(false);

            // set the highlight id
            var hl = buttonGameObject.GetComponent<Highlight>();
            if(null != hl) {
                // This id matches the one UnitUpgradeButtonHandler clears when the button is
                // clicked.
                hl.id = "menu.army.unit." + unitType;
            }
		}
		else {
			levelString = string.Empty;
			lockGameObject.SetActive(true);
			buttonGameObject.SetActive(false);
		}
		
		SetLabelValue(pane, "LevelLabel", levelString);
		
		// Locked units still get their stats filled in, using level 0.
		FillStats(pane, stats);
	}
	
	void SetLabelValue(GameObject parent, string name, string value) {
		UILabel myLabel = parent.transform.FindChild(name).gameObject.GetComponent<UILabel>();
		if(myLabel != null) {
			myLabel.text = value;
		}
	}
	
	void FillStats(GameObject pane, MEUnitStats stats) {
		SetLabelValue(pane, "NameLabel", stats.displayName);
		SetLabelValue(pane, "HopeCostLabel", stats.spawnCost.ToString());
		SetLabelValue(pane, "HealthLabel", "\u0089 " + stats.maxHealth);

        float dps = stats.GetEffectiveDPS();
        string prefix = "\u0081";
        if(stats.buffer)
            prefix = "\u008A";
		// Index 1 (the prefix) comes first, then DPS with at most one decimal, e.g. 7.46 gives 7.5
		// and 12.0 gives 12. Buffer units get a different prefix.
		SetLabelValue(pane, "DPSLabel", string.Format("{1} {0:0.#}", dps, prefix));
        
		SetLabelValue(pane, "ArmorLabel", "\u0080 " + stats.armor);
        SetLabelValue(pane, "AttributesLabel", stats.attributeList);
		SetLabelValue(pane, "UnitDescription", stats.shortDescription);
		
	}

	void AttachIcon(GameObject pane, string unitType) {
        var iconPanel = pane.transform.FindChild("Icon").gameObject;
        string prefabName = unitType + "Icon";
        // The prefab is loaded from Resources under the unit type plus "Icon".
        var icon = Instantiate(Resources.Load(prefabName)) as GameObject;
        icon.transform.parent = iconPanel.transform;
        icon.transform.localScale = new Vector3(1, 1, 1);
        icon.transform.localPosition = new Vector3(0, 0, -1);
	}

	/// <summary>
	/// Runs every time the panel is enabled, so panes pick up upgrades made while it was hidden.
	/// </summary>
	void OnEnable() {
		RefreshUnitStats();
	}
}
