/*
 * Keeps item definitions in a static map keyed by id: config loading calls Init once per item, and
 * getData returns that definition or null for an id never loaded.
 */
using System.Collections.Generic;

public class ItemData
{
	public int id;
	public string name;
	public int price;
	public string icon;
	public string png;
	public string description;
}

/// <summary>
/// Item definitions, fed by config/items.lua.
/// </summary>
public class ItemDataManager
{
	/// <summary>
	/// A repeated Init with the same id replaces the earlier definition, because the indexer
	/// overwrites.
	/// </summary>
	private static Dictionary<int, ItemData> items = new Dictionary<int, ItemData>();

	public static void Init(int id, string name, int price, string icon, string png, string description)
	{
		items[id] = new ItemData { id = id, name = name, price = price, icon = icon, png = png, description = description };
	}

	public static ItemData getData(int id)
	{
		ItemData data = null;
		items.TryGetValue(id, out data);
		return data;
	}
}
