/*
 * Mirrors the player's items into stash slots 0 to 17 and equipment slots 100 to 104, and shows
 * the active warlord's stats with equipped items applied. A drop between slots swaps the two items
 * only when each fits the other's slot, then refreshes both slots and the stats. While an item is
 * dragged, equipment slots glow if the item fits them. Everything refreshes on enable and once
 * more on the first Update.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class InventoryManager : MonoBehaviour {

	UnitStatList statList = null;
	public ItemInfo itemInfoPrefab;
	bool initialized = false;
	PlayerState playerState = null;
	
	void Start () {
	}

	void OnEnable() {
		RefreshAll();

		// The equip tutorial appears only for a player who holds items but has never equipped one.
		if (!PlayerState.instance.EverEquippedItem()
			&& PlayerState.instance.HasItemsInInventory()) {
			RichDialog.Show("Tutorial_EquipItem", "Equip items by dragging them!");
		}
	}

	void Update() {
		if (!initialized) {
			RefreshAll();
			initialized = true;
		}
	}

	void RefreshAll() {
		playerState = MEOutOfGame.instance.playerState;
		statList = GetComponentInChildren<UnitStatList>();
		RefreshSlotItems();
		RefreshHeroStats();
	}

	void RefreshSlotItems() {
		// Stash - get values from playerState
		for (int i = 0; i < 18; i++) {
			RefreshSlot(i);
		}

		for (int slot = 100; slot <= 104; slot++) {
			RefreshSlot(slot);
		}

		RefreshHeroStats();
	}
	
	void RefreshHeroStats() {
		var heroID = playerState.GetActiveWarlord().id;
		// Stats start from the warlord's level 1 definition, and the equipped items are applied on
		// top of it.
		var baseStats = MEOutOfGame.instance.unitDefinitions.GetStatsAtLevel(heroID, 1);
		var itemApp = new ItemApplicator();

		for (int slot = 100; slot <= 104; slot++) {
			var item = playerState.GetItem(slot);
			if (item != null)
				itemApp.AddItem(item);
		}

		itemApp.ApplyAll(baseStats);

		var statNames = new List<string>(){
			"maxHealth",
			"attackDamage",
			"armor",
			"critChance",
			"physicalResistance",
			"elementalResistance"
		};
		// The six fixed stats are always listed, followed by any stat the equipped items change.
		statNames.AddRange(itemApp.GetAffectedStats());

		statList.ShowStats(baseStats, statNames);
	}

	void RefreshSlot(int slotID) {
		var item = playerState.GetItem(slotID);
		SetSlotItem(slotID, item);
	}

	// Inventory index numbers are defined in the child prefabs
	void SetSlotItem(int id, Item item) {
		// Slot ids come from the child slot objects, and an id with no matching slot is ignored.
		var slot = gameObject.GetComponentsInChildren<InventorySlot>().Where(a => a.id == id).FirstOrDefault();
		if (slot != null) slot.SetItem(item);
	}

	public void SlotDroppingTo(InventorySlot from, InventorySlot to) {
		var fromIndex = from.id;
		var toIndex = to.id;

		var fromItem = playerState.GetItem(fromIndex);
		var toItem = playerState.GetItem(toIndex);

		// Both directions are checked because the target's item moves back into the source slot.
		// If either check fails nothing moves, but the sound and refresh still run.
		if (playerState.IsAllowedAtSlot(fromItem, toIndex) && playerState.IsAllowedAtSlot(toItem, fromIndex)) {
			playerState.SetItem(toIndex, fromItem);
			playerState.SetItem(fromIndex, toItem);
		}

		SoundPlayer.instance.PlaySound("UI", "EquipItem");

		RefreshSlot(from.id);
		RefreshSlot(to.id);
		RefreshHeroStats();
	}
	
	public void ShowItemInfo(int slot) {
		var itm = playerState.GetItem(slot);
		if (itm != null) {
			var infoDialog = Instantiate(itemInfoPrefab) as ItemInfo;
			infoDialog.ShowItem(itm, OnSellCallback, ItemInfo.Options.SellKeep, string.Empty);
		}
	}

	void OnSellCallback(Item item) {
		playerState.SellItem(item);
		RefreshSlotItems();
	}

	void OnItemDragStart(Item item) {
		UpdateSlotGlow(item, true);
	}

	void OnItemDragEnd(Item item) {
		UpdateSlotGlow(item, false);
	}

	void UpdateSlotGlow(Item item, bool state) {
		// Only ids 100 to 110 are considered, which covers the equipment slots, and ending a drag
		// turns every glow off.
		var slots = gameObject.GetComponentsInChildren<InventorySlot>().Where(a => a.id >= 100 && a.id <= 110);
		foreach (var slot in slots) {
			if (!state) {
				slot.SetGlow(false);
				continue;
			}
			if (PlayerState.instance.IsAllowedAtSlot(item, slot.id)) {
				slot.SetGlow(true);
			}
			else {
				slot.SetGlow(false);
			}
		}
	}
}
