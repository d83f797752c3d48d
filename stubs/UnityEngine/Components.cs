// Stand-in for the Unity engine: the built-in components the game uses (Animator with states that play by name and
// report progress, AudioSource, Camera, ParticleSystem, Renderer, colliders). Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string name;
		public float normalizedTime, length;
		public bool loop;
		/// <summary>
		/// Hashes the bare state name, whereas Unity's fullPathHash hashes the layer-qualified path
		/// and leaves the bare name's hash to shortNameHash.
		/// </summary>
		public int fullPathHash { get { return Animator.StringToHash(name ?? ""); } }
		public bool IsName(string n) { return name == n; }
	}

	/// <summary>
	/// States are "name:seconds[:loop]" (the first is the default state, played when the Animator is enabled); a state
	/// played by a name not listed lasts one second. Events are "state:normalizedTime:method", sent as messages.
	/// </summary>
	public class Animator : Behaviour
	{
		public string[] states = new string[0];
		public string[] events = new string[0];
		public float speed = 1;
		[NonSerialized] AnimatorStateInfo cur;
		[NonSerialized] float time;

		public static int StringToHash(string name)
		{
			unchecked { int h = (int)2166136261; foreach (char c in name) h = (h ^ c) * 16777619; return h; }
		}
		AnimatorStateInfo State(string name)
		{
			foreach (string s in states)
			{
				string[] p = s.Split(':');
				if (p[0] == name) return new AnimatorStateInfo { name = name, length = p.Length > 1 ? float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture) : 1, loop = p.Length > 2 && p[2] == "loop" };
			}
			return new AnimatorStateInfo { name = name, length = 1 };
		}
		public void Play(string name) { Play(name, -1, 0); }
		public void Play(string name, int layer) { Play(name, layer, 0); }
		public void Play(string name, int layer, float normalizedTime)
		{
			if (float.IsNegativeInfinity(normalizedTime)) normalizedTime = 0;
			cur = State(name);
			time = normalizedTime * cur.length;
			cur.normalizedTime = normalizedTime;
		}
		public void Play(int hash, int layer, float normalizedTime)
		{
			string n = hash == StringToHash(cur.name ?? "") ? cur.name : states.Select(s => s.Split(':')[0]).FirstOrDefault(s => StringToHash(s) == hash);
			if (n != null) Play(n, layer, normalizedTime);
		}
		public bool HasState(int layer, int hash) { return states.Any(s => StringToHash(s.Split(':')[0]) == hash); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return cur; }

		void OnEnable()
		{
			if (states.Length > 0) Play(states[0].Split(':')[0]);
		}
		void Update() { Update(Time.deltaTime); }
		public void Update(float deltaTime)
		{
			if (cur.name == null) return;
			float before = cur.normalizedTime;
			time += deltaTime * speed;
			cur.normalizedTime = cur.length > 0 ? time / cur.length : 1;
			if (!cur.loop && cur.normalizedTime > 1) cur.normalizedTime = Math.Max(1, before);
			string state = cur.name;
			foreach (string e in events)
			{
				string[] p = e.Split(':');
				float at = float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture);
				if (p[0] == state && before < at && cur.normalizedTime >= at) gameObject.SendMessage(p[2], SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		[NonSerialized] public bool isPlaying;
		/// <summary>
		/// Only logs the clip name, and isPlaying then stays true until Stop, unlike Unity, where
		/// it turns false when a non-looping clip ends.
		/// </summary>
		public void Play() { if (clip != null) { isPlaying = true; Debug.Log("[sound] " + clip.name); } }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1); }
		public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) Debug.Log("[sound] " + c.name); }
	}

	/// <summary>An orthographic camera: the screen's height spans twice orthographicSize world units (its scale is ignored, as in Unity).</summary>
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 1, nearClipPlane = -10, farClipPlane = 10, depth, fieldOfView = 60, aspect;
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			// The orthographic flag and fieldOfView are ignored, so the point is always mapped as
			// for an orthographic camera, unlike Unity with a perspective camera.
			float unit = orthographicSize * 2 / Screen.height;
			return transform.position + transform.rotation * new Vector3((p.x - Screen.width / 2f) * unit, (p.y - Screen.height / 2f) * unit, p.z);
		}
	}

	public class ParticleSystem : Component
	{
		public float time, duration = 1;
		public bool loop;
		[NonSerialized] public bool isPlaying;
		public void Play() { isPlaying = true; time = 0; }
		public void Stop() { isPlaying = false; }
		public void Clear() { time = 0; }
	}

	public class Renderer : Component
	{
		public Material material = new Material();
		public bool enabled = true;
		public int sortingOrder;
	}

	public class Collider : Component { public bool enabled = true; public bool isTrigger; }
	public class BoxCollider : Collider { public Vector3 size = Vector3.one, center; }
}
