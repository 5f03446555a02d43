using UnityEngine;

/// <summary>
/// This class displays a rally marker in the game field.
/// marker is a small center icon and circle is a ring
/// around it.  they animate in a 'rally' pattern.
/// </summary>
public class MapMarker : MonoBehaviour 
{
	public tk2dSprite marker;
	public tk2dSprite circle;
	/// <summary>
	/// Amount of time to show. 0 or less means forever.
	/// </summary>
	public float duration;
	
	/// <summary>
	/// keep track of creation.
	/// </summary>
	private float startTime;
	
	// Use this for initialization
	void Start ()
	{
		// Timing starts at Start, the first frame, not at instantiation.
		startTime = Time.time;
	}
	
	public void SetModel(string modelName)
	{
		marker.SetSprite(modelName + "Marker");
		circle.SetSprite(modelName + "Circle");
		
		// Move the circle back a bit so that the marker appears inside it
		circle.transform.localPosition = new Vector3(0, 0, 1);
		
		// If a rally marker, we want a little tween going on too.
		if (modelName == "Rally")
		{
			SetMarkerTweenScale();
		}
	}		
	
	private void SetMarkerTweenScale()
	{
		TweenScale scale = marker.gameObject.AddComponent<TweenScale>();
		scale.from = new Vector3(1.3f,1.3f, 1);
		scale.to = Vector3.one;
		scale.duration = 0.4f;
		// PingPong keeps looping between 1.3 and 1 every 0.4s for as long as the marker lives.
		scale.style = UITweener.Style.PingPong;
	}
	
	void Update()
	{
		// A duration of 0 or less means the marker stays until destroyed elsewhere.
		if (duration > 0 && Time.time - startTime > duration)
		{
			Destroy(gameObject);
		}
	}
}
