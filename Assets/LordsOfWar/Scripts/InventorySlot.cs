/*
 * Represents one inventory cell. It finds the closest InventoryManager among its ancestors, picks
 * a background sprite by id, and forwards clicks and drops to that manager. SetItem replaces the
 * shown icon, destroying any previous one, and an id of -1 marks a slot not yet assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventorySlot : MonoBehaviour {
	public int id = -1;
	public GameObject itemIconPrefab;
	public UISprite slotBG;
	public UISprite glowSprite;
	static Dictionary<int,string> invBGNames = new Dictionary<int, string> () {{100, "Weapon"},
																			   {101, "Armor"},
																			   {102, "Amulet"},
																			   {103, "Ring1"},
																			   {104, "Ring2"}};
	static string stashBGName = "Stash";
	UIItemIcon myIcon;
	InventoryManager inventoryManager;

	void Start() {
		FindMyManager();
		SetSlotBG();
	}
	
	public void SetSlotBG() {
		if (id != -1) {
			string bgName = "slotBG";
			// Id 102 gives "slotBGAmulet" and id 5 gives "slotBGStash". An id of 100 or more
			// outside 100 to 104 throws, because the dictionary has no key for it.
			if (id >= 100) {
				bgName += invBGNames[id];
			}
			else {
				bgName += stashBGName;
			}
			slotBG.spriteName = bgName;
		}
	}

	void FindMyManager() {
		for (var trans = gameObject.transform.parent; trans != null; trans = trans.parent) {
			inventoryManager = trans.gameObject.GetComponent<InventoryManager>();
			if (inventoryManager != null) {
				break;
			}
		}
	}

	public void DroppingTo(InventorySlot slot) {
		if (inventoryManager != null) {
			inventoryManager.SlotDroppingTo(this, slot);
		}
	}

	public void ItemClicked() {
		if (inventoryManager != null) {
			inventoryManager.ShowItemInfo(id);
		}
	}
	
	public void SetItem(Item item) {
		if (myIcon != null) Destroy(myIcon.gameObject); // destroy old instance first

		if (item == null)
			myIcon = null;
		else
			CreateIcon(item);
	}
	
	private void CreateIcon(Item item) {
		var icon = Instantiate(itemIconPrefab) as GameObject;
		
		var iconTransform = icon.transform;
		iconTransform.parent = gameObject.transform;
		// The icon is 64 by 64 at the slot's centre, at local z -50, in front of the background.
		iconTransform.localScale = new Vector3(64,64,1);
		iconTransform.localPosition = new Vector3(0, 0, -50);

		myIcon = icon.GetComponent<UIItemIcon>();
		myIcon.SetItem(item);
	}

	public void SetGlow(bool state) {
		glowSprite.gameObject.SetActive(state);
	}
}
