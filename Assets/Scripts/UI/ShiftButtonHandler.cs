using UnityEngine;

public class ShiftButtonHandler : MonoBehaviour
{
	private UISprite mySprite;

	// Use this for initialization
	void Start ()
	{
		mySprite = GetComponent<UISprite>();
		// Starts hidden, and its touch handlers are hooked up only while it is active.
		gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		EasyTouch.On_TouchStart += OnTouchStart;
		EasyTouch.On_TouchUp += OnTouchUp;
	}

	private void OnDisable()
	{
		EasyTouch.On_TouchStart -= OnTouchStart;
		EasyTouch.On_TouchUp -= OnTouchUp;
	}
	
	
	// Update is called once per frame
	void Update ()
	{
		// Keys are polled before the sprite update, so a press shows the same frame.
		CheckKeyboard ();

		if (LevelEngine.ShiftState())
		{
			// Sprite and colour are set only on change; the off state is drawn at 70% alpha.
			if (mySprite.spriteName != "ShiftButtonON")
			{
				mySprite.spriteName = "ShiftButtonON";
				mySprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
		}
		else
		{
			if (mySprite.spriteName != "ShiftButtonOFF")
			{
				mySprite.spriteName = "ShiftButtonOFF";
				mySprite.color = new Color(1.0f, 1.0f, 1.0f, 0.7f);
			}
		}
	}

	/// <summary>
	/// Check for shift keys, and set the button accordingly.
	/// </summary>
	void CheckKeyboard()
	{
		KeyCode sKey = KeyCode.S;
		KeyCode shiftRight = KeyCode.RightShift;
		
		//see if the key state is down or up, and select the unit accordingly
		bool isDown = Input.GetKeyDown(sKey) || Input.GetKeyDown(shiftRight);
		if (isDown)
		{
			LevelEngine.SetShiftState(true);
			
			//Deselect all units, we are in shift select mode
			LevelEngine.instance.GetUnitManager().DeselectAll(true);
		}
		
		// Releasing either key ends shift mode, even if the other is still held.
		bool isUp = Input.GetKeyUp(sKey) || Input.GetKeyUp(shiftRight);
		if (isUp)
		{
			LevelEngine.SetShiftState(false);
		}
	}
	
	/// <summary>
	/// A touch only sets shift state; unlike the keys, it does not deselect units.
	/// </summary>
	private void OnTouchStart(Gesture gest)
	{
		if (gest.pickObject != gameObject)
			return;			
		
		LevelEngine.SetShiftState (true);
	}

	private void OnTouchUp(Gesture gest)
	{
		if (gest.pickObject != gameObject)
			return;	
		
		LevelEngine.SetShiftState(false);
	}
	
}
