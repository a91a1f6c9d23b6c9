// Replacement for SimpleJSON, an outside JSON library that no registry serves: the node kinds and
// the members these files call. Parsing hands on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => JSONNode.Parse(aJSON);
    }

    /// <summary>A node. The base kind is what a missing key reads as: no items, not a string, a null Value.</summary>
    public class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
    {
        public virtual JSONNode this[string aKey] { get => new JSONNode(); set { } }
        public virtual JSONNode this[int aIndex] { get => new JSONNode(); set { } }
        public virtual int Count => 0;
        public virtual bool IsString => false;
        public virtual string Value => null;
        public JSONArray AsArray => this as JSONArray;
        public JSONObject AsObject => this as JSONObject;

        /// <summary>The items as key and node; an array's keys are the indexes.</summary>
        protected virtual IEnumerable<KeyValuePair<string, JSONNode>> Items => Enumerable.Empty<KeyValuePair<string, JSONNode>>();

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => "";

        public static implicit operator string(JSONNode d) => d?.Value;
        public static implicit operator JSONNode(string s) => new JSONData(s, true);
        public static implicit operator JSONNode(int n) => new JSONData(n.ToString(), false);

        /// <summary>Null for empty text; text that is not JSON throws.</summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
            {
                return null;
            }
            using JsonDocument doc = JsonDocument.Parse(aJSON);
            return From(doc.RootElement);
        }

        static JSONNode From(JsonElement e) => e.ValueKind switch
        {
            JsonValueKind.Object => new JSONObject(e.EnumerateObject().Select(p => new KeyValuePair<string, JSONNode>(p.Name, From(p.Value)))),
            JsonValueKind.Array => new JSONArray(e.EnumerateArray().Select(From)),
            JsonValueKind.String => new JSONData(e.GetString(), true),
            _ => new JSONData(e.GetRawText(), false),
        };

        static readonly JsonSerializerOptions quoting = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        internal static string Quote(string s) => JsonSerializer.Serialize(s, quoting);
    }

    /// <summary>A string, or a number, true, false or null kept as its JSON text.</summary>
    public class JSONData : JSONNode
    {
        readonly string value;
        readonly bool isString;

        public JSONData(string value, bool isString)
        {
            this.value = value;
            this.isString = isString;
        }

        public override bool IsString => isString;
        public override string Value => value;

        public override string ToString() => isString ? Quote(value) : value;
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list;

        public JSONArray(IEnumerable<JSONNode> items) { list = items.ToList(); }

        /// <summary>
        /// Only the getter is overridden, so assignment by index into an array falls to the base's
        /// empty setter and is ignored. SimpleJSON's JSONArray sets or adds the element.
        /// </summary>
        public override JSONNode this[int aIndex] { get => aIndex >= 0 && aIndex < list.Count ? list[aIndex] : new JSONNode(); }
        public override int Count => list.Count;
        public override string Value => "";

        protected override IEnumerable<KeyValuePair<string, JSONNode>> Items =>
            list.Select((n, i) => new KeyValuePair<string, JSONNode>(i.ToString(), n));

        public override string ToString() => "[" + string.Join(",", list) + "]";
    }

    /// <summary>Members keep their order; by position, an index reads a member's value.</summary>
    public class JSONObject : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> members;

        public JSONObject(IEnumerable<KeyValuePair<string, JSONNode>> items) { members = items.ToList(); }

        public override JSONNode this[string aKey]
        {
            get => members.FirstOrDefault(m => m.Key == aKey).Value ?? new JSONNode();
            set
            {
                int i = members.FindIndex(m => m.Key == aKey);
                if (i < 0)
                {
                    members.Add(new KeyValuePair<string, JSONNode>(aKey, value));
                }
                else
                {
                    members[i] = new KeyValuePair<string, JSONNode>(aKey, value);
                }
            }
        }

        public override JSONNode this[int aIndex] { get => aIndex >= 0 && aIndex < members.Count ? members[aIndex].Value : new JSONNode(); }
        public override int Count => members.Count;
        public override string Value => "";

        protected override IEnumerable<KeyValuePair<string, JSONNode>> Items => members;

        public override string ToString() => "{" + string.Join(",", members.Select(m => Quote(m.Key) + ":" + m.Value.ToString())) + "}";
    }
}
