// Stand-in for the Unity engine: Resources (from the game's Assets/Resources folder, case-insensitive), asset types
// (TextAsset, blank Texture/AudioClip placeholders for missing art), AssetBundle (a zip of Resources files) and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(byte[] data) { this.data = data; }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
		public byte[] bytes { get { return data; } }
		public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public int width, height;
	}
	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		/// <summary>
		/// The mipmap argument is ignored and no mip chain is kept, unlike Unity.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height; this.format = format;
			pixels = new Color[width * height];
		}
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		/// <summary>
		/// Does nothing here, whereas Unity uploads the set pixels to the graphics card.
		/// </summary>
		public void Apply() { }
		public void Apply(bool mip) { }
	}
	/// <summary>
	/// The length is never read from a file here, so loaded clips report 0 seconds, unlike Unity,
	/// which gives the clip's duration.
	/// </summary>
	public sealed class AudioClip : Object { public float length; }
	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Color color = Color.white;
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static Dictionary<string, string> files;

		/// <summary>The Resources folder: under Application.dataPath, unless the host sets it (the device path, where dataPath is the package).</summary>
		public static string Root { get { return root ?? Path.Combine(Application.dataPath, "Resources"); } set { root = value; files = null; } }
		static string root;

		// key: path below Resources without its last extension, lower case (as Unity looks it up).
		internal static string Key(string path)
		{
			path = path.Replace('\\', '/');
			string ext = Path.GetExtension(path);
			return (ext.Length > 0 ? path.Substring(0, path.Length - ext.Length) : path).ToLowerInvariant();
		}
		static Dictionary<string, string> Files
		{
			get
			{
				if (files == null)
				{
					files = new Dictionary<string, string>();
					if (Directory.Exists(Root))
						foreach (string f in Directory.GetFiles(Root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
							if (!f.EndsWith(".meta")) files[Key(Path.GetRelativePath(Root, f))] = f;
				}
				return files;
			}
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			string key = path.Replace('\\', '/').ToLowerInvariant();
			string file;
			Files.TryGetValue(key, out file);
			return Asset(key, file == null ? null : Path.GetExtension(file), () => File.ReadAllBytes(file), type, cache);
		}

		/// <summary>Makes the asset of a file (or a placeholder for missing art) for the type asked; one object per name.</summary>
		internal static Object Asset(string key, string ext, Func<byte[]> read, Type type, Dictionary<string, Object> store)
		{
			Object o;
			string k = key + "|" + (ext ?? "");
			if (store.TryGetValue(k, out o) && type.IsInstanceOfType(o)) return o;
			string name = Path.GetFileName(key);
			if (ext == null)
			{
				// A missing texture or clip yields a blank 2x2 placeholder here, whereas Unity's
				// Resources.Load returns null.
				if (type == typeof(Texture) || type == typeof(Texture2D)) o = new Texture2D(2, 2) { name = name };
				else if (type == typeof(AudioClip)) o = new AudioClip { name = name };
				else return null;
			}
			else if (ext == ".prefab")
			{
				GameObject go = Prefab.Parse(key, Encoding.UTF8.GetString(read()), store, k);
				o = typeof(Component).IsAssignableFrom(type) ? (Object)go.GetComponent(type) : go;
			}
			else if (ext == ".png" || ext == ".jpg") o = new Texture2D(2, 2) { name = name };
			else if (ext == ".mp3" || ext == ".ogg" || ext == ".wav") o = new AudioClip { name = name };
			else o = new TextAsset(read()) { name = name };
			if (o != null && !(o is Component)) store[k] = o;
			return type.IsInstanceOfType(o) ? o : null;
		}

		/// <summary>
		/// Frees nothing here; Unity unloads unreferenced assets and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
		internal static void Clear() { cache.Clear(); files = null; }
	}

	/// <summary>A bundle is a zip archive of Resources files under "assets/resources/&lt;path&gt;" names (lower case); missing art is a blank placeholder.</summary>
	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
		readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		public static AssetBundle CreateFromMemoryImmediate(byte[] data)
		{
			AssetBundle b = new AssetBundle();
			using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
				foreach (ZipArchiveEntry e in zip.Entries)
					using (MemoryStream m = new MemoryStream())
					{
						using (Stream s = e.Open()) s.CopyTo(m);
						b.entries[e.FullName.ToLowerInvariant()] = m.ToArray();
					}
			return b;
		}
		public bool Contains(string name) { return entries.ContainsKey(name.ToLowerInvariant()); }
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
		public Object LoadAsset(string name, Type type)
		{
			string key = name.ToLowerInvariant();
			byte[] data;
			if (!entries.TryGetValue(key, out data))
			{
				key = entries.Keys.FirstOrDefault(k => Resources.Key(k) == Resources.Key(key)) ?? key;
				entries.TryGetValue(key, out data);
			}
			const string pre = "assets/resources/";
			string rel = key.StartsWith(pre) ? key.Substring(pre.Length) : key;
			return Resources.Asset(Resources.Key(rel), data == null ? null : Path.GetExtension(key), () => data, type, cache);
		}
		/// <summary>
		/// The flag is ignored and already loaded objects stay usable; Unity destroys them when it
		/// is true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { entries.Clear(); cache.Clear(); }
	}

	/// <summary>Fetches file://, plain paths, jar:file://archive!/entry and http(s):// in the background.</summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		volatile bool done;
		byte[] data;
		public string url { get; private set; }
		public string error { get; private set; }
		public WWW(string url)
		{
			this.url = url;
			Task.Run(async () =>
			{
				try
				{
					if (url.StartsWith("http://") || url.StartsWith("https://"))
					{
						HttpResponseMessage r = await http.GetAsync(url);
						if (!r.IsSuccessStatusCode) throw new IOException((int)r.StatusCode + " " + r.ReasonPhrase);
						data = await r.Content.ReadAsByteArrayAsync();
					}
					else if (url.StartsWith("jar:file://"))
					{
						string[] parts = url.Substring(11).Split(new[] { "!/" }, 2, StringSplitOptions.None);
						using (ZipArchive zip = ZipFile.OpenRead(parts[0]))
						{
							ZipArchiveEntry e = zip.GetEntry(parts[1]);
							if (e == null) throw new FileNotFoundException(url);
							using (MemoryStream m = new MemoryStream()) { using (Stream s = e.Open()) s.CopyTo(m); data = m.ToArray(); }
						}
					}
					else data = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
				}
				catch (Exception e) { error = e.Message; data = new byte[0]; }
				done = true;
			});
		}
		public bool isDone { get { return done; } }
		public byte[] bytes { get { return data; } }
		public string text { get { return data == null ? null : Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
		public void Dispose() { }
	}
}
