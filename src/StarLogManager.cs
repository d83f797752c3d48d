/*
 * Keeps an in-memory table of StarLog records keyed by id. The list form of Init replaces the
 * whole table. The single-record form inserts, overwrites or removes one entry depending on its
 * state. GetStarLogs copies the current values into a new list on each call.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarLog
{
    public ulong id;
    public int sceneID;
    public int level;
    public int time;
    public int state;
	public StarLog()
	{
	}
}

public class StarLogManager
{
    static Dictionary<ulong, StarLog> starLogs = new Dictionary<ulong, StarLog>();
    public StarLogManager()
    {

    }

    public static void Init(List<StarLog> list)
    {
        starLogs.Clear();
        foreach (StarLog starLog in list)
        {
            // Dictionary.Add throws on a duplicate key, so the list must not repeat an id.
            starLogs.Add(starLog.id, starLog);
        }
    }

    public static void Init(StarLog starLog)
    {
        // Only state 0 keeps an entry; any other state removes that id if present.
        if (starLog.state == 0)
        {
            if (starLogs.ContainsKey(starLog.id))
            {
                starLogs[starLog.id] = starLog;
            }
            else
            {
                starLogs.Add(starLog.id, starLog);
            }
        }
        else if (starLogs.ContainsKey(starLog.id))
        {
            starLogs.Remove(starLog.id);
        }
    }

    public static List<StarLog> GetStarLogs()
    {
        List<StarLog> list = new List<StarLog>();
        foreach (KeyValuePair<ulong, StarLog> entry in starLogs)
        {
            list.Add(entry.Value);
        }
        return list;
    }
}
