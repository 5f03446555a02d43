/*
 * Runs a popup that shows one item's stats, with a sell/keep or buy-back pair of buttons and a
 * compare toggle. Awake finds the named child widgets. ShowItem then sets up the popup: it places
 * it under the UI camera, fills the labels and sets up the buttons for the chosen option. The
 * compare button cycles compareMode, and FillItemStats rebuilds three aligned columns: stat names,
 * this item's values and the equipped item's values. Any button other than compare closes the
 * popup, which destroys it and calls the stored callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemInfo : MonoBehaviour
{
	/// <summary>
	/// OnCloseCallback fires on every close, and OnKeepItemCallback fires only in SellKeep mode
	/// when no sale has cleared it.
	/// </summary>
	public Action OnCloseCallback;
	public Action<Item> OnActionCallback;
	public Action OnKeepItemCallback;
	
	public Item 			myItem;
	
	public enum Options
	{
		SellKeep,
		BuyBack 
	}
	public Options			options;
	
	IconButton				actionButton;
	IconButton				backButton;
	UILabel					labelName;
	UILabel					labelRarity;
	UIItemIcon				itemIcon;
	public 	IconButton		compareButton;
	
	/// <summary>
	/// 0 means no comparison, 1 compares with the first slot for the item's type, and 2 compares
	/// with the next slot, which is used only for rings.
	/// </summary>
	int						compareMode = 0;
	
	// Use this for initialization
	void Awake ()
	{
		actionButton = transform.FindChild( "SellButton" ).gameObject.GetComponent<IconButton>();
		// The action button stays hidden until ShowItem turns it on for one of the two options.
		actionButton.gameObject.SetActive( false );
		
		backButton = transform.FindChild( "KeepButton" ).gameObject.GetComponent<IconButton>();
		labelName = transform.FindChild( "LabelName" ).gameObject.GetComponent<UILabel>();
		
		labelRarity = transform.FindChild( "LabelRarity" ).gameObject.GetComponent<UILabel>();
		itemIcon = transform.FindChild( "ItemIcon" ).gameObject.GetComponent<UIItemIcon>();
		itemIcon.SetInteraction( false );
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	void OnCloseButtonClicked()
	{
		// Unity removes the object only at the end of the frame, so the callbacks below still run.
		Destroy( gameObject );
		if ( OnCloseCallback != null ) {
			OnCloseCallback();
		}
		if ( options == Options.SellKeep &&
			 OnKeepItemCallback != null ) {
			OnKeepItemCallback();
		}
	}
	
	void OnIconButtonClicked( IconButton ib )
	{
		if ( ib.gameObject.name == "CompareButton" ) {
			// A ring cycles 0, 1, 2, 0, while any other type cycles 0, 1, 0.
			if ( compareMode == 0 ) {
				compareMode = 1;
			}
			else if ( compareMode == 1 &&
					  myItem.type == "ring" ) {
				compareMode = 2;
			}
			else {
				compareMode = 0;
			}
			
			FillItemStats();
			UpdateCompareLabel();
		}
		else {
			if ( ib.gameObject.name == "SellButton" ) {
				if ( OnActionCallback != null ) {
					OnActionCallback( myItem );
				}
				if ( options == Options.SellKeep ) {
					// Clearing this callback means the close that follows reports the sale but not
					// a keep.
					OnKeepItemCallback = null;
				}
			}
			// Both the sell button and the keep/back button end up closing the popup.
			OnCloseButtonClicked();
		}
	}

	void ShowItemInit()
	{
		// The popup is parented to the camera under the first UIRoot, at unit scale and 500 units
		// toward the camera.
		transform.parent = UIRoot.list[0].GetComponentInChildren<Camera>().transform;
        
		transform.localScale = new Vector3( 1.0f, 1.0f, 1 );
		transform.localPosition = new Vector3( 0.0f, 0.0f, -500.0f );
		
		FillItemStats();
		Color	rarityColor = ItemExt.rarityColors[ myItem.rarity ];
		labelName.color = rarityColor;
		labelName.text = myItem.name;
		labelRarity.text = string.Format( "{0} {1}\nLevel {2}", myItem.rarity.ToString(), 
										  	ItemManager.instance.itemTypes[ myItem.type ].typeDisplayName,
										  	myItem.level );
		labelRarity.color = rarityColor;
		itemIcon.SetItem( myItem );
	}
	
	public void ShowItem( Item item, Action<Item> OnActionCallback, Options options, string actionText = "" )
	{
		myItem = item;
		this.OnActionCallback = OnActionCallback;
		this.options = options;
		ShowItemInit();

		if ( options == Options.SellKeep ) {
			// With no action text, SellKeep mode shows the item's sell price on the action button.
			if ( string.IsNullOrEmpty( actionText ) ) {
				SetItemCost();
			}
			else {
				actionButton.SetLabelText( actionText );
			}
			actionButton.gameObject.SetActive( true );
			backButton.SetIconSprite( "KeepIKON25.4" );
			backButton.SetLabelText( "Keep" );
			actionButton.SetIconSprite( "SellIKON25.4" );
			actionButton.tapSound = "SellItem";
			backButton.tapSound = "KeepItem";
		}

		if ( options == Options.BuyBack ) {
			actionButton.SetLabelText( actionText );
			actionButton.gameObject.SetActive( true );
			backButton.SetIconSprite( "BackIKON26.4" );
			backButton.SetLabelText( "No, thanks" );
			actionButton.SetIconSprite( "BuyDollars" );
			actionButton.tapSound = "BuyCash";
			backButton.tapSound = "WindowClose";
		}

		// This call needs myItem to be set, which is why it comes after ShowItem has stored the
		// item.
		CheckCompareEnabled();
	}

	string GetAffixIcon(string affixName)
	{
		AffixDef aDef = null;
		string  iconCode = string.Empty;
		if ( ItemManager.instance.affixes.ContainsKey( affixName ) ) {
			aDef = ItemManager.instance.affixes[ affixName ];
		}
		// The icon comes from the affix's first affected stat. The result is an empty string if
		// the affix is unknown, has no stats, or has no display entry.
		if ( aDef != null && aDef.affectedStats.Count>0) {
			string statSimpleName = aDef.affectedStats[0];
			UnitStatList.Disp disp = UnitStatList.GetDispForStat(statSimpleName);
			if (disp!=null) iconCode = disp.iconCode;
 		}
		return iconCode;
		
	}
	
	public void CheckCompareEnabled()
	{
		Item	compareItem = null;
		Item	compareItem2 = null;
		
		int		slotIndex = PlayerState.instance.GetSlotForType( myItem.type );
		// A slot index of -1 leaves the compare button as it was. A ring is also checked against
		// the slot after the first.
		if ( slotIndex != -1 ) {
			compareItem = PlayerState.instance.GetItem( slotIndex );
			if ( myItem.type == "ring" ) {
				compareItem2 = PlayerState.instance.GetItem( slotIndex+1 );
			}
	
			// The compare button is hidden when the shown item is already equipped in the slot
			// being compared.
			if ( myItem == compareItem ||
				 myItem == compareItem2 ) {
				compareButton.gameObject.SetActive( false );
			}
			else {
				compareButton.gameObject.SetActive( true );
			}
		}
	}
	
	public void FillItemStats()
	{
		string	outString = "";
		string	valString = "";
		string	valString2 = "";
		
		Dictionary<string, AffixApp>	statDict = myItem.ToStatNameApps();
		List<string>					affixNames = statDict.Keys.ToList<string>();

		Item							compareItem = null;
		Dictionary<string, AffixApp>	statDictC = new Dictionary<string, AffixApp>();
		
		if ( compareMode > 0 ) {
			int		slotIndex = PlayerState.instance.GetSlotForType( myItem.type );
			if ( slotIndex != -1 ) {
				if ( compareMode == 2 ) {
					// Mode 2 compares with the second ring slot, one past the first.
					slotIndex++;
				}
				compareItem = PlayerState.instance.GetItem( slotIndex );
			}
		}
		// The key list is a union: this item's affixes come first, followed by affixes found only
		// on the compared item.
		if ( compareItem != null ) {
			statDictC = compareItem.ToStatNameApps();
			foreach( string dictKey in statDictC.Keys ) {
				if ( !affixNames.Contains( dictKey ) ) {
					affixNames.Add( dictKey );
				}
			}
		}

		// Each affix adds exactly one line to all three columns so the rows line up, and a side
		// without that affix gets a blank line. When both items have the affix, the compared
		// item's stat name is the one used.
		foreach( string affixName in affixNames ) {
			
			string statName = "";
			if ( statDict.ContainsKey( affixName ) ) {
				statName = statDict[ affixName ].statSimpleName+"\n";
				valString = valString + " [ffffff]"+GetAffixIcon(affixName)+" +" + statDict[ affixName ].DisplayValue() + "[-] \n";
			}else{
				valString = valString + "\n";
			}
			
			if ( statDictC.ContainsKey( affixName ) ) {
				statName = statDictC[ affixName ].statSimpleName+"\n";
				valString2 = valString2 + " [ffffff]"+GetAffixIcon(affixName)+" +" + statDictC[ affixName ].DisplayValue() + "[-] \n";
			}else{
				valString2 = valString2 + "\n";
			}
			
			outString = outString + statName;
		}
		
		// The columns are found by child label name, and FirstOrDefault returns null if a label is
		// missing.
		UILabel labelStat = GetComponentsInChildren<UILabel>().Where(a=>a.name=="InfoTextNames").FirstOrDefault();
		UILabel labelVal = GetComponentsInChildren<UILabel>().Where(a=>a.name=="InfoTextValues").FirstOrDefault();
		UILabel labelVal2 = GetComponentsInChildren<UILabel>().Where(a=>a.name=="InfoTextValues2").FirstOrDefault(); 
		labelStat.text = outString;
		labelVal.text = valString;
		labelVal2.text = valString2;
	}
	
	void UpdateCompareLabel()
	{
		if ( compareMode == 0 ) {
			compareButton.SetLabelText( "Compare" );
		}
		else {
			string	text = string.Empty;
			if ( myItem.type == "armor" ) {
				text = "Armor";
			}
			else if ( myItem.type == "sword" ) {
				text = "Sword";
			}
			else if ( myItem.type == "amulet" ) {
				text = "Amulet";
			}
			else if ( myItem.type == "ring" ) {
				// Produces "Ring 1" or "Ring 2", matching the slot being compared.
				text = "Ring " + compareMode;
			}
			compareButton.SetLabelText( text );
		}
	}
	
	void SetItemCost()
	{
		// The label shows the sell value followed by a white colour tag and one more character.
		actionButton.SetLabelText( "Sell " + ItemExt.GetSellValue( myItem ) + "[ffffff]\u0084" );
	}
}
