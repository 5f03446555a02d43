// Stand-in for Unity's Resources (text assets read from the Resources folder copied beside the program,
// prefabs and art registered by the host), TextAsset, Texture, WWW, PlayerPrefs (kept in a file in the
// working folder, or where PLAYERPREFS_FILE points) and Input (keys the host holds down).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class WWW
	{
		/// <summary>
		/// The URL is ignored: isDone is always true and audioClip always null. Unity's WWW fetches
		/// the URL and is done only once it has.
		/// </summary>
		public WWW(string url) { }
		public bool isDone { get { return true; } }
		public AudioClip audioClip { get { return null; } }
	}

	public static class Resources
	{
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// what the Unity project held in its Resources folders besides text: prefabs, animations, sounds
		public static void Register(string path, Object asset) { asset.name = Path.GetFileName(path); assets[path] = asset; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			Object a;
			if (assets.TryGetValue(path, out a) && type.IsInstanceOfType(a)) return a;
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string ext in new[] { ".xml", ".txt" }) {
				string file = Path.Combine(root, path + ext);
				if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}

		public static Object[] LoadAll(string path) { return assets.Where(p => p.Key.StartsWith(path + "/")).Select(p => p.Value).ToArray(); }

		public static Object[] FindObjectsOfTypeAll(Type type) { return assets.Values.Where(type.IsInstanceOfType).Concat(Object.FindObjectsOfType(type)).ToArray(); }

		/// <summary>
		/// Nothing is unloaded and the returned operation is already done, unlike Unity, which
		/// frees unreferenced assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { doneField = true, progressField = 1f }; }
	}

	public static class PlayerPrefs
	{
		public static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.json";
		static Dictionary<string, string> values;
		static string loadedFrom;

		static Dictionary<string, string> Values {
			get {
				if (values == null || loadedFrom != path) {
					loadedFrom = path;
					values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		/// <summary>
		/// Every change is written to the file at once. Unity keeps changes in memory until Save or
		/// quitting.
		/// </summary>
		static void Set(string key, string value) { Values[key] = value; Save(); }
		public static void Save() { File.WriteAllText(path, JsonSerializer.Serialize(Values)); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void SetInt(string key, int value) { Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static int GetInt(string key, int defaultValue = 0) { string v; int r; return Values.TryGetValue(key, out v) && int.TryParse(v, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out r) ? r : defaultValue; }
		public static void SetString(string key, string value) { Set(key, value); }
		public static string GetString(string key, string defaultValue = "") { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum KeyCode { A, D, S, Escape, LeftControl, RightControl, LeftShift, RightShift }

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> thisFrame = new HashSet<KeyCode>(), lastFrame = new HashSet<KeyCode>();

		// the host holds a key down (at once, for the touch it comes with), or lets it go
		public static void SetKey(KeyCode key, bool down) { if (down) { held.Add(key); thisFrame.Add(key); } else held.Remove(key); }

		internal static void BeginFrame() { lastFrame = thisFrame; thisFrame = new HashSet<KeyCode>(held); }
		public static bool GetKey(KeyCode key) { return thisFrame.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return thisFrame.Contains(key) && !lastFrame.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !thisFrame.Contains(key) && lastFrame.Contains(key); }
		/// <summary>
		/// Every axis reads 0 here. Unity returns the axis's configured input value.
		/// </summary>
		public static float GetAxis(string axisName) { return 0f; }
	}
}
