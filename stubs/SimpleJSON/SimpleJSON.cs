// Stand-in for SimpleJSON (SimpleJSON.JSONNode): the node the game reads patron data from, with lookup by key and the string and float casts; nothing in the game parses JSON.
using System.Collections.Generic;
using System.Globalization;

namespace SimpleJSON
{
    public class JSONNode
    {
        private readonly Dictionary<string, JSONNode> fields;
        private readonly string value;

        private JSONNode(Dictionary<string, JSONNode> fields, string value)
        {
            this.fields = fields;
            this.value = value;
        }

        /// <summary>
        /// The member of that name of an object, or null when there is none.
        /// </summary>
        public JSONNode this[string key]
        {
            get
            {
                JSONNode node = null;
                fields?.TryGetValue(key, out node);
                return node;
            }
        }

        public static implicit operator string(JSONNode node)
        {
            return node?.value;
        }

        public static implicit operator float(JSONNode node)
        {
            return node != null && float.TryParse(node.value, NumberStyles.Float, CultureInfo.InvariantCulture, out float result) ? result : 0f;
        }
    }
}
