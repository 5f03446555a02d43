using System.Collections.Generic;
using UnityEngine;

public class GlobalNotifications : MonoBehaviour 
{
	/// <summary>
	/// Font to use for our notifications.
	/// </summary>
	public UIFont font;

	/// <summary>
	/// UI Panel to put our stuff in. NGUI arranges us likewise.
	/// </summary>
	UIPanel myPanel;
	
	/// <summary>
	/// List of notification UILabels.
	/// We will keep track of the start and end times so that we can
	/// keep the old ones aging off, new ones arriving from below. etc...
	/// </summary>
	private Queue<UILabel> notifList = new Queue<UILabel>();

	/// <summary>
	///  Maximum number of notifications to show up at any given time.
	///  Cuts down on 1000 ways 1,000 awards could be cascading.
	/// </summary>
	private int _maxNotifs = 3;
	
	/// <summary>
	/// How long should the notifications stick around.  Lower when we need more realtime.
	/// </summary>
	private float _duration = 13.0f;
	
	/// <summary>
	/// When should whatever stale ones go ahead and just be cleared of stale state(time)?
	/// </summary>
	private float _timeToClear = 13.0f;	
	
	/// <summary>
	/// Time that the last notification was added.  Prevents a re-clear when we already have one in the q.
	/// </summary>
	private float timeLastAdded = float.MinValue;
	
	// Use this for initialization
	void Awake ()
	{
		// A UIPanel must sit on this same object. CreateLabel, DestroyLabel, AddToQ and AddWidget
		// all go through it.
		myPanel = gameObject.GetComponent<UIPanel>();
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Only want to do stuff if we have a lot of notifications
		// This should be repeatable - so if we can't clear anything and we need to another frame.
		if (notifList.Count > 0 && Time.time - timeLastAdded >= _timeToClear)
		{
			// The whole stack is cleared at once, only after _timeToClear seconds pass with no new
			// add. Each AddNotification resets that clock, so a steady stream keeps every label
			// alive until the cap removes it.
			while (notifList.Count > 0)
			{
				DestroyLabel(notifList.Dequeue());
			}
		}
	}
			
	/// <summary>
	/// Act as a label constructor, plugs in font, and starts it
	/// off at the top.
	/// </summary>
	/// <returns>The label.</returns>
	private UILabel CreateLabel(string text, Color color)
	{
		UILabel label = NGUITools.AddChild<UILabel>(myPanel.gameObject);
		label.transform.localScale = new Vector3(10,10,1);
		label.font = font;
		label.color = color;
		label.effectStyle = UILabel.Effect.Outline;
		label.pivot = UIWidget.Pivot.Center;
		label.text = text;
		label.effectDistance = new Vector2(3,3);
		
		return label;	
	}
	
	/// <summary>
	/// Helps clear a label, as NGUI doesn't make this trivial. 
	/// </summary>
	/// <param name="label">Label.</param>
	private void DestroyLabel(UILabel label)
	{
		// Labels still queued may already be destroyed by the timed Destroy; Unity's == null
		// treats those as null, so they are skipped.
		if (label != null && label.gameObject != null)
		{
			// The widget is detached from the panel first, then destroyed at once rather than at
			// end of frame. The label is gone before a newer one is positioned.
			myPanel.RemoveWidget(label);
			DestroyImmediate(label.gameObject);
		}
	}
	
	/// <summary>
	/// Adds a label to our Q - removing the first one if we're maxed out
	/// Really - just for organization...
	/// Reposition all now.
	/// </summary>
	/// <param name="label">Label.</param>
	private void AddToQ(UILabel label)
	{
		// The oldest label is dropped before the new one is added, so the queue never holds more
		// than _maxNotifs (3).
		if (notifList.Count >= _maxNotifs)  // Remove one now..
		{
			UILabel firstOne = notifList.Dequeue();
			DestroyLabel(firstOne);
		}
		
		timeLastAdded = Time.time;
		notifList.Enqueue(label);
		myPanel.AddWidget(label);

		RepositionAll ();
	}
	
	/// <summary>
	/// Called when the size of the Q changes - that's our only concern - and redistributed the position of
	/// the notification messages.
	/// </summary>
	private void RepositionAll()
	{
		UILabel[] list = notifList.ToArray();
		
		// The newest label (last in the array) sits lowest and older ones stack above in 35 unit
		// steps. With 3 labels: newest at -105, then -70, oldest at -35.
		float yPos = -35 + (-35 * (list.Length - 1));
		for (int i = list.Length - 1; i >= 0 ; i--)
		{
			if (list[i] != null)
			{
				list[i].transform.localPosition = new Vector3(0, yPos, 0);
				yPos += 35.0f;
			}
		}
	}
	public void AddNotification(string text, Color color)
	{
		UILabel label = CreateLabel(text, color);
		AddToQ(label);

		// The fade ends at _duration, so the object is removed half a second after it turns fully
		// transparent.
		Destroy(label.gameObject, _duration + 0.5f);
		
		// Add a bounce to the text
		AddBounce(label.gameObject);

		// Add a fade to the gameObect	
		AddFade(label.gameObject);
	}
	
	
	// Use it's duration out..
	private void AddFade(GameObject obj)
	{
		TweenAlpha alpha = obj.AddComponent<TweenAlpha>();
		alpha.from = 1;
		alpha.to = 0;
		// Moded numbers down for  more realtime updates.  So factor it all.
		alpha.delay = _duration-1.0f;
		alpha.duration = _duration - alpha.delay;
	}
	
	/// <summary>
	/// Add a little NGUI tweening animation to make spawn look like rally, but a little different.
	/// </summary>
	private void AddBounce(GameObject obj)
	{
		TweenScale scale = obj.AddComponent<TweenScale>();
		scale.from = new Vector3(45,45,1);
		scale.to = new Vector3(35,35,1);
		scale.style = UITweener.Style.Once;
		scale.duration = 3.0f;
		scale.method = UITweener.Method.BounceIn;
	}
	
	
	/// <summary>
	/// Attaches the default ui shine fx.
	/// </summary>
	/// <param name="name">UISprite name to attach to.</param>
	public void AttachShineToUI(string name)
	{
		ParticleSystem ps = LevelEngine.GetNextPS(LevelEngine.instance.library.UIFxShine.gameObject);
		AttachToUI(name, ps);
	}
	

	/// <summary>
	/// Overlays a particle system on a UI object to highlight it.
	/// </summary>
	/// <param name="name">UI Sprite to attach to</param>
	public void AttachToUI(string name, ParticleSystem particleSystem)
	{
		GameObject go = GameObject.Find (name);
		// An unknown name returns quietly, and the particle system is left as it was.
		if (go == null)
			return;
		
		particleSystem.transform.parent = go.transform;
		particleSystem.transform.localPosition = new Vector3(0,0,-9);   //less than UI, more than playfield.
		particleSystem.transform.localScale = new Vector3(1,1,1);
		particleSystem.gameObject.SetActive(true);
		// Children are activated one by one, since SetActive on the parent does not switch on
		// children that are inactive themselves.
		for (int i = 0; i < particleSystem.transform.childCount; i++)
		{
			particleSystem.transform.GetChild(i).gameObject.SetActive(true);
		}
		PlayParticleRealTime particle = particleSystem.gameObject.GetComponent<PlayParticleRealTime>();
		particle.Play(10.0f);
		
	}
}
