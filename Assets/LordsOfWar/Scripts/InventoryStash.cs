/*
 * Creates the 18 stash slots with ids 0 to 17, the same range InventoryManager refreshes. It sets
 * each slot's background, then lays the slots out through the grid.
 */
using UnityEngine;

public class InventoryStash : MonoBehaviour {
	public GameObject slotPrefab;
	UIGrid grid;

	void Start() {
		grid = gameObject.GetComponent<UIGrid>();

		for (int i = 0; i < 18; i++) {
			var go = Instantiate(slotPrefab) as GameObject;
			go.transform.parent = gameObject.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			var slot = go.GetComponent<InventorySlot>();
			slot.id = i;
			slot.SetSlotBG();
		}
		grid.Reposition();
	}

	void Update() {
	}
}
