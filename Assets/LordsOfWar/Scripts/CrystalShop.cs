/*
 * Builds the crystal pack list each time the shop is enabled. It clears the grid, then reads each
 * pack ID the store reports as available and parses that product's description into a crystal
 * count, a discount and a name. It instantiates one entry for each pack with a positive count and
 * repositions the grid once at the end.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class CrystalShop : MonoBehaviour {

	public UIGrid productGrid;
	public CrystalShopProduct productPrefab;
	
	void Start() {

	}
	
	void OnEnable() {
		FillGrid();
	}

	private void FillGrid() {

		ClearGrid();
		var sm = StoreManager.instance;
		var packIDs = StoreManager.GetCrystalPackIDs();
		
		// Create crystal packs
		foreach (var pID in packIDs) {
			var productID = pID;

			if (sm.storeProducts.ContainsKey(productID)) {
			
				var spTemp = sm.storeProducts[productID];
				
				// Get info from description
				var sp = StoreManager.allProducts.Where(a => a.id == productID).First();
				var tags = new CrystalShopProductTags(sp.description);
				if (tags.crystals <= 0) continue;
				
				// Display
				var prod = Instantiate(productPrefab) as CrystalShopProduct;
				// The prefab's own scale is saved and restored around AttachAndNormalize, so the
				// entry keeps its authored size whatever the attach call leaves.
				var scale = prod.gameObject.transform.localScale;
				prod.gameObject.AttachAndNormalize(productGrid.gameObject);
				prod.transform.localScale = scale;
				prod.SetInfo(spTemp.id, tags.displayName, tags.crystals, tags.discount, spTemp.price);
			} 
		}

		productGrid.repositionNow = true;
	}

	private void ClearGrid() {
		var children = new List<Transform>();
		// Children are copied to a list first because reparenting them while enumerating the
		// transform would change the collection being iterated.
		foreach (Transform child in productGrid.gameObject.transform) {
			children.Add( child as Transform );
		}
		
		foreach (var child in children) {
			child.parent = transform.root; // for the OnDestroy event (see Consumable.cs)
			Destroy(child.gameObject);
		}
	}

	private void OnCloseButtonClicked() {
		gameObject.SetActive(false);
	}

// Inner classes	
	public class CrystalShopProductTags {
		public int crystals;
		public string discount = string.Empty;
		public string displayName = string.Empty;

		/// <summary>
		/// Parses a description shaped like "500;20%;Big Pack" into crystals 500, discount "20%"
		/// and displayName "Big Pack". Missing parts keep their defaults, and a non-numeric first
		/// part leaves crystals at 0, so FillGrid skips the pack.
		/// </summary>
		public CrystalShopProductTags(string description) {
			if (string.IsNullOrEmpty(description)) return;

			char[] sep = new char[] {';'}; 
			var tags = description.Split(sep);
			
			if (tags.Length > 0)
				int.TryParse(tags[0], out crystals);
			if (tags.Length > 1)
				discount = tags[1];
			if (tags.Length > 2)
				displayName = tags[2];
		}
	}
}
