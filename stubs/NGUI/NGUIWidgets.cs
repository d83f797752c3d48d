// Stand-in for NGUI's widgets and panels (UIRoot, UIWidget, UILabel, UISprite, UITexture, UIAtlas, UIPanel,
// UIDrawCall.Clipping) and helpers (NGUITools.AddSprite, RealTime, ByteReader). Nothing is drawn: the host prints them.
// One UI unit is one screen pixel (UIRoot scale 2/manualHeight under an orthographic camera of size 1).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();
	public int manualHeight = 960;
	void OnEnable() { list.Add(this); Update(); }
	void Update()
	{
		float s = 2f / manualHeight;
		transform.localScale = new Vector3(s, s, s);
	}
	void OnDisable() { list.Remove(this); }
}

/// <summary>A centred rectangle of width x height UI units.</summary>
public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100, height = 100, depth;
	public float alpha { get { return color.a; } set { color.a = value; } }
	public Vector2 localSize { get { return new Vector2(width, height); } }

	// min x, min y, max x, max y of the corners in space's local coordinates.
	internal Vector4 Rect(Transform space)
	{
		Vector4 r = new Vector4(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);
		for (int i = 0; i < 4; i++)
		{
			Vector3 p = space.InverseTransformPoint(transform.TransformPoint(new Vector3((i & 1) == 0 ? -width / 2f : width / 2f, i < 2 ? -height / 2f : height / 2f, 0)));
			r = new Vector4(Math.Min(r.x, p.x), Math.Min(r.y, p.y), Math.Max(r.z, p.x), Math.Max(r.w, p.y));
		}
		return r;
	}
}

public class UILabel : UIWidget
{
	public string text = "";
	public Color effectColor = Color.black;
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	public Vector4 border;
	public void MakePixelPerfect()
	{
		UISpriteData sd = atlas != null ? atlas.GetSprite(spriteName) : null;
		if (sd != null) { width = sd.width; height = sd.height; }
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

[Serializable]
public class UISpriteData
{
	public string name;
	public int width, height;
}

/// <summary>Its sprites are listed in its prefab: "spriteList": [{"name": "btn", "width": 120, "height": 60}].</summary>
public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();
	public UISpriteData GetSprite(string name) { return spriteList.FirstOrDefault(s => s.name == name); }
	/// <summary>The sorted names starting with prefix (the frames of an animation), or null when none does.</summary>
	public List<string> GetSprites(string prefix)
	{
		List<string> l = spriteList.Select(s => s.name).Where(n => n != null && n.StartsWith(prefix ?? "", StringComparison.Ordinal)).OrderBy(n => n, StringComparer.Ordinal).ToList();
		return l.Count == 0 ? null : l;
	}
}

public class UIDrawCall
{
	public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3 }
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1;
	public int depth, sortingOrder;
	public UIDrawCall.Clipping clipping;
	public Texture2D clipTexture;
	public Vector2 clipOffset;
	/// <summary>Centre x, y and size of the clip region in the panel's space (before clipOffset).</summary>
	public Vector4 baseClipRegion;

	// min x, min y, max x, max y of what the panel shows, in its own space (the whole screen when not clipping).
	internal Vector4 Region()
	{
		Vector4 c = baseClipRegion;
		if (clipping != UIDrawCall.Clipping.None)
			return new Vector4(c.x + clipOffset.x - c.z / 2, c.y + clipOffset.y - c.w / 2, c.x + clipOffset.x + c.z / 2, c.y + clipOffset.y + c.w / 2);
		float aspect = Screen.width / (float)Screen.height;
		Vector3 a = transform.InverseTransformPoint(new Vector3(-aspect, -1, 0)), b = transform.InverseTransformPoint(new Vector3(aspect, 1, 0));
		return new Vector4(a.x, a.y, b.x, b.y);
	}
	public bool IsVisible(UIWidget w)
	{
		if (clipping == UIDrawCall.Clipping.None) return true;
		Vector4 r = Region(), b = w.Rect(transform);
		return b.z > r.x + 0.5f && b.x < r.z - 0.5f && b.w > r.y + 0.5f && b.y < r.w - 0.5f;
	}
}

public static class NGUITools
{
	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		GameObject child = new GameObject("Sprite");
		child.layer = go.layer;
		child.transform.SetParent(go.transform, false);
		int depth = go.GetComponentsInChildren<UIWidget>().Select(w => w.depth + 1).DefaultIfEmpty(0).Max();
		UISprite s = child.AddComponent<UISprite>();
		s.atlas = atlas;
		s.spriteName = spriteName;
		s.depth = depth;
		return s;
	}
}

public static class RealTime
{
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

public class ByteReader
{
	readonly byte[] mBuffer;
	int mOffset;
	public ByteReader(byte[] bytes) { mBuffer = bytes; }
	public string ReadLine()
	{
		if (mBuffer == null || mOffset >= mBuffer.Length) return null;
		int end = Array.IndexOf(mBuffer, (byte)'\n', mOffset);
		if (end < 0) end = mBuffer.Length;
		string s = Encoding.UTF8.GetString(mBuffer, mOffset, end - mOffset).TrimStart('\uFEFF').TrimEnd('\r');
		mOffset = end + 1;
		return s;
	}
}
