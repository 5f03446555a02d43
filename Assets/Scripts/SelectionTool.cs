/*
 * Provides one button beside the units bar that acts on the current unit selection. Init sets its
 * kind and sprite and places it. A Unit tool sits right of that unit's icon, while Deselect and
 * Halve sit below the last icon. Taps and long taps on its button come through global EasyTouch
 * events and call the matching UnitManager operation. Every 0.1 seconds Update refreshes the count
 * and hides the button and label when nothing relevant is selected.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class SelectionTool : MonoBehaviour {

    public enum Type {
        Unit,
        Deselect,
        Halve
    }

    public Type type = Type.Deselect;
    public string unitName = string.Empty;

    private UILabel myLabel;
    private UISprite myButton;

    private UnitManager unitManager;
    private TweenScale tweenNumber;

    /// <summary>
    /// Starting at the lowest float lets the first Update pass its 0.1 second check at once.
    /// </summary>
    private float lastCheck = -float.MaxValue;

    public void Init(Type type, string unitName) {

        this.type = type;
        this.unitName = unitName;

        // Set sprite name
        UISprite mySprite = GetComponentInChildren<UISprite>();
        if (type == Type.Unit) {
            mySprite.spriteName = "SelectionSelect";
        } else if (type == Type.Deselect) {
            mySprite.spriteName = "SelectionDeselect";
        } else if (type == Type.Halve) {
            mySprite.spriteName = "SelectionHalve";
        }

        UpdatePosition();
    }

    public void UpdatePosition() {

        // Just deal with position

        GameObject unitsBar = GameObject.Find("UnitsBar");
        UnitsBar bar = unitsBar.GetComponent<UnitsBar>();
        List<UnitIcon> icons = bar.GetUnitIconList();

        Vector3 position;

        // A Unit tool sits 75 to the right of its icon; First throws if no icon carries this
        // unitName, so such a tool is only valid for a unit already on the bar.
        if (type == Type.Unit) {

            // Find unit and place next to it
            position = icons.Where(a => a.unitName == unitName).First().gameObject.transform.localPosition;
            position += new Vector3(75, 0, 0);

        } else {

            // Find last unit and place below it, (or top if no units)
            if (icons.Count == 0)
                position = bar.transform.localPosition;
            else
                position = icons.Last().gameObject.transform.localPosition;
            // With icons at y 0, -90 and -180, Deselect lands at y -260, or -350 when the Call
            // Ally button is visible, and Halve at (75, -260).
            position += new Vector3(0, -80, 0);

            if (type == Type.Halve)
                position += new Vector3(75, 0, 0);
            else if (bar.IsCallAllyVisible())
                position += new Vector3(0, -90, 0);
        }

        gameObject.transform.localPosition = position;
    }
	
	void Start () {
        myLabel = GetComponentInChildren<UILabel>();
        myButton = GetComponentInChildren<UISprite>();

        unitManager = LevelEngine.instance.GetUnitManager();
        tweenNumber = myLabel.GetComponent<TweenScale>();
	}

    void OnEnable() {
        EasyTouchExt.On_TapOrDoubleTap += OnTapOrDoubleTap;
        EasyTouch.On_LongTap += OnLongTap;
    }

    void OnDisable() {
        EasyTouchExt.On_TapOrDoubleTap -= OnTapOrDoubleTap;
        EasyTouch.On_LongTap -= OnLongTap;
    }

    void OnLongTap(Gesture gest) {

        // Only gestures that picked this tool's button sprite count; long taps act on Unit tools
        // only, passing true where a tap passes false.
        if (gest.pickObject != myButton.gameObject)
            return;

        if (type == Type.Unit) {
            unitManager.FilterSelectionByUnitType(unitName, true);
            TweenNumber();
        }
    }

    /// <summary>
    /// isDouble is ignored, so single and double taps act the same.
    /// </summary>
    void OnTapOrDoubleTap(Gesture gest, bool isDouble) {

        if (gest.pickObject != myButton.gameObject)
            return;

        if (type == Type.Deselect)
            unitManager.DeselectAll(true);

        if (type == Type.Unit) {
            unitManager.FilterSelectionByUnitType(unitName, false);
            TweenNumber();
        }
        
        if (type == Type.Halve)
            unitManager.SelectionHalve();
    }

    void SetVisible(bool visible) { 
        myLabel.gameObject.SetActive(visible);
        myButton.gameObject.SetActive(visible);
    }

    void Update() {

        // Time.time is scaled, so this refresh also stops while the game is paused.
        if (Time.time - lastCheck > 0.1f) {

            lastCheck = Time.time;

            if (type == Type.Unit) {
                int numSelected = LevelEngine.instance.GetUnitManager().CountSelectedUnits(unitName);

                // Number and animation
                string oldText = myLabel.text;
                myLabel.text = numSelected.ToString();
                // The scale tween plays only when the shown count changes, not on every refresh.
                if (myLabel.text != oldText)
                    TweenNumber();

                // Visible/not
                if (numSelected == 0)
                    SetVisible(false);
                else
                    SetVisible(true);
            } else {
                // Deselect and Halve tools stay visible whenever any unit is selected.
                int numSelected = LevelEngine.instance.GetUnitManager().GetSelectedUnits().Count;

                // Visible/not
                if (numSelected == 0)
                    SetVisible(false);
                else
                    SetVisible(true);
            }
        }
    }   
	
    public void TweenNumber() {
        // Reset rewinds the tween so it replays from the start even if a previous run is still
        // going.
        tweenNumber.Reset();
        tweenNumber.Play(true);
    }
}
