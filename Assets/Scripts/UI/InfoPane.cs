using System.Linq;
using UnityEngine;

/// <summary>
/// Info pane to notify user of something
/// </summary>
public class InfoPane : MonoBehaviour 
{
	public delegate void InfoPaneClosedHandler();
	
	/// <summary>
	/// Subcribe to be notified by the Pane's close button being pressed.
	/// </summary>
	public static event InfoPaneClosedHandler OnInfoPaneClosed;

	public GameObject myCloseButton;

	/// <summary>
	/// Content that we are showing
	/// </summary>
	private GameObject content;
	/// <summary>
	/// Background panel
	/// </summary>
	private GameObject background;
	/// <summary>
	/// true iff we are paused.
	/// </summary>
	private bool paused;
	/// <summary>
	/// time to hide contents 
	/// </summary>
	private float hideTime = float.MaxValue;
	/// <summary>
	/// position of the pane before a large pane moved it
	/// </summary>
	private Vector3? homePos;
	
	/// <summary>
	/// Setup our child gameobject references 
	/// </summary>
	void Start()
	{
		background = GetComponentInChildren<UISlicedSprite>().gameObject;
	}
	
	/// <summary>
	/// Set the contents of the inforpane.
	/// </summary>
	/// <param name="content">Content.</param>
	/// <param name="center">Should this be in the center of the screen true/false.</param>
	/// <param name="large">Large pane, or small</param>
	/// <param name="pause">Pause the game while this is showing</param>
	/// <param name="closable">Show the close/continue button?</param>
	public void SetContent(GameObject content, bool center, bool large, bool pause, bool closable = true)
	{
		// Content that is not centred sits at this local offset.
		Vector2 bottomCenter = new Vector2(-350.0f, 0.0f);

		myCloseButton.SetActive(closable);

		// Clean up the old
		if (this.content != null)
		{
			// Replacing content also drops every close subscriber, so listeners must subscribe
			// after SetContent, not before.
			Destroy(this.content);
			// clear out the subscription list
			InfoPane.OnInfoPaneClosed = null;
		}
		
		// Change the content
		this.content = content;
		
		// Reposition the content
		Transform contentTransform = this.content.transform;
		Vector3 saveScale = contentTransform.localScale;  //Record this before we attach to us, attaching kind of screws it up
		
		contentTransform.parent = gameObject.transform;
		if (!center)
		{
			contentTransform.localPosition = bottomCenter;
		}
		else
		{
			contentTransform.localPosition = Vector3.zero;
		}
		//Need to bump Z up a bit			
		contentTransform.localPosition += new Vector3(0,0,-20);
	
		// Normalize this out - it was probably Instantiate()'d
		contentTransform.localScale = saveScale;
		
		//Force the layer to what it should be..
		content.layer = gameObject.layer;
		
		// Show it
		ShowPane(0, large, pause);

		
	}
	
	/// <summary>
	/// Set the amount of time to show this pane for.
	/// </summary>
	/// <param name="duration">Duration.</param>
	public void SetDuration(float duration)
	{
		// If we want duration - ok, official length is (startTime + duration)
		if (duration > 0)
		{
			// Example: duration 3 at time 10 hides on the first Update at or after 13. Time.time
			// stops while timeScale is 0, so a paused pane never times out.
			hideTime = Time.time + duration;
		}
		else
			hideTime = float.MaxValue;  //Infinity
	}

	/// <summary>
	/// Turn some string into a basic pane content showing text (and only text)
	/// </summary>
	/// <param name="text">Text.</param>
	/// <param name="duration">time to show for.  0 == forever.</param>
	public static void ShowText(string text, float duration)
	{
		InfoPane infoPane = LevelEngine.instance.infoPane;
		UILabel label = NGUITools.AddChild<UILabel>(infoPane.gameObject);
		// SetContent restores the scale recorded before reparenting, so this scale survives.
		label.transform.localScale = new Vector3(24,24,1);
		// Make the pane display
		infoPane.HidePane();
		infoPane.SetContent(label.gameObject, true, false, false, true);
		// Must come after SetContent, because ShowPane inside it resets the duration to forever.
		infoPane.SetDuration(duration);
		// Make the content
		label.font = LevelEngine.instance.library.bigFont;
		label.pivot = UIWidget.Pivot.Center;
		label.text = text;
		label.color = new Color(1,1,1);
		label.effectStyle = UILabel.Effect.Shadow;
		label.effectDistance = new Vector2(4,4);
	}
	
