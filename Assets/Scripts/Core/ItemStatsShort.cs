/*
 * Shows an item's extra stats as a column of labels. SetItem stores the item, removes the old
 * labels, adds one left-pivoted label per stat from ItemExtStatList, and then asks the sibling
 * UIGrid to reposition.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemStatsShort : MonoBehaviour {
	public Item item;
	public UIFont font;

	public void SetItem(Item item) {
		this.item = item;
		ClearStats();
		FillStats();
	}

	private void ClearStats() {
		for(int i = 0; i < transform.gameObject.transform.childCount; i++) {
			// Destroy is deferred to the end of the frame, so childCount stays fixed during this
			// loop and the index reaches every child.
			Destroy(transform.gameObject.transform.GetChild(i).gameObject);
		}
	}

	private void FillStats() {
		List<ItemExtStatList.ItemStat> extStats = ItemExtStatList.GetStatList(item);
		foreach(ItemExtStatList.ItemStat stat in extStats) {
		UILabel statLabel = NGUITools.AddWidget<UILabel>(gameObject);
		statLabel.pivot = UIWidget.Pivot.Left;
			statLabel.gameObject.transform.localScale = new Vector3(26, 26, 1);
		statLabel.font = font;
		statLabel.text = stat.icon + " +" + stat.value;
		}
		UIGrid grid = gameObject.GetComponent<UIGrid>();
		grid.repositionNow = true;
	}
}
