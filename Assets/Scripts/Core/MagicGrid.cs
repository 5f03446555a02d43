/*
 * Builds one MagicPane per magic under this UIGrid in Start, and refreshes every pane's data
 * whenever the grid is enabled.
 */
using UnityEngine;

public class MagicGrid : MonoBehaviour {
	public GameObject magicPanePrefab;
	// Use this for initialization
	void Start () {
		int i = 0;
		foreach(string magic in MagicDef.magics.Keys) {
			GameObject mpane = (GameObject)Instantiate(magicPanePrefab);
			mpane.name = "MagicPane" + i;
			i++;
			// Local position and scale are reset after parenting, and the grid's Reposition then
			// lays the panes out.
			mpane.transform.parent = gameObject.transform;
			mpane.transform.localPosition = Vector3.zero;
			mpane.transform.localScale = Vector3.one;
			MagicPane mp = mpane.GetComponent<MagicPane>();
			mp.SetMagic(magic);
		}
		UIGrid grid = gameObject.GetComponent<UIGrid>();
		grid.Reposition();
	}
	
	/// <summary>
	/// On the first enable this runs before Start, so only panes that already exist are refreshed.
	/// </summary>
	void OnEnable () {
		RefreshData ();
	}
	
	public void RefreshData() {
		foreach(Transform child in gameObject.transform) {
			MagicPane mpane = child.gameObject.GetComponent<MagicPane>();
			if(mpane != null) {
				mpane.FillData();
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
