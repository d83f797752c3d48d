/*
 * Keeps a static in-memory map of mail by id, filled by the three Init overloads. One replaces
 * everything from a list, one inserts or replaces a single mail, and one removes an id.
 * GetMailList publishes a snapshot as MAIL_LIST_DB, which MailModel uses after a failed server
 * request.
 */
using System.Collections.Generic;
using common.Common_Base;

public class MailManager
{
	private static Dictionary<long, RoleMailInfo> roleMailInfos = new Dictionary<long, RoleMailInfo>();

	public static void Init(List<RoleMailInfo> list)
	{
		roleMailInfos.Clear();
		foreach (RoleMailInfo mailInfo in list)
		{
			roleMailInfos.Add( mailInfo.id, mailInfo );
		}
	}

	public static void Init(RoleMailInfo roleMailInfo)
	{
		if(roleMailInfos.ContainsKey(roleMailInfo.id))
		{
			roleMailInfos[roleMailInfo.id] = roleMailInfo;
		}else
		{
			roleMailInfos.Add(roleMailInfo.id, roleMailInfo);
		}
	}

	public static void Init(long id)
	{
		if(roleMailInfos.ContainsKey(id))
		{
			roleMailInfos.Remove(id);
		}
	}

	public static void GetMailList()
	{
		List<RoleMailInfo> list = new List<RoleMailInfo>();
		foreach (KeyValuePair<long, RoleMailInfo> item in roleMailInfos)
		{
			list.Add(item.Value);
		}
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_LIST_DB, list);
	}

	public static RoleMailInfo GetMailByID(long id)
	{
		RoleMailInfo roleMailInfo = null;
		roleMailInfos.TryGetValue(id, out roleMailInfo);
		return roleMailInfo;
	}

}
