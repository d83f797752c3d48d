/*
 * Caches friends' scores per level in a static dictionary of level ID to rank list, and handles
 * the server reply for one level's friend scores. The three Init overloads replace the whole
 * cache, insert or replace one friend's rank, or remove a friend everywhere, and each fires
 * FRIEND_RANK_CHANGE. The server reply handler does not touch the cache; it writes scores to
 * SQLite, inserting or updating depending on whether the cache already has that friend and level.
 * MainController.gameIDs records which levels have been fetched, so each level is requested once.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Assets.Scripts.cmd;
using CMD_REQ_117;
using CMD_RES_117;
using common;
using ProtoBuf;

/// <summary>
/// One friend's score on one level; roleID and gameID together identify a rank in the cache.
/// </summary>
public class FriendRank
{
    // 好友ID
    public int id;
    // 好友roleID
    public long roleID;
    // 关卡ID
    public int gameID;
    // 分数
    public int scroe;
}

public class FriendRankManager
{
    /// <summary>
    /// Ensures the socket callback for friend rank replies is added only on the first full Init.
    /// </summary>
    private static bool isInit = false;
    //好友排名数据
    static Dictionary<int, List<FriendRank>> friendRanks = new Dictionary<int, List<FriendRank>>();

    // 初始排名数据
    public static void Init(List<FriendRank> list)
    {
        friendRanks.Clear();
        foreach(FriendRank rank in list)
        {
            if (!friendRanks.ContainsKey(rank.gameID))
            {
                friendRanks.Add(rank.gameID, new List<FriendRank>());
            }
            friendRanks[rank.gameID].Add(rank);
        }
        EventDispatcher.Instance().DispatchEvent(ModuleEvent.FRIEND_RANK_CHANGE, null);

        if(!isInit)
        {
            isInit = true;
            // 添加协议监听
            ClientSocket.inst.AddCallback(CommandID.FRIEND_RANK_GET, GetFriendRankList);
        }
    }

    /// <summary>
    /// Replaces the first rank with the same roleID in that level's list, or appends it if there is
    /// none; a new level gets a new list.
    /// </summary>
    public static void Init(FriendRank friendRank)
    {
        if (friendRanks.ContainsKey(friendRank.gameID))
        {
            bool replaced = false;
            for(int i = 0;i<friendRanks[friendRank.gameID].Count;i++)
            {
                if(friendRanks[friendRank.gameID][i].roleID == friendRank.roleID)
                {
                    friendRanks[friendRank.gameID][i] = friendRank;
                    replaced = true;
                    break;
                }
            }
            if (!replaced)
            {
                friendRanks[friendRank.gameID].Add(friendRank);
            }
        }
        else
        {
            friendRanks.Add(friendRank.gameID, new List<FriendRank>());
            friendRanks[friendRank.gameID].Add(friendRank);
        }
        EventDispatcher.Instance().DispatchEvent(ModuleEvent.FRIEND_RANK_CHANGE, null);
    }
        

    /// <summary>
    /// Removes this role from every level. Walking each list backwards keeps RemoveAt from skipping
    /// the entry that shifts into the removed slot.
    /// </summary>
    public static void Init(long roleID)
    {
        foreach(List<FriendRank> ranks in friendRanks.Values)
        {
            for(int j = ranks.Count - 1;j>=0;j--)
            {
                if(ranks[j].roleID == roleID)
                {
                    ranks.RemoveAt(j);
                }
            }
        }
        EventDispatcher.Instance().DispatchEvent(ModuleEvent.FRIEND_RANK_CHANGE, null);
    }

    /// <summary>
    /// 请求某一关的分数
    /// </summary>
    /// <param name="gameID">Game I.</param>
    public static void requestFriendRankList(int gameID)
    {
        // Levels already listed in MainController.gameIDs are not requested again.
        if (MainController.gameIDs.Contains(gameID)) return;
       
        CMD_REQ_117.CMD_REQ_117 req = new CMD_REQ_117.CMD_REQ_117();
        req.gameLevel = gameID;
        ClientSocket.inst.Send(Assets.Scripts.cmd.CommandID.FRIEND_RANK_GET, req);
    }

    private static void GetFriendRankList(object sender, MessageEventArgs e)
    {
        using (MemoryStream ms = e.data)
        {
            CMD_RES_117.CMD_RES_117 response = Serializer.Deserialize<CMD_RES_117.CMD_RES_117>(ms);
            // Only result 1 is processed; any other result leaves the database and gameIDs
            // unchanged.
            if(response.result == 1)
            {
                if(!MainController.gameIDs.Contains(response.gameId))
                {
                    MainController.gameIDs.Add(response.gameId);	
                }

                for(int i = 0;i<response.friendList.Count;i++)
                {
					
                    common.Common_Base.GameLevelFriendInfo info = response.friendList [i];
                    // Scores for roles that are no longer friends are deleted from the database
                    // rather than saved.
                    if (FriendManager.GetFriendByID(info.roleId) == null)
                    {
                        SqliteManager.Instance.DeleteFriendRankData(info.roleId);
                    }
                    else
                    {
                        FriendRank friendRank = new FriendRank();
                        friendRank.roleID = info.roleId;
                        friendRank.gameID = response.gameId;
                        friendRank.scroe = info.score;
                        // 先插入，然后对比大小，是否更换
                        if (GetFriendRank (info.roleId, response.gameId) == null) {
							
                            SqliteManager.Instance.InserFriendRankData (friendRank);
                        } else {
							
                            SqliteManager.Instance.UpdateFriendRankData (friendRank);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the cached list itself, sorted in place by descending score, so callers share and
    /// can change the cache. An unknown level returns a new empty list.
    /// </summary>
    public static List<FriendRank> GetFriendRanksByGameID(int gameID)
    {
        List<FriendRank> ranks = new List<FriendRank>();
        if(friendRanks.ContainsKey(gameID))
        {
            ranks = friendRanks[gameID];
        }
        ranks.Sort(onSort);
        return ranks;
    }

    /// <summary>
    /// Descending order: left 500 and right 300 give 300 − 500 = −200, so 500 comes first.
    /// </summary>
    static int onSort(FriendRank left, FriendRank right)
    {
        return right.scroe - left.scroe;
    }

    public static List<FriendRank> GetFriendRanksByRoleID(long roleID)
    {
        List<FriendRank> ranks = new List<FriendRank>();
        foreach(KeyValuePair<int, List<FriendRank>> entry in friendRanks)
        {
            foreach(FriendRank rank in entry.Value)
            {
                if(rank.roleID == roleID)
                {
                    ranks.Add(rank);
                }
            }
        }
        return ranks;
    }

    /// <summary>
    /// Scans every level and returns the last match for this role and level, or null when there is
    /// none.
    /// </summary>
    public static FriendRank GetFriendRank(long roleID, int gameID)
    {
        FriendRank rank = null;
        foreach (KeyValuePair<int, List<FriendRank>> entry in friendRanks)
        {
            foreach (FriendRank r in entry.Value)
            {
                if (r.roleID == roleID && r.gameID == gameID)
                {
                    rank = r;
                }
            }
        }
        return rank;
    }

}
