// Stand-in for NGUI's input side: EventDelegate, UIEventListener, UIButton, UIToggle, UIInput, UIGrid, UIScrollView,
// UIDragScrollView, UICenterOnChild, UIPlayAnimation. They react to the messages a tap or drag sends (OnClick,
// OnPress(bool), OnDrag(Vector2 screen delta)), as NGUI's UICamera sends them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Forward = 1 }
}

/// <summary>A code callback, or a prefab's wiring: a parameterless method (private too) of target, by name.</summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();
	public MonoBehaviour target;
	public string methodName;
	[NonSerialized] Callback mCallback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }
	public void Execute()
	{
		if (mCallback != null) mCallback();
		else if (target != null && !string.IsNullOrEmpty(methodName)) Engine.Call(target, methodName);
	}
	public static void Execute(List<EventDelegate> list)
	{
		if (list != null) foreach (EventDelegate d in list.ToArray()) d.Execute();
	}
	public static void Add(List<EventDelegate> list, Callback callback) { if (list != null) list.Add(new EventDelegate(callback)); }
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public static int defaultFrameRate, targetFrameRate = -1;
	public VoidDelegate onClick;
	public VectorDelegate onDrag;

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener l = go.GetComponent<UIEventListener>();
		return l != null ? l : go.AddComponent<UIEventListener>();
	}
}

/// <summary>A tap runs onClick while the button is enabled; isEnabled = false also turns its collider off.</summary>
public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] bool mIsEnabled = true;
	public bool isEnabled
	{
		get { Collider c = GetComponent<Collider>(); return enabled && mIsEnabled && (c == null || c.enabled); }
		set { mIsEnabled = value; Collider c = GetComponent<Collider>(); if (c != null) c.enabled = value; }
	}
	void OnClick() { if (isEnabled) EventDelegate.Execute(onClick); }
}

/// <summary>A tap flips value (a toggle of a radio group, group != 0, stays on); turning one on turns its group's
/// others off. onChange runs on every change; activeSprite shows the state.</summary>
public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> live = new List<UIToggle>();
	public int group;
	public bool startsActive;
	public UIWidget activeSprite;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[NonSerialized] bool mIsActive, mAwake;

	public bool value
	{
		get { return mAwake ? mIsActive : startsActive; }
		set { if (mAwake) Set(value); else startsActive = value; }
	}
	void Awake()
	{
		mAwake = true;
		mIsActive = startsActive;
		if (activeSprite != null) activeSprite.alpha = mIsActive ? 1 : 0;
	}
	void OnEnable() { live.Add(this); }
	void OnDisable() { live.Remove(this); }
	void OnClick() { if (enabled && !(group != 0 && mIsActive)) value = !mIsActive; }
	void Set(bool state)
	{
		if (state == mIsActive) return;
		if (state && group != 0)
			foreach (UIToggle t in live.ToArray()) if (t != this && t.group == group) t.Set(false);
		mIsActive = state;
		if (activeSprite != null) activeSprite.alpha = state ? 1 : 0;
		EventDelegate.Execute(onChange);
	}
}

/// <summary>Shows its objects while the toggle on the same object is on (NGUI's UIToggledObjects).</summary>
public class UIToggledObjects : MonoBehaviour
{
	public List<GameObject> activate = new List<GameObject>();
	void Awake() { EventDelegate.Add(GetComponent<UIToggle>().onChange, Toggle); Toggle(); }
	void Toggle() { foreach (GameObject go in activate) go.SetActive(GetComponent<UIToggle>().value); }
}

/// <summary>The text typed in (the host sets value); label shows it.</summary>
public class UIInput : MonoBehaviour
{
	public UILabel label;
	[SerializeField] string mValue = "";
	[NonSerialized] public bool isSelected;
	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; if (label != null) label.text = mValue; }
	}
}

/// <summary>Lays out its active children in cells from its origin rightwards and downwards, maxPerLine to a line.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public Arrangement arrangement;
	public float cellWidth = 200, cellHeight = 200;
	public int maxPerLine;

	void Start() { Reposition(); }
	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeSelf) continue;
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; y++; }
		}
	}
}

