// The host's console: runs the game in real time and reads typed commands from standard input (see GameHost).
using System;
using System.Collections.Concurrent;

using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// Its single entry point either packs an update or runs the game from the console.
/// </summary>
public static class Program
{
	/// <summary>
	/// Returns 0 after a packed update or a quit and 2 for a bad --platform; when --pack-update is
	/// given the game is never booted.
	/// </summary>
	public static int Main(string[] args)
	{
		RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		string data = null, update = null, version = null, resources = null;
		// Arguments are read as name and value pairs, so a lone trailing argument is ignored and
		// an unknown name is skipped along with its value.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			// TryParse ignores case, so "android" is accepted; any platform other than the two
			// named ones also stops the program with 2.
			if (args[i] == "--platform" && (!Enum.TryParse(args[i + 1], true, out platform) || platform != RuntimePlatform.LinuxPlayer && platform != RuntimePlatform.Android))
			{
				System.Console.Error.WriteLine("--platform takes LinuxPlayer or Android, not " + args[i + 1]);
				return 2;
			}
			else if (args[i] == "--data") data = args[i + 1];
			else if (args[i] == "--pack-update") update = args[i + 1];
			else if (args[i] == "--version") version = args[i + 1];
			else if (args[i] == "--resources") resources = args[i + 1];
		}
		if (update != null)
		{
			// An update needs --version and throws without it; --resources defaults to the
			// Resources folder under Repo().
			Package.Update(resources ?? Path.Combine(GameHost.Repo(), "src", "Assets", "Resources"), update, version ?? throw new ArgumentException("--version"));
			return 0;
		}
		GameHost host = new GameHost(data ?? Path.Combine(GameHost.Repo(), "run"), platform);
		TextWriter output = System.Console.Out;
		// Log lines may come from other threads, so each one is written under the same lock the
		// command loop holds.
		Debug.sink = (type, text) => { lock (output) output.WriteLine(type == LogType.Log ? text : type + ": " + text); };
		BlockingCollection<string> lines = new BlockingCollection<string>();
		// Standard input is read on a background thread so the frame loop never blocks; end of
		// input completes the collection.
		new Thread(() =>
		{
			string l;
			while ((l = System.Console.ReadLine()) != null) lines.Add(l);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		host.Boot();
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		double last = 0, waitUntil = 0;
		while (!Engine.QuitRequested)
		{
			double now = clock.Elapsed.TotalSeconds;
			// The step is the real time since the last frame, capped at 0.1 s: a 0.5 s stall
			// advances the game by only 0.1 s.
			Engine.Frame((float)Math.Min(now - last, 0.1));
			last = now;
			string line;
			while (now >= waitUntil && lines.TryTake(out line))
			{
				lock (output) output.WriteLine("> " + line);
				// "wait 2" holds further commands for 2 seconds of real time while frames keep
				// running; the number is parsed with the invariant culture.
				if (line.StartsWith("wait")) { waitUntil = now + double.Parse(line.Substring(4).Trim(), System.Globalization.CultureInfo.InvariantCulture); break; }
				bool go;
				lock (output) go = host.Command(line, output);
				if (!go) return 0;
			}
			// Once input has ended and any wait is over, the scripts get OnApplicationQuit and the
			// program exits.
			if (lines.IsCompleted && now >= waitUntil) { Engine.Broadcast("OnApplicationQuit"); return 0; }
			Thread.Sleep((int)(GameHost.FrameTime * 1000));
		}
		Engine.Broadcast("OnApplicationQuit");
		return 0;
	}
}
