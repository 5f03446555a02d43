using UnityEngine;

public class TestCredits : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Paired with OnDisable so the static event never calls a disabled component.
	/// </summary>
	void OnEnable()
	{
		EasyTouchExt.On_TapOrDoubleTap+=OnSimpleTap;
	}
	
	void OnDisable()
	{
		EasyTouchExt.On_TapOrDoubleTap-=OnSimpleTap;
	}
	
	void OnSimpleTap(Gesture gest, bool isDouble)
	{
		if (gest.pickObject == null)
			return;
		if (gest.pickObject.name == "CloseButton")
		{
			Debug.Log("Sasa");
			Application.LoadLevel("OutOfGame");			
		}
	}
}
