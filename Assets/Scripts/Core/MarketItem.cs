/*
 * Shows one shop item: name and properties tinted by rarity, a non-interactive icon, a stats grid,
 * and a buy button priced by ItemExt.GetBuyValue. A buy click is passed upward together with the
 * item.
 */
using UnityEngine;

public class MarketItem : MonoBehaviour {
	public UILabel itemName;
	public UIItemIcon itemIcon;
	public UILabel itemProps;
	public Item item;
	public ItemStatsShort statsGrid;
	public IconButton buyButton;
	// Use this for initialization
	void Start () {
		
	}

	public void SetItem(Item item) {
		this.item = item;
		ShowItem ();
	}

	private void ShowItem() {
		// Makes sure ItemManager is initialised before its itemTypes table is read below.
		ItemManager.Init ();
		itemName.text = item.name;
		itemProps.text = string.Format ("Level {0}\n{1}\n{2}\n", item.level.ToString(), item.rarity.ToString(), ItemManager.instance.itemTypes [item.type].typeDisplayName);
		
		Color itemRarityColor = ItemExt.rarityColors [item.rarity];
		itemName.color = itemRarityColor;
		itemProps.color = itemRarityColor;
		
		itemIcon.SetItem (item);
		itemIcon.SetInteraction (false);
		FillStats ();
		buyButton.SetLabelText (GetCostString ());
	}

	private string GetCostString() {
		return ItemExt.GetBuyValue (item) + "[ffffff]" + "\x84" + "[-]";
	}

	private void FillStats() {
		statsGrid.SetItem (item);
	}

	private void OnIconButtonClicked(IconButton btn) {
		if(btn == buyButton) {
			// Without SendMessageOptions, Unity logs an error if no ancestor handles
			// BuyButtonClicked.
			SendMessageUpwards("BuyButtonClicked", item);
		}
	}
}
