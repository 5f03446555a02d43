/*
 * Vertical bar of unit icons with the Call Ally button below them. Start adds a HumanSwordsman.
 * Each AddUnit creates an icon, gives it a spawn slot equal to its index, restacks the icons 90
 * apart and preloads the model's sounds and animation. The Call Ally button is hidden once five
 * units are on the bar or no other unit can be chosen.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class UnitsBar : MonoBehaviour {

    public UnitIcon unitIconPrefab;
    public GameObject addUnit;

    private List<UnitIcon> unitIcons = new List<UnitIcon>();

    void Start() {
        AddUnit("HumanSwordsman");
    }

    public List<UnitIcon> GetUnitIconList() {
        // Returns the live list, not a copy.
        return unitIcons;
    }

    public void AddUnit(string unitName) {

        UnitIcon unit = Instantiate(unitIconPrefab) as UnitIcon;
        unit.Setup(unitName, gameObject);

        // Add the ability to spawn 
        UnitIconSpawn uis = unit.gameObject.AddComponent<UnitIconSpawn>();
        // The slot is taken before the Add, so slots run 0, 1, 2 in the order units join.
        uis.Register(unitIcons.Count, unitName);

        unitIcons.Add(unit);
        RepositionAll();
        CheckCallAllyHide();

        // While we're here, we preload that model's sounds
        string modelName = LevelEngine.instance.unitDefinition.GetStatsAtLevel(unitName, 1).modelName;
        LevelEngine.instance.soundPlayer.PreloadModelSounds(modelName);
        LevelEngine.instance.library.GetUnitAnimation(modelName);
    }

    private void RepositionAll() {
        float y = 0;
        foreach (UnitIcon ui in unitIcons) {
            SetY(ui.gameObject, y);
            y += -90;
        }
        // With icons at y 0 and -90, the Call Ally button goes to -180.
        SetY(addUnit, y);
    }

    private void SetY(GameObject go, float y) {
        go.transform.localPosition = new Vector3(0, y, 0);
    }

    public List<string> ActiveUnits() {
        List<string> unitList = new List<string>();
        foreach (UnitIcon unit in unitIcons) {
            // Names come from the icon objects, which UnitIcon.SetUnit sets to the unit name.
            unitList.Add(unit.gameObject.name);
        }
        return unitList;
    }

    public bool IsCallAllyVisible() {
        return addUnit.activeSelf;
    }

    private void CheckCallAllyHide() {
        CallAlly callAlly = addUnit.GetComponent<CallAlly>();
        // Checked after the Add, so the new unit already counts toward the five and is already
        // excluded from the choose list.
        if (unitIcons.Count >= 5 || callAlly.GetChooseUnitList().Count == 0)
            addUnit.SetActive(false);
    }
}
