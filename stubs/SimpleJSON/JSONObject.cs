// Stand-in for the SimpleJSON JSONObject class: a small JSON tree that is built field by field,
// parsed from text (malformed text throws) and written back as real JSON by ToString.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONObject
	{
		public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

		public Type type = Type.NULL;
		public float n;
		public string str;
		public bool b;
		public List<JSONObject> list;
		public List<string> keys;

		// An integer value kept exactly, so ToString does not round it through the float.
		private long i;
		private bool isInt;

		public JSONObject() { }

		public JSONObject(Type t)
		{
			type = t;
			if (t == Type.ARRAY || t == Type.OBJECT) list = new List<JSONObject>();
			if (t == Type.OBJECT) keys = new List<string>();
		}

		public static JSONObject Create()
		{
			return new JSONObject();
		}

		public static JSONObject Create(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return From(doc.RootElement);
		}

		private static JSONObject From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONObject o = new JSONObject(Type.OBJECT);
					foreach (JsonProperty p in e.EnumerateObject())
					{
						o.keys.Add(p.Name);
						o.list.Add(From(p.Value));
					}
					return o;
				case JsonValueKind.Array:
					JSONObject a = new JSONObject(Type.ARRAY);
					foreach (JsonElement item in e.EnumerateArray()) a.list.Add(From(item));
					return a;
				case JsonValueKind.String:
					return new JSONObject(Type.STRING) { str = e.GetString() };
				case JsonValueKind.Number:
					JSONObject num = new JSONObject(Type.NUMBER) { n = (float)e.GetDouble() };
					num.isInt = e.TryGetInt64(out num.i);
					return num;
				case JsonValueKind.True:
				case JsonValueKind.False:
					return new JSONObject(Type.BOOL) { b = e.GetBoolean() };
				default:
					return new JSONObject(Type.NULL);
			}
		}

		private static JSONObject Number(long v)
		{
			return new JSONObject(Type.NUMBER) { n = v, i = v, isInt = true };
		}

		public void AddField(string name, int value) { AddField(name, Number(value)); }

		public void AddField(string name, string value) { AddField(name, new JSONObject(Type.STRING) { str = value }); }

		public void AddField(string name, JSONObject value)
		{
			if (type != Type.OBJECT || list == null || keys == null)
			{
				type = Type.OBJECT;
				list = new List<JSONObject>();
				keys = new List<string>();
			}
			keys.Add(name);
			list.Add(value ?? new JSONObject(Type.NULL));
		}

		public void Add(int value)
		{
			if (type != Type.ARRAY || list == null)
			{
				type = Type.ARRAY;
				list = new List<JSONObject>();
				keys = null;
			}
			list.Add(Number(value));
		}

		/// <summary>The value of the first field of that name, or null when there is none.</summary>
		public JSONObject GetField(string name)
		{
			if (type != Type.OBJECT || keys == null) return null;
			int index = keys.IndexOf(name);
			return index < 0 ? null : list[index];
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		private void Write(StringBuilder sb)
		{
			switch (type)
			{
				case Type.STRING:
					sb.Append(JsonSerializer.Serialize(str));
					break;
				case Type.NUMBER:
					if (isInt && (float)i == n) sb.Append(i.ToString(CultureInfo.InvariantCulture));
					else if (float.IsFinite(n)) sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
					else sb.Append("null");
					break;
				case Type.BOOL:
					sb.Append(b ? "true" : "false");
					break;
				case Type.ARRAY:
					sb.Append('[');
					for (int k = 0; list != null && k < list.Count; k++)
					{
						if (k > 0) sb.Append(',');
						list[k].Write(sb);
					}
					sb.Append(']');
					break;
				case Type.OBJECT:
					sb.Append('{');
					for (int k = 0; list != null && k < list.Count; k++)
					{
						if (k > 0) sb.Append(',');
						sb.Append(JsonSerializer.Serialize(keys[k])).Append(':');
						list[k].Write(sb);
					}
					sb.Append('}');
					break;
				default:
					sb.Append("null");
					break;
			}
		}
	}
}
