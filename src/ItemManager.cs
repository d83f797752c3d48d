/*
 * Holds the player's item stock in memory and sends every gain, use and purchase on to the
 * database. Gold, diamond and energy ids change the user row through SqliteManager. Any other id
 * changes an Item, which Change saves with an ItemLog and announces through ITEM_CHANGE. Init must
 * load the stock before any counts are read. BuyItem charges the currency and records the purchase
 * in the shop log before it grants the goods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's stock of one item.
/// </summary>
public class Item
{
	public ulong id;
	public int itemID;
	public int count;
}

/// <summary>
/// The player's items; gold, diamonds and energy (ItemDefine ids) go to UserModel instead.
/// </summary>
public class ItemManager
{
	/// <summary>
	/// Holds one Item per item id. Change creates the entry on the first gain, so an id never seen
	/// stays absent and reads as a count of 0.
	/// </summary>
	private static Dictionary<int, Item> items = new Dictionary<int, Item>();

	public static void Init(List<Item> list)
	{
		items.Clear();
		foreach (Item item in list)
		{
			// Dictionary.Add throws on a repeated itemID, so the loaded rows must hold at most one
			// row per item.
			items.Add(item.itemID, item);
		}
	}

	public static List<Item> GetItemsByItemID(int itemID)
	{
		List<Item> list = new List<Item>();
		if (items.ContainsKey(itemID))
		{
			list.Add(items[itemID]);
		}
		return list;
	}

	public static int GetCountByItemID(int itemID)
	{
		Item item = null;
		return items.TryGetValue(itemID, out item) ? item.count : 0;
	}

	public static void addItem(int itemID, int num, int source, ulong sourceID = 0)
	{
		// A gain from outside the shop logs a purchase count and a limit of 0.
		Add(itemID, num, source, sourceID, 0, 0);
	}

	static void Add(int itemID, int num, int source, ulong sourceID, int shopCount, int limit)
	{
		if (itemID == (int)ItemDefine.ItemIDDefind.MONEY_ID)
		{
			// The new total is worked out here from UserModel, so a negative num takes currency
			// away through the same call.
			SqliteManager.Instance.UpdateUserMoney(UserModel.money + num, source);
		}
		else if (itemID == (int)ItemDefine.ItemIDDefind.RMB_ID)
		{
			SqliteManager.Instance.UpdateUserRmb(UserModel.rmb + num, source, sourceID == 0 ? string.Empty : sourceID.ToString());
		}
		else if (itemID == (int)ItemDefine.ItemIDDefind.ENERGY_ID)
		{
			SqliteManager.Instance.UpdateUserEnergy(UserModel.energy + num, source);
		}
		else
		{
			Change(itemID, num, 1, source, sourceID, shopCount, limit);
		}
	}

	/// <summary>
	/// Type 1 adds num, type 2 takes it; the change is saved with its ItemLog.
	/// </summary>
	static void Change(int itemID, int num, int type, int source, ulong sourceID, int shopCount, int limit)
	{
		Item item = null;
		// A new entry keeps Item.id at 0, which UpdateItemData reads as a row that has not been
		// inserted yet.
		if (!items.TryGetValue(itemID, out item))
		{
			item = new Item { itemID = itemID };
			items.Add(itemID, item);
		}
		item.count += type == 1 ? num : -num;
		ItemLog log = new ItemLog { itemID = itemID, shopCount = shopCount, count = num, type = type, time = (int)DateTimeUtil.GetUnixTime(DateTime.Now),
			source = source, sourceID = sourceID, limit = limit };
		SqliteManager.Instance.UpdateItemData(item, log);
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.ITEM_CHANGE, itemID);
	}

	public static void UseItem(Transform parent, int itemID, ulong battleId, int count = 1)
	{
		// When the stock is short, nothing changes and no log is written. The log records source 0
		// with the battle id.
		if (GetCountByItemID(itemID) >= count)
		{
			Change(itemID, count, 2, 0, battleId, 0, 0);
		}
	}

	/// <summary>
	/// Buys count units of a shop row in gold or diamonds (its payment) within its daily limit; a tip offers the
	/// shop when the player cannot pay.
	/// </summary>
	public static void BuyItem(Transform parent, int shopId, int count)
	{
		ShopItemData data = ShopItemDataManager.GetShopItemData(shopId);
		ShopLog log = ShopLogManager.GetShopLogByID(shopId) ?? new ShopLog { shopID = shopId };
		// A stopbuycount of 0 or less means there is no limit. For example, with a limit of 5 and
		// 3 already bought, asking for 3 gives 6 > 5, so the call returns without charging.
		if (data.stopbuycount > 0 && log.count + count > data.stopbuycount)
		{
			return;
		}
		// For example, price 10, discount 0.8 and count 3 give a cost of 24. Convert.ToInt32
		// rounds any fraction to the nearest integer.
		int cost = Convert.ToInt32(data.price * data.discount * count);
		bool gold = data.payment == (int)ItemDefine.ItemIDDefind.MONEY_ID;
		if (cost > (gold ? UserModel.money : UserModel.rmb))
		{
			PopManager.showtipsbig(parent, gold ? 1 : 4);
			return;
		}
		int source = (int)ItemDefine.ItemSource.BUY_SYSTEM;
		if (gold)
		{
			SqliteManager.Instance.UpdateUserMoney(UserModel.money - cost, source);
		}
		else
		{
			SqliteManager.Instance.UpdateUserRmb(UserModel.rmb - cost, source, shopId.ToString());
		}
		log.count += count;
		SqliteManager.Instance.UpdateShopLogData(log);
		// A row with no item list grants its own itemID, num per unit. Otherwise each listed id
		// gets its amount times count, and the loop below does nothing when the list is empty.
		if (data.itemList.Count == 0)
		{
			Add(data.itemID, data.num * count, source, (ulong)shopId, count, data.stopbuycount);
		}
		foreach (KeyValuePair<int, int> content in data.itemList)
		{
			Add(content.Key, content.Value * count, source, (ulong)shopId, count, data.stopbuycount);
		}
	}
}
