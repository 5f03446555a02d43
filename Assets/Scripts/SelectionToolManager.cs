using System;
using System.Collections.Generic;
using UnityEngine;

public class SelectionToolManager : MonoBehaviour {

    public SelectionTool selectionToolPrefab;

    private int unitCount;
    private UnitsBar unitsBar;
    private Dictionary<string, SelectionTool> selectionTools = new Dictionary<string, SelectionTool>();

    /// <summary>
    /// Starts at the lowest value so the first enabled Update checks immediately.
    /// </summary>
    private float lastCheck = -float.MaxValue;
    private bool toolEnabled;

	void Start () {
        unitsBar = GameObject.Find("UnitsBar").GetComponent<UnitsBar>();
        gameObject.transform.localPosition = unitsBar.transform.localPosition;

        // Tools only appear once the required battle has been completed.
        if (!LevelEngine.instance.playerState.BattleCompleted(LevelEngine.minBattleForSelectionTool))
            toolEnabled = false;
        else
            toolEnabled = true;
	}

    /// <summary>
    /// Deselect and Halve always come first; AddTool reuses existing entries, so repeated calls
    /// only reposition.
    /// </summary>
    void UpdateAll() {

        // Add tools to start
        AddTool(SelectionTool.Type.Deselect, "Deselect");
        AddTool(SelectionTool.Type.Halve, "Halve");

        // Add or update a tool for each unitType
        foreach (String unitType in unitsBar.ActiveUnits()) {
            AddTool(SelectionTool.Type.Unit, unitType);
        }
    }

    void AddTool(SelectionTool.Type type, String toolName) {

        // Create a new one if it doesn't exist already
        if (!selectionTools.ContainsKey(toolName)) {

            // Create
            SelectionTool st = Instantiate(selectionToolPrefab) as SelectionTool;
            // Tools are keyed by name and never removed here.
            selectionTools.Add(toolName, st);

            // Parent and normalise
            st.gameObject.AttachAndNormalize(gameObject);
            st.gameObject.transform.localScale = new Vector3(1, 1, 1);

            // Init
            st.gameObject.name = toolName + "SelectionTool";
            st.Init(type, toolName);
        }

        // Update position
        selectionTools[toolName].UpdatePosition();
    }

	void Update () {

        if (!toolEnabled)
            return;

        // Every so often check whether we need new tools
        if (Time.time - lastCheck > 0.1f) {
            lastCheck = Time.time;

            // Hopefully this is a fast check...
            if (unitCount != unitsBar.ActiveUnits().Count) {
                unitCount = unitsBar.ActiveUnits().Count;
                UpdateAll();
            }
        }
	}
}
