// Stand-in for the JSON object class that the save code uses: objects, strings, numbers and
// booleans; fields kept in the order added; Print gives compact JSON (floats in shortest
// round-trip form) and parsing hands on to System.Text.Json, so print, parse, print gives the
// same text. Text that does not parse gives an empty object.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
	enum Kind { Null, Object, String, Number, Bool }

	Kind kind = Kind.Object;
	readonly List<string> keys = new List<string>();
	readonly List<JSONObject> values = new List<JSONObject>();
	string text; // a string's value, or a number as printed
	bool flag;

	public JSONObject() { }

	public JSONObject(string text, int maxDepth, bool storeExcessLevels, bool strict)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(text)) Read(doc.RootElement);
		}
		catch (Exception e) when (e is JsonException || e is ArgumentException)
		{
			kind = Kind.Object;
			keys.Clear();
			values.Clear();
		}
	}

	static JSONObject Leaf(Kind kind, string text, bool flag = false)
	{
		JSONObject j = new JSONObject();
		j.kind = kind;
		j.text = text;
		j.flag = flag;
		return j;
	}

	void Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				kind = Kind.Object;
				foreach (JsonProperty p in e.EnumerateObject())
				{
					JSONObject child = new JSONObject();
					child.Read(p.Value);
					keys.Add(p.Name);
					values.Add(child);
				}
				break;
			case JsonValueKind.String: kind = Kind.String; text = e.GetString(); break;
			case JsonValueKind.Number: kind = Kind.Number; text = e.GetRawText(); break;
			case JsonValueKind.True: case JsonValueKind.False: kind = Kind.Bool; flag = e.GetBoolean(); break;
			default: kind = Kind.Null; break; // null (arrays are not used by the game)
		}
	}

	public void AddField(string name, JSONObject obj) { keys.Add(name); values.Add(obj ?? Leaf(Kind.Null, null)); }
	public void AddField(string name, string val) { AddField(name, Leaf(val == null ? Kind.Null : Kind.String, val)); }
	public void AddField(string name, int val) { AddField(name, Leaf(Kind.Number, val.ToString(CultureInfo.InvariantCulture))); }
	public void AddField(string name, bool val) { AddField(name, Leaf(Kind.Bool, null, val)); }
	public void AddField(string name, float val)
	{
		// JSON has no NaN or infinity: those are written as null.
		bool finite = float.IsFinite(val);
		AddField(name, Leaf(finite ? Kind.Number : Kind.Null, finite ? val.ToString("R", CultureInfo.InvariantCulture) : null));
	}

	public bool HasField(string name) { return keys.Contains(name); }

	public JSONObject this[string name]
	{
		get { int i = keys.IndexOf(name); return i < 0 ? null : values[i]; }
	}

	// A string's value ("" for other kinds); setting it makes this a string.
	public string str
	{
		get { return kind == Kind.String ? text : ""; }
		set { kind = value == null ? Kind.Null : Kind.String; text = value; }
	}

	public float n
	{
		get { return kind == Kind.Number ? float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture) : 0; }
	}

	public bool b { get { return kind == Kind.Bool && flag; } }

	// Compact JSON only: the game prints with pretty = false.
	public string Print(bool pretty)
	{
		StringBuilder sb = new StringBuilder();
		Write(sb);
		return sb.ToString();
	}

	void Write(StringBuilder sb)
	{
		switch (kind)
		{
			case Kind.Object:
				sb.Append('{');
				for (int i = 0; i < keys.Count; i++)
				{
					if (i > 0) sb.Append(',');
					Quote(sb, keys[i]);
					sb.Append(':');
					values[i].Write(sb);
				}
				sb.Append('}');
				break;
			case Kind.String: Quote(sb, text); break;
			case Kind.Number: sb.Append(text); break;
			case Kind.Bool: sb.Append(flag ? "true" : "false"); break;
			default: sb.Append("null"); break;
		}
	}

	static void Quote(StringBuilder sb, string s)
	{
		sb.Append('"');
		foreach (char c in s)
		{
			switch (c)
			{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
					else sb.Append(c);
					break;
			}
		}
		sb.Append('"');
	}
}
