/*
 * Handles pressing, dragging and clicking an item icon that sits inside an InventorySlot. Pressing
 * lifts the icon 100 units toward the camera and announces a drag start. Releasing lowers it and
 * looks for a slot under the last touch, then either snaps back or asks the parent slot to drop
 * onto the target, and finally announces the drag end.
 */
using UnityEngine;

public class UIItemIcon : MonoBehaviour {
	public UISprite icon;
	public UISprite rarityBG;
	public Item myItem;
	bool dragInProgress = false;

	// Temporarily disables touch
	public void SetInteraction(bool state) {
		var col = gameObject.GetComponent<BoxCollider>();
		col.enabled = state;
	}
	
	public void SetItem(Item item) {
		myItem = item;

		if (item == null) return;

		icon.spriteName = item.model;
		rarityBG.gameObject.SetActive(true);
		rarityBG.spriteName = "rarityBG"+item.rarity;
		rarityBG.color = new Color(1, 1, 1, 0.75f);
	}
	
	
	// Handle drag and drop
	void OnPress(bool isPressed) {
		if (isPressed) {
			// The pickup sound plays only on the first press of a drag.
			if (!dragInProgress) {
				dragInProgress = true;
				SoundPlayer.instance.PlaySound("UI", "ItemPickUp");
			}
				
			var pos = gameObject.transform.localPosition;
			gameObject.transform.localPosition = new Vector3(pos.x, pos.y, pos.z - 100);
			SendMessageUpwards("OnItemDragStart", myItem, SendMessageOptions.DontRequireReceiver);
		} else {
			dragInProgress = false;
			var pos = gameObject.transform.localPosition;
			gameObject.transform.localPosition = new Vector3(pos.x, pos.y, pos.z + 100);
			var to = FindSlotUnderTouch(UICamera.lastTouchPosition);
			var draggee = gameObject.transform.parent.gameObject.GetComponent<InventorySlot>();
			
			// Releasing over no slot, or over the icon's own slot, puts the icon back at the slot
			// centre.
			if (to == null || to == draggee) {
				CancelDrag();
			} else {
				draggee.DroppingTo(to);
			}

			SendMessageUpwards("OnItemDragEnd", myItem, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnClick() {
		var slot = gameObject.transform.parent.gameObject.GetComponent<InventorySlot>();
		SoundPlayer.instance.PlaySound("UI", "ItemIconClicked");
		slot.ItemClicked();
	}

	void CancelDrag() {
		var pos = gameObject.transform.localPosition;
		pos.x = 0;
		pos.y = 0;
		gameObject.transform.localPosition = pos;
	}

	InventorySlot FindSlotUnderTouch(Vector3 touchPos) {
		InventorySlot slot = null;
		var ray = UICamera.currentCamera.ScreenPointToRay(touchPos);
		var hits = Physics.RaycastAll(ray);
		// RaycastAll returns hits in no set order, and the first one carrying an InventorySlot
		// wins. A hit on the icon's own collider has no slot and is passed over.
		foreach (var h in hits) {
			slot = h.collider.gameObject.GetComponent<InventorySlot>();
			if (slot != null) break;
		}
		return slot;
	}
}
