// Stand-in for SimpleJSON (SimpleJSON.JSONNode): a small JSON parser, with lookup by key and the string and float casts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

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

        public static JSONNode Parse(string json)
        {
            int at = 0;
            var node = ParseValue(json, ref at);
            SkipSpace(json, ref at);
            if (at != json.Length)
            {
                throw Error(json, at, "unexpected text after the value");
            }
            return node;
        }

        private static JSONNode ParseValue(string json, ref int at)
        {
            SkipSpace(json, ref at);
            if (at >= json.Length)
            {
                throw Error(json, at, "a value is missing");
            }
            char c = json[at];
            if (c == '{')
            {
                var fields = new Dictionary<string, JSONNode>();
                at++;
                if (!Next(json, ref at, '}'))
                {
                    do
                    {
                        SkipSpace(json, ref at);
                        string key = ParseString(json, ref at);
                        Expect(json, ref at, ':');
                        fields[key] = ParseValue(json, ref at);
                    }
                    while (Next(json, ref at, ','));
                    Expect(json, ref at, '}');
                }
                return new JSONNode(fields, null);
            }
            if (c == '[')
            {
                // The game reads no arrays: their items are checked and not kept.
                at++;
                if (!Next(json, ref at, ']'))
                {
                    do
                    {
                        ParseValue(json, ref at);
                    }
                    while (Next(json, ref at, ','));
                    Expect(json, ref at, ']');
                }
                return new JSONNode(null, null);
            }
            if (c == '"')
            {
                return new JSONNode(null, ParseString(json, ref at));
            }
            foreach (string word in new[] { "true", "false", "null" })
            {
                if (string.CompareOrdinal(json, at, word, 0, word.Length) == 0)
                {
                    at += word.Length;
                    return new JSONNode(null, word == "null" ? null : word);
                }
            }
            int start = at;
            while (at < json.Length && "+-0123456789.eE".IndexOf(json[at]) >= 0)
            {
                at++;
            }
            if (!double.TryParse(json.Substring(start, at - start), NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            {
                throw Error(json, start, "not a JSON value");
            }
            return new JSONNode(null, json.Substring(start, at - start));
        }

        private static string ParseString(string json, ref int at)
        {
            if (at >= json.Length || json[at] != '"')
            {
                throw Error(json, at, "a string was expected");
            }
            var text = new StringBuilder();
            for (at++; at < json.Length; at++)
            {
                char c = json[at];
                if (c == '"')
                {
                    at++;
                    return text.ToString();
                }
                if (c == '\\' && ++at < json.Length)
                {
                    c = json[at];
                    switch (c)
                    {
                        case 'b': c = '\b'; break;
                        case 'f': c = '\f'; break;
                        case 'n': c = '\n'; break;
                        case 'r': c = '\r'; break;
                        case 't': c = '\t'; break;
                        case 'u':
                            c = (char)int.Parse(json.Substring(at + 1, 4), NumberStyles.HexNumber);
                            at += 4;
                            break;
                    }
                }
                text.Append(c);
            }
            throw Error(json, at, "a string is not closed");
        }

        private static void SkipSpace(string json, ref int at)
        {
            while (at < json.Length && char.IsWhiteSpace(json[at]))
            {
                at++;
            }
        }

        private static bool Next(string json, ref int at, char c)
        {
            SkipSpace(json, ref at);
            if (at < json.Length && json[at] == c)
            {
                at++;
                return true;
            }
            return false;
        }

        private static void Expect(string json, ref int at, char c)
        {
            if (!Next(json, ref at, c))
            {
                throw Error(json, at, "'" + c + "' was expected");
            }
        }

        private static Exception Error(string json, int at, string what)
        {
            return new FormatException("JSON parse error at " + at + ": " + what);
        }
    }
}
