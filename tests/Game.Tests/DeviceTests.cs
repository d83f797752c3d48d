/*
 * Tests the Android path of the game. A first start in an empty data folder comes up from the
 * bundled resources and downloads a newer update from a local HTTP server. Two later starts, each
 * in a fresh load context on the same data folder, then run with the update. A second test checks
 * that pausing schedules an energy alarm through the Android bridge and that resuming cancels it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

public class DeviceTests
{
	[Fact]
	public void FirstRunExtractsBundlesAndNextRunSwapsInTheUpdate()
	{
		if (Isolated.Enter(this)) return;
		// One temporary folder holds the copied resources, the served www folder and the game's
		// data folder, so the finally block can remove all of them at once.
		string dir = Path.Combine(Path.GetTempPath(), "game-device-" + Guid.NewGuid().ToString("N")), www = Path.Combine(dir, "www");
		// Binding port 0 makes the system pick a free loopback port, which is released at once so
		// the HttpListener can take it.
		var port = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
		port.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
		port.Stop();
		HttpListener http = new HttpListener();
		http.Prefixes.Add(url);
		http.Start();
		// The background thread serves files from www by URL path and answers 404 for the rest;
		// exceptions are swallowed so the loop ends quietly once http.Stop makes GetContext fail.
		new Thread(() =>
		{
			while (http.IsListening)
				try
				{
					HttpListenerContext c = http.GetContext();
					string f = Path.Combine(www, c.Request.Url.AbsolutePath.TrimStart('/'));
					if (File.Exists(f)) c.Response.OutputStream.Write(File.ReadAllBytes(f));
					else c.Response.StatusCode = 404;
					c.Response.Close();
				}
				catch (Exception) { }
		}) { IsBackground = true }.Start();
		// The update of version 1.9: the Resources with one more config file, a line more in main.lua and a blank line
		// in the strings, as version 1.10 (newer, part by part).
		Application.version = "1.9";
		// Points the game's version check at the version.txt served by this listener.
		Environment.SetEnvironmentVariable("GAME_VERSION_URL", url + "version.txt");
		// The Resources tree is copied to res with the same relative paths, so the update can be
		// built from a changed copy.
		string src = Path.Combine(GameHost.Repo(), "src", "Assets", "Resources"), res = Path.Combine(dir, "res");
		foreach (string f in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(res, Path.GetRelativePath(src, f))));
			File.Copy(f, Path.Combine(res, Path.GetRelativePath(src, f)));
		}
		File.WriteAllText(Path.Combine(res, "config", "data", "update.txt"), "1.10");
		File.AppendAllText(Path.Combine(res, "config", "main.lua.txt"), "\nupdated = '1.10'\n");
		// The replace puts an empty line before the line starting with 100=, which the third start
		// must read through.
		string strings = Path.Combine(res, "config", "data", "strings.txt");
		File.WriteAllText(strings, File.ReadAllText(strings).Replace("\n100=", "\n\n100="));
		// Builds the served update from res into www as version 1.10.
		Package.Update(res, www, "1.10");
		try
		{
			using (TestGame g = new TestGame(platform: RuntimePlatform.Android, dir: Path.Combine(dir, "data")))
			{
				Assert.True(g.Until(() => GameStart.gamestart));
				Assert.NotNull(TestGame.Find("login(Clone)"));
				Assert.NotNull(ResourceManager.inst.LoadConfig("config/data/strings.txt"));
				// On the first start the update is not yet in use: update.txt is absent and the
				// Lua global updated is nil.
				Assert.Null(ResourceManager.inst.LoadConfig("config/data/update.txt"));
				Assert.Null(GameStart.lual.DoString("return updated")[0]);
				// The download is done once the client version reads 1.10.
				Assert.True(g.Until(() => ResourceManager.inst.mClientVersion == "1.10"));
				// The download folder must hold exactly these three files; names are sorted so the
				// order of the listing does not matter.
				Assert.Equal(new[] { "config.dat", "filelist.txt", "lua.dat" }, Directory.GetFiles(ResourceManager.DataPath + "download").Select(Path.GetFileName).OrderBy(f => f));
			}
			// The first fresh start applies the downloaded update; the second checks that it stays
			// in place.
			Isolated.Fresh(this, nameof(NextStartSwapsInTheUpdate), Path.Combine(dir, "data"));
			Isolated.Fresh(this, nameof(NextStartSwapsInTheUpdate), Path.Combine(dir, "data"));
		}
		finally
		{
			http.Stop();
			Environment.SetEnvironmentVariable("GAME_VERSION_URL", null);
			// Moves the current directory out of the folder about to be deleted.
			Directory.SetCurrentDirectory(Path.GetTempPath());
			Directory.Delete(dir, true);
		}
	}

	// The next start, in a fresh process as on the device, and the one after it, which keeps the update.
	void NextStartSwapsInTheUpdate(string data)
	{
		// A new load context starts with fresh statics, so the old app version has to be set
		// again.
		Application.version = "1.9";
		using (TestGame g = new TestGame(platform: RuntimePlatform.Android, dir: data))
		{
			Assert.True(g.Until(() => GameStart.gamestart));
			Assert.Equal("1.10", ResourceManager.inst.LoadConfig("config/data/update.txt").text);
			Assert.Equal("1.10", GameStart.lual.DoString("return updated")[0]);
			// The empty line added before entry 100 must not disturb how entry 101 is read.
			Assert.Equal("Your energy is full!", StringTable.inst.getString(101));
		}
	}

	[Fact]
	public void PauseSetsTheEnergyReminderAndResumeCancelsIt()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = new TestGame(platform: RuntimePlatform.Android))
		{
			Assert.True(g.Until(() => GameStart.gamestart));
			g.Run(1);
			// Leaves energy five points below the maximum, so a full-energy alarm has to be
			// scheduled.
			SqliteManager.Instance.UpdateUserEnergy(UserModel.getMaxEnergy() - 5, 1);
			g.Host.Command("pause", TextWriter.Null);
			// The last bridge call must add the one-time energyMaxAlarm; the two delays allowed
			// cover a second of timing either way.
			Assert.Matches(@"AlarmReceiver\.addOnceAlarm\(.+, energyMaxAlarm, 1(800|799)000\)$", AndroidJavaObject.Calls.Last());
			g.Host.Command("resume", TextWriter.Null);
			Assert.EndsWith("AlarmReceiver.cancelAlarm(energyMaxAlarm)", AndroidJavaObject.Calls.Last());
		}
	}
}
