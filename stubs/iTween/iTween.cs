// Stand-in for the iTween plug-in: MoveTo with the Hashtable keys the game passes (position or path, time, easeType,
// loopType "none"/"pingPong", oncomplete, oncompleteparams, oncompletetarget). The move runs in Update with game time;
// at each end oncomplete is sent as a message to oncompletetarget (default: the moving object).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutExpo }
	/// <summary>How far along the path the object is: 0 at the start, 1 at the end (a ping-pong run back ends at 0).</summary>
	public float percentage;
	Vector3[] path;
	float time = 1, running;
	EaseType easeType = EaseType.easeOutExpo;
	bool pingPong, reverse;
	string oncomplete;
	object oncompleteparams;
	GameObject oncompletetarget;

	static object Arg(Hashtable args, string key)
	{
		foreach (DictionaryEntry e in args) if (string.Equals(e.Key as string, key, StringComparison.OrdinalIgnoreCase)) return e.Value;
		return null;
	}

	/// <summary>Moves go in world space to "position", or along "path" (a curve through its points).</summary>
	public static void MoveTo(GameObject go, Hashtable args)
	{
		iTween t = go.AddComponent<iTween>();
		object v = Arg(args, "time");
		if (v != null) t.time = Convert.ToSingle(v);
		if (Arg(args, "easeType") != null) t.easeType = (EaseType)Arg(args, "easeType");
		t.pingPong = "pingPong".Equals(Arg(args, "loopType"));
		t.oncomplete = Arg(args, "oncomplete") as string;
		t.oncompleteparams = Arg(args, "oncompleteparams");
		t.oncompletetarget = Arg(args, "oncompletetarget") as GameObject ?? go;
		t.path = Arg(args, "path") as Vector3[] ?? new[] { go.transform.position, (Vector3)Arg(args, "position") };
	}

	void Update()
	{
		running += Time.deltaTime;
		float p = time > 0 ? Mathf.Clamp01(running / time) : 1;
		percentage = reverse ? 1 - p : p;
		float e = percentage >= 1 ? 1 : easeType == EaseType.linear ? percentage : 1 - Mathf.Pow(2, -10 * percentage);
		transform.position = Point(e);
		if (p < 1) return;
		if (oncomplete != null && oncompletetarget != null) oncompletetarget.SendMessage(oncomplete, oncompleteparams, SendMessageOptions.DontRequireReceiver);
		if (pingPong) { reverse = !reverse; running = 0; }
		else Destroy(this);
	}

	// Catmull-Rom curve through the path's points, each segment an equal share of t.
	Vector3 Point(float t)
	{
		int n = path.Length - 1;
		if (n < 1) return path[0];
		int i = Math.Min((int)(t * n), n - 1);
		float u = t * n - i;
		Vector3 a = i > 0 ? path[i - 1] : 2 * path[0] - path[1], b = path[i], c = path[i + 1];
		Vector3 d = i + 2 <= n ? path[i + 2] : 2 * path[n] - path[n - 1];
		return 0.5f * (2 * b + (c - a) * u + (2 * a - 5 * b + 4 * c - d) * (u * u) + (3 * b - a - 3 * c + d) * (u * u * u));
	}
}
