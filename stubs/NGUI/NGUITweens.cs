// Stand-in for NGUI's animation components: UITweener with TweenPosition/TweenAlpha/TweenScale/TweenRotation,
// SpringPosition and UISpriteAnimation. They advance in Update with real (unscaled) time.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Moves a factor from 0 to 1 (or back) over duration seconds after delay; at the end it
/// disables itself, then runs onFinished.</summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn }
	public Method method;
	public float duration = 1, delay;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	[NonSerialized] float mFactor, mDir = 1, mStart;
	[NonSerialized] bool mStarted;

	protected abstract void OnUpdate(float f);
	void Update()
	{
		if (!mStarted) { mStarted = true; mStart = Time.unscaledTime + delay; }
		if (Time.unscaledTime < mStart) return;
		mFactor += (duration > 0 ? RealTime.deltaTime / duration : 1) * mDir;
		mFactor = Mathf.Clamp01(mFactor);
		Sample(mFactor);
		if (mFactor == (mDir > 0 ? 1 : 0))
		{
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}
	void Sample(float f)
	{
		const float h = Mathf.PI / 2;
		OnUpdate(method == Method.EaseIn ? 1 - Mathf.Sin(h * (1 - f)) : f);
	}
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDir < 0 ? 1 : 0;
		Sample(mFactor);
	}
	public void PlayForward() { mDir = 1; enabled = true; }
	public void PlayReverse() { mDir = -1; enabled = true; }

	// The object's tween of type T (added if missing), restarted forward, once, over duration.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T c = go.GetComponent<T>();
		if (c == null) c = go.AddComponent<T>();
		c.mStarted = false;
		c.mFactor = 0;
		c.mDir = 1;
		c.duration = duration;
		c.enabled = true;
		return c;
	}
	// A zero duration jumps to the end at once.
	protected void Settle() { if (duration <= 0) { Sample(1); enabled = false; } }
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float f) { transform.localPosition = from + (to - from) * f; }
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition c = Begin<TweenPosition>(go, duration);
		c.from = go.transform.localPosition;
		c.to = pos;
		c.Settle();
		return c;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void OnUpdate(float f) { transform.localScale = from + (to - from) * f; }
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale c = Begin<TweenScale>(go, duration);
		c.from = go.transform.localScale;
		c.to = scale;
		c.Settle();
		return c;
	}
}

/// <summary>from and to are Euler angles, interpolated each.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float f) { transform.localRotation = Quaternion.Euler(from + (to - from) * f); }
	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation c = Begin<TweenRotation>(go, duration);
		c.from = go.transform.localRotation.eulerAngles;
		c.to = rot.eulerAngles;
		c.Settle();
		return c;
	}
}

/// <summary>The alpha of the object's widget, else of its panel.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1, to = 1;
	float value
	{
		get { UIWidget w = GetComponent<UIWidget>(); UIPanel p = GetComponent<UIPanel>(); return w != null ? w.alpha : p != null ? p.alpha : 1; }
		set { UIWidget w = GetComponent<UIWidget>(); UIPanel p = GetComponent<UIPanel>(); if (w != null) w.alpha = value; else if (p != null) p.alpha = value; }
	}
	protected override void OnUpdate(float f) { value = from + (to - from) * f; }
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha c = Begin<TweenAlpha>(go, duration);
		c.from = c.value;
		c.to = alpha;
		c.Settle();
		return c;
	}
}

/// <summary>Eases the local position toward target (closing 1 - e^(-strength t) of the gap); disables itself on arrival.</summary>
public class SpringPosition : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10;
	void Update()
	{
		Vector3 p = transform.localPosition;
		p += (target - p) * (1 - (float)Math.Exp(-strength * RealTime.deltaTime));
		if ((target - p).sqrMagnitude < 0.01f) { p = target; enabled = false; }
		transform.localPosition = p;
	}
	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition c = go.GetComponent<SpringPosition>();
		if (c == null) c = go.AddComponent<SpringPosition>();
		c.target = pos;
		c.strength = strength;
		c.enabled = true;
		return c;
	}
}

/// <summary>Shows the UISprite's atlas frames named namePrefix..., sorted, at framesPerSecond. A run lasts
/// duration = frames / framesPerSecond; a run that does not loop stops on its last frame and calls mCallback.</summary>
public class UISpriteAnimation : MonoBehaviour
{
	public string namePrefix = "";
	public int framesPerSecond = 30;
	public bool loop = true;
	public Action mCallback;
	[NonSerialized] bool mActive = true;
	[NonSerialized] int mIndex;
	[NonSerialized] float mDelta;

	List<string> Names()
	{
		UISprite s = GetComponent<UISprite>();
		return s != null && s.atlas != null ? s.atlas.GetSprites(namePrefix) : null;
	}
	public int frames { get { List<string> n = Names(); return n == null ? 0 : n.Count; } }
	public bool isPlaying { get { return mActive; } }
	public float duration { get { return framesPerSecond > 0 ? frames / (float)framesPerSecond : 0; } }

	public void Play() { mActive = true; }
	/// <summary>Plays on from time seconds further into the run.</summary>
	public void Play(float time) { mActive = true; mDelta += time; }
	public void ResetToBeginning()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0;
		List<string> n = Names();
		if (n != null) GetComponent<UISprite>().spriteName = n[0];
	}
	void Update()
	{
		List<string> n = Names();
		if (!mActive || n == null || framesPerSecond <= 0) return;
		mDelta += RealTime.deltaTime;
		bool ended = false;
		for (float rate = 1f / framesPerSecond; mDelta >= rate && !ended; mDelta -= rate)
			if (++mIndex >= n.Count)
			{
				if (loop) mIndex = 0;
				else { mIndex = n.Count - 1; mActive = false; ended = true; }
			}
		GetComponent<UISprite>().spriteName = n[Math.Min(mIndex, n.Count - 1)];
		if (ended && mCallback != null) mCallback();
	}
}
