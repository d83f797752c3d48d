using LuaInterface;

/// <summary>
/// Network settings for Lua: main.lua passes the server address here.
/// </summary>
public class LuaNetScript
{
	[LuaGlobal]
	public static void SetConnectInfo(string host, int port)
	{
		ClientSocket.inst.SetConnectInfo(host, port);
	}
}
