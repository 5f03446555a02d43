/*
 * Keeps highlight flags as player bool tags prefixed with "_highlight_", so they persist with the
 * player state. Set and Clear write and notify only on an actual change, and Notify updates every
 * Highlight object with the matching id. Pointers come from a prefab loaded from Resources on
 * first use.
 */
using UnityEngine;

public class HighlightManager {
	static string _idPrefix = "_highlight_";
	// Needed for instantiating
	static GameObject highlightPrefab;

	public static GameObject CreateHighlightInstance() {
		if (highlightPrefab == null) {
			LoadPrefab();
		}
		
		return Object.Instantiate(highlightPrefab) as GameObject;
	}

	static void LoadPrefab() {
		highlightPrefab = Resources.Load("HighlightPrefab") as GameObject;
	}

	public static void Set(string id) {
		if (!GetState(id)) {
			PlayerState.instance.SetBoolTag(_idPrefix+id,true);
			Notify(id);
		}
	}

	public static void Clear(string id) {
		if (GetState(id)) {
			PlayerState.instance.SetBoolTag(_idPrefix+id,false);
			Notify(id);
		}
	}

	public static bool GetState(string id) {
		if (string.IsNullOrEmpty(id)) return false;
		return PlayerState.instance.GetBoolTag(_idPrefix+id);
	}

	static void Notify(string id) {
		var highlights = GameObject.FindObjectsOfType(typeof(Highlight));
		foreach (var o in highlights) {
			var h = o as Highlight;
			if (h.id == id) {
				h.UpdateState();
			}
		}
	}
}
