// Builders for the scene objects the Unity scenes held: plain objects, NGUI widgets, buttons and prefabs.
// UI sits under a UI root far from the battle map, its camera one pixel to one unit.
using UnityEngine;

static class Ui
{
	public static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		go.transform.localScale = Vector3.one;
		return go;
	}

	public static GameObject Inactive(string name, Transform parent = null, float x = 0, float y = 0)
	{
		GameObject go = Go(name, parent, x, y);
		go.SetActive(false);
		return go;
	}

	public static T Add<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component
	{
		return Go(name, parent, x, y).AddComponent<T>();
	}

	public static UILabel Label(string name, Transform parent, string text = "", float x = 0, float y = 0)
	{
		UILabel l = Add<UILabel>(name, parent, x, y);
		l.text = text;
		return l;
	}

	public static UISprite Sprite(string name, Transform parent, string spriteName = "", float x = 0, float y = 0)
	{
		UISprite s = Add<UISprite>(name, parent, x, y);
		s.spriteName = spriteName;
		return s;
	}

	public static T Box<T>(T c, float w = 80, float h = 80) where T : Component
	{
		c.gameObject.AddComponent<BoxCollider>().size = new Vector3(w, h, 1);
		return c;
	}

	// an IconButton with its "Label" and "Icon" children, tappable
	public static IconButton Button(string name, Transform parent, string text = "", float x = 0, float y = 0)
	{
		GameObject go = Go(name, parent, x, y);
		Label("Label", go.transform, text);
		Sprite("Icon", go.transform);
		Box(go.transform, 120, 60);
		return go.AddComponent<IconButton>();
	}

	// a window's close button: a direct child named "CloseButton"
	public static CloseButton Close(Transform window, float x = 0, float y = 0)
	{
		GameObject go = Go("CloseButton", window, x, y);
		go.AddComponent<SphereCollider>().radius = 30;
		return go.AddComponent<CloseButton>();
	}

	public static GameObject Prefab(string name) { return PlayerLoop.NewPrefab(name); }
	public static T Prefab<T>(string name) where T : Component { return PlayerLoop.NewPrefab(name).AddComponent<T>(); }

	// the NGUI root with its camera: tagged MainCamera and named UICamera, as the code looks it up
	public static Transform UiRoot()
	{
		GameObject root = Go("UI Root", null, 10000, 0);
		root.AddComponent<UIRoot>();
		GameObject cam = Go("UICamera", root.transform, 0, 0);
		cam.tag = "MainCamera";
		cam.transform.localPosition = new Vector3(0, 0, -1000);
		var camera = cam.AddComponent<Camera>();
		camera.orthographicSize = Screen.height / 2f;
		camera.nearClipPlane = -2000;
		cam.AddComponent<UICamera>();
		return cam.transform;
	}

	// the Resources prefabs the menu and the battle load: the tutorial pointer and the rich dialog
	public static void RegisterSharedPrefabs()
	{
		GameObject highlight = Prefab("HighlightPrefab");
		var pointer = highlight.AddComponent<HighlightInstance>();
		pointer.pointer = Sprite("Pointer", highlight.transform, "HighlightPointer");
		pointer.particle = Go("Particle", highlight.transform);
		pointer.particle.AddComponent<ParticleSystem>();
		Resources.Register("HighlightPrefab", highlight);
		RichDialog dialog = Prefab<RichDialog>("RichDialog");
		dialog.title = Label("Title", dialog.transform, "", 0, 150);
		dialog.description = Label("Description", dialog.transform);
		dialog.picture = Sprite("Picture", dialog.transform, "", 0, 80);
		Close(dialog.transform, 250, 150);
		Resources.Register("RichDialog", dialog.gameObject);
	}

	// the input plumbing every scene but the loader holds
	public static void Input()
	{
		Go("EasyTouch").AddComponent<EasyTouch>();
		Go("EasyTouchExt").AddComponent<EasyTouchExt>();
	}
}
