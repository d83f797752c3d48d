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
    private static Dictionary<ulong, UnlockLog> unlocgLogs = new Dictionary<ulong, UnlockLog>();

    public static void Init(List<UnlockLog> list)
    {
        unlocgLogs.Clear();
        foreach (UnlockLog ul in list)
        {
            unlocgLogs.Add(ul.id, ul);
        }
    }
    public static void Init(UnlockLog unlocgLog)
    {
        if (unlocgLog.state == 0)
        {
            if (unlocgLogs.ContainsKey(unlocgLog.id))
            {
                unlocgLogs[unlocgLog.id] = unlocgLog;
            }
            else
            {
                unlocgLogs.Add(unlocgLog.id, unlocgLog);
            }
        }
        else
        {
            if (unlocgLogs.ContainsKey(unlocgLog.id))
            {
                unlocgLogs.Remove(unlocgLog.id);
            }
        }
    }

    public static List<UnlockLog> GetUnlockLogs()
    {
        List<UnlockLog> list = new List<UnlockLog>();

        foreach (KeyValuePair<ulong, UnlockLog> ul in unlocgLogs)
        {
            if (ul.Value.state == 0)
            {
                list.Add(ul.Value);
            }
        }
        return list;
    }
}
