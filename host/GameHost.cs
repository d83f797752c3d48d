// The host does Unity's part: it builds the boot object and each scene's root objects, runs frames, draws the
// screen as text and turns typed commands into taps, pointer moves and keys.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

public class GameHost
{
	public const float FrameTime = 1f / 30;
	public readonly string DataDir;
	public GameObject BootObject;

	/// <summary>The folder that holds src/Assets (found upwards from the program, the working folder or the build's folder).</summary>
	public static string Repo()
	{
		string built = typeof(GameHost).Assembly.GetCustomAttributes<System.Reflection.AssemblyMetadataAttribute>().First(a => a.Key == "Repo").Value;
		foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), built })
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "src", "Assets", "Resources"))) return d.FullName;
		throw new DirectoryNotFoundException("src/Assets/Resources");
	}

	public GameHost(string dataDir, RuntimePlatform platform)
	{
		DataDir = Path.GetFullPath(dataDir);
		Application.platform = platform;
	}

	/// <summary>Starts the player: a fresh engine, the data folder as working folder, and the boot object.</summary>
	public void Boot()
	{
		Engine.Reset();
		Application.dataPath = Path.Combine(Repo(), "src", "Assets");
		Directory.CreateDirectory(DataDir);
		Directory.SetCurrentDirectory(DataDir);
		// The device path reads the package (an apk-like zip at dataPath); Resources stay in the Assets folder.
		if (Application.platform == RuntimePlatform.Android)
		{
			Resources.Root = Path.Combine(Application.dataPath, "Resources");
			Application.dataPath = Package.Build(Application.dataPath, Path.Combine(DataDir, "game.apk"));
		}
		PlayerPrefs.Reload();
		Engine.SceneBuilder = BuildScene;
		// The boot scene: one persistent object; its scripts wake together, as when Unity loads a scene.
		BootObject = new GameObject("GameStart");
		BootObject.SetActive(false);
		BootObject.AddComponent<ResourceManager>();
		BootObject.AddComponent<GameStart>();
		BootObject.AddComponent<ClientSocket>();
		MusicManager music = BootObject.AddComponent<MusicManager>();
		music._EffectMusic = BootObject.AddComponent<AudioSource>();
		music._BackgroundMusic = BootObject.AddComponent<AudioSource>();
		music._BackgroundMusic.loop = true;
		BootObject.AddComponent<EnergyManager>();
		BootObject.AddComponent<PayManager>();
		BootObject.AddComponent<CacheGUI>();
		BootObject.AddComponent<UM>();
		BootObject.AddComponent<Telnet>();
		UnityEngine.Object.DontDestroyOnLoad(BootObject);
		BootObject.SetActive(true);
	}

	/// <summary>Each scene is a UI root (UIRoot and its camera) with one child carrying the scene's script.</summary>
	void BuildScene(string scene)
	{
		string script = scene == "login" ? "LoginLoader" : scene == "main" ? "MainController" : scene == "battle" ? "BattleLoader" : null;
		GameObject root = new GameObject("UI Root");
		root.SetActive(false);
		root.AddComponent<UIRoot>();
		GameObject cam = new GameObject("Camera");
		cam.transform.parent = root.transform;
		cam.AddComponent<Camera>();
		Type type = script == null ? null : Type.GetType(script + ", Game");
		if (type != null)
		{
			GameObject child = new GameObject(script);
			child.transform.parent = root.transform;
			child.AddComponent(type);
		}
		else Debug.LogError("scene " + scene + ": no script " + script);
		root.SetActive(true);
	}

	/// <summary>Runs frames of simulated time.</summary>
	public void Run(float seconds)
	{
		for (float t = 0; t < seconds && !Engine.QuitRequested; t += FrameTime)
			Engine.Frame(FrameTime);
	}

	/// <summary>Runs frames (in real time) until the condition holds; false when the time runs out first.</summary>
	public bool RunUntil(Func<bool> done, float seconds = 10)
	{
		for (float t = 0; t < seconds; t += FrameTime)
		{
			if (done()) return true;
			Engine.Frame(FrameTime);
			Thread.Sleep((int)(FrameTime * 1000));
		}
		return done();
	}

	/// <summary>
	/// An active object by its whole name, by a path below such a name, or by a path as Unity walks it;
	/// "PATH#N" takes the N-th (from 1) of the objects that PATH names, in the order `show` prints them.
	/// </summary>
	public static GameObject Resolve(string path)
	{
		int hash = path.LastIndexOf('#'), n = 1;
		if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n)) path = path.Substring(0, hash); else n = 1;
		foreach (GameObject go in Engine.AllObjects())
		{
			if (!go.activeInHierarchy) continue;
			Transform t = go.name == path ? go.transform : path.StartsWith(go.name + "/") ? go.transform.Find(path.Substring(go.name.Length + 1)) : null;
			if (t != null && t.gameObject.activeInHierarchy && --n == 0) return t.gameObject;
		}
		return GameObject.Find(path);
	}

	/// <summary>What a tap on the object does in NGUI: the OnClick message to its scripts, if it has an enabled collider.</summary>
	public static string Click(string path)
	{
		GameObject go = Resolve(path);
		if (go == null) return "no object " + path;
		Collider c = go.GetComponent<Collider>();
		if (c == null || !c.enabled) return "no collider on " + path;
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return null;
	}

	/// <summary>The active objects under the UI roots, with each label's text and each sprite's name.</summary>
	public static string Show(string path = null)
	{
		StringBuilder sb = new StringBuilder();
		GameObject from = path == null ? null : Resolve(path);
		if (path != null && from == null) return "no object " + path + "\n";
		foreach (GameObject r in from != null ? new[] { from } : Engine.Roots().Where(r => r.GetComponent<UIRoot>() != null))
			Draw(r.transform, 0, sb);
		return sb.ToString();
	}
	static void Draw(Transform t, int depth, StringBuilder sb)
	{
		if (!t.gameObject.activeInHierarchy) return;
		sb.Append(' ', depth * 2).Append(t.name);
		UILabel label = t.GetComponent<UILabel>();
		if (label != null) sb.Append(" \"").Append((label.text ?? "").Replace("\n", "\\n")).Append('"');
		UISprite sprite = t.GetComponent<UISprite>();
		if (sprite != null) sb.Append(" [").Append(sprite.spriteName).Append(']');
		sb.Append('\n');
		foreach (Transform c in t) Draw(c, depth + 1, sb);
	}

	/// <summary>Runs one typed command; returns false for quit.</summary>
	public bool Command(string line, TextWriter output)
	{
		string[] p = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (p.Length == 0) return true;
		string arg = p.Length > 1 ? p[1].Trim() : null;
		string[] xy = (arg ?? "").Split(' ');
		switch (p[0])
		{
			case "show": output.Write(Show(arg)); break;
			case "click": string r = Click(arg); if (r != null) output.WriteLine(r); break;
			case "press": Input.Press(float.Parse(xy[0]), float.Parse(xy[1])); break;
			case "move": Input.Move(float.Parse(xy[0]), float.Parse(xy[1])); break;
			case "release": Input.Release(); break;
			case "type":
				string[] pt = arg.Split(new[] { ' ' }, 2);
				GameObject field = Resolve(pt[0]);
				UIInput input = field == null ? null : field.GetComponent<UIInput>();
				if (input == null) output.WriteLine("no input " + pt[0]); else input.value = pt.Length > 1 ? pt[1] : "";
				break;
			case "key": Input.Key(arg == "escape" ? KeyCode.Escape : (KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
			case "pause": Engine.Broadcast("OnApplicationPause", true, true); break;
			case "resume": Engine.Broadcast("OnApplicationPause", false, true); break;
			case "quit": Engine.Broadcast("OnApplicationQuit"); return false;
			default: output.WriteLine("commands: wait SECONDS, show [PATH], click PATH, type PATH TEXT, press X Y, move X Y, release, key escape, pause, resume, quit"); break;
		}
		return true;
	}
}
