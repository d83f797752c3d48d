// Stand-in for the Unity engine: prefab assets read from JSON .prefab files (format in README.md beside this file),
// and Instantiate, which deep-clones a hierarchy with Unity's serialization rules and re-points references inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Prefab
	{
		const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		// ---- loading ----
		internal static GameObject Parse(string key, string json, Dictionary<string, Object> store, string cacheKey)
		{
			JsonElement root = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).RootElement;
			List<KeyValuePair<object, JsonElement>> fields = new List<KeyValuePair<object, JsonElement>>();
			GameObject go = Build(root, null, System.IO.Path.GetFileName(key), fields);
			store[cacheKey] = go;
			foreach (var f in fields) Assign(f.Key, f.Value, go, key);
			return go;
		}

		static GameObject Build(JsonElement e, Transform parent, string name, List<KeyValuePair<object, JsonElement>> fields)
		{
			JsonElement v;
			GameObject go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : name, true);
			if (parent != null) { go.transform._parent = parent; parent.children.Add(go.transform); }
			if (e.TryGetProperty("active", out v)) go.activeSelfField = v.GetBoolean();
			Transform t = go.transform;
			if (e.TryGetProperty("pos", out v)) t.localPosition = (Vector3)Value(v, typeof(Vector3), null, null);
			if (e.TryGetProperty("rot", out v)) t.localRotation = Quaternion.Euler((Vector3)Value(v, typeof(Vector3), null, null));
			if (e.TryGetProperty("scale", out v)) t.localScale = (Vector3)Value(v, typeof(Vector3), null, null);
			if (e.TryGetProperty("comps", out v))
				foreach (JsonProperty p in v.EnumerateObject())
				{
					Type type = FindType(p.Name.Split('#')[0]);
					if (type == null) { Debug.LogError("prefab " + go.name + ": no component type " + p.Name); continue; }
					fields.Add(new KeyValuePair<object, JsonElement>(type == typeof(Transform) ? t : go.AddAssetComponent(type), p.Value));
				}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement c in v.EnumerateArray()) Build(c, t, "GameObject", fields);
			return go;
		}

		internal static Type FindType(string name)
		{
			Type t;
			lock (types)
			{
				if (types.TryGetValue(name, out t)) return t;
				t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException x) { return x.Types.Where(y => y != null).ToArray(); } })
					.FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x));
				types[name] = t;
			}
			return t;
		}

		static void Assign(object target, JsonElement obj, GameObject root, string prefab)
		{
			foreach (JsonProperty p in obj.EnumerateObject())
			{
				Type mt = null;
				FieldInfo f = null;
				PropertyInfo pi = null;
				for (Type t = target.GetType(); t != null && f == null && pi == null; t = t.BaseType)
				{
					f = t.GetField(p.Name, Inst);
					pi = f == null ? t.GetProperty(p.Name, Inst) : null;
					if (pi != null && !pi.CanWrite) pi = null;
				}
				if (f != null) mt = f.FieldType; else if (pi != null) mt = pi.PropertyType;
				if (mt == null) { Debug.LogError("prefab " + prefab + ": " + target.GetType().Name + " has no field " + p.Name); continue; }
				object value = Value(p.Value, mt, root, prefab);
				if (f != null) f.SetValue(target, value); else pi.SetValue(target, value);
			}
		}

		static float F(JsonElement e, int i) { return e.GetArrayLength() > i ? (float)e[i].GetDouble() : 0; }

		static object Value(JsonElement v, Type t, GameObject root, string prefab)
		{
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.Number ? v.GetDouble() != 0 : v.GetBoolean();
			if (t.IsEnum) return v.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, v.GetInt32()) : Enum.Parse(t, v.GetString(), true);
			if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
			if (t == typeof(Vector2)) return new Vector2(F(v, 0), F(v, 1));
			if (t == typeof(Vector3)) return new Vector3(F(v, 0), F(v, 1), F(v, 2));
			if (t == typeof(Vector4)) return new Vector4(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
			if (t == typeof(Quaternion)) return Quaternion.Euler(F(v, 0), F(v, 1), F(v, 2));
			if (t == typeof(Color)) return new Color(F(v, 0), F(v, 1), F(v, 2), v.GetArrayLength() > 3 ? F(v, 3) : 1);
			if (t == typeof(Color32)) return new Color32((byte)F(v, 0), (byte)F(v, 1), (byte)F(v, 2), (byte)(v.GetArrayLength() > 3 ? F(v, 3) : 255));
			if (t == typeof(Rect)) return new Rect(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				object[] items = v.EnumerateArray().Select(x => Value(x, et, root, prefab)).ToArray();
				if (t.IsArray) { Array a = Array.CreateInstance(et, items.Length); Array.Copy(items, a, items.Length); return a; }
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object o in items) l.Add(o);
				return l;
			}
			if (typeof(Object).IsAssignableFrom(t)) return Ref(v.GetString(), t, root, prefab);
			object inst = Activator.CreateInstance(t, true);
			Assign(inst, v, root, prefab);
			return inst;
		}

		// "@res/path" is another asset; otherwise a path below the prefab root ("." the root), ":Type" picks a component.
		static Object Ref(string s, Type t, GameObject root, string prefab)
		{
			string typeName = null;
			int colon = s.LastIndexOf(':');
			if (colon >= 0) { typeName = s.Substring(colon + 1); s = s.Substring(0, colon); }
			GameObject go;
			if (s.StartsWith("@"))
			{
				Object a = Resources.Load(s.Substring(1), typeof(GameObject) == t || typeof(Component).IsAssignableFrom(t) ? typeof(GameObject) : t);
				go = a as GameObject;
				if (go == null) { if (a == null) Debug.LogError("prefab " + prefab + ": no asset " + s); return a; }
			}
			else
			{
				Transform tr = s == "" || s == "." ? root.transform : root.transform.Find(s);
				if (tr == null) { Debug.LogError("prefab " + prefab + ": no object " + s); return null; }
				go = tr.gameObject;
			}
			if (t == typeof(GameObject) || (t == typeof(Object) && typeName == null)) return go;
			Component c = typeName != null ? go.GetComponent(typeName) : go.GetComponent(t);
			if (c == null) Debug.LogError("prefab " + prefab + ": " + s + " has no " + (typeName ?? t.Name));
			return c;
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (src == null)
			{
				// A shallow copy, so reference fields such as arrays and lists are shared with the
				// original, unlike Unity, which copies an asset's serialized data into new
				// objects.
				Object o = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				o.name = original.name + "(Clone)";
				return o;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> pairs = new List<Component>();
			GameObject dst = Copy(src, null, map, pairs);
			dst.name = src.name + "(Clone)";
			foreach (Component c in pairs) CopyFields(c, map[c], map, 0);
			Engine.AddRoot(dst);
			if (dst.activeInHierarchy) Engine.Activate(dst);
			return original is Component ? (Object)map[original] : dst;
		}

		static GameObject Copy(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> pairs)
		{
			GameObject go = new GameObject(src.name, true);
			go.activeSelfField = src.activeSelfField;
			go.layer = src.layer;
			go.tag = src.tag;
			map[src] = go;
			foreach (Component c in src.comps)
			{
				if (c.destroyed) continue;
				Component d = c is Transform ? go.transform : (Component)Activator.CreateInstance(c.GetType(), true);
				if (!(c is Transform)) { d.go = go; go.comps.Add(d); }
				map[c] = d;
				pairs.Add(c);
			}
			if (parent != null) { go.transform._parent = parent; parent.children.Add(go.transform); }
			go.isAsset = false;
			foreach (Transform c in src.transform.children) if (!c.destroyed) Copy(c.gameObject, go.transform, map, pairs);
			return go;
		}

		static bool Serialized(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object)) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);
			return t.IsSerializable || (t.IsValueType && t.Namespace == "UnityEngine");
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Inst))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly && !f.IsLiteral && Serialized(f.FieldType))
						f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
		}

		static object CloneValue(object v, Dictionary<object, object> map, int depth)
		{
			object m;
			// A null field of a serializable class type stays null in the clone, whereas Unity's
			// serializer would give the clone a fresh instance of that class.
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object) return map.TryGetValue(v, out m) ? m : v;
			if (v.GetType().IsValueType) return v;
			if (depth > 8) return null;
			if (v is Array)
			{
				Array a = (Array)v, b = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
				return b;
			}
			if (v is IList)
			{
				IList l = (IList)Activator.CreateInstance(v.GetType());
				foreach (object o in (IList)v) l.Add(CloneValue(o, map, depth + 1));
				return l;
			}
			object n = Activator.CreateInstance(v.GetType(), true);
			CopyFields(v, n, map, depth + 1);
			return n;
		}
	}
}
