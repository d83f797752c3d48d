extern alias ServerAsm;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs a test in a load context of its own, so that the game's statics start fresh as in a new process:
/// a test begins with <c>if (Isolated.Enter(this)) return;</c> and its body then runs inside that context.
/// </summary>
public static class Isolated
{
	class Context : AssemblyLoadContext
	{
		readonly AssemblyDependencyResolver resolver = new AssemblyDependencyResolver(typeof(Isolated).Assembly.Location);
		protected override Assembly Load(AssemblyName name)
		{
			if (name.Name.StartsWith("xunit")) return null;
			string path = resolver.ResolveAssemblyToPath(name);
			return path == null ? null : LoadFromAssemblyPath(path);
		}
		protected override IntPtr LoadUnmanagedDll(string name)
		{
			string path = resolver.ResolveUnmanagedDllToPath(name);
			return path == null ? IntPtr.Zero : LoadUnmanagedDllFromPath(path);
		}
	}

	public static bool Enter(object test, [System.Runtime.CompilerServices.CallerMemberName] string method = null)
	{
		if (AssemblyLoadContext.GetLoadContext(typeof(Isolated).Assembly) != AssemblyLoadContext.Default) return false;
		Fresh(test, method);
		return true;
	}

	/// <summary>Runs a method of the test in a new load context of its own.</summary>
	public static void Fresh(object test, string method, params object[] args)
	{
		Assembly asm = new Context().LoadFromAssemblyPath(typeof(Isolated).Assembly.Location);
		Type type = asm.GetType(test.GetType().FullName);
		try { type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(Activator.CreateInstance(type), args); }
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
	}
}

/// <summary>A game started by the host in a fresh data folder, optionally with the server stand-in on a free port.</summary>
public sealed class TestGame : IDisposable
{
	public readonly GameHost Host;
	public ServerAsm::Server.GameServer Server;

	public TestGame(bool server = false, RuntimePlatform platform = RuntimePlatform.LinuxPlayer, string dir = null)
	{
		if (server)
		{
			Server = new ServerAsm::Server.GameServer();
			Environment.SetEnvironmentVariable("GAME_SERVER_PORT", Server.Start(0).ToString());
		}
		else Environment.SetEnvironmentVariable("GAME_SERVER_PORT", FreePort().ToString());
		Environment.SetEnvironmentVariable("GAME_TELNET_PORT", FreePort().ToString());
		Debug.sink = (t, s) => { };
		Host = new GameHost(dir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")), platform);
		Host.Boot();
	}

	/// <summary>A loopback port with nothing listening (the game then plays offline).</summary>
	static int FreePort()
	{
		var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		l.Start();
		int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	/// <summary>A returning player (level 1 won with two stars, now at the given level) logged in to the level map.</summary>
	public static TestGame OnMap(int level, bool server = false, int money = 0)
	{
		TestGame g = new TestGame(server);
		Assert.True(g.Until(() => GameStart.gamestart && Find("login(Clone)/start") != null));
		BattleManager.Init(new Battle { gameID = 1, star = 2 });
		SqliteManager.Instance.UpdateLevel(level);
		if (money > 0) SqliteManager.Instance.UpdateUserMoney(money, 1);
		g.Click("login(Clone)/start");
		Assert.True(g.Until(() => Find("gui/MyHead") != null && Find("gui/main_buttom") != null));
		return g;
	}

	public bool Until(Func<bool> done, float seconds = 15) { return Host.RunUntil(done, seconds); }
	public void Run(float seconds) { Host.Run(seconds); }
	public void Click(string path) { Assert.Null(GameHost.Click(path)); }
	public static GameObject Find(string path) { return GameHost.Resolve(path); }

	public void Dispose()
	{
		Engine.Broadcast("OnApplicationQuit");
		Engine.Reset();
		if (Server != null) Server.Stop();
		Directory.SetCurrentDirectory(Path.GetTempPath());
		if (Host.DataDir.Contains("game-test-")) try { Directory.Delete(Host.DataDir, true); } catch (IOException) { }
	}
}
