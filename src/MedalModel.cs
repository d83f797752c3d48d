using System;

/// <summary>
/// Statue levels, reckoned from the stars won (BattleManager).
/// </summary>
public class MedalModel
{
	public static void getMedalList()
	{
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.MEDAL_LIST);
	}

	public static int getMedalLevel(int index)
	{
		return Math.Min(MedalConfig.MAX_LEVEL, BattleManager.GetAllSatr() / MedalConfig.getMedal(index).stars);
	}

	/// <summary>
	/// Percent of the way to the next level; 100 at the top level.
	/// </summary>
	public static int getMedalProgress(int index)
	{
		int level = getMedalLevel(index);
		int stars = MedalConfig.getMedal(index).stars;
		return level == MedalConfig.MAX_LEVEL ? 100 : (BattleManager.GetAllSatr() - level * stars) * 100 / stars;
	}
}
