/*
 * Tags a unit pane with its unit type so refreshes can tell unit panes apart from the tower pane.
 */
using UnityEngine;

public class UnitPaneData : MonoBehaviour {

	public string unitType;

}
