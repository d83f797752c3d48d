// Unity's build part for the device path: packs a Resources folder into the asset bundles ResourceManager loads (a zip
// of "assets/resources/<path>" entries, lower case) and their filelist.txt, either into the package (a zip, as an apk:
// assets/android/ and the seed assets/game.db) or into an update for the version server. The version URL written into
// filelist.txt comes from the setting GAME_VERSION_URL (none: no version checks).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class Package
{
	static readonly string[] Names = { "login", "share", "lua", "prefab", "sound", "config" };

	// login/ → login, Lua → lua (LoadLuaFile), other prefabs → prefab, sound/ → sound, config/ → config (LoadConfig), the rest → share.
	static int BundleOf(string res)
	{
		return res.StartsWith("login/") ? 0 : res.EndsWith(".lua.txt") ? 2 : res.EndsWith(".prefab") ? 3 : res.StartsWith("sound/") ? 4 : res.StartsWith("config/") ? 5 : 1;
	}

	/// <summary>The bundles (name → bytes) and filelist.txt: version, target, version URL, counts, "name;btype;md5;size"
	/// (all reserved, btype 0), then "res;index" for what is loaded without a named bundle (prefab and share).</summary>
	static Dictionary<string, byte[]> Pack(string resources, string version, out string filelist)
	{
		Dictionary<string, string> files = Directory.GetFiles(resources, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta"))
			.ToDictionary(f => Path.GetRelativePath(resources, f).Replace('\\', '/').ToLowerInvariant());
		List<string> res = files.Keys.Where(f => BundleOf(f) == 1 || BundleOf(f) == 3).OrderBy(f => f, StringComparer.Ordinal).ToList();
		StringBuilder sb = new StringBuilder(version + "\n0\n" + Environment.GetEnvironmentVariable("GAME_VERSION_URL") + "\n" + Names.Length + "\n" + res.Count + "\n");
		Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();
		for (int i = 0; i < Names.Length; i++)
		{
			MemoryStream m = new MemoryStream();
			using (ZipArchive zip = new ZipArchive(m, ZipArchiveMode.Create, true))
				foreach (string f in files.Keys.Where(f => BundleOf(f) == i).OrderBy(f => f, StringComparer.Ordinal))
				{
					ZipArchiveEntry e = zip.CreateEntry("assets/resources/" + f);
					e.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);	// same content, same md5
					using (Stream s = e.Open()) s.Write(File.ReadAllBytes(files[f]));
				}
			byte[] b = bundles[Names[i]] = m.ToArray();
			sb.Append(Names[i] + ";0;" + Convert.ToHexString(MD5.HashData(b)).ToLowerInvariant() + ";" + b.Length + "\n");
		}
		foreach (string f in res) sb.Append(f + ";" + BundleOf(f) + "\n");
		filelist = sb.ToString();
		return bundles;
	}

	/// <summary>Builds the package of the Assets folder at path (version Application.version); returns the path.</summary>
	public static string Build(string assets, string path)
	{
		string filelist;
		Dictionary<string, byte[]> bundles = Pack(Path.Combine(assets, "Resources"), Application.version, out filelist);
		bundles["filelist.txt"] = Encoding.UTF8.GetBytes(filelist);
		File.Delete(path);
		using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
		{
			foreach (KeyValuePair<string, byte[]> b in bundles)
				using (Stream s = zip.CreateEntry("assets/android/" + b.Key + (b.Key.Contains('.') ? "" : ".dat")).Open()) s.Write(b.Value);
			zip.CreateEntryFromFile(Path.Combine(assets, "StreamingAssets", "game.db"), "assets/game.db");
		}
		return path;
	}

	/// <summary>Writes an update into dir, the folder served at the version URL's folder: version.txt (version, minversion,
	/// url with "package" for the version) and dir/VERSION/ with filelist.txt and every bundle (clients fetch the changed ones).</summary>
	public static void Update(string resources, string dir, string version)
	{
		string url = Environment.GetEnvironmentVariable("GAME_VERSION_URL") ?? throw new ArgumentException("GAME_VERSION_URL is not set");
		string filelist;
		Dictionary<string, byte[]> bundles = Pack(resources, version, out filelist);
		Directory.CreateDirectory(Path.Combine(dir, version));
		foreach (KeyValuePair<string, byte[]> b in bundles) File.WriteAllBytes(Path.Combine(dir, version, b.Key + ".dat"), b.Value);
		File.WriteAllText(Path.Combine(dir, version, "filelist.txt"), filelist);
		File.WriteAllText(Path.Combine(dir, "version.txt"), "version=" + version + "\nminversion=" + Application.version + "\nurl=" + url.Substring(0, url.LastIndexOf('/') + 1) + "package/\n");
	}
}
