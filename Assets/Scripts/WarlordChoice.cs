/*
 * One warlord portrait in a selection list. Each frame, Update compares its id with PlayerState's
 * active warlord and sets the chosen mark from that. The mark therefore follows the saved choice
 * rather than the UI selection, which SetSelected toggles separately through the selection sprite.
 */
using UnityEngine;

public class WarlordChoice : MonoBehaviour {

	public UISprite icon;
    public UISprite selection;
	public string warlordID;
	public UILabel chosenLabel;

	void Start() {

	}

	public void SetChosen(bool chosen) {
		if(chosen) {
			chosenLabel.text = "\u0093";
		} else {
			chosenLabel.text = string.Empty;
		}
	}

	void Update() {
		var activeWarlordID = PlayerState.instance.GetActiveWarlord().id;
		if(activeWarlordID == warlordID) {
			SetChosen(true);
		} else {
			SetChosen(false);
		}
	}

	public void SetWarlord(string warlordID, int order) {
		this.icon.spriteName = warlordID + "Head";
		// The object name is the order index followed by the id, so for order 2 the name starts
		// with "2".
		this.gameObject.name = order.ToString() + warlordID;
		this.warlordID = warlordID;

        var hl = GetComponent<Highlight>();
        if(null != hl) {
            hl.id = "warlords.icon." + warlordID.ToLower();
        }
	}
	
	public void SetSelected(bool selected) {
		this.selection.gameObject.SetActive(selected);

        if(selected) {
            // Built from the same lowercased id that SetWarlord gave the Highlight, so selecting
            // this portrait clears that highlight.
            var highlightId = "warlords.icon." + warlordID.ToLower();
            HighlightManager.Clear(highlightId);
        }
	}

	public bool IsSelected() {
		return this.selection.gameObject.activeSelf;
	}
	
}
