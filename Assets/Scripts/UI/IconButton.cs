using UnityEngine;


/// <summary>
/// This class is the wrapper around a simple button to handle states for polished buttons.
/// Scales up on Press, Down on unpress.  Send the IconButtonClicked on up.
/// If something has value for nID or bID, these will be sent during the click.
/// </summary>
public class IconButton : MonoBehaviour 
{
	/// <summary>
	/// This number will be sent to the parent upon click.
	/// </summary>
	public float nID;
	/// <summary>
	/// This number will be sent to the parent upon click.
	/// </summary>
	public string sID;
	
	/// <summary>
	/// Sound to play when pressed.  Normally "ButtonTap"
	/// </summary>
	public string tapSound;
	
	/// <summary>
	/// My sprite icon to use, sure - we could just use the gameobject name to find the icon using NGUI Find -
	/// but it's better to attach it on awake like this.
	/// </summary>
	public UISprite iconSprite;
	
	/// <summary>
	/// State for setting it's true scale back on key release.
	/// </summary>
	private bool enlarged;
	
	/// <summary>
	/// Scaling to press at.
	/// </summary>
	public float pressSize = 1.1f;	
	
	/// <summary>
	/// The original scale of the object - records on the press call.
	/// </summary>
	private Vector3 savedSize = Vector3.zero;
	
	
	// Use this for initialization
	private void Awake()
	{
		// Attach my "Icon" child sprite to us.
		Transform icon = gameObject.transform.FindChild("Icon");
		if (icon != null)
		{
			iconSprite = icon.gameObject.GetComponent<UISprite>();
		}
	}
	private void OnEnable()
	{
		EasyTouchExt.On_TapOrDoubleTap += OnSimpleTap;
		EasyTouch.On_TouchStart += OnTouchDown;
		EasyTouch.On_TouchUp += OnTouchUp;
	}
	
	private void OnDisable()
	{
		EasyTouchExt.On_TapOrDoubleTap -= OnSimpleTap;
		EasyTouch.On_TouchStart -= OnTouchDown;
		EasyTouch.On_TouchUp -= OnTouchUp;
		
		
		// If the button is disabled mid-press, this restores its scale; otherwise it would come
		// back enlarged.
		if (enlarged)
		{
			gameObject.transform.localScale = savedSize;
			enlarged = false;
		}
	}
	
	private void OnTouchDown(Gesture gest)
	{
		// Touch events are global; each button reacts only to touches that picked itself.
		if (gest.pickObject != gameObject)
			return;
		
		// savedSize is captured only when not already enlarged. Repeated touch-downs then cannot
		// compound the scale (1.1 × 1.1).
		if (!enlarged)
		{
			savedSize = gameObject.transform.localScale;
			gameObject.transform.localScale = savedSize * pressSize;
			enlarged = true;
		}
	}

	private void PlayTap()
	{
		SoundPlayer player = SoundPlayer.instance;
		// "none" plays nothing, null or empty plays the default "ButtonTap", and any other value
		// plays that sound.
		if (!string.IsNullOrEmpty(tapSound) && tapSound != "none")
		{
			player.PlaySound("UI", tapSound, 1f, false);
		}
		else if (string.IsNullOrEmpty(tapSound))
		{
			player.PlaySound("UI", "ButtonTap", 1f, false);
		}
	}

	
	private void OnTouchUp(Gesture gest)
	{
		// A release over another object leaves the button enlarged until a later release on it, or
		// OnDisable.
		if (gest.pickObject != gameObject)
			return;
		
		if (enlarged)
		{
			gameObject.transform.localScale = savedSize;
			enlarged = false;
		}
	}
	
	private void OnSimpleTap(Gesture gest, bool isDouble)
	{
		if (gest.pickObject != gameObject)
			return;

		PlayTap();
		// Passes this, so the receiver can read nID and sID. No error occurs if no ancestor
		// handles it.
		gameObject.SendMessageUpwards("OnIconButtonClicked", this, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Helper to set the label in the icon.  There should be a label attached as "Label" under the icon...
	/// </summary>
	/// <param name="text">Text.</param>
	public void SetLabelText(string text)
	{
		UILabel labelNode = gameObject.transform.FindChild("Label").GetComponent<UILabel>();
		if (labelNode != null)
		{
			labelNode.text = text;
		}
	}
	
	/// <summary>
	/// Allows us to change the icon's sprite from the attached icon child sprite sprite.
	/// </summary>
	/// <param name="spriteName">Sprite name.</param>
	public void SetIconSprite(string spriteName)
	{
		if (iconSprite != null)
		{
			iconSprite.spriteName = spriteName;
		}
	}
}
