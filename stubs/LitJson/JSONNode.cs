// Stands in for the SimpleJSON-style JSONNode that the game imports from LitJson: objects, arrays and text values.
using System;
using System.Collections.Generic;
using System.Text;

namespace LitJson
{
	public class JSONNode
	{
		List<KeyValuePair<string, JSONNode>> kids;
		bool isObject, quoted;
		string value;

		// A missing key gives an empty node whose ToString() is "".
		public JSONNode this[string key]
		{
			get
			{
				if (isObject)
					foreach (KeyValuePair<string, JSONNode> k in kids)
						if (k.Key == key) return k.Value;
				return new JSONNode();
			}
		}

		// Objects replace an existing key; arrays append and ignore the key; text values take nothing.
		public void Add(string key, JSONNode node)
		{
			// An object drops a node added without a key in this stub, while SimpleJSON's
			// JSONObject stores such a node under a generated key.
			if (kids == null || isObject && key == null) return;
			if (isObject) kids.RemoveAll(k => k.Key == key);
			kids.Add(new KeyValuePair<string, JSONNode>(isObject ? key : null, node));
		}

		public void Add(JSONNode node) { Add(null, node); }

		public static implicit operator JSONNode(string s) { return new JSONNode { value = s, quoted = true }; }

		public override string ToString()
		{
			if (kids == null) return value == null ? "" : quoted ? Quote(value) : value;
			StringBuilder sb = new StringBuilder(isObject ? "{" : "[");
			foreach (KeyValuePair<string, JSONNode> k in kids)
			{
				if (sb.Length > 1) sb.Append(',');
				if (isObject) sb.Append(Quote(k.Key)).Append(':');
				sb.Append(k.Value);
			}
			return sb.Append(isObject ? '}' : ']').ToString();
		}

		static string Quote(string s)
		{
			return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t") + "\"";
		}

		// Null, empty or malformed text gives null. Keys may be unquoted and a trailing comma is allowed.
		public static JSONNode Parse(string s)
		{
			if (string.IsNullOrEmpty(s)) return null;
			// SimpleJSON throws on some malformed text, such as too many closing brackets, while
			// this stub catches the error and returns null.
			try
			{
				int i = 0;
				JSONNode n = Read(s, ref i);
				Skip(s, ref i);
				return i == s.Length ? n : null;
			}
			catch (SystemException)
			{
				return null;
			}
		}

		static void Skip(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
		}

		static JSONNode Read(string s, ref int i)
		{
			Skip(s, ref i);
			char c = s[i];
			if (c == '{' || c == '[')
			{
				JSONNode n = new JSONNode { kids = new List<KeyValuePair<string, JSONNode>>(), isObject = c == '{' };
				char end = n.isObject ? '}' : ']';
				i++;
				while (true)
				{
					Skip(s, ref i);
					if (s[i] == end) { i++; return n; }
					string key = null;
					if (n.isObject)
					{
						key = Read(s, ref i).value ?? throw new FormatException();
						Skip(s, ref i);
						if (s[i++] != ':') throw new FormatException();
					}
					n.kids.Add(new KeyValuePair<string, JSONNode>(key, Read(s, ref i)));
					Skip(s, ref i);
					if (s[i] == ',') i++;
					else if (s[i] != end) throw new FormatException();
				}
			}
			if (c == '"')
			{
				StringBuilder sb = new StringBuilder();
				for (i++; s[i] != '"'; i++)
				{
					c = s[i];
					if (c == '\\')
					{
						c = s[++i];
						if (c == 'u') { c = (char)Convert.ToInt32(s.Substring(i + 1, 4), 16); i += 4; }
						else if (c == 'n') c = '\n';
						else if (c == 'r') c = '\r';
						else if (c == 't') c = '\t';
						else if (c == 'b') c = '\b';
						else if (c == 'f') c = '\f';
					}
					sb.Append(c);
				}
				i++;
				return new JSONNode { value = sb.ToString(), quoted = true };
			}
			int start = i;
			while (i < s.Length && ",:]} \t\r\n".IndexOf(s[i]) < 0) i++;
			if (i == start) throw new FormatException();
			return new JSONNode { value = s.Substring(start, i - start) };
		}
	}
}
