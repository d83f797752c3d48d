// Stand-in for the Unity engine: the player loop that the host drives (frames, messages, coroutines, Invoke,
// deferred Destroy, scene loads). Not a Unity type: the host and tests use it to do Unity's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<Behaviour> live = new List<Behaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static readonly List<Action> posted = new List<Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string pendingLevel;

		/// <summary>Builds the root objects of a scene by name; set by the host.</summary>
		public static Action<string> SceneBuilder;
		public static bool QuitRequested;

		class Invocation { public MonoBehaviour owner; public string method; public float at; }

		internal static void AddRoot(GameObject go) { roots.Add(go); }
		internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
		public static GameObject[] Roots() { return roots.Where(r => !r.destroyed).ToArray(); }
		public static IEnumerable<GameObject> AllObjects()
		{
			foreach (GameObject r in roots.ToArray()) foreach (GameObject g in Walk(r)) yield return g;
		}
		static IEnumerable<GameObject> Walk(GameObject go)
		{
			if (go.destroyed) yield break;
			yield return go;
			foreach (Transform c in go.transform.children.ToArray()) foreach (GameObject g in Walk(c.gameObject)) yield return g;
		}

		/// <summary>Runs an action on the main thread at the start of the next frame.</summary>
		public static void Post(Action a) { lock (posted) posted.Add(a); }

		// ---- messages ----
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name + ":" + args;
			MethodInfo m;
			lock (methods)
			{
				if (methods.TryGetValue(key, out m)) return m;
				for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && (x.GetParameters().Length == args || (args == 1 && x.GetParameters().Length == 0)));
				methods[key] = m;
			}
			return m;
		}

		/// <summary>Calls a message method by name (private too); a returned IEnumerator runs as a coroutine.</summary>
		public static bool Call(Component c, string name, object arg = null, bool withArg = false)
		{
			MethodInfo m = FindMethod(c.GetType(), name, withArg ? 1 : 0);
			if (m == null) return false;
			object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
			try
			{
				object r = m.Invoke(c, args);
				if (r is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)r);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		internal static void Wake(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || b.destroyed) return;
			if (!b.awoken)
			{
				b.awoken = true;
				live.Add(b);
				Call(b, "Awake");
			}
			if (b.enabled && !b.enabledCalled && !b.destroyed && b.gameObject.activeInHierarchy)
			{
				b.enabledCalled = true;
				Call(b, "OnEnable");
			}
		}
		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.comps.ToArray()) Wake(c);
			foreach (Transform t in go.transform.children.ToArray()) Activate(t.gameObject);
		}
		static void Deactivate(GameObject go)
		{
			foreach (Transform t in go.transform.children.ToArray()) Deactivate(t.gameObject);
			foreach (Component c in go.comps.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b == null || !b.enabledCalled) continue;
				b.enabledCalled = false;
				StopCoroutines(b as MonoBehaviour);
				Call(b, "OnDisable");
			}
		}
		internal static void ActiveChanged(GameObject go, bool nowActive) { if (nowActive) Activate(go); else Deactivate(go); }
		internal static void EnabledChanged(Behaviour b, bool on)
		{
			if (on) Wake(b);
			else if (b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
		}

		// ---- destroy ----
		internal static void DestroyLater(Object o, float t)
		{
			lock (doomed) doomed.Add(new KeyValuePair<Object, float>(o, Time.time + t));
		}
		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy) Deactivate(go);
				Kill(go);
				if (go.transform._parent != null) go.transform._parent.children.Remove(go.transform);
				else roots.Remove(go);
				return;
			}
			Component c = o as Component;
			if (c != null)
			{
				// Destroying a Transform destroys its whole GameObject here, whereas Unity refuses
				// with an error and destroys nothing.
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				Behaviour b = c as Behaviour;
				if (b != null && b.enabledCalled) { b.enabledCalled = false; StopCoroutines(b as MonoBehaviour); Call(b, "OnDisable"); }
				c.destroyed = true;
				if ((object)b != null && b.awoken) Call(b, "OnDestroy");
				c.gameObject.comps.Remove(c);
				return;
			}
			o.destroyed = true;
		}
		static void Kill(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.comps.ToArray())
			{
				c.destroyed = true;
				Behaviour b = c as Behaviour;
				if ((object)b != null && b.awoken) { StopCoroutines(b as MonoBehaviour); Call(b, "OnDestroy"); }
			}
			foreach (Transform t in go.transform.children.ToArray()) Kill(t.gameObject);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			Step(c);
			if (!c.done) coroutines.Add(c);
			return c;
		}
		static void Step(Coroutine c)
		{
			c.wait = null;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { c.done = true; return; }
			object y = c.routine.Current;
			if (y is IEnumerator) y = StartCoroutine(c.owner, (IEnumerator)y);
			if (y is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
			c.wait = y;
		}
		internal static void StopCoroutines(MonoBehaviour owner)
		{
			if (owner == null) return;
			foreach (Coroutine c in coroutines.ToArray())
				if (ReferenceEquals(c.owner, owner)) { c.done = true; coroutines.Remove(c); }
		}
		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) { coroutines.Remove(c); continue; }
				object w = c.wait;
				bool ready = endOfFrame ? w is WaitForEndOfFrame
					: w is WaitForEndOfFrame ? false
					: w is WaitForSeconds ? Time.time >= c.resumeAt
					: w is Coroutine ? ((Coroutine)w).done
					: w is WWW ? ((WWW)w).isDone
					: true;
				if (!ready) continue;
				Step(c);
				if (c.done) coroutines.Remove(c);
			}
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
		}
		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (Time.time < i.at) continue;
				invokes.Remove(i);
				Call(i.owner, i.method);
			}
		}

		// ---- the frame ----
		/// <summary>Runs one frame of dt seconds: Start, Update, coroutines, Invoke, LateUpdate, end of frame.</summary>
		public static void Frame(float dt)
		{
			// Frame sends no FixedUpdate and runs no physics or rendering pass, unlike Unity's
			// player loop, so scripts that rely on those get nothing from it.
			Time.Advance(dt);
			Input.BeginFrame();
			Action[] todo;
			lock (posted) { todo = posted.ToArray(); posted.Clear(); }
			foreach (Action a in todo)
				try { a(); } catch (Exception e) { Debug.LogException(e); }
			StartNew();
			Each("Update");
			RunInvokes();
			RunCoroutines(false);
			StartNew();
			Each("LateUpdate");
			RunCoroutines(true);
			EndOfFrame();
			Input.EndFrame();
		}
		// Scripts that came alive since the last pass start before any of their Update methods, as in Unity.
		static void StartNew()
		{
			foreach (Behaviour b in live.ToArray())
				if (!b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
				{
					b.started = true;
					Call(b, "Start");
				}
		}
		static void Each(string message)
		{
			foreach (Behaviour b in live.ToArray())
				if (b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
					try { Call(b, message); } catch (Exception e) { Debug.LogException(e); }
		}
		static void EndOfFrame()
		{
			KeyValuePair<Object, float>[] due;
			lock (doomed)
			{
				due = doomed.Where(d => d.Value <= Time.time).ToArray();
				doomed.RemoveAll(d => d.Value <= Time.time);
			}
			foreach (var d in due) DestroyNow(d.Key);
			live.RemoveAll(b => b.destroyed);
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				foreach (GameObject r in roots.ToArray()) if (!r.keep) DestroyNow(r);
				live.RemoveAll(b => b.destroyed);
				Application.loadedLevelName = level;
				if (SceneBuilder != null) SceneBuilder(level);
			}
		}
		internal static void LoadLevel(string name) { pendingLevel = name; }

		/// <summary>Sends a message with one argument to every live script, as the player does for pause and quit.</summary>
		public static void Broadcast(string message, object arg = null, bool withArg = false)
		{
			foreach (Behaviour b in live.ToArray())
				if (!b.destroyed && b.gameObject.activeInHierarchy) Call(b, message, arg, withArg);
		}

		/// <summary>Destroys every object and forgets every pending frame task (a new player session).</summary>
		public static void Reset()
		{
			foreach (GameObject r in roots.ToArray()) DestroyNow(r);
			roots.Clear(); live.Clear(); coroutines.Clear(); invokes.Clear();
			lock (doomed) doomed.Clear();
			lock (posted) posted.Clear();
			pendingLevel = null;
			QuitRequested = false;
			Application.loadedLevelName = "";
			Time.Reset();
			Resources.Clear();
		}
	}
}
