// Stand-in for the SimpleJSON library: JSON nodes with lazy creation on write (a missing key or index answers a
// node that adds itself when a value is set), as the callers use it. Parsing is handed on to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        /// <summary>
        /// A plain value node (JSONData) inherits these, so any key or index on it gives a lazy
        /// node here, where SimpleJSON's base indexers give null.
        /// </summary>
        public virtual JSONNode this[string key] { get => new JSONLazyCreator(this, key); set { } }
        public virtual JSONNode this[int index] { get => new JSONLazyCreator(this, null); set { } }
        public virtual string Value { get => ""; set { } }
        public virtual int Count => 0;
        public virtual void Add(string key, JSONNode item) { }
        public virtual void Add(JSONNode item) => Add("", item);

        public virtual int AsInt
        {
            get => int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : (int)AsFloat;
            set => Value = value.ToString(CultureInfo.InvariantCulture);
        }
        public virtual float AsFloat
        {
            get => float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0f;
            set => Value = value.ToString(CultureInfo.InvariantCulture);
        }
        public virtual bool AsBool
        {
            get => bool.TryParse(Value, out bool v) ? v : !string.IsNullOrEmpty(Value) && Value != "0";
            set => Value = value ? "true" : "false";
        }
        public virtual JSONArray AsArray => this as JSONArray;

        public static implicit operator JSONNode(string s) => new JSONData(s);
        public static implicit operator string(JSONNode d) => d?.Value;

        public static JSONNode Parse(string text)
        {
            using JsonDocument doc = JsonDocument.Parse(text);
            return From(doc.RootElement);
        }

        static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var o = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject()) o.Add(p.Name, From(p.Value));
                    return o;
                case JsonValueKind.Array:
                    var a = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) a.Add(From(item));
                    return a;
                case JsonValueKind.String: return new JSONData(e.GetString());
                case JsonValueKind.Number: return new JSONData(e.GetRawText()) { _quoted = false };
                case JsonValueKind.True: return new JSONData("true") { _quoted = false };
                case JsonValueKind.False: return new JSONData("false") { _quoted = false };
                default: return new JSONData("null") { _quoted = false };
            }
        }

        internal virtual void Write(StringBuilder sb) { }
        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text) => JSONNode.Parse(text);
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> _list = new List<JSONNode>();
        public override JSONNode this[int index]
        {
            get => index >= 0 && index < _list.Count ? _list[index] : new JSONLazyCreator(this, null);
            set { if (index >= 0 && index < _list.Count) _list[index] = value; else _list.Add(value); }
        }
        public override JSONNode this[string key] { get => new JSONLazyCreator(this, null); set => _list.Add(value); }
        public override int Count => _list.Count;
        public override void Add(string key, JSONNode item) => _list.Add(item);
        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < _list.Count; i++) { if (i > 0) sb.Append(','); _list[i].Write(sb); }
            sb.Append(']');
        }
    }

    public class JSONClass : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> _items = new List<KeyValuePair<string, JSONNode>>();
        public override JSONNode this[string key]
        {
            get { foreach (var kv in _items) if (kv.Key == key) return kv.Value; return new JSONLazyCreator(this, key); }
            set
            {
                int at = _items.FindIndex(kv => kv.Key == key);
                if (at >= 0) _items[at] = new KeyValuePair<string, JSONNode>(key, value); else _items.Add(new KeyValuePair<string, JSONNode>(key, value));
            }
        }
        public override JSONNode this[int index]
        {
            get => index >= 0 && index < _items.Count ? _items[index].Value : null;
            set { if (index >= 0 && index < _items.Count) _items[index] = new KeyValuePair<string, JSONNode>(_items[index].Key, value); }
        }
        public override int Count => _items.Count;
        public override void Add(string key, JSONNode item) => this[key] = item;
        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < _items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                sb.Append(JsonSerializer.Serialize(_items[i].Key)).Append(':');
                _items[i].Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONData : JSONNode
    {
        string _value;
        internal bool _quoted = true;
        public JSONData(string value) { _value = value; }
        public JSONData(int value) { AsInt = value; }
        public override string Value { get => _value; set { _value = value; _quoted = true; } }
        public override int AsInt { get => base.AsInt; set { _value = value.ToString(CultureInfo.InvariantCulture); _quoted = false; } }
        public override float AsFloat { get => base.AsFloat; set { _value = value.ToString(CultureInfo.InvariantCulture); _quoted = false; } }
        public override bool AsBool { get => base.AsBool; set { _value = value ? "true" : "false"; _quoted = false; } }
        /// <summary>
        /// Numbers, booleans and null read from text, and values set through AsInt, AsFloat or
        /// AsBool, print bare here; the SimpleJSON version with JSONClass and JSONData writes every
        /// value as a quoted string.
        /// </summary>
        internal override void Write(StringBuilder sb) => sb.Append(_quoted ? JsonSerializer.Serialize(_value) : _value);
    }

    /// <summary>A node that is not there yet: setting a value on it adds it to its parent.</summary>
    public class JSONLazyCreator : JSONNode
    {
        JSONNode _parent;
        readonly string _key;
        JSONNode _made;

        public JSONLazyCreator(JSONNode parent, string key) { _parent = parent; _key = key; }

        T Make<T>(T node) where T : JSONNode
        {
            if (_made != null) return (T)_made;
            _made = node;
            if (_key != null) _parent[_key] = node; else _parent.Add(node);
            return node;
        }

        public override JSONNode this[string key]
        {
            get => _made != null ? _made[key] : new JSONLazyCreator(this, key);
            set => (_made ?? Make(new JSONClass()))[key] = value;
        }
        public override JSONNode this[int index]
        {
            get => _made != null ? _made[index] : new JSONLazyCreator(this, null);
            set => (_made ?? Make(new JSONArray())).Add(value);
        }
        public override void Add(string key, JSONNode item)
        {
            if (_made == null) { if (key == null || key == "") Make(new JSONArray()); else Make(new JSONClass()); }
            if (_made is JSONArray || key == null || key == "") _made.Add(item); else _made[key] = item;
        }
        public override void Add(JSONNode item) => Add(null, item);
        public override string Value { get => _made?.Value ?? ""; set => Make(new JSONData(value)); }
        public override int AsInt { get => _made?.AsInt ?? 0; set => Make(new JSONData(value)); }
        public override float AsFloat { get => _made?.AsFloat ?? 0f; set { var d = Make(new JSONData("")); d.AsFloat = value; } }
        public override bool AsBool { get => _made?.AsBool ?? false; set { var d = Make(new JSONData("")); d.AsBool = value; } }
        public override JSONArray AsArray => _made as JSONArray ?? Make(new JSONArray());
        internal override void Write(StringBuilder sb) { if (_made != null) _made.Write(sb); else sb.Append("null"); }
    }
}
