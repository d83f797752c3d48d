/*
 * Keeps the player's log entries in a static dictionary keyed by id. The list overload replaces
 * the whole set, and the single overload applies one update. GetUserInfoLogs hands back the
 * entries whose state is 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class UserInfoLog
{
    public int type;
    public int useType;
    public ulong id;
    public int count;
    public int time;
    public int source;
    public string sourceID = string.Empty;
    public int state;
}
public class UserInfoLogManager
{
    private static Dictionary<ulong, UserInfoLog> userInfoLogs = new Dictionary<ulong, UserInfoLog>();

    public static void Init(List<UserInfoLog> list)
    {
        userInfoLogs.Clear();
        foreach (UserInfoLog log in list)
        {
            // Dictionary.Add throws if the list holds two entries with the same id.
            userInfoLogs.Add(log.id, log);
        }
    }

    public static void Init(UserInfoLog userInfoLog)
    {
        // State 0 inserts or overwrites the entry; any other state removes it, and an id not
        // present is ignored.
        if (userInfoLog.state == 0)
        {
            if (userInfoLogs.ContainsKey(userInfoLog.id))
            {
                userInfoLogs[userInfoLog.id] = userInfoLog;
            }
            else
            {
                userInfoLogs.Add(userInfoLog.id, userInfoLog);
            }
        }
        else
        {
            if (userInfoLogs.ContainsKey(userInfoLog.id))
            {
                userInfoLogs.Remove(userInfoLog.id);
            }
        }
    }

    public static List<UserInfoLog> GetUserInfoLogs()
    {
        List<UserInfoLog> list = new List<UserInfoLog>();
        foreach (System.Collections.Generic.KeyValuePair<ulong, UserInfoLog> item in userInfoLogs)
        {

            // Entries loaded through the list overload may carry a nonzero state, so they are
            // filtered out here.
            if (item.Value.state == 0)
            {
                list.Add(item.Value);
            }
        }
        return list;
    }
}
