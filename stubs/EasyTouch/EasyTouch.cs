// Stand-in for EasyTouch (the touch gesture plug-in), which is absent. It raises the static events the
// game subscribes to with a Gesture whose pickObject is the object touched; the host, playing the finger,
// raises taps, long taps, held touches, swipes and pinches here. A gesture at a screen point picks no UI object.
// An exception in a handler is logged, as Unity logs one thrown in the plug-in's Update.
using UnityEngine;

public class Gesture
{
	public GameObject pickObject;
	public Vector2 position;
	public Vector2 deltaPosition;
	public float deltaPinch;
	public int touchCount = 1;
}

public class EasyTouch : MonoBehaviour
{
	public delegate void TouchHandler(Gesture gesture);
	public static event TouchHandler On_TouchStart, On_TouchDown, On_TouchUp, On_SimpleTap, On_DoubleTap;
	public static event TouchHandler On_LongTapStart, On_LongTap, On_LongTapEnd;
	public static event TouchHandler On_SwipeStart, On_Swipe, On_SwipeEnd, On_PinchIn, On_PinchOut;

	static void Raise(TouchHandler h, Gesture g)
	{
		try { if (h != null) h(g); }
		catch (System.Exception e) { Debug.LogException(e); }
	}

	public static void Tap(GameObject pick, Vector2 position)
	{
		var g = new Gesture { pickObject = pick, position = position };
		Raise(On_TouchStart, g);
		Raise(On_TouchDown, g);
		Raise(On_TouchUp, g);
		Raise(On_SimpleTap, g);
	}

	public static void LongTap(GameObject pick, Vector2 position)
	{
		var g = new Gesture { pickObject = pick, position = position };
		Raise(On_TouchStart, g);
		Raise(On_TouchDown, g);
		Raise(On_LongTapStart, g);
		Raise(On_LongTap, g);
		Raise(On_LongTapEnd, g);
		Raise(On_TouchUp, g);
	}

	// a finger put down on an object, held while the host runs frames, and lifted
	public static void Press(GameObject pick, Vector2 position)
	{
		var g = new Gesture { pickObject = pick, position = position };
		Raise(On_TouchStart, g);
		Raise(On_TouchDown, g);
	}

	public static void Release(GameObject pick, Vector2 position) { Raise(On_TouchUp, new Gesture { pickObject = pick, position = position }); }

	// a one-finger swipe from one screen point to another, in the given number of moves
	public static void Swipe(Vector2 from, Vector2 to, int steps)
	{
		var g = new Gesture { position = from };
		Raise(On_TouchStart, g);
		Raise(On_SwipeStart, g);
		for (int i = 1; i <= steps; i++) {
			Vector2 p = from + (to - from) * ((float)i / steps);
			g = new Gesture { position = p, deltaPosition = p - g.position };
			Raise(On_Swipe, g);
		}
		Raise(On_SwipeEnd, g);
		Raise(On_TouchUp, g);
	}

	// two fingers moving apart (a positive amount, in pixels) or together
	public static void Pinch(float amount)
	{
		var g = new Gesture { position = new Vector2(Screen.width / 2, Screen.height / 2), deltaPinch = Mathf.Abs(amount), touchCount = 2 };
		Raise(amount > 0 ? On_PinchOut : On_PinchIn, g);
	}
}