	/// <summary>
	/// Actually display the content pane.
	/// </summary>
	/// <param name="duration">Duration to show, or 0 for forever</param>
	/// <param name="large">True for a large box with space, false for a small box</param>
	/// <param name="pause">Pause the game while this is showing</param>
	public void ShowPane(float duration, bool large, bool pause)
	{
		// Update our cached background variable
		background = GetComponentsInChildren<UISlicedSprite>(true).FirstOrDefault().gameObject;
		// Store the original scale of our background panel so we can change it later
		Vector3 saveBGScale = background.transform.localScale;
		
		// Store the original position of our info pane, so we can change it later
		if (homePos == null) homePos = transform.localPosition;
		// homePos is taken only once, so a small pane goes back to the original spot even after a
		// large pane moved it onto CenterPanel.
		Vector3 saveHomePos = homePos.Value;
		
		// Store the original position of the close button so we can change it later
		GameObject buttonGO = transform.FindChild("CloseButton").gameObject;	// The action button
		Vector3 saveButtonLoc = buttonGO.transform.localPosition;
		
		// Large: background height 300, pane on CenterPanel at z -200, button at y 127. Small:
		// height 90, pane at y 47 on its home spot, button at y 27. Only y changes on the button.
		if (large) // requesting a big panel
		{	
			// find 'new' positions for it
			GameObject centerPanel = GameObject.Find("CenterPanel");
			
			// set the new scale to its original width but of new height '300'
			background.transform.localScale = new Vector3(saveBGScale.x, 300.0f, saveBGScale.z); 
			
			// set the new home position to the position of the central panel
			transform.position = centerPanel.transform.position;
			
			// move the info pane back so that it shows up above the new central panel
			Vector3 position = transform.localPosition;
			transform.localPosition = new Vector3(position.x, position.y, -200); 
			
			// set the new location for the close button - it will be off to the right with the smaller panel
			buttonGO.transform.localPosition = new Vector3(saveButtonLoc.x, 127.0f, saveButtonLoc.z);
		}
		else // requesting a smaller panel
		{
			// set the new scale to a smaller height
			background.transform.localScale = new Vector3(saveBGScale.x, 90.0f, saveBGScale.z); 
			
			// move the info pane up so that it shows up above the bottom left action bar
			transform.localPosition = new Vector3(saveHomePos.x, 47.0f, saveHomePos.z);
			
			// put the close button back in its original place, at the bottom of the non-expanding panel
			buttonGO.transform.localPosition = new Vector3(saveButtonLoc.x, 27.0f, saveButtonLoc.z);
		}
		
		// Make the root node visible.
		gameObject.SetActive(true);
		
		// Setup the timer for when it will go away.
		SetDuration(duration);
		
		// Pause the game?
		if (pause)
		{
			// Records that this pane paused, so HidePane restores only a pause it made itself.
			paused = true;
			Time.timeScale = 0.0f;
		}
	}
	
	/// <summary>
	/// Called when the close button in our pane is clicked.
	/// </summary>
	public void OnCloseButtonClicked()
	{
		// Hiding first means subscribers that show new content are not hidden again afterwards.
		HidePane();

		RaiseClosedEvent();
	}
	
	/// <summary>
	/// Hide the information pane
	/// </summary>
	public void HidePane()
	{
		gameObject.SetActive(false);
		hideTime = float.MaxValue;  //Infinity
		// A pause set elsewhere is left alone.
		if (paused)
		{
			paused = false;
			Time.timeScale = 1.0f;
		}
	}

	/// <summary>
	/// Internally call all of the OnInfoPaneClosed subscribers to let them know that
	/// this has happened.
	/// </summary>
	public void RaiseClosedEvent()
	{
		if (InfoPane.OnInfoPaneClosed != null)
		{
			InfoPane.OnInfoPaneClosed();
			// Subscribers fire once; the list is cleared after each close.
			InfoPane.OnInfoPaneClosed = null;
		}
	}
	
	void Update()
	{
		// A timed hide does not raise OnInfoPaneClosed; only the close button does.
		if (Time.time >= hideTime)
		{
			HidePane();
		}
	}
	
	
}
