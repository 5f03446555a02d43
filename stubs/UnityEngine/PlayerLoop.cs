// Stand-in for the Unity player's frame loop, which the host drives: scenes registered by the host and built
// on Application.LoadLevel, the MonoBehaviour lifecycle in Unity's order (Awake and OnEnable, Start before the
// first Update, Update, coroutines, LateUpdate, OnGUI, end of frame, destroys), frames of a fixed length so
// runs repeat, and prefabs kept as templates outside the scene. Exceptions in game code are logged, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		public static float frameLength = 1f / 30f;
		public static readonly List<string> errors = new List<string>();
		// set once the game has called Application.Quit: the player ends after that frame
		public static bool quit;

		internal static readonly List<GameObject> liveObjects = new List<GameObject>();
		internal static readonly List<Collider> colliders = new List<Collider>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<KeyValuePair<float, Object>> timedDestroy = new List<KeyValuePair<float, Object>>();
		static readonly Stack<List<Behaviour>> deferred = new Stack<List<Behaviour>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, int> sceneIndex = new Dictionary<string, int>();
		static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
		static readonly Dictionary<AsyncOperation, string> asyncScene = new Dictionary<AsyncOperation, string>();
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		static string pendingLoad;

		public static void RegisterScene(int index, string name, Action build)
		{
			scenes[index.ToString()] = build;
			scenes[name] = build;
			sceneIndex[index.ToString()] = index;
			sceneIndex[name] = index;
			Application.sceneNames[index] = name;
		}

		// a prefab: a template outside the scene, cloned by Instantiate; it gets no lifecycle of its own
		public static GameObject NewPrefab(string name)
		{
			var go = new GameObject(name);
			SetAsset(go, true);
			return go;
		}

		internal static void SetAsset(GameObject go, bool asset)
		{
			go.isAsset = asset;
			if (asset) liveObjects.Remove(go); else if (!liveObjects.Contains(go)) liveObjects.Add(go);
		}

		internal static void Register(GameObject go) { liveObjects.Add(go); }

		public static void LoadScene(string key) { DoLoad(key); }

		public static void Step()
		{
			Time.frameCount++;
			// Each frame adds frameLength times timeScale of game time, and realtimeSinceStartup
			// grows by frameLength, so neither follows the wall clock as Unity's do.
			Time.deltaTime = frameLength * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += frameLength;
			Input.BeginFrame();
			foreach (MonoBehaviour b in behaviours.ToList()) {
				if (b.destroyed || b.startCalled || !b.isActiveAndEnabled) continue;
				b.startCalled = true;
				object r = CallLifecycle(b, "Start");
				if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r);
			}
			ForEachActive("Update");
			RunCoroutines(false);
			foreach (AsyncOperation op in asyncLoads.ToList()) {
				// Progress rises in fixed steps of 0.1 per frame, not with real loading work as
				// Unity reports it.
				op.progressField = Mathf.Min(0.9f, op.progressField + 0.1f);
				if (op.progressField >= 0.9f && op.allowSceneActivation && pendingLoad == null) {
					asyncLoads.Remove(op);
					pendingLoad = asyncScene[op];
					op.progressField = 1f;
					op.doneField = true;
				}
			}
			ForEachActive("LateUpdate");
			ForEachActive("OnGUI");
			RunCoroutines(true);
			foreach (var t in timedDestroy.Where(t => t.Key <= Time.time).ToList()) { timedDestroy.Remove(t); pendingDestroy.Add(t.Value); }
			foreach (Object o in pendingDestroy.ToList()) DestroyNow(o);
			pendingDestroy.Clear();
			if (pendingLoad != null) { string key = pendingLoad; pendingLoad = null; DoLoad(key); }
		}

		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds && !quit; t += frameLength) Step();
		}

		// back to a fresh player: every object destroyed, the clock at zero
		public static void Reset()
		{
			foreach (GameObject go in liveObjects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
			liveObjects.Clear(); behaviours.Clear(); coroutines.Clear(); colliders.Clear();
			pendingDestroy.Clear(); timedDestroy.Clear(); asyncLoads.Clear(); deferred.Clear(); errors.Clear();
			pendingLoad = null; quit = false;
			Time.time = 0; Time.realtimeSinceStartup = 0; Time.frameCount = 0; Time.timeScale = 1;
		}

		static void ForEachActive(string method)
		{
			foreach (MonoBehaviour b in behaviours.ToList())
				if (!b.destroyed && b.startCalled && b.isActiveAndEnabled) CallLifecycle(b, method);
		}

		internal static void RequestLoad(string key) { pendingLoad = key; }

		internal static AsyncOperation RequestLoadAsync(string key)
		{
			var op = new AsyncOperation();
			asyncLoads.Add(op);
			asyncScene[op] = key;
			return op;
		}

		static void DoLoad(string key)
		{
			Action build;
			if (!scenes.TryGetValue(key, out build)) { Debug.LogError("Level '" + key + "' couldn't be loaded because it is not registered by the host"); return; }
			foreach (GameObject go in liveObjects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(go);
			Application.loadedLevel = sceneIndex[key];
			Application.loadedLevelName = Application.sceneNames[sceneIndex[key]];
			BeginDefer();
			try { build(); }
			finally { EndDefer(); }
		}

		// Awake and OnEnable wait until a scene or a clone is complete; then they run for its components only
		internal static void BeginDefer() { deferred.Push(new List<Behaviour>()); }
		internal static void EndDefer()
		{
			List<Behaviour> list = deferred.Pop();
			if (deferred.Count > 0) { foreach (Behaviour b in list) if (!deferred.Peek().Contains(b)) deferred.Peek().Add(b); return; }
			foreach (Behaviour b in list) Refresh(b);
		}

		// Awake when the object is first active, OnEnable/OnDisable as the component's active state changes
		internal static void Refresh(Behaviour b)
		{
			if (deferred.Count > 0) { if (!deferred.Peek().Contains(b)) deferred.Peek().Add(b); return; }
			if (b.destroyed || b.go == null || b.go.isAsset) return;
			bool active = b.go.activeInHierarchy;
			var mb = b as MonoBehaviour;
			if (mb != null && !behaviours.Contains(mb)) behaviours.Add(mb);
			if (active && !b.awoken) {
				b.awoken = true;
				CallLifecycle(b, "Awake");
				if (b.destroyed) return;
				active = b.go.activeInHierarchy;
			}
			bool enable = active && b.enabledField;
			if (enable && !b.enableCalled) { b.enableCalled = true; CallLifecycle(b, "OnEnable"); }
			else if (!enable && b.enableCalled) { b.enableCalled = false; CallLifecycle(b, "OnDisable"); }
			if (!active && mb != null) StopCoroutines(mb);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null)) return;
			if (t <= 0) pendingDestroy.Add(obj);
			else timedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			var go = obj as GameObject;
			if (go != null) {
				foreach (GameObject g in go.Subtree().Reverse().ToList()) {
					foreach (Component c in g.components.ToList()) DestroyComponent(c);
					g.destroyed = true;
					liveObjects.Remove(g);
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				return;
			}
			var comp = obj as Component;
			if (comp is Transform) { DestroyNow(comp.gameObject); return; }
			if (comp != null) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); return; }
			obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			var b = c as Behaviour;
			if (b != null) {
				if (b.enableCalled) { b.enableCalled = false; CallLifecycle(b, "OnDisable"); }
				if (b.awoken) CallLifecycle(b, "OnDestroy");
			}
			c.destroyed = true;
			if (c is MonoBehaviour mb) { StopCoroutines(mb); behaviours.Remove(mb); }
			if (c is Collider) colliders.Remove((Collider)c);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner).ToList()) { c.done = true; coroutines.Remove(c); }
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { c.done = true; coroutines.Remove(c); return; }
			object y = c.routine.Current;
			c.resumeFrame = Time.frameCount;
			if (y is WaitForSeconds) c.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
			if (y is IEnumerator) y = StartCoroutine(c.owner, (IEnumerator)y);
			c.waitingFor = y;
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object y = c.waitingFor;
			if (y is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (y is WaitForSeconds) return Time.time >= c.resumeTime;
			if (y is Coroutine) return ((Coroutine)y).done;
			if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
			return Time.frameCount > c.resumeFrame;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			for (int pass = 0; pass < 8; pass++) {
				bool any = false;
				foreach (Coroutine c in coroutines.ToList()) {
					if (c.done || !Ready(c, endOfFrame)) continue;
					any = true;
					Advance(c);
				}
				if (!any) break;
			}
		}

		static object CallLifecycle(Behaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name, null);
			return m == null || m.GetParameters().Length != 0 ? null : Call(b, m, null);
		}

		// the method a message of this name reaches: one taking the value, or one taking nothing
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			string key = type.FullName + ":" + name + ":" + (value == null ? "" : value.GetType().FullName);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType) {
				var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name).ToList();
				found = ms.FirstOrDefault(m => m.GetParameters().Length == 1 && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
					?? ms.FirstOrDefault(m => m.GetParameters().Length == 0);
			}
			methodCache[key] = found;
			return found;
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale = 1f;
	}

	public static class Application
	{
		internal static readonly Dictionary<int, string> sceneNames = new Dictionary<int, string>();
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		public static void LoadLevel(int index) { PlayerLoop.RequestLoad(index.ToString()); }
		public static void LoadLevel(string name) { PlayerLoop.RequestLoad(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return PlayerLoop.RequestLoadAsync(name); }
		public static void Quit() { Debug.Log("Application.Quit"); PlayerLoop.quit = true; }
		/// <summary>
		/// Only logs the URL, while Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
		/// <summary>
		/// Only logs the script, while Unity's web player evaluates it in the hosting page.
		/// </summary>
		public static void ExternalEval(string script) { Debug.Log("Application.ExternalEval " + script); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("WARNING: " + message); }
		public static void LogError(object message) { PlayerLoop.errors.Add("" + message); Console.WriteLine("ERROR: " + message); }
		public static void LogException(Exception e) { PlayerLoop.errors.Add(e.ToString()); Console.WriteLine("EXCEPTION: " + e); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public static class Screen
	{
		/// <summary>
		/// These are plain settable fields here; Unity's Screen.width and height are read-only
		/// properties that give the real window size.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
	}
}
