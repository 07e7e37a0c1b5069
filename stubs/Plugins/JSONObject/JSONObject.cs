// Stand-in for JSONObject (Defective Studios, the old ArrayList-based version the game was written against,
// with the static GetString/GetNumber/GetBoolean helpers the game calls): a JSON tree with type, str, n, b,
// list (array items, or object values parallel to keys) and keys. Parsing is handed to System.Text.Json;
// print()/ToString() writes JSON that parses back to the same tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	// The game iterates list as JSONObjects and also moves it to and from ArrayList.
	public class JSONList : List<JSONObject>
	{
		public static implicit operator JSONList(ArrayList items)
		{
			JSONList list = new JSONList();
			foreach (object item in items) list.Add((JSONObject)item);
			return list;
		}

		public static implicit operator ArrayList(JSONList list)
		{
			return new ArrayList(list);
		}
	}

	public Type type = Type.NULL;
	public JSONList list = new JSONList();
	public List<string> keys = new List<string>();
	public string str;
	public double n;
	public bool b;

	public JSONObject(Type t)
	{
		type = t;
	}

	public JSONObject(bool value)
	{
		type = Type.BOOL;
		b = value;
	}

	public JSONObject(float value)
	{
		type = Type.NUMBER;
		n = double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
	}

	public JSONObject(double value)
	{
		type = Type.NUMBER;
		n = value;
	}

	public JSONObject(Dictionary<string, string> table)
	{
		type = Type.OBJECT;
		foreach (KeyValuePair<string, string> pair in table) AddField(pair.Key, pair.Value);
	}

	// Parses JSON text; text that is not JSON gives a NULL object.
	public JSONObject(string json)
	{
		if (string.IsNullOrEmpty(json)) return;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				Load(doc.RootElement);
			}
		}
		catch (JsonException)
		{
			type = Type.NULL;
			list.Clear();
			keys.Clear();
		}
	}

	JSONObject(JsonElement e)
	{
		Load(e);
	}

	void Load(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				foreach (JsonProperty p in e.EnumerateObject())
				{
					keys.Add(p.Name);
					list.Add(new JSONObject(p.Value));
				}
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				foreach (JsonElement item in e.EnumerateArray()) list.Add(new JSONObject(item));
				break;
			case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
			case JsonValueKind.Number: type = Type.NUMBER; n = e.GetDouble(); break;
			case JsonValueKind.True: type = Type.BOOL; b = true; break;
			case JsonValueKind.False: type = Type.BOOL; b = false; break;
			default: type = Type.NULL; break;
		}
	}

	public void Add(JSONObject obj)
	{
		if (type != Type.ARRAY)
		{
			type = Type.ARRAY;
			list.Clear();
			keys.Clear();
		}
		list.Add(obj);
	}

	public void Add(int value) { Add(new JSONObject((double)value)); }
	public void Add(float value) { Add(new JSONObject(value)); }

	public void AddField(string name, JSONObject obj)
	{
		if (type != Type.OBJECT)
		{
			if (type != Type.ARRAY) list.Clear();
			keys.Clear();
			for (int i = 0; i < list.Count; i++) keys.Add(i.ToString(CultureInfo.InvariantCulture));
			type = Type.OBJECT;
		}
		keys.Add(name);
		list.Add(obj ?? new JSONObject(Type.NULL));
	}

	public void AddField(string name, string value)
	{
		JSONObject obj = new JSONObject(Type.STRING);
		obj.str = value;
		AddField(name, value == null ? new JSONObject(Type.NULL) : obj);
	}

	public void AddField(string name, bool value) { AddField(name, new JSONObject(value)); }
	public void AddField(string name, int value) { AddField(name, new JSONObject((double)value)); }
	public void AddField(string name, long value) { AddField(name, new JSONObject((double)value)); }
	public void AddField(string name, float value) { AddField(name, new JSONObject(value)); }
	public void AddField(string name, double value) { AddField(name, new JSONObject(value)); }

	public void SetField(string name, JSONObject obj)
	{
		int index = keys.IndexOf(name);
		if (type == Type.OBJECT && index >= 0) list[index] = obj;
		else AddField(name, obj);
	}

	// The first field of that name, or null.
	public JSONObject GetField(string name)
	{
		if (type != Type.OBJECT) return null;
		int index = keys.IndexOf(name);
		return index >= 0 ? list[index] : null;
	}

	public bool HasField(string name)
	{
		return type == Type.OBJECT && keys.Contains(name);
	}

	// Lenient readers: a missing (null) or NULL object gives the default; numbers stored as strings are parsed.
	public static string GetString(JSONObject obj, string defaultValue = "")
	{
		if (obj == null) return defaultValue;
		switch (obj.type)
		{
			case Type.STRING: return obj.str;
			case Type.NUMBER: return obj.n.ToString("R", CultureInfo.InvariantCulture);
			case Type.BOOL: return obj.b ? "true" : "false";
			case Type.NULL: return defaultValue;
			default: return obj.print();
		}
	}

	public static double GetNumber(JSONObject obj)
	{
		if (obj == null) return 0;
		switch (obj.type)
		{
			case Type.NUMBER: return obj.n;
			case Type.BOOL: return obj.b ? 1 : 0;
			case Type.STRING:
				double value;
				return double.TryParse(obj.str, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
			default: return 0;
		}
	}

	public static bool GetBoolean(JSONObject obj)
	{
		if (obj == null) return false;
		switch (obj.type)
		{
			case Type.BOOL: return obj.b;
			case Type.NUMBER: return obj.n != 0;
			case Type.STRING: return obj.str == "1" || string.Equals(obj.str, "true", StringComparison.OrdinalIgnoreCase);
			default: return false;
		}
	}

	public string print()
	{
		StringBuilder sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	public override string ToString()
	{
		return print();
	}

	void Print(StringBuilder sb)
	{
		switch (type)
		{
			case Type.STRING: PrintString(sb, str); break;
			case Type.NUMBER: sb.Append(double.IsFinite(n) ? n.ToString("R", CultureInfo.InvariantCulture) : "null"); break;
			case Type.BOOL: sb.Append(b ? "true" : "false"); break;
			case Type.NULL: sb.Append("null"); break;
			case Type.ARRAY:
			case Type.OBJECT:
				sb.Append(type == Type.ARRAY ? '[' : '{');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0) sb.Append(',');
					if (type == Type.OBJECT)
					{
						PrintString(sb, keys[i]);
						sb.Append(':');
					}
					if (list[i] == null) sb.Append("null");
					else list[i].Print(sb);
				}
				sb.Append(type == Type.ARRAY ? ']' : '}');
				break;
		}
	}

	static void PrintString(StringBuilder sb, string s)
	{
		sb.Append('"').Append(JavaScriptEncoder.UnsafeRelaxedJsonEscaping.Encode(s ?? "")).Append('"');
	}
}
