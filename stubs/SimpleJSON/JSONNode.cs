// Stand-in for SimpleJSON's JSON and JSONNode: a JSON tree with chained indexers; parsing and writing go through System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return JSONNode.From(doc.RootElement);
            }
        }
    }

    public class JSONNode
    {
        enum Kind { Object, Array, String, Number, Bool, Null, Missing }

        Kind kind;
        string text;
        double number;
        bool flag;
        Dictionary<string, JSONNode> members;
        List<string> order;
        List<JSONNode> items;

        // A missing key remembers where it was asked for, so that setting a key on it creates the object there.
        JSONNode parent;
        string parentKey;

        JSONNode(Kind kind)
        {
            this.kind = kind;
            if (kind == Kind.Object)
            {
                members = new Dictionary<string, JSONNode>();
                order = new List<string>();
            }
            else if (kind == Kind.Array)
            {
                items = new List<JSONNode>();
            }
        }

        public JSONNode this[string key]
        {
            get
            {
                JSONNode found;
                if (kind == Kind.Object && members.TryGetValue(key, out found)) return found;
                // On a node that is not an object, this still gives a missing node, which chains
                // further and compares equal to null. SimpleJSON's base indexer returns plain null
                // there.
                JSONNode missing = new JSONNode(Kind.Missing);
                missing.parent = this;
                missing.parentKey = key;
                return missing;
            }
            set
            {
                if (kind == Kind.Missing) Materialize();
                if (kind != Kind.Object) return;
                if (!members.ContainsKey(key)) order.Add(key);
                members[key] = (object)value == null ? new JSONNode(Kind.Null) : value;
            }
        }

        // A missing node becomes an empty object stored under its key in its parent.
        void Materialize()
        {
            if (parent == null) return;
            if (parent.kind == Kind.Missing) parent.Materialize();
            if (parent.kind != Kind.Object) return;
            kind = Kind.Object;
            members = new Dictionary<string, JSONNode>();
            order = new List<string>();
            parent[parentKey] = this;
            parent = null;
        }

        public int AsInt
        {
            get
            {
                if (kind == Kind.Number) return (int)number;
                if (kind == Kind.Bool) return flag ? 1 : 0;
                double d;
                return kind == Kind.String && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
            }
        }

        public bool AsBool
        {
            get
            {
                if (kind == Kind.Bool) return flag;
                if (kind == Kind.Number) return number != 0;
                bool b;
                return kind == Kind.String && bool.TryParse(text, out b) && b;
            }
        }

        // The value as text: strings as they are, numbers and bools as written in JSON, containers as JSON.
        public string Value
        {
            get
            {
                switch (kind)
                {
                    case Kind.String: return text;
                    case Kind.Number: return number.ToString("R", CultureInfo.InvariantCulture);
                    case Kind.Bool: return flag ? "true" : "false";
                    case Kind.Null:
                    case Kind.Missing: return null;
                    // Objects and arrays give their JSON text here, while SimpleJSON's base Value
                    // gives an empty string for them.
                    default: return ToString();
                }
            }
        }

        public static implicit operator JSONNode(string value)
        {
            if (value == null) return new JSONNode(Kind.Null);
            return new JSONNode(Kind.String) { text = value };
        }

        public static implicit operator JSONNode(int value) { return new JSONNode(Kind.Number) { number = value }; }
        public static implicit operator JSONNode(bool value) { return new JSONNode(Kind.Bool) { flag = value }; }

        public static implicit operator string(JSONNode node) { return (object)node == null ? null : node.Value; }

        bool IsNullish { get { return kind == Kind.Null || kind == Kind.Missing; } }

        // A missing key or a JSON null compares equal to null.
        public static bool operator ==(JSONNode a, JSONNode b)
        {
            bool aNull = (object)a == null || a.IsNullish;
            bool bNull = (object)b == null || b.IsNullish;
            if (aNull || bNull) return aNull && bNull;
            if (ReferenceEquals(a, b)) return true;
            return a.kind == b.kind && a.kind != Kind.Object && a.kind != Kind.Array && a.Value == b.Value;
        }

        public static bool operator !=(JSONNode a, JSONNode b) { return !(a == b); }

        public override bool Equals(object obj) { return this == (obj as JSONNode); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    Write(writer);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        void Write(Utf8JsonWriter writer)
        {
            switch (kind)
            {
                case Kind.Object:
                    writer.WriteStartObject();
                    foreach (string key in order)
                    {
                        writer.WritePropertyName(key);
                        members[key].Write(writer);
                    }
                    writer.WriteEndObject();
                    break;
                case Kind.Array:
                    writer.WriteStartArray();
                    foreach (JSONNode item in items) item.Write(writer);
                    writer.WriteEndArray();
                    break;
                case Kind.String: writer.WriteStringValue(text); break;
                case Kind.Number: writer.WriteNumberValue(number); break;
                case Kind.Bool: writer.WriteBooleanValue(flag); break;
                default: writer.WriteNullValue(); break;
            }
        }

        internal static JSONNode From(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONNode obj = new JSONNode(Kind.Object);
                    foreach (JsonProperty property in element.EnumerateObject()) obj[property.Name] = From(property.Value);
                    return obj;
                case JsonValueKind.Array:
                    JSONNode array = new JSONNode(Kind.Array);
                    foreach (JsonElement item in element.EnumerateArray()) array.items.Add(From(item));
                    return array;
                case JsonValueKind.String: return new JSONNode(Kind.String) { text = element.GetString() };
                case JsonValueKind.Number: return new JSONNode(Kind.Number) { number = element.GetDouble() };
                case JsonValueKind.True: return new JSONNode(Kind.Bool) { flag = true };
                case JsonValueKind.False: return new JSONNode(Kind.Bool) { flag = false };
                default: return new JSONNode(Kind.Null);
            }
        }
    }
}
