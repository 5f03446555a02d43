/*
 * Persistent store singleton that keeps the product catalogue and runs purchases. Awake keeps the
 * first instance across scene loads and destroys later ones; Initialize copies the static
 * allProducts list into storeProducts and marks the store ready. Purchase saves the product,
 * callback and consumable flag in the inProgress fields, then control passes through TryStore and
 * Purchase_Continue to TestRoutine. After one second TestRoutine charges the product's price from
 * goldCoins, and PurchaseComplete reports the result to the callback and clears the inProgress
 * fields.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class StoreManager : MonoBehaviour {
	private static bool _created = false;
	
	public static StoreManager instance;

    private Dictionary<String, String> formattedPrices;

	public static List<StoreProduct> allProducts = new List<StoreProduct>(){
		new StoreProduct(){
			id = "warlords.warlord_ilmari",
			price = "299"
		},
		new StoreProduct(){
			id = "warlords.warlord_morrhos",
			price = "499"
		},
		new StoreProduct(){
			id = "warlords.warlord_aleana",
			price = "699"
		},
		new StoreProduct(){
			id = "warlords.home_tower.level2",
			price = "100"
		},
		new StoreProduct(){
			id = "warlords.home_tower.level3",
			price = "200"
		},
		new StoreProduct(){
			id = "warlords.epic_item",
			price = "99"
		},
		new StoreProduct(){
			id = "warlords.legendary_item",
			price = "199"
		},
		new StoreProduct(){
			id = "warlords.artifact_item",
			price = "699"
		},
		new StoreProduct(){
			id = "warlords.crystals_1.1",
			crystalShopID = 1,
			price = "299",
			description = "500;",
			title = "Bag of Crystals"
		},
		new StoreProduct(){
			id = "warlords.crystals_2",
			crystalShopID = 2,
			price = "499",
			description = "2000;24%",
			title = "Bag of Crystals"
		},
		new StoreProduct(){
			id = "warlords.crystals_3",
			crystalShopID = 3,
			price = "699",
			description = "4000;37%",
			title = "Bag of Crystals"
		},
		new StoreProduct(){
			id = "warlords.crystals_4",
			crystalShopID = 4,
			price = "999",
			description = "6000;41%",
			title = "Bag of Crystals"
		},
		new StoreProduct(){
			id = "warlords.crystals_5",
			crystalShopID = 5,
			price = "1299",
			description = "10000;50%",
			title = "Bag of Crystals"
		},
		new StoreProduct(){
			id = "warlords.crystals_6",
			crystalShopID = 6,
			price = "1999",
			description = "30000;66%",
			title = string.Empty
		}
	};
	
	public Dictionary<string, StoreProduct> storeProducts;
	
	public bool storeReady = false;
	
	void Awake () {
        
        if (!_created){
            // Only the first instance reaches this branch. Because _created is static, any
            // StoreManager created later, in this or another scene, is destroyed at once and
            // instance keeps pointing here.
            DontDestroyOnLoad(gameObject);
            _created = true;
            instance = this;
            
            Initialize();
        }
		else{				
			DestroyImmediate(gameObject);
		}
	}
	
	/// <summary>
	/// Unity runs this constructor when it creates the component, so the dictionaries and empty ids
	/// exist before Awake calls Initialize.
	/// </summary>
	public StoreManager()
    {
        formattedPrices = new Dictionary<String, String>();
        restoredResult = string.Empty;
		
		storeProducts = new Dictionary<string, StoreProduct>();
		
		inProgressProductID = string.Empty;
    }
	
	void AddToStoreProducts(string id, string title, string description, string price){

		StoreProduct product = null;
		
		// An existing entry is overwritten field by field, so adding the same id twice updates one
		// product instead of throwing.
		if (storeProducts.ContainsKey(id)){
			product = storeProducts[id];
		}
		else{
			product = new StoreProduct();
			storeProducts.Add(id, product);
		}

		product.id = id;
		product.title = title;
		product.description = description;
		product.price = price;
	}
	
	public string GetPrice(string productID){
		if (storeProducts.ContainsKey(productID)){
			return storeProducts[productID].price;
		}
		
		// Unknown ids, such as item ids for rarities that have no catalogue entry, return the text
		// "n/a" rather than a number.
		return "n/a";
	}
	
	public int GetItemPriceCrystals(Item item){
		// The int cast truncates toward zero, so a product of 62.5 becomes 62.
		return (int)(item.GetSellValue() * 5);
	}
	
	string inProgressProductID;
	System.Action<string, bool> inProgressCallback;
	bool inProgressAsConsumable = false;
	
	public void Purchase(string productID, bool asConsumable, System.Action<string, bool> callback){
		inProgressProductID = productID;
		inProgressCallback = callback;
		inProgressAsConsumable = asConsumable;
		
		TryStore(Purchase_Continue);
	}
	
	public void Purchase_Continue(bool canPurchase){
		// Either failure ends the purchase here. The callback gets false and the inProgress state
		// is cleared, so no purchase dialog opens.
		if (storeReady == false || canPurchase == false){
			inProgressCallback(inProgressProductID, false);
			inProgressProductID = string.Empty;
			inProgressCallback = null;
			
			return;
		}
		
		MEOutOfGame.instance.infoDialog.Show("Starting store purchase, please wait...", false);
		
		StartCoroutine(TestRoutine(inProgressProductID, inProgressCallback));
	}
	
	void PurchaseComplete(string productID, bool result, System.Action<string, bool> callback){
		// A completion that arrives with no purchase in progress, or with MEOutOfGame missing or
		// inactive, is dropped without calling the callback.
		if (inProgressProductID == string.Empty || MEOutOfGame.instance == null || MEOutOfGame.instance.gameObject.activeSelf == false){
			Debug.Log("Purchase complete misfired!");
			return;
		}
		
		if (result == true){
			MEOutOfGame.instance.infoDialog.Close();

			string eventID = "InAppPurchase";
			
			var eventParams = new Dictionary<string, string>();
			
			eventParams.Add("productID", productID);
			
			GameGlobal.RegisterEvent(eventID, eventParams);	

			callback(productID, result);
			inProgressProductID = string.Empty;
			inProgressCallback = null;
		}
		else{
			
			string eventID = "InAppPurchase_Failed";
			
			var eventParams = new Dictionary<string, string>();
			
			eventParams.Add("productID", productID);
			
			GameGlobal.RegisterEvent(eventID, eventParams);	
			
			// On failure the inProgress state is kept until the player dismisses this dialog.
			// OnCloseFailedDialog then sends false to the stored callback and clears the state.
			MEOutOfGame.instance.infoDialog.Show("Purchase failed! Sorry :(", true, OnCloseFailedDialog);
		}
	}
	
	void OnCloseFailedDialog(){
		inProgressCallback(inProgressProductID, false);
		inProgressProductID = string.Empty;
		inProgressCallback = null;
	}
	
	IEnumerator TestRoutine(string productID, System.Action<string, bool> callback){
		
		yield return new WaitForSeconds(1f);
		
		bool success = false;

		if (storeProducts.ContainsKey(productID)){
			
			StoreProduct prod = storeProducts[productID];
			
			// int.Parse throws on anything but integer text. Every price in allProducts is digits;
			// for example, "299" takes 299 from goldCoins.
			int price = int.Parse(prod.price);
			
			// When goldCoins is below the price, nothing is deducted and success stays false,
			// which leads to the failure dialog.
			if (PlayerState.instance.data.goldCoins >= price){
				PlayerState.instance.AddCoins(-price);
				success = true;
			}
		}

		PurchaseComplete(productID, success, callback);
	}
	
	public bool initInProgress = false;
	
	public void Initialize(){

		initInProgress = true;
		
		foreach (StoreProduct prod in allProducts){
			AddToStoreProducts(prod.id, prod.title, prod.description, prod.price);
			// storeReady becomes true on the first product, so an empty allProducts leaves the
			// store not ready.
			storeReady = true;
		}
	}
	
	public static List<string> GetConsumableProductIDs(){
		List<string> result = new List<string>();
		
		foreach(StoreProduct prod in allProducts){
			// consumable defaults to true and no entry in allProducts changes it, so all 14 ids
			// are returned.
			if (prod.consumable == true){
				result.Add(prod.id);
			}
		}
		
		return result;
	}
	
	public static string GetItemProductID(Item item){
		// The enum name is lowercased, so Rarity.Epic gives "warlords.epic_item". Epic, Legendary
		// and Artifact are the rarities with a matching catalogue entry.
		string result = "warlords."+item.rarity.ToString().ToLower()+"_item";
		
		return result;
	}
	
	public static List<string> GetCrystalPackIDs(){
		List<string> result = new List<string>();
		// Walks shop ids 1 to 9 in order and takes the first product for each, so the result
		// follows crystalShopID order and skips gaps. Products left at 0 are never included; the
		// current list yields the six crystal ids.
		for (int i=1; i<10; i++){
			StoreProduct tmp = allProducts.Where(a=>a.crystalShopID == i).FirstOrDefault();
			if (tmp != null){
				result.Add(tmp.id);
			}
		}
		
		return result;
	}
	
	public void RestorePurchases(){
		restoredResult = string.Empty;
		
		if (storeReady == false){
			MEOutOfGame.instance.infoDialog.Show("Store not available!", true);
			return;
		}
	}
	
	private string restoredResult;
	
	public void RestoreFinished(bool success){
		// On failure restoredResult is shown as the error text. On success an empty restoredResult
		// means nothing was restored; otherwise its contents are listed.
		if (success == false){
			MEOutOfGame.instance.infoDialog.Show("Restore failed!\nError: "+restoredResult, true);
		}
		else if (restoredResult == string.Empty){
			MEOutOfGame.instance.infoDialog.Show("No products to restore!"+restoredResult, true);
		}
		else{
			MEOutOfGame.instance.infoDialog.Show("Restored products: \n\n"+restoredResult, true);
		}
	}

	void OnDialogClose(){
		// Set when the player closes the connecting dialog, which ends TryStoreRoutine's wait loop
		// early.
		abortWaitStore = true;
	}
	
	public class StoreProduct{
		public string id;
		public string title;
		public string description;
		public string price;
        public int crystalShopID = 0;
		
		public bool consumable = true;
	}
	
	public void TryStore(System.Action<bool> callback){
		StartCoroutine(TryStoreRoutine(callback));
	}
	
	bool abortWaitStore = false;
	
	IEnumerator TryStoreRoutine(System.Action<bool> callback){
		
		// Without an active MEOutOfGame no dialog can be shown, so the request is refused at once.
		if (MEOutOfGame.instance == null || MEOutOfGame.instance.gameObject.activeSelf == false){
			callback(false);
			yield break;
		}
		
		if (storeReady == false){

			if (initInProgress == false){
				Initialize();
			}		
			
			float startWait = Time.realtimeSinceStartup;
			
			abortWaitStore = false;
			
			MEOutOfGame.instance.infoDialog.Show("Connecting to store, please wait...", true, OnDialogClose);
			
			// Waits one frame at a time until initInProgress clears, 10 seconds of real time pass,
			// or the player closes the dialog. realtimeSinceStartup keeps the wait independent of
			// Time.timeScale.
			while (initInProgress == true && Time.realtimeSinceStartup - startWait < 10 && abortWaitStore == false){
				
				
				yield return null;
			}
			
			MEOutOfGame.instance.infoDialog.Close();
		}
		
		if (storeReady == true){
			callback(true);
		}
		else{
			MEOutOfGame.instance.infoDialog.Show("Store not available!", true);
			
			// The false result is held back until the player has dismissed the "Store not
			// available!" dialog.
			while (MEOutOfGame.instance.infoDialog.gameObject.activeSelf == true){
				yield return null;
			}
			
			callback(false);
		}
	}
}
