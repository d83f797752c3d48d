using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Best result of a played level (map id); a level played but never won has star 0.
/// </summary>
public class Battle
{
	public int gameID;
	public ObscuredInt star;
	public ObscuredInt score;
}

/// <summary>
/// One battle as GameController records it: inserted at the start, updated at the end, state 0 until uploaded.
/// </summary>
public class BattleLog
{
	public ulong id;
	public int gameID;
	public int createTime;
	public int score;
	public int star;
	public int result;
	public int step;
	public int spendTime;
	public int addStar;
}

public class BattleManager
{
	private static Dictionary<int, Battle> battles = new Dictionary<int, Battle>();

	public static void Init(List<Battle> list)
	{
		battles.Clear();
		foreach (Battle battle in list)
		{
			battles.Add(battle.gameID, battle);
		}
	}

	public static void Init(Battle battle)
	{
		battles[battle.gameID] = battle;
	}

	/// <summary>
	/// Null when the level was never played.
	/// </summary>
	public static Battle GetBattleByLevel(int mapID)
	{
		Battle battle = null;
		battles.TryGetValue(mapID, out battle);
		return battle;
	}

	public static int GetAllSatr()
	{
		int star = 0;
		foreach (Battle battle in battles.Values)
		{
			star += battle.star;
		}
		return star;
	}
}
