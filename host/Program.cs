// The start: does the Unity player's part. It registers the scenes, built in code with the game's classes
// as the Unity scenes held them, loads scene 0 (or a campaign battle with --battle ID), steps frames of a
// fixed length and reads typed commands that stand in for the player's finger and eyes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Host
{
	/// <summary>
	/// Host lines go through this writer, so it can be swapped for a StringWriter to capture them.
	/// </summary>
	public static TextWriter output = Console.Out;

	public static void Start(string battleId = null)
	{
		PlayerLoop.Reset();
		PlayerLoop.RegisterScene(0, "Loader", LoaderScene.Build);
		PlayerLoop.RegisterScene(1, "OutOfGame", MenuScene.Build);
		PlayerLoop.RegisterScene(2, "TestScene", BattleScene.Build);
		PlayerLoop.RegisterScene(3, "CreditsScene", CreditsScene.Build);
		Art.Register();
		Ui.RegisterSharedPrefabs();
		if (battleId == null) {
			PlayerLoop.LoadScene("Loader");
		} else {
			// the battle's parameters, as MEOutOfGame.StartBattle sets them
			var campaign = new CampaignManager();
			campaign.LoadDefinitions();
			// First throws InvalidOperationException when no act holds a battle of that id, so an
			// unknown id stops the start.
			CampaignBattleDef b = campaign.campaignActs.SelectMany(a => a.battles).First(x => x.id == battleId);
			LevelEngine.BattleID = b.id;
			LevelEngine.DifficultyLevel = b.difficultyLevel;
			LevelEngine.BattleDisplayName = b.battleName;
			LevelEngine.BattleMap = b.mapName;
			LevelEngine.AIMonsterPower = (int)b.aiMonsterPower;
			LevelEngine.HardcoreMode = false;
			PlayerLoop.LoadScene("TestScene");
		}
		PlayerLoop.Step();
	}

	// one typed command; false on quit, or once the game has quit
	public static bool Do(string line)
	{
		// RemoveEmptyEntries keeps runs of spaces from making empty words; a blank line does
		// nothing and steps no frame.
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		// a missing or unreadable argument is refused, and the session goes on
		try {
			switch (w[0]) {
				case "quit": return false;
				case "wait": PlayerLoop.Run(Num(w[1])); break;
				case "show": Show(); return true;
				// Returns before the step and the key release below, so the key stays down for the
				// next command, as in "key LeftShift" and then a tap.
				case "key": Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]), true); return true;
				case "tap": WithObject(w, go => { EasyTouch.Tap(go, UiScreenPos(go)); UICamera.Click(go); }); break;
				case "longtap": WithObject(w, go => EasyTouch.LongTap(go, UiScreenPos(go))); break;
				// The last word is the seconds and the rest is the name, so "hold Pause Button 2"
				// holds "Pause Button" for 2 seconds.
				case "hold": float seconds = Num(w[w.Length - 1]); WithObject(w.Take(w.Length - 1).ToArray(), go => { EasyTouch.Press(go, UiScreenPos(go)); PlayerLoop.Run(seconds); EasyTouch.Release(go, UiScreenPos(go)); }); break;
				case "drag": Drag(w); break;
				case "tapmap": EasyTouch.Tap(null, MapScreenPos(Num(w[1]), Num(w[2]))); break;
				case "longtapmap": EasyTouch.LongTap(null, MapScreenPos(Num(w[1]), Num(w[2]))); break;
				case "swipe": EasyTouch.Swipe(new Vector2(Num(w[1]), Num(w[2])), new Vector2(Num(w[3]), Num(w[4])), 5); break;
				case "pinch": EasyTouch.Pinch(Num(w[1])); break;
				default: output.WriteLine("unknown command: " + w[0]); return true;
			}
		} catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException) {
			output.WriteLine("bad arguments: " + line.Trim());
			return true;
		}
		// wait runs its own frames; every other command gets one frame, so the next command sees
		// its effect.
		if (w[0] != "wait") PlayerLoop.Step();
		// Every key is released after each command, so a key counts for one command only.
		foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) Input.SetKey(k, false);
		return !PlayerLoop.quit;
	}

	static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// the active object of that name, or of a path ending in it ("Pane/IconButton"), the first in hierarchy order;
	// "NAME#2" is the second
	public static GameObject Find(string name)
	{
		// n falls back to 1 when there is no '#' after the first character or no number after it;
		// "#0" gives the first match, since Skip of a negative count skips nothing.
		int n = 1, i = name.LastIndexOf('#');
		if (i > 0 && int.TryParse(name.Substring(i + 1), out n)) name = name.Substring(0, i); else n = 1;
		// "Pane/IconButton" matches "Root/Pane/IconButton" but not "Root/MyPane/IconButton",
		// because the name must be the whole path or follow a '/'.
		return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).SelectMany(Tree).Select(t => t.gameObject)
			.Where(g => Path(g.transform) == name || Path(g.transform).EndsWith("/" + name)).Skip(n - 1).FirstOrDefault();
	}

	static IEnumerable<Transform> Tree(Transform t)
	{
		// An inactive child is left out together with everything under it.
		return new[] { t }.Concat(t.Cast<Transform>().Where(c => c.gameObject.activeInHierarchy).SelectMany(Tree));
	}

	static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

	static void WithObject(string[] w, Action<GameObject> act)
	{
		GameObject go = Find(string.Join(" ", w.Skip(1)));
		if (go == null) output.WriteLine("nothing active is named " + string.Join(" ", w.Skip(1)));
		else act(go);
	}

	static Vector2 UiScreenPos(GameObject go)
	{
		var cam = UnityEngine.Object.FindObjectOfType<UICamera>();
		// With no UICamera, the touch lands at screen point (0,0).
		return cam != null ? (Vector2)cam.camera.WorldToScreenPoint(go.transform.position) : Vector2.zero;
	}

	// a point of the battle map, in tiles, as the battle camera shows it
	static Vector2 MapScreenPos(float x, float y)
	{
		return LevelEngine.instance.levelCamera.camera.WorldToScreenPoint(LevelEngine.instance.map.MapToReal(new Vector2(x, y)));
	}

	// an item dragged onto a slot, or a slider dragged to a value from 0 to 1
	static void Drag(string[] w)
	{
		GameObject go = Find(w[1]);
		if (go == null) { output.WriteLine("nothing active is named " + w[1]); return; }
		float v;
		// A number sets a slider only when the object has a UISlider; otherwise the second word is
		// looked up as a name.
		if (float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out v) && go.GetComponent<UISlider>() != null) {
			go.GetComponent<UISlider>().sliderValue = v;
			return;
		}
		GameObject onto = Find(w[2]);
		if (onto == null) output.WriteLine("nothing active is named " + w[2]);
		else UICamera.Drag(go, onto);
	}

	// what the screen shows: every active label, and in battle each unit, treasure chest and new-enemy notice
	static void Show()
	{
		foreach (UILabel l in UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.text != ""))
			output.WriteLine(l.name + ": " + l.text.Replace("\n", " | "));
		foreach (tk2dTextMesh t in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>().Where(t => t.text != ""))
			output.WriteLine(t.name + ": " + t.text.Replace("\n", " | "));
		if (Application.loadedLevelName != "TestScene" || LevelEngine.instance == null || LevelEngine.instance.GetUnitManager() == null) return;
		foreach (tk2dAnimatedSprite s in UnityEngine.Object.FindObjectsOfType<tk2dAnimatedSprite>()) {
			MEUnit u = LevelEngine.instance.GetUnitManager().FindUnitBySpriteObject(s.gameObject);
			if (u != null) output.WriteLine(string.Format("unit {0} faction {1} at {2:0},{3:0} health {4:0}/{5:0}{6}", u.stats.unitType, u.faction, u.mapPosition.x, u.mapPosition.y, u.GetHealth(), u.stats.maxHealth, u.IsSelected() ? " selected" : ""));
		}
		foreach (TreasureChest c in UnityEngine.Object.FindObjectsOfType<TreasureChest>()) {
			Vector2 at = LevelEngine.instance.map.RealToMap(c.transform.position);
			output.WriteLine(string.Format("chest at {0:0},{1:0}", at.x, at.y));
		}
		// Counts up to the first missing number, so the notices listed are the active ones in
		// hierarchy order.
		for (int n = 1; Find("EnemyUnitInfoNotif(Clone)#" + n) != null; n++)
			output.WriteLine("new enemy notice EnemyUnitInfoNotif(Clone)#" + n);
	}

	static void Main(string[] args)
	{
		int i = Array.IndexOf(args, "--battle");
		// A --battle with no id after it throws IndexOutOfRangeException before anything starts.
		Start(i >= 0 ? args[i + 1] : null);
		string line;
		while ((line = Console.ReadLine()) != null && Do(line)) { }
	}
}
