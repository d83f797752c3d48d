/*
 * Keeps the friend list in a static dictionary keyed by role id. Init loads the whole list, or
 * adds, replaces or removes one friend, and only the single-friend forms dispatch FRIEND_CHANGE.
 * requestFriendList and FriendSendEnergy register a ClientSocket callback and then send; the
 * callbacks save each change through SqliteManager. The Reset methods clear one daily counter on
 * every friend and save each friend.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.cmd;
using common.Common_Base;
using ProtoBuf;

/// <summary>
/// A friend and today's counters: energy asked of them, gifts sent and got, help asked.
/// </summary>
public class Friend
{
	public long roleID;
	public string roleName;
	public string roleResource;
	public int requestGift;
	public int sendGift;
	public int getGift;
	public int requestHelp;
}

/// <summary>
/// The friend list, saved through SqliteManager.UpdateFriendData and refreshed from the server.
/// </summary>
public class FriendManager
{
	private static Dictionary<long, Friend> friends = new Dictionary<long, Friend>();

	public static void Init(List<Friend> list)
	{
		friends.Clear();
		foreach (Friend friend in list)
		{
			// Add throws on a repeated role id, so the list must hold each friend once; loading
			// the whole list sends no FRIEND_CHANGE.
			friends.Add(friend.roleID, friend);
		}
	}

	public static void Init(Friend friend)
	{
		friends[friend.roleID] = friend;
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.FRIEND_CHANGE);
	}

	/// <summary>
	/// Removing an id that isn't in the list still dispatches FRIEND_CHANGE.
	/// </summary>
	public static void Init(long roleID)
	{
		friends.Remove(roleID);
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.FRIEND_CHANGE);
	}

	public static List<Friend> GetFriends()
	{
		// Returns a copy, so callers can save or delete friends while they walk it.
		return new List<Friend>(friends.Values);
	}

	/// <summary>
	/// Null when the role is not a friend.
	/// </summary>
	public static Friend GetFriendByID(long roleID)
	{
		Friend friend = null;
		friends.TryGetValue(roleID, out friend);
		return friend;
	}

	public static List<Friend> GetNotHelpFriends()
	{
		return GetFriends().FindAll(f => f.requestHelp == 0);
	}

	public static int GetFriendGetEnergyCount()
	{
		int count = 0;
		foreach (Friend friend in friends.Values)
		{
			// Sums getGift over all friends: counters of 1, 0 and 2 give 3.
			count += friend.getGift;
		}
		return count;
	}

	public static int GetFriendSendEnergyCount()
	{
		int count = 0;
		foreach (Friend friend in friends.Values)
		{
			count += friend.sendGift;
		}
		return count;
	}

	public static void ResetFriendGetEnergy()
	{
		Reset(f => f.getGift = 0);
	}

	public static void ResetFriendSendEnergy()
	{
		Reset(f => f.sendGift = 0);
	}

	public static void ResetFriendRequestEnergy()
	{
		Reset(f => f.requestGift = 0);
	}

	public static void ResetRequestHelp()
	{
		Reset(f => f.requestHelp = 0);
	}

	static void Reset(Action<Friend> reset)
	{
		// Walks the copy from GetFriends, so a save that changes the dictionary during the loop
		// can't break the enumeration.
		foreach (Friend friend in GetFriends())
		{
			reset(friend);
			SqliteManager.Instance.UpdateFriendData(friend);
		}
	}

	public static void requestFriendList()
	{
		CMD_REQ_102.CMD_REQ_102 req = new CMD_REQ_102.CMD_REQ_102();
		req.roleId = (int)UserModel.myId;
		// The callback is registered before the send, so the reply always finds a handler.
		ClientSocket.inst.AddCallback(CommandID.FRIEND_LIST, OnFriendList);
		ClientSocket.inst.Send(CommandID.FRIEND_LIST, req);
	}

	/// <summary>
	/// The server's list replaces ours; a friend kept keeps today's counters.
	/// </summary>
	static void OnFriendList(object sender, MessageEventArgs e)
	{
		List<long> ids = new List<long>();
		foreach (RoleBaseInfo info in Serializer.Deserialize<CMD_RES_102.CMD_RES_102>(e.data).friends)
		{
			// An existing friend object is reused and keeps today's counters; a new one starts
			// with every counter at 0 and is saved here, not added to the dictionary.
			Friend friend = GetFriendByID(info.roleId) ?? new Friend { roleID = info.roleId };
			friend.roleName = info.nickname;
			friend.roleResource = info.head;
			SqliteManager.Instance.UpdateFriendData(friend);
			ids.Add(info.roleId);
		}
		foreach (Friend friend in GetFriends())
		{
			// Any friend missing from the reply is deleted from the database; an empty reply
			// deletes every friend.
			if (!ids.Contains(friend.roleID))
			{
				SqliteManager.Instance.DeleteFriendData(friend.roleID);
			}
		}
	}

	/// <summary>
	/// Asks the friend for energy (a type-20 mail); the reply marks the friends asked today.
	/// </summary>
	public static void FriendSendEnergy(long roleID)
	{
		CMD_REQ_105.CMD_REQ_105 req = new CMD_REQ_105.CMD_REQ_105();
		req.type = 20;
		req.roleId = (int)roleID;
		ClientSocket.inst.AddCallback(CommandID.REQUEST_ENERGY, OnRequestEnergy);
		ClientSocket.inst.Send(CommandID.REQUEST_ENERGY, req);
	}

	static void OnRequestEnergy(object sender, MessageEventArgs e)
	{
		foreach (long roleID in Serializer.Deserialize<CMD_RES_105.CMD_RES_105>(e.data).roleIds)
		{
			// Ids that aren't in the friend list are skipped.
			Friend friend = GetFriendByID(roleID);
			if (friend != null)
			{
				friend.requestGift = 1;
				SqliteManager.Instance.UpdateFriendData(friend);
			}
		}
	}
}
