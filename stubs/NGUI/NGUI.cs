// Stand-in for NGUI (Tasharen's UI plug-in for Unity), which is absent: widgets that hold their text,
// sprite name, colour and fill; panels with alpha, widgets and a clipping window; a grid that lays its
// active children out in cells; a draggable panel; a slider that reports its value; the UI root and camera,
// through which the host delivers presses and clicks. Written from the game's calls.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;

	// the widget's rectangle in the space of the given transform, one unit of its scale across
	public Bounds RelativeBounds(Transform space)
	{
		Vector3 size = Vector3.Scale(transform.lossyScale, new Vector3(1f / space.lossyScale.x, 1f / space.lossyScale.y, 1f));
		return new Bounds(space.InverseTransformPoint(transform.position), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), 0));
	}
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }
	public string text = "";
	public UIFont font;
	public Effect effectStyle = Effect.None;
	public Vector2 effectDistance = Vector2.one;
}

public class UISprite : UIWidget
{
	public string spriteName = "";
	public float fillAmount = 1f;
}

public class UIFilledSprite : UISprite { }

public class UISlicedSprite : UISprite { }

public class UIFont : MonoBehaviour { }

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public readonly List<UIWidget> widgets = new List<UIWidget>();
	// the clipping window in the panel's space (a zero size clips nothing)
	public Vector2 clipCenter;
	public Vector2 clipSize;

	public void AddWidget(UIWidget w) { if (!widgets.Contains(w)) widgets.Add(w); }
	public void RemoveWidget(UIWidget w) { widgets.Remove(w); }

	public bool IsVisible(Vector3 worldPos)
	{
		if (clipSize == Vector2.zero) return true;
		Vector3 p = transform.InverseTransformPoint(worldPos);
		return Mathf.Abs(p.x - clipCenter.x) <= clipSize.x * 0.5f && Mathf.Abs(p.y - clipCenter.y) <= clipSize.y * 0.5f;
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	Vector3 startPosition;
	Vector2 startClip;
	bool started;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	// the content's extent in the panel's space
	public Bounds bounds {
		get {
			UIWidget[] ws = GetComponentsInChildren<UIWidget>();
			if (ws.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
			Bounds b = ws[0].RelativeBounds(transform);
			foreach (UIWidget w in ws) b.Encapsulate(w.RelativeBounds(transform));
			return b;
		}
	}

	void Remember()
	{
		if (started) return;
		started = true;
		startPosition = transform.localPosition;
		startClip = panel.clipCenter;
	}

	// moves the content; the clipping window stays where it is on screen
	public void MoveRelative(Vector3 relative)
	{
		Remember();
		transform.localPosition += relative;
		panel.clipCenter -= (Vector2)relative;
	}

	public void ResetPosition()
	{
		Remember();
		transform.localPosition = startPosition;
		panel.clipCenter = startClip;
	}
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	// active children in cells, row by row (or column by column), sorted by name when asked
	public void Reposition()
	{
		var children = transform.Cast<Transform>().Where(t => !hideInactive || t.gameObject.activeSelf).ToList();
		if (sorted) children = children.OrderBy(t => t.name, System.StringComparer.Ordinal).ToList();
		int x = 0, y = 0;
		foreach (Transform t in children) {
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	float value = 1f;

	public float sliderValue {
		get { return value; }
		set {
			float v = Mathf.Clamp01(value);
			if (this.value == v) return;
			this.value = v;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();
	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}

// The camera through which NGUI delivers touches as messages; the host presses, clicks and drags here.
public class UICamera : MonoBehaviour
{
	public static Camera currentCamera;
	public static Vector2 lastTouchPosition;

	static UICamera Active() { return FindObjectOfType(typeof(UICamera)) as UICamera; }

	static Vector2 ScreenPos(GameObject go)
	{
		currentCamera = Active().camera;
		return currentCamera.WorldToScreenPoint(go.transform.position);
	}

	public static void Click(GameObject go)
	{
		lastTouchPosition = ScreenPos(go);
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	public static void Drag(GameObject go, GameObject onto)
	{
		lastTouchPosition = ScreenPos(go);
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		lastTouchPosition = ScreenPos(onto);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick;

	void OnClick() { if (onClick != null) onClick(gameObject); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener l = go.GetComponent<UIEventListener>();
		return l != null ? l : go.AddComponent<UIEventListener>();
	}
}

public static class NGUITools
{
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.layer = parent.layer;
		return go.AddComponent<T>();
	}

	public static T AddWidget<T>(GameObject go) where T : UIWidget { return AddChild<T>(go); }
}
