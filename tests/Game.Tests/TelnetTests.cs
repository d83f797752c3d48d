/*
 * Connects to the game's telnet port, sends one line of Lua that enables the console and prints
 * pong, and expects pong to come back.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

public class TelnetTests
{
	[Fact] public void ClientRunsLuaAndSeesLog()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = new TestGame())
		using (TcpClient c = new TcpClient())
		{
			Assert.True(g.Until(() => GameStart.gamestart));
			c.Connect(IPAddress.Loopback, int.Parse(Environment.GetEnvironmentVariable("GAME_TELNET_PORT")));
			// The Lua line ends in CRLF, as a telnet client sends it.
			c.GetStream().Write(Encoding.ASCII.GetBytes("local C = luanet.import_type('Console') C.SetEnabled(true) C.print('pong')\r\n"));
			Assert.True(g.Until(() => c.Available > 0));
			byte[] b = new byte[512];
			Assert.Contains("pong", Encoding.UTF8.GetString(b, 0, c.GetStream().Read(b)));
		}
	}
}
