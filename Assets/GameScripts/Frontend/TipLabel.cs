/*
 * On its first Update, sets the label on this object to "TIP: " plus a random tip from a
 * TipsManager on the same object. With no TipsManager or no valid tip, the text is left unchanged.
 */
using UnityEngine;

public class TipLabel : MonoBehaviour {
	
	bool needsUpdate = true;
    	
	void Start () {
		needsUpdate = true;
	}
	
	void Update () {
		if (needsUpdate){
			TipsManager tipsManager = GetComponent<TipsManager>();
			UILabel label = GetComponent<UILabel>();
			
			if (tipsManager != null){
				TipsManager.Tip tip = tipsManager.GetRandomTip();
				if (tip != null){
					label.text = "TIP: "+tip.text;
				}
			}
			
			needsUpdate = false;
		}	
	}
}
