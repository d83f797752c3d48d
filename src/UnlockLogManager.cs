/*
 * Keeps a static map of unlock records keyed by id. Init(list) replaces the map in bulk,
 * Init(record) updates one entry, and GetUnlockLogs returns the records whose state is 0.
 */
using System.Collections.Generic;

public class UnlockLog
{
	/// <summary>
	/// 解锁记录ID
	/// </summary>
	public ulong id;
	/// <summary>
	/// 副本ID
	/// </summary>
	public int mapID;
	/// <summary>
	/// 1原子弹、2联合解锁、3购买、4挑战、5激活卡
	/// </summary>
	public int type;

	public int time;

    public int state;
}


public class UnlockLogManager
{
    private static Dictionary<ulong, UnlockLog> unlockLogs = new Dictionary<ulong, UnlockLog>();

    public static void Init(List<UnlockLog> list)
    {
        unlockLogs.Clear();
        foreach (UnlockLog ul in list)
        {
            // Add throws ArgumentException if two records share an id. Records with a nonzero
            // state are stored here but filtered out later by GetUnlockLogs.
            unlockLogs.Add(ul.id, ul);
        }
    }
    public static void Init(UnlockLog unlockLog)
    {
        // A state of 0 inserts or replaces the record. Any other state removes the id, and
        // removing an id that is absent does nothing.
        if (unlockLog.state == 0)
        {
            if (unlockLogs.ContainsKey(unlockLog.id))
            {
                unlockLogs[unlockLog.id] = unlockLog;
            }
            else
            {
                unlockLogs.Add(unlockLog.id, unlockLog);
            }
        }
        else
        {
            if (unlockLogs.ContainsKey(unlockLog.id))
            {
                unlockLogs.Remove(unlockLog.id);
            }
        }
    }

    public static List<UnlockLog> GetUnlockLogs()
    {
        List<UnlockLog> list = new List<UnlockLog>();

        foreach (KeyValuePair<ulong, UnlockLog> ul in unlockLogs)
        {
            if (ul.Value.state == 0)
            {
                list.Add(ul.Value);
            }
        }
        return list;
    }
}
