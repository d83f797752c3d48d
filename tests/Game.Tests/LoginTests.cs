using System;
using System.IO;
using UnityEngine;
using Xunit;

public class LoginTests
{
	[Fact]
	public void NewPlayerLogsInAndEntersLevelOne()
	{
		if (Isolated.Enter(this)) return;
		TextWriter was = System.Console.Out;
		StringWriter printed = new StringWriter();
		System.Console.SetOut(TextWriter.Synchronized(printed));
		try
		{
			using (TestGame g = new TestGame(server: true))
			{
				Assert.True(g.Until(() => ClientSocket.inst.Connected && TestGame.Find("login(Clone)/start") != null));
				g.Click("login(Clone)/start");
				Assert.True(g.Until(() => Application.loadedLevelName == "battle"));
				Assert.True(UserModel.myId > 0);
				Assert.Contains("is role " + UserModel.myId, printed.ToString());
				Assert.Contains("role " + UserModel.myId + " upload", printed.ToString());
			}
		}
		finally { System.Console.SetOut(was); }
	}

	[Fact]
	public void WithoutServerStartsOffline()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = new TestGame())
		{
			Assert.True(g.Until(() => ClientSocket.inst.Disconnectd && TestGame.Find("login(Clone)/start") != null));
			g.Click("login(Clone)/start");
			Assert.True(g.Until(() => Application.loadedLevelName == "battle"));
			Assert.Equal(0L, (long)UserModel.myId);
		}
	}
}
