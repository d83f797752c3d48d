/*
 * Field-only records for shop counts, battles and items, plus an exception that prints its message
 * and releases the given query when constructed.
 */
using System;
using UnityEngine;

public class ShopLog
{
	public int shopID;
	public int count;
}

public class SqliteBattle
{
	public int id;
	public int gameID;
	public int score;
	public int result;
	public int step;
	public int createTime;
	public int spendTime;
	public int state;
}

public class SqliteItem
{
	public long id;
	public int itemID;
	public int count;
}

class DBException:Exception
{
	public DBException (SQLiteQuery query, string msg) : base(msg)
	{
		Console.print(msg);
		query.Release ();
	}
}
