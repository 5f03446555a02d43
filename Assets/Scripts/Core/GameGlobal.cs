using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// game events for the analytics service, which is absent: each event is written to the log
public static class GameGlobal
{
    public static void RegisterEvent(string eventID, Dictionary<string, string> parameters)
    {
        // Throws if parameters is null. Entries are joined as key=value pairs separated by commas,
        // in dictionary enumeration order.
        Debug.Log("Event " + eventID + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value).ToArray()));
    }

    public static void RegisterFirstTimeLevelWin(string battleID)
    {
        Debug.Log("Event FirstTimeLevelWin " + battleID);
    }

    /// <summary>
    /// The battle ID comes from LevelEngine's current static value, so this must run before another
    /// battle replaces it.
    /// </summary>
    public static void RegisterLevelEnd(int winner)
    {
        Debug.Log("Event LevelEnd " + LevelEngine.BattleID + " winner=" + winner);
    }
}
