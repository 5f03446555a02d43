/*
 * Runs the gambler chest screen. Buying a chest charges a price derived from the highest completed
 * difficulty and raises a saved chest count, capped at five, and the grid shows one chest object
 * per saved chest. Opening a chest lowers the count, generates an item of at least Magic rarity
 * near the player's difficulty, stashes it and shows it with sell or keep options. The count is
 * kept as a float in the player's stats and is created as 0 on first access.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GamblerManager : MonoBehaviour {
	static string _chestCountID = "gamblerChestCount";
	
	public UIGrid gamblerChestGrid;
	public GamblerChest gamblerChestPrefab;
	public ItemInfo itemInfoPrefab;
	public IconButton buyChest;
	public UILabel infoTextNoChests;
	public UILabel infoTextChests;

	// Use this for initialization
	void Start () {
	}
	
	void OnEnable() {
		ClearGrid();
		RefreshGrid();
		UpdatePrice();
	}

	void Update() {
		var chestCount = gamblerChestGrid.transform.childCount; 
		
		if (chestCount == 0) {
			infoTextChests.gameObject.SetActive(false);
			infoTextNoChests.gameObject.SetActive(true);
		}
		else {
			infoTextChests.gameObject.SetActive(true);
			infoTextNoChests.gameObject.SetActive(false);
		}			
	}
	
	int GetPrice() {
		var diff = PlayerState.instance.HighestDifficultyCompleted();
		var price = ItemExt.GetSellValue(diff, Rarity.Magic);
		price *= 3;
		// Rounds the tripled value up to the next multiple of ten: a sell value of 47 becomes 141,
		// then Ceil(14.1) gives 15, so the price is 150.
		price = Mathf.Ceil(price / 10);
		return (int)(price*10);
	}

	void UpdatePrice() {
		buyChest.SetLabelText("[ffffff]\u0084[-] "+GetPrice().ToString("0"));
	}

	void ClearGrid() {
		var children = new List<Transform>();
		foreach (Transform child in gamblerChestGrid.gameObject.transform) {
			children.Add( child );
		}
		
		// Moving each child out of the grid makes childCount drop at once, which RefreshGrid
		// relies on, because Destroy only takes effect later in the frame.
		foreach (var child in children) {
			child.parent = transform.root; // for the OnDestroy event (see Consumable.cs)
			Destroy(child.gameObject);
		}
	}
	
	void RefreshGrid() {
		// Only the chests missing from the grid are created, and a negative difference creates
		// none.
		int newChestCount = GetGamblerChests() - gamblerChestGrid.gameObject.transform.childCount;
		
		for (int i = 0; i < newChestCount; i++) {
			var chest = Instantiate(gamblerChestPrefab) as GamblerChest;
			chest.gameObject.AttachAndNormalize(gamblerChestGrid.gameObject);
		}
		
		var gridTransform = gamblerChestGrid.transform;
		gamblerChestGrid.repositionNow = true;
		// With 0 chests x is 150, with 2 chests it is 0, and with 5 chests it is -225.
		gridTransform.localPosition = new Vector3(150 - 75 * GetGamblerChests(), gridTransform.localPosition.y, gridTransform.localPosition.z); // center the frame
	}

	void InitGamblerChestsPlayerState() {
		var state = PlayerState.instance;

		if (!state.data.stats.ContainsKey(_chestCountID)) {
			state.data.stats.Add(_chestCountID, 0.0f);
			state.SaveData();
		}
	}
	
	int GetGamblerChests() {
		InitGamblerChestsPlayerState();
		return (int)PlayerState.instance.data.stats[_chestCountID];
	}
	
	void SetGamblerChests(int count) {
		InitGamblerChestsPlayerState();

		PlayerState.instance.data.stats[_chestCountID] = count;
		PlayerState.instance.SaveData();
		
	}
	
	private void OnIconButtonClicked(IconButton btn) {
		int chestCount = GetGamblerChests();
		
		// The cap is checked before the price, so a full grid never charges the player.
		if (chestCount >= 5) {
			MEOutOfGame.instance.infoDialog.Show("Cannot buy more! Open some chests first!", true);
			return;
		}
		
		var state = PlayerState.instance;
		if (state.data.goldCoins < GetPrice()) {
			MEOutOfGame.instance.infoDialog.Show("Not enough crystals!", true);
			return;
		}
		
		SoundPlayer.instance.PlaySound("UI", "BuyMagic");
		state.AddCoins(-GetPrice());
		SetGamblerChests(chestCount + 1);
		RefreshGrid();
	}
	
	void OnGamblerChestClicked(GamblerChest gc) {
		Destroy(gc.gameObject);
		SetGamblerChests(GetGamblerChests() - 1);
		
		var rarity = Rarity.Magic;
		
		PlayerState state = PlayerState.instance;
		
		var level = state.HighestDifficultyCompleted();
		// Random.Range with int arguments excludes the maximum, so the level shifts by -1, 0 or 1,
		// and difficulty 5 yields 4, 5 or 6.
		level += UnityEngine.Random.Range(-1,2);
		
		ItemManager.Init();
		var itm = ItemManager.instance.GenerateItemMinRarity(level, rarity);
		state.AddToStash(itm);
		SoundPlayer.instance.PlaySound("Battle", "Chest"+itm.rarity+"Drop");
		
		var infoDialog = Instantiate(itemInfoPrefab) as ItemInfo;
		infoDialog.ShowItem(itm, SellCallBack, ItemInfo.Options.SellKeep, string.Empty);
		infoDialog.OnKeepItemCallback = () => {
			HighlightManager.Set("menu.item.Inventory");
		};
	}
	
	
	void SellCallBack(Item item) {
		PlayerState.instance.SellItem(item);
	}
}
