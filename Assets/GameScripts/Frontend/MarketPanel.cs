/*
 * Market screen that lists the player's current stock and handles buying. Each enable rebuilds the
 * grid from PlayerState stock, keeping only items that ItemVisibleInMarket accepts for the highest
 * completed difficulty. Update watches the restock timer and runs one restock coroutine at a time,
 * which regenerates the stock and rebuilds the grid. A buy goes from BuyButtonClicked to an
 * ItemInfo popup, then to BuyItemCallbackCrystals, which pays from goldCoins and hands off to
 * StoreCallback through the shared purchasingItem field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MarketPanel : MonoBehaviour 
{
	public UIGrid myItemGrid;
	public MarketItem marketItemPrefab;
	public RestockLabel myRestockLabel;
	public ItemInfo itemInfoPrefab;
	public UIDraggablePanel draggablePanel;
	
	bool restockRunning = false;
	Item purchasingItem;

	void OnEnable(){
		RefreshGrid();
	}

	void RefreshGrid(){
		ClearGrid();
		FillGrid();
	}
	
	void ClearGrid(){
		for (int i=0; i<myItemGrid.gameObject.transform.childCount;i++){
			// Destroy is deferred to the end of the frame, so childCount stays fixed while this
			// loop runs and every child is visited.
			Destroy(myItemGrid.gameObject.transform.GetChild(i).gameObject);
		}
	}
	
	void FillGrid(){
		PlayerState ps = MEOutOfGame.instance.playerState;
		List<Item> stockEquipment = ps.GetStockItems();
		
		
		float highestCompleted = PlayerState.instance.HighestDifficultyCompleted();
		
		foreach(Item item in stockEquipment){
			if (MEOutOfGame.instance.playerState.ItemVisibleInMarket(item, highestCompleted)){
				AddToGrid(item);
			}
		}
		
		myItemGrid.repositionNow = true;
	}

	
	void AddToGrid(Item item){
		
		MarketItem marketItem = Instantiate(marketItemPrefab) as MarketItem;
		
		marketItem.gameObject.AttachAndNormalize(myItemGrid.gameObject);
		
		marketItem.SetItem(item);
		
		string rarityPrefix = string.Empty;
		
		if (item.rarity == Rarity.Artifact){
			rarityPrefix = "1";
		}
		else if (item.rarity == Rarity.Legendary){
			rarityPrefix = "2";
		}
		else if (item.rarity == Rarity.Epic){
			rarityPrefix = "3";
		}

		// Builds a sort key from "1", "2" or "3" for Artifact, Legendary or Epic, then 100 minus
		// the level as two digits. A Legendary at level 12 becomes "2-88" and one at level 30
		// becomes "2-70", so an alphabetical order puts the better rarity first and, within a
		// rarity, the higher level first. Other rarities get no digit, for example "-88".
		rarityPrefix = rarityPrefix+"-"+((100f-item.level).ToString("00"));
		
		marketItem.gameObject.name = rarityPrefix;
	}
	
	void Update () {
		if (MEOutOfGame.instance.playerState.TimeToRestock().TotalSeconds <= 0){
			// restockRunning stops later frames from starting a second coroutine while the timer
			// is still at or below zero.
			if (restockRunning == false){
				restockRunning = true;
				StartCoroutine( RestockNow());
			}
		}
	}
	
	IEnumerator RestockNow(){

		myRestockLabel.restocking = true;

		myItemGrid.gameObject.SetActive(false);
		
		// Waiting one frame lets the hidden grid and the restocking label show before
		// GenerateStock runs.
		yield return null;

		MEOutOfGame.instance.playerState.GenerateStock();

		myItemGrid.gameObject.SetActive(true);
		
		myRestockLabel.restocking = false;
		
		RefreshGrid();
		
		draggablePanel.ResetPosition();
		
		restockRunning = false;
	}
	
	void BuyButtonClicked(Item item){
		ItemInfo itemInfo = Instantiate(itemInfoPrefab) as ItemInfo;

		String productID = StoreManager.GetItemProductID(item);
		
		string priceStr = item.GetBuyValue().ToString() + "[ffffff]\u0084[-]";
		
		itemInfo.ShowItem(item, BuyItemCallbackCrystals, ItemInfo.Options.BuyBack, priceStr);
	}

    void BuyItemCallback(Item item){
        purchasingItem = item;

        String productID = StoreManager.GetItemProductID(item);
        StoreManager.instance.Purchase(productID, true, StoreCallback);
    }

    void BuyItemCallbackCrystals(Item item){
        purchasingItem = item;

        float itemPrice = item.GetBuyValue();

        // The purchase goes through only when the price is within goldCoins. Otherwise the item
        // stays in stock and a dialog reports the shortfall.
        if (itemPrice <= PlayerState.instance.data.goldCoins){

            PlayerState.instance.AddCoins(-item.GetBuyValue());

            // An empty id is enough here because StoreCallback reads only success and
            // purchasingItem.
            StoreCallback(string.Empty, true);

        }
        else{

           MEOutOfGame.instance.infoDialog.Show("Not enough crystals!", true);
        }
    }
	
	void StoreCallback(string id, bool success){
		if (success){
			MEOutOfGame.instance.playerState.AddToStash(purchasingItem);
			MEOutOfGame.instance.playerState.RemoveFromStock(purchasingItem);
			
			RefreshGrid();
			
			SoundPlayer.instance.PlaySound("UI", "KeepItem");

			MEOutOfGame.instance.infoDialog.Show("Item added to stash! Thank you!", false);
			
			StartCoroutine(PurchaseComplete());
		}
	}
	
	/// <summary>
	/// Rebuilds the grid again after one second and closes the thank-you dialog.
	/// </summary>
	IEnumerator PurchaseComplete(){
		yield return new WaitForSeconds(1);
		RefreshGrid();

		MEOutOfGame.instance.infoDialog.Close();
	}	
}
