using UnityEngine;

public class ButtonStartGame : MonoBehaviour {
	public UILabel pleaseWait;

	public void OnClick()
	{
		// Shows only the waiting text; the loading itself happens elsewhere.
		pleaseWait.text = "Please wait..loading";
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
