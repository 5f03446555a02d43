/*
 * A main-menu tab that shows a label, reacts to taps on its tab sprite and can be locked. While
 * enabled it listens for EasyTouchExt taps. A tap on the tab of an unlocked item reports its id to
 * MEOutOfGame.instance.ChooseMenuItem and plays a sound. Locking hides the label and swaps the tab
 * sprite.
 */
using UnityEngine;

public class MainMenuItem : MonoBehaviour 
{
	public UILabel nameLabel;
	public UISprite tab;
	public string id;
	public bool locked = false;
	
	// Use this for initialization
	void Start () {
		
	}
	
	void OnEnable()
	{
		EasyTouchExt.On_TapOrDoubleTap += OnSimpleTap;

	}

	void OnDisable()
	{
		EasyTouchExt.On_TapOrDoubleTap -= OnSimpleTap;
	}
	
	public void Init(string id, string displayName, int order){
		this.id = id;
		// Prefixing the order gives names such as 2 plus "Market" = "2Market", so a sort by name
		// follows the given order.
		gameObject.name = order.ToString()+id;
		tab.gameObject.name = id;
		nameLabel.text = displayName;
		UpdateLockStatus();
	}
	
	public void SetSelected(bool selected){
		// Locked items keep their tint; only unlocked ones switch between the dark selected color
		// and white.
		if (!locked){
			if (selected){
				tab.color = new Color(0.4f, 0.3f, 0.3f, 1f);
			}
			else{
				tab.color = new Color(1f, 1f, 1f, 1f);
			}
		}
	}
	
	void OnSimpleTap(Gesture gest, bool isDouble)
	{
		if (gest.pickObject == tab.gameObject){
			if (!locked){
				MEOutOfGame.instance.ChooseMenuItem(id);
				SoundPlayer.instance.PlaySound("UI", "PergamentButtonTap");
			}
		}
	}
	
	public void SetLocked(bool locked){
		this.locked = locked;
		
		UpdateLockStatus();
	}
	
	private void UpdateLockStatus(){
		nameLabel.gameObject.SetActive(!locked);
		if (locked){
			tab.spriteName = "TabScrollLock";
		}
		else{
			tab.spriteName = "TabScroll";
		}
	}
}
