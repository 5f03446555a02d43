// Stand-in for Unity's GameObject and Transform: hierarchy, positions, rotations and scales, active state,
// components, names, tags and layers, Find, SendMessage and SendMessageUpwards. Written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true;
		internal bool keepOnLoad;
		internal bool isAsset;
		Transform _transform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_transform = new Transform();
			_transform.go = this;
			this.components.Add(_transform);
			PlayerLoop.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfField; } }
		public bool activeInHierarchy {
			get {
				if (isAsset || destroyed) return false;
				for (Transform t = _transform; t != null; t = t.parent) if (!t.go.activeSelfField) return false;
				return true;
			}
		}
		/// <summary>
		/// Any string is compared as is. Unity reports an error for a tag that is not defined.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			var before = Subtree().Where(g => g.activeInHierarchy).ToList();
			activeSelfField = value;
			PlayerLoop.BeginDefer();
			foreach (GameObject g in value ? Subtree().ToList() : before)
				foreach (Component c in g.components.ToList()) if (c is Behaviour) PlayerLoop.Refresh((Behaviour)c);
			PlayerLoop.EndDefer();
		}

		internal IEnumerable<GameObject> Subtree()
		{
			yield return this;
			foreach (Transform c in _transform.children.ToList())
				foreach (GameObject g in c.go.Subtree()) yield return g;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return AddComponentInternal(type, true); }

		internal Component AddComponentInternal(Type type, bool refresh)
		{
			// Asking for a Transform returns the existing one. Unity refuses a second Transform
			// and returns null with an error.
			if (type == typeof(Transform)) return _transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is Collider) PlayerLoop.colliders.Add((Collider)c);
			if (refresh && c is Behaviour) PlayerLoop.Refresh((Behaviour)c);
			return c;
		}

		public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }

		IEnumerable<Component> InChildren(bool includeInactive)
		{
			return Subtree().Where(g => includeInactive || g.activeInHierarchy || (g.isAsset && g.activeSelf)).SelectMany(g => g.components).Where(c => !c.destroyed);
		}
		public T GetComponentInChildren<T>() { return InChildren(false).OfType<T>().FirstOrDefault(); }
		public Component GetComponentInChildren(Type type) { return InChildren(false).FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return InChildren(includeInactive).OfType<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return InChildren(includeInactive).Where(c => type.IsInstanceOfType(c)).ToArray(); }
		public T GetComponentInParent<T>()
		{
			for (Transform t = _transform; t != null; t = t.parent) { T c = t.go.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public static GameObject Find(string name)
		{
			if (name.Contains("/")) {
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject root in PlayerLoop.liveObjects.Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy).ToList()) {
					Transform t = root.transform;
					for (int i = 1; i < parts.Length && t != null; i++) t = t.FindChild(parts[i]);
					if (t != null && t.go.activeInHierarchy) return t.go;
				}
				return null;
			}
			return PlayerLoop.liveObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		/// <summary>
		/// A tag that is not defined gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return PlayerLoop.liveObjects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			for (Transform t = _transform; t != null; t = t.parent) any |= Deliver(t.go, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			foreach (GameObject g in Subtree().ToList()) any |= Deliver(g, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// calls the named method on every MonoBehaviour of an active object that has it
		static bool Deliver(GameObject g, string methodName, object value)
		{
			if (!g.activeInHierarchy) return false;
			bool found = false;
			foreach (Component c in g.components.ToList()) {
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = PlayerLoop.FindMethod(c.GetType(), methodName, value);
				if (m == null) continue;
				found = true;
				PlayerLoop.Call(c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			return found;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return _parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			if (p == _parent) return;
			Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
			bool wasActive = go.activeInHierarchy;
			SetParentKeepLocal(p);
			if (worldPositionStays) {
				position = wp; rotation = wr;
				Vector3 ps = _parent != null ? _parent.lossyScale : Vector3.one;
				localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			if (wasActive != go.activeInHierarchy) {
				PlayerLoop.BeginDefer();
				foreach (GameObject g in go.Subtree().ToList()) foreach (Component c in g.components.ToList()) if (c is Behaviour) PlayerLoop.Refresh((Behaviour)c);
				PlayerLoop.EndDefer();
			}
		}

		internal void SetParentKeepLocal(Transform p)
		{
			if (_parent != null) _parent.children.Remove(this);
			_parent = p;
			if (p != null) {
				p.children.Add(this);
				if (p.go.isAsset != go.isAsset) foreach (GameObject g in go.Subtree()) PlayerLoop.SetAsset(g, p.go.isAsset);
				if (p.go.keepOnLoad) go.keepOnLoad = false;
			}
		}

		static float Div(float a, float b) { return Math.Abs(b) < 1e-9f ? 0 : a / b; }

		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public Transform FindChild(string name) { return Find(name); }
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/')) {
				t = t.children.FirstOrDefault(c => c.go.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t._parent) if (t == p) return true; return false; }
		public void DetachChildren() { foreach (Transform c in children.ToList()) c.parent = null; }

		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		/// <summary>
		/// World rotation and lossy scale are applied in one step. This matches Unity's chain of
		/// matrices when every scale along the way is uniform, but it can differ where a
		/// non-uniformly scaled parent has a rotated child.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 d = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		/// <summary>
		/// The offset is added in the parent's space, so a scaled parent stretches it. Unity's
		/// Translate moves by the rotated offset in world space whatever the parent's scale.
		/// </summary>
		public void Translate(Vector3 d) { localPosition += localRotation * d; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
	}
}
