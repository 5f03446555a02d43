/*
 * Creates unit icons from a prefab, handing each one its name and this object, and spaces each one
 * 100 units further along x.
 */
using UnityEngine;

public class UnitList : MonoBehaviour {
	
	public UnitIcon unitIconPrefab;
	
	float x = 0;
	// Use this for initialization
	void Start () {
		
	}
	
	
	public UnitIcon AddUnit(string unitName){
		UnitIcon ui = Instantiate(unitIconPrefab) as UnitIcon;
		ui.Setup(unitName, gameObject);
		Transform t = ui.gameObject.transform;
		// x carries over between calls, so the first icon keeps its prefab position, the second
		// shifts by 100 and the third by 200.
		t.localPosition = t.localPosition + new Vector3(x, 0, 0);
		x = x + 100;
		return ui;
	}
}
