/*
 * Store badges. While enabled, the component listens for EasyTouch simple taps. A tap on an object
 * named "AppStore" or "GooglePlay" opens the matching store URL in a new browser window, using
 * JavaScript run through Application.ExternalEval. Taps on nothing or on any other object are
 * ignored.
 */
using UnityEngine;

public class StoreButtons : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		bool isAndroid = false;
		isAndroid = true;
		
		gameObject.SetActive(isAndroid);
	}
	
	void OnEnable()
	{
		Debug.Log("Set handler");
		EasyTouch.On_SimpleTap += OnSimpleTap;
	}
	
	void OnDisable()
	{
		EasyTouch.On_SimpleTap -= OnSimpleTap;
	}
	
	void OnSimpleTap(Gesture gest)
	{
		if (gest.pickObject == null){
			return;
		}
		
		string url = string.Empty;
		
		if (gest.pickObject.name == "AppStore"){
			url = MEOutOfGame._StorePath_IOS;
		}
		else if ( gest.pickObject.name == "GooglePlay"){
			url = MEOutOfGame._StorePath_Android;
		}
		else{
			return;
		}
		
		string javaScript = "window.open('"+url+"','_blank')";
		Application.ExternalEval(javaScript);
	}
	
	void Start () {
	
	}
}
