/*
 * Loads a level's spawn script from XML into nested cursors: spawn definitions hold waves, waves
 * hold steps, and each step repeats count times. Spawners pull steps through
 * MESpawnDefinition.GetNext, whose Advance call cascades downward, so a level moves on only when
 * the level below reports it is exhausted. After the last wave the script starts over. Step unit
 * names are checked against LevelEngine.instance.unitDefinition, so unit definitions must be
 * loaded first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

public class MELevelWave
{
	public int pos; // current position into step list
	public List<MELevelWaveStep> steps = new List<MELevelWaveStep>();
	public int repeatCount;
	public int repeatPos; // current repeat position

	public void Restart()
	{
		pos = 0;
		repeatPos = 0;
		foreach (MELevelWaveStep s in steps)
			s.Restart();
	}

	public MELevelWaveStep GetCurrentStep()
	{
		if (steps.Count == 0)
			return null;
		return steps[pos];
	}

	/// <summary>
	/// Returns false only after the last step of the final repeat, and with repeatCount 0 it never
	/// does. Example with repeatCount 2 and steps A (count 2) and B (count 1): GetNext yields A, A,
	/// B, A, A, B, and the last Advance returns false with repeatPos reset.
	/// </summary>
	public bool Advance()
	{
		if (steps[pos].Advance())
            return true;
		pos++;
		if (pos >= steps.Count)
		{
			pos = 0;
			repeatPos++;
			if (repeatCount != 0)
			{
				if (repeatPos >= repeatCount)
				{
					repeatPos = 0;
					return false;
				}
			}
		}
		return true;
	}
}
public class MELevelWaveStep
{
	public string unitType;
	public float direction;
	public float objectiveScore;
	public int count;
	public float level = 1f;
	public int pos;
	public Dictionary<string, string> WPOrders;
	public string notification;
	public bool notificationPause;
	public string uiShine;

	public void Restart()
	{
		pos = 0;
	}

	/// <summary>
	/// Returns true while spawns of this step remain. Count 3 gives true, true, then false with pos
	/// back at 0. A count of 0 or 1 yields the step once.
	/// </summary>
	public bool Advance()
	{
		pos++;
		if (pos >= count)
		{
			pos = 0;
			return false;
		}
		return true;
	}
}
public class MESpawnDefinition
{
	public string waypointName = string.Empty;
	public float spawnBonus;
	public List<MELevelWave> waves = new List<MELevelWave>();
	public int pos; // current position into waves lists

	public void Restart()
	{
		foreach (MELevelWave w in waves)
			w.Restart();
		pos = 0;
	}

	public MELevelWaveStep GetCurrentStep()
	{
		if (waves.Count == 0)
			return null;
		return waves[pos].GetCurrentStep();
	}

	/// <summary>
	/// Returns the step before advancing, so each spawn slot is handed out once.
	/// </summary>
	public MELevelWaveStep GetNext()
	{
		MELevelWaveStep ws = GetCurrentStep();
		Advance();
		return ws;
	}

	public bool Advance()
	{
		if (waves[pos].Advance())
            return true;
		pos++;
		if (pos >= waves.Count)
		{
			// After the last wave, every wave and cursor is reset and the script replays from the
			// first wave.
			Restart();
			return false;
		}
		return true;
	}
}


public class MEWaypointDirection
{
	public int faction;
	public string fromWP;
	public string toWP;
}

public class MELevelDefinition
{
	public string logText = string.Empty;

	public List<MESpawnDefinition> spawns = new List<MESpawnDefinition>();
	
	public List<MEWaypointDirection> wpDirections = new List<MEWaypointDirection>();

	public void LoadLevelDefinition(string xmlText)
	{
		XDocument doc = XDocument.Parse(xmlText);
		IEnumerable<XElement> spawnDefs = doc.Descendants("levelDefinition").Descendants("spawnDefinition");
		foreach (XElement spEl in spawnDefs)
		{
			spawns.Add(LoadSpawnDefinition(spEl));
		}
		
		IEnumerable<XElement> wpDirs = doc.Descendants("levelDefinition").Descendants("waypointDirection");
		foreach (XElement wpDir in wpDirs)
		{
			wpDirections.Add(LoadWaypointDirection(wpDir));
		}
	}

	public MEWaypointDirection LoadWaypointDirection(XElement el)
	{
		XAttribute fAtt = el.Attribute("faction");
		XAttribute fromAtt = el.Attribute("from");
		XAttribute toAtt = el.Attribute("to");
		
		if (fAtt == null || fromAtt == null || toAtt == null)
			throw new Exception("waypointDirection must contain 'faction' 'from' and 'to' attributes!");
		
		MEWaypointDirection wpd = new MEWaypointDirection();
		
		// Only "player1" and "player2" are accepted, mapping to factions 0 and 1.
		if (fAtt.Value == "player1") wpd.faction = 0; else
		if (fAtt.Value == "player2") wpd.faction = 1; else
			throw new Exception("waypointDirection faction must be either 'player1' or 'player2'!");
		
		wpd.fromWP = fromAtt.Value;
		wpd.toWP = toAtt.Value;

		return wpd;
	}	
	
	public MESpawnDefinition LoadSpawnDefinition(XElement el)
	{
		MESpawnDefinition sd = new MESpawnDefinition();
		XAttribute wpAtt = el.Attribute("waypointName");
		if (wpAtt == null)
			throw new Exception("spawnDefinition must contain waypointName");
		sd.waypointName = wpAtt.Value;
		XAttribute spbAtt = el.Attribute("spawnBonus");
		if (spbAtt != null)
		{
			sd.spawnBonus = float.Parse(spbAtt.Value, CultureInfo.InvariantCulture);
		}
		
		IEnumerable<XElement> ls = el.Descendants("wave");
		foreach (XElement l in ls)
		{
			MELevelWave w = LoadLevelWave(l);
			sd.waves.Add(w);
		}
		
		return sd;
	}
	
	public MELevelWave LoadLevelWave(XElement el)
	{
		MELevelWave w = new MELevelWave();
		try
		{
			// A missing or non-numeric repeatCount falls back to 1, which plays the wave once. An
			// explicit 0 repeats the wave forever.
			w.repeatCount = int.Parse(el.Attribute("repeatCount").Value);
		}
		catch
		{
			w.repeatCount = 1;
		}
		IEnumerable<XElement> ls = el.Descendants("step");
		foreach (XElement l in ls)
		{
			MELevelWaveStep s = LoadLevelWaveStep(l);
			w.steps.Add(s);
		}
		if (w.steps.Count == 0)
			throw new Exception("Wave must have at least one step!");
		return w;
	}
	
	public MELevelWaveStep LoadLevelWaveStep(XElement el)
	{
		MELevelWaveStep s = new MELevelWaveStep();
		try
		{
			s.count = int.Parse(el.Attribute("count").Value);
			s.direction = float.Parse(el.Attribute("direction").Value, CultureInfo.InvariantCulture);
			s.unitType = el.Attribute("unit").Value;
			// Optional objective score
			XAttribute osAtt = el.Attribute("objectiveScore");
			if (osAtt != null)
			{
				s.objectiveScore = float.Parse(osAtt.Value, CultureInfo.InvariantCulture);
			}
			XAttribute wpAtt = el.Attribute("WPOrders");
			if (wpAtt != null) {
				s.WPOrders = WPOrders.ReadWPOrdersString(wpAtt.Value);
			}
			XAttribute notifyAtt = el.Attribute("notification_desktop");
			if (notifyAtt != null)
			{
				// A literal backslash-n in the text becomes a real newline. notification_desktop
				// takes priority over notification.
				s.notification = notifyAtt.Value.Replace("\\n", "\n");
			}
			else
			{
				notifyAtt = el.Attribute("notification");
				if (notifyAtt != null)
				{
					s.notification = notifyAtt.Value.Replace("\\n", "\n");
				}
			}
			XAttribute pauseNotifyAtt = el.Attribute("notificationPause");
			if (pauseNotifyAtt != null)
			{
				s.notificationPause = bool.Parse(pauseNotifyAtt.Value);
			}
			XAttribute uiShineAtt = el.Attribute("uiShine");
			if (uiShineAtt != null)
			{
				s.uiShine = uiShineAtt.Value;
			}
			XAttribute lvlAtt = el.Attribute("level");
			if (lvlAtt != null)
			{
				s.level = float.Parse(lvlAtt.Value, CultureInfo.InvariantCulture);
			}
		}
		catch 
		{
			// Any failure in the block above, including a malformed optional attribute such as
			// notificationPause, is reported with this same message.
			throw new Exception("Wave step missing some of the data (unit, count, direction)");
		}
		// The unit name "none" skips the lookup in the unit definitions.
		if (s.unitType != "none")
		if (!LevelEngine.instance.unitDefinition.units.ContainsKey(s.unitType))
		{
			throw new Exception("Unrecognized unit '"+s.unitType+"'!");
		}
		return s;
	}

	public void Log(string s)
	{
		logText += s;
	}
}
