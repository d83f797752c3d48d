using LuaInterface;

/// <summary>
/// Game services for Lua: each tagged static becomes a Lua global of its name.
/// </summary>
public class LuaGameScript
{
	[LuaGlobal]
	public static void PlaySound(string path)
	{
		if (MusicManager.instObj != null)
			MusicManager.instObj.PlaySound(path, true);
	}

	/// <summary>
	/// The level count, set before anything reads it (GuideController sizes its skip list by it).
	/// </summary>
	[LuaGlobal]
	public static void SetMaxStage(int num)
	{
		UserModel.MAX_STAGE_NUM = num;
	}
}