/// <summary>On a UIPanel: a drag moves the panel (and the clip region back) along movement, within its content;
/// on release a UICenterOnChild below recentres and onStoppedMoving runs. No momentum.</summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }
	public delegate void OnDragNotification();
	public Movement movement;
	public OnDragNotification onMomentumMove, onStoppedMoving;
	public bool isPress { get; private set; }

	UIPanel panel { get { return GetComponent<UIPanel>(); } }
	// Content bounds and the visible region in the panel's space.
	void Extents(out Vector4 b, out Vector4 r)
	{
		b = GetComponentsInChildren<UIWidget>().Select(w => w.Rect(transform)).DefaultIfEmpty()
			.Aggregate((p, q) => new Vector4(Math.Min(p.x, q.x), Math.Min(p.y, q.y), Math.Max(p.z, q.z), Math.Max(p.w, q.w)));
		r = panel.Region();
	}
	bool CanMove(bool horizontal)
	{
		Vector4 b, r;
		Extents(out b, out r);
		return horizontal ? movement != Movement.Vertical && b.z - b.x > r.z - r.x + 0.5f : movement != Movement.Horizontal && b.w - b.y > r.w - r.y + 0.5f;
	}
	/// <summary>Whether the content is larger than the view along a direction it may move in.</summary>
	public bool getShouldMove() { return CanMove(true) || CanMove(false); }

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		panel.clipOffset -= new Vector2(relative.x, relative.y);
	}
	public void Press(bool pressed)
	{
		if (!getShouldMove()) return;
		isPress = pressed;
		if (pressed) return;
		UICenterOnChild c = GetComponentInChildren<UICenterOnChild>();
		if (c != null) c.Recenter();
		if (onStoppedMoving != null) onStoppedMoving();
	}
	internal void Drag(Vector2 delta)
	{
		if (!isPress) return;
		Vector3 d = new Vector3(delta.x, delta.y, 0) * (2f / Screen.height);
		Transform p = transform.parent;
		if (p != null) d = p.InverseTransformPoint(d) - p.InverseTransformPoint(Vector3.zero);
		Vector4 b, r;
		Extents(out b, out r);
		d.x = CanMove(true) ? Mathf.Clamp(d.x, r.z - b.z, r.x - b.x) : 0;
		d.y = CanMove(false) ? Mathf.Clamp(d.y, r.w - b.w, r.y - b.y) : 0;
		d.z = 0;
		MoveRelative(d);
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
	void OnEnable() { if (scrollView == null) scrollView = GetComponentInParent<UIScrollView>(); }
	void OnPress(bool pressed) { if (scrollView != null) scrollView.Press(pressed); }
	void OnDrag(Vector2 delta) { if (scrollView != null) scrollView.Drag(delta); }
}

/// <summary>On a scroll view's grid: CenterOn moves the scroll view at once so that the child sits in the view's centre.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public void CenterOn(Transform target)
	{
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		if (sv == null || target == null) return;
		Vector4 r = sv.GetComponent<UIPanel>().Region();
		Vector3 c = sv.transform.InverseTransformPoint(target.position);
		Vector3 off = new Vector3(sv.movement == UIScrollView.Movement.Vertical ? 0 : c.x - (r.x + r.z) / 2, sv.movement == UIScrollView.Movement.Horizontal ? 0 : c.y - (r.y + r.w) / 2, 0);
		sv.MoveRelative(-off);
	}
	// Centres on the active child nearest to the view's centre.
	internal void Recenter()
	{
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		if (sv == null) return;
		Vector4 r = sv.GetComponent<UIPanel>().Region();
		Vector3 mid = sv.transform.TransformPoint(new Vector3((r.x + r.z) / 2, (r.y + r.w) / 2, 0));
		Transform best = transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).OrderBy(t => Vector3.Distance(t.position, mid)).FirstOrDefault();
		if (best != null) CenterOn(best);
	}
}

/// <summary>A tap plays the Animator's first state in playDirection while enabled.</summary>
public class UIPlayAnimation : MonoBehaviour
{
	public Animator animator;
	public AnimationOrTween.Direction playDirection = AnimationOrTween.Direction.Forward;

	void OnClick() { if (enabled) Play(playDirection == AnimationOrTween.Direction.Forward); }
	public void Play(bool forward)
	{
		Animator a = animator != null ? animator : GetComponentInChildren<Animator>();
		if (a == null) return;
		string clip = a.states.Length > 0 ? a.states[0].Split(':')[0] : "";
		a.enabled = true;
		a.speed = forward ? 1 : -1;
		a.Play(clip, 0, forward ? 0 : 1);
	}
}
