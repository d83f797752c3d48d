/*
 * Caches shop logs by shopID. The list Init replaces everything, the single-log Init inserts or
 * overwrites, the shopID Init removes one entry, and lookups return null when absent.
 */
using System.Collections.Generic;

public class ShopLogManager
{
	private static Dictionary<int,ShopLog> shopLogs = new Dictionary<int, ShopLog>();
	public static void Init(List<ShopLog> list)
	{
		shopLogs.Clear();
		foreach(ShopLog log in list){
			shopLogs.Add(log.shopID,log);
		}
	}
	public static void Init(ShopLog shopLog)
	{
		if(shopLogs.ContainsKey(shopLog.shopID)){
			shopLogs[shopLog.shopID] = shopLog;
		}else{
			shopLogs.Add(shopLog.shopID,shopLog);
		}
	}
	public static void Init(int shopID)
	{
		if(shopLogs.ContainsKey(shopID)){
			shopLogs.Remove(shopID);
		}
	}
	public static ShopLog GetShopLogByID(int shopID)
	{
		ShopLog log = null;
		shopLogs.TryGetValue(shopID,out log);
		return log;
	}
}
