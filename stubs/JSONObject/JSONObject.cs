// Stand-in for the JSONObject library: a JSON tree with the members the game calls. Parsing is handed on to
// System.Text.Json; printing writes compact (or indented) JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

    public Type type = Type.NULL;
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();
    public string str = "";
    public float n;
    public long i;
    public bool useInt;
    public bool b;

    public JSONObject() { }
    public JSONObject(Type t)
    {
        type = t;
    }
    public JSONObject(bool value) { type = Type.BOOL; b = value; }
    public JSONObject(long value) { type = Type.NUMBER; n = value; i = value; useInt = true; }
    public JSONObject(int value) : this((long)value) { }

    /// <summary>Parses JSON text; text that is not JSON leaves a NULL object.</summary>
    public JSONObject(string text, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        // maxDepth, storeExcessLevels and strict are not used here; the JSONObject library uses
        // maxDepth and storeExcessLevels to limit how deep it parses, and strict to require an
        // object or array at the top of the text.
        if (string.IsNullOrWhiteSpace(text)) return;
        try
        {
            using JsonDocument doc = JsonDocument.Parse(text);
            Load(doc.RootElement);
        }
        catch (JsonException)
        {
            type = Type.NULL;
        }
    }

    public static JSONObject StringObject(string value) => new JSONObject(Type.STRING) { str = value ?? "" };
    public static JSONObject nullJO => new JSONObject(Type.NULL);

    void Load(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    var child = new JSONObject();
                    child.Load(p.Value);
                    keys.Add(p.Name);
                    list.Add(child);
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement item in e.EnumerateArray())
                {
                    var child = new JSONObject();
                    child.Load(item);
                    list.Add(child);
                }
                break;
            case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                n = (float)e.GetDouble();
                if (e.TryGetInt64(out long l)) { i = l; useInt = true; } else i = (long)n;
                break;
            case JsonValueKind.True: type = Type.BOOL; b = true; break;
            case JsonValueKind.False: type = Type.BOOL; b = false; break;
            default: type = Type.NULL; break;
        }
    }

    public bool IsNull => type == Type.NULL;
    public bool IsString => type == Type.STRING;
    public bool IsNumber => type == Type.NUMBER;
    public bool IsObject => type == Type.OBJECT || type == Type.BAKED;
    public bool IsArray => type == Type.ARRAY;
    public bool IsBool => type == Type.BOOL;
    public int Count => list.Count;

    /// <summary>A parsed or built value converts to true; a missing or unparsed one to false.</summary>
    public static implicit operator bool(JSONObject o) => !ReferenceEquals(o, null) && o.type != Type.NULL;

    public JSONObject this[int index]
    {
        get => index >= 0 && index < list.Count ? list[index] : null;
        set { if (index >= 0 && index < list.Count) list[index] = value; }
    }

    /// <summary>The field of that name, or null when there is none.</summary>
    public JSONObject this[string name]
    {
        get => GetField(name);
        set => SetField(name, value);
    }

    public JSONObject GetField(string name)
    {
        if (!IsObject) return null;
        int at = keys.IndexOf(name);
        return at >= 0 ? list[at] : null;
    }

    public bool HasField(string name) => IsObject && keys.Contains(name);

    public void AddField(string name, string value) => AddField(name, StringObject(value));
    public void AddField(string name, int value) => AddField(name, new JSONObject(value));
    public void AddField(string name, bool value) => AddField(name, new JSONObject(value));
    public void AddField(string name, JSONObject value)
    {
        if (type != Type.OBJECT) { type = Type.OBJECT; if (keys.Count != list.Count) { keys.Clear(); list.Clear(); } }
        keys.Add(name);
        list.Add(value ?? nullJO);
    }

    public void SetField(string name, JSONObject value)
    {
        int at = IsObject ? keys.IndexOf(name) : -1;
        if (at >= 0) list[at] = value ?? nullJO; else AddField(name, value);
    }

    /// <summary>Adds an element; an object or empty value becomes an array, as the library does.</summary>
    public void Add(JSONObject value)
    {
        if (type != Type.ARRAY) { type = Type.ARRAY; keys.Clear(); list.Clear(); }
        list.Add(value ?? nullJO);
    }
    public void Add(string value) => Add(StringObject(value));
    public void Add(int value) => Add(new JSONObject(value));
    public void Add(bool value) => Add(new JSONObject(value));

    public void Clear()
    {
        type = Type.NULL;
        list.Clear();
        keys.Clear();
        str = "";
        n = 0; i = 0; b = false;
    }

    public string Print(bool pretty = false)
    {
        var sb = new StringBuilder();
        Write(sb, pretty, 0);
        return sb.ToString();
    }

    public override string ToString() => Print();

    void Write(StringBuilder sb, bool pretty, int depth)
    {
        string nl = pretty ? "\n" : "", pad = pretty ? new string('\t', depth + 1) : "", end = pretty ? new string('\t', depth) : "";
        switch (type)
        {
            case Type.STRING: sb.Append(JsonSerializer.Serialize(str ?? "")); break;
            case Type.NUMBER:
                if (useInt || n == Math.Floor(n) && Math.Abs(n) < 1e15) sb.Append(useInt ? i : (long)n);
                else sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Type.BOOL: sb.Append(b ? "true" : "false"); break;
            case Type.OBJECT:
            // BAKED is read and printed as an object here; in the JSONObject library a BAKED node
            // holds ready JSON text in str and prints that text as it stands.
            case Type.BAKED:
                sb.Append('{').Append(list.Count > 0 ? nl : "");
                for (int k = 0; k < list.Count; k++)
                {
                    sb.Append(pad).Append(JsonSerializer.Serialize(keys[k])).Append(':');
                    list[k].Write(sb, pretty, depth + 1);
                    if (k < list.Count - 1) sb.Append(',');
                    sb.Append(nl);
                }
                sb.Append(list.Count > 0 ? end : "").Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[').Append(list.Count > 0 ? nl : "");
                for (int k = 0; k < list.Count; k++)
                {
                    sb.Append(pad);
                    list[k].Write(sb, pretty, depth + 1);
                    if (k < list.Count - 1) sb.Append(',');
                    sb.Append(nl);
                }
                sb.Append(list.Count > 0 ? end : "").Append(']');
                break;
            default: sb.Append("null"); break;
        }
    }
}
