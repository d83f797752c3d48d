/*
 * Keeps a static cache of item log records keyed by autoID. The list form of Init replaces the
 * whole cache. The single form stores a record whose state is 0 and removes the entry for any
 * other state. GetItemLogs returns the state-0 records in a new list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemLog
{

    public UInt64 autoID;
    public UInt64 id;
    public int itemID;
    public int shopCount;
    public int count;
    public int type;
    public int time;
    public int source;
    public UInt64 sourceID;
    public int state;
    public int limit;
}

public class ItemLogManager
{
    private static Dictionary<UInt64, ItemLog> itemLogs = new Dictionary<ulong, ItemLog>();

    public static void Init(List<ItemLog> list)
    {
        itemLogs.Clear();
        foreach (ItemLog itemLog in list)
        {
            // Records of any state are loaded here, and a duplicate autoID makes Dictionary.Add
            // throw.
            itemLogs.Add(itemLog.autoID, itemLog);
        }
    }

    public static void Init(ItemLog itemLog)
    {
        // State 0 keeps or replaces the entry, and any other state drops it.
        if (itemLog.state == 0)
        {
            if (itemLogs.ContainsKey(itemLog.autoID))
            {
                itemLogs[itemLog.autoID] = itemLog;
            }
            else
            {
                itemLogs.Add(itemLog.autoID, itemLog);
            }
        }
        else
        {
            if (itemLogs.ContainsKey(itemLog.autoID))
            {
                itemLogs.Remove(itemLog.autoID);
            }
        }
    }

    public static List<ItemLog> GetItemLogs()
    {
        List<ItemLog> list = new List<ItemLog>();
        foreach (KeyValuePair<UInt64, ItemLog> entry in itemLogs)
        {
            // Filtering is needed because the list form of Init stores records of every state.
            if (entry.Value.state == 0)
            {
                list.Add(entry.Value);
            }
        }
        return list;
    }
}
