/*
 * Bar icon for one unit type, made of a background sprite, a filled foreground sprite and a label
 * with the unit's level-1 spawn cost. Setup or SetUnit may run before Start has found those
 * children. The name and fill are therefore stored first and applied again in Start.
 */
using System;
using System.Linq;
using UnityEngine;

public class UnitIcon : MonoBehaviour {

    public string unitName = String.Empty;

    private UIFilledSprite foreground;
    private UISprite background;
    private UILabel hopeCost;

    /// <summary>
    /// Last requested fill, kept so Start can apply a value set before the foreground was found.
    /// </summary>
    private float fillAmount;

    void Start() {
        foreground = GetComponentsInChildren<UIFilledSprite>().Where(a => a.name == "Foreground").FirstOrDefault();
        background = GetComponentsInChildren<UISprite>().Where(a => a.name == "Background").FirstOrDefault();
        hopeCost = GetComponentInChildren<UILabel>();
        UpdateSprite();
        foreground.fillAmount = fillAmount;
    }

    public void Setup(string unitName, GameObject parent) {
		Transform t = gameObject.transform;
        // Parents the icon to the bar and resets scale and position; UnitsBar sets the final y
        // afterwards.
        t.parent = parent.transform;
        t.localScale = Vector3.one;
		t.localPosition = Vector3.zero;
        SetUnit(unitName);
        SetFill(0);
    }

    public void SetUnit(string unitName) {
        this.unitName = unitName;
        // UnitsBar.ActiveUnits and UnitChosenCallback read the unit type back from this object
        // name.
        gameObject.name = unitName;
        UpdateSprite();
    }

    public void SetFill(float fill) {
        fillAmount = fill;
        if (foreground != null)
            foreground.fillAmount = fillAmount;
    }

    private void UpdateSprite() {

        // Both sprites use the same name, unitName plus "Icon".
        if (foreground != null)
            foreground.spriteName = unitName + "Icon";

        if (background != null)
            background.spriteName = unitName + "Icon";

        if (hopeCost != null) {
            MEUnitStats stats = LevelEngine.instance.unitDefinition.GetStatsAtLevel(unitName, 1);
            hopeCost.text = stats.spawnCost.ToString();
        }
    }
}
