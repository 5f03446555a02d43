/*
 * Pane listing the unit types the player may add to the bar for the Call Ally cost. CallAlly
 * creates it, sets unitsBar and calls FillUnits. Tapping an icon goes through UnitChosenCallback
 * to UnitChosen, which pays the cost and adds the unit if resources still allow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitChoose : MonoBehaviour {

    public UnitsBar unitsBar;

    void Start() {
        UILabel info = GetComponentsInChildren<UILabel>().Where(a => a.name == "Info").FirstOrDefault();
        // The cost is followed by NGUI colour markup around a glyph character.
        info.text = "Choose a unit! Cost: " + LevelEngine.instance.GetCallAllyCost().ToString() + "[ffffff] \u008E[-]";
    }

    public void FillUnits(List<string> units) {
        UnitList unitList = GetComponentInChildren<UnitList>();
        foreach (String unitType in units) {
            UnitIcon ui = unitList.AddUnit(unitType);

            // Add a script to each one so we know which is which
            UnitChosenCallback ucc = ui.gameObject.AddComponent<UnitChosenCallback>();
            // The callback reports the icon object's name, so each icon must be named after its
            // unit type.
            ucc.SetCallback(UnitChosen);
        }
    }

    public void UnitChosen(string unitType) {
        PlayerSpawnerResource psr = LevelEngine.instance.factions[0].playerSpawner;
        float cost = LevelEngine.instance.GetCallAllyCost();
        // Resources are checked again because they may have changed while the pane was open; the
        // pane closes on both outcomes.
        if (psr.GetResources() >= cost) {
            psr.AddResources(- cost);
            unitsBar.AddUnit(unitType);

            // Now the animationname is loaded cause we're using it, preload the sounds
            SoundPlayer.instance.PlayModelSound(unitType, "Arrive");
            LevelEngine.instance.library.GetUnitAnimation(unitType);

            LevelEngine.instance.infoPane.HidePane();
        } else {
            LevelEngine.instance.infoPane.HidePane();
            InfoPane.ShowText("Need more Hope points!", 3f);
        }
    }
}
