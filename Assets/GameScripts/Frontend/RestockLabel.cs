/*
 * Label that shows a restocking message while MarketPanel flags a restock, and otherwise the time
 * left until new stock, refreshed every frame.
 */
using UnityEngine;
using System;

public class RestockLabel : MonoBehaviour {
	
	UILabel myLabel;
	public bool restocking = false;

	// Use this for initialization
	void Start () {
		myLabel = gameObject.GetComponent<UILabel>();
	}
	
	// Update is called once per frame
	void Update () {
		if (restocking){
			myLabel.text = "Restocking, please wait...";
			return;
		}
		
		TimeSpan timeToRestock = MEOutOfGame.instance.playerState.TimeToRestock();
		
		// Only the Hours, Minutes and Seconds parts are shown, so 1 h 5 min 9 s reads "01:05:09"
		// and whole days are not displayed.
		string timeString = string.Format("{0:00}:{1:00}:{2:00}", 
                                  timeToRestock.Hours, 
                                  timeToRestock.Minutes, 
                                  timeToRestock.Seconds);
		
		myLabel.text = "Time to new stock - "+timeString;
	}
}
