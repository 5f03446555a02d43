/*
 * Provides a button that lets the player spend resources to add another unit type to the bar. Each
 * frame it reads the current cost from LevelEngine, shows it, and grays the icon when faction 0
 * cannot afford it. A tap on the button arrives through the global EasyTouch event while the
 * component is enabled. It plays a sound and, if the cost can still be paid, opens a UnitChoose
 * pane listing the unit types that may be added. UnitsBar also calls GetChooseUnitList to decide
 * when to hide this button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CallAlly : MonoBehaviour {

    private UnitsBar unitsBar;
    private UILabel costLabel;
    private UISprite icon;

    private float cost; 
	
    void Awake() {
        // The button must be a direct child of the UnitsBar object, whose component is passed to
        // each UnitChoose it opens.
        unitsBar = transform.parent.GetComponent<UnitsBar>();
        costLabel = GetComponentInChildren<UILabel>();
        icon = GetComponentInChildren<UISprite>();
    }

    void OnEnable() {
        EasyTouch.On_SimpleTap += OnSimpleTap;
    }
	 
	void Update() {
        UpdateCost();
        UpdateAvailability();
	}

    public void UpdateCost() {
        cost = LevelEngine.instance.GetCallAllyCost();
        costLabel.text = cost.ToString();
    }

    public void UpdateAvailability() {
        // Faction 0 is read as the player's faction here and in OnSimpleTap.
        float resources = LevelEngine.instance.factions[0].playerSpawner.GetResources();
        if (resources >= cost)
            icon.color = Color.white;
        else
            icon.color = Color.gray;
    }

    void OnDisable() {
        EasyTouch.On_SimpleTap -= OnSimpleTap;
    }

    void ShowUnitChoose() {
        UnitChoose unitChoose = Instantiate(LevelEngine.instance.library.unitChoosePrefab) as UnitChoose;
        LevelEngine.instance.infoPane.SetContent(unitChoose.gameObject, false, true, true);
        unitChoose.unitsBar = unitsBar;
        unitChoose.FillUnits(GetChooseUnitList());
    }

    public List<string> GetChooseUnitList() {
        List<string> playerUnits = PlayerState.playerUnits;
        List<string> activeUnits = unitsBar.ActiveUnits();
        List<string> chooseList = new List<string>();
        // Keeps player units with an upgrade level above zero that are not on the bar yet; owned
        // A, B and C, with A on the bar and C at level 0, gives just B.
        foreach (String unitType in playerUnits) {
            if (LevelEngine.instance.playerState.GetUpgradeLevel(unitType) > 0 && !activeUnits.Contains(unitType))
                chooseList.Add(unitType);
        }
        return chooseList;
    }

    void OnSimpleTap(Gesture gest) {

        // The tap event is global, so only taps that picked this object count; the sound plays
        // even when the cost check below fails.
        if (gest.pickObject == gameObject) {

            SoundPlayer soundPlayer = SoundPlayer.instance;
            soundPlayer.PlaySound("UI", "ButtonTap");

            PlayerSpawnerResource psr = LevelEngine.instance.factions[0].playerSpawner;
            if (psr.GetResources() >= LevelEngine.instance.GetCallAllyCost()) {
                ShowUnitChoose();    
            }
        }
    }

    void OnSimpleTapDelayed(Gesture gest) {
        if (gest.pickObject == gameObject) {
            InfoPane.ShowText("Double tap to raise additional allies!", 5f);
        }
    }
}
