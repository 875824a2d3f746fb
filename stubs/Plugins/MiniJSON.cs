// Stand-in for the MiniJSON plug-in: hands the work to System.Text.Json and gives what callers expect (Dictionary<string,object>, List<object>, long, double, bool, string; null for text that is no JSON).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (var doc = JsonDocument.Parse(json))
					return ToObject(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var d = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject()) d[p.Name] = ToObject(p.Value);
					return d;
				case JsonValueKind.Array:
					var l = new List<object>();
					foreach (var i in e.EnumerateArray()) l.Add(ToObject(i));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long n;
					if (e.TryGetInt64(out n)) return n;
					return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			var w = new System.Text.StringBuilder();
			Write(w, obj);
			return w.ToString();
		}

		static void Write(System.Text.StringBuilder w, object v)
		{
			if (v == null) { w.Append("null"); return; }
			if (v is string || v is char) { w.Append(JsonSerializer.Serialize(v.ToString())); return; }
			if (v is bool b) { w.Append(b ? "true" : "false"); return; }
			if (v is IDictionary dict)
			{
				w.Append('{');
				bool first = true;
				foreach (DictionaryEntry kv in dict)
				{
					if (!first) w.Append(',');
					first = false;
					w.Append(JsonSerializer.Serialize(kv.Key.ToString())).Append(':');
					Write(w, kv.Value);
				}
				w.Append('}');
				return;
			}
			// Any IEnumerable becomes an array here, whereas MiniJSON does this only for an IList.
			if (v is IEnumerable list)
			{
				w.Append('[');
				bool first = true;
				foreach (var i in list) { if (!first) w.Append(','); first = false; Write(w, i); }
				w.Append(']');
				return;
			}
			if (v is float f) { w.Append(f.ToString("R", CultureInfo.InvariantCulture)); return; }
			if (v is double dbl) { w.Append(dbl.ToString("R", CultureInfo.InvariantCulture)); return; }
			if (v is IConvertible c && !(v is Enum)) { w.Append(Convert.ToString(c, CultureInfo.InvariantCulture)); return; }
			// Enums are written as their number here; MiniJSON writes such a value as a quoted
			// string of its name.
			if (v is Enum) { w.Append(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture)); return; }
			w.Append(JsonSerializer.Serialize(v.ToString()));
		}
	}
}
