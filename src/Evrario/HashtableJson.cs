/*
 * Parses JSON by reading a Json.NET token tree and converting it recursively in FromToken. Writing
 * goes straight through JsonConvert. As a result, a Hashtable written and parsed again comes back
 * with the same kinds of values, except that longs small enough to fit return as int.
 */
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Evrario.CustomObjectSerializer
{
    /// <summary>
    /// Converts between JSON text and the SDK's plain data: Hashtable for objects, ArrayList for
    /// arrays, int (long when larger) for whole numbers, double, bool and string.
    /// </summary>
    public static class HashtableJson
    {
        public static object Parse(string json)
        {
            // Null or empty text gives null, as does the JSON literal null.
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            // Date-like strings stay strings.
            JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return FromToken(JToken.ReadFrom(reader));
        }

        public static Hashtable ParseObject(string json)
        {
            // Text whose top level is not an object gives null instead of throwing.
            return Parse(json) as Hashtable;
        }

        public static string ToJson(object data)
        {
            return JsonConvert.SerializeObject(data);
        }

        private static object FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Hashtable table = new Hashtable();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        table[property.Name] = FromToken(property.Value);
                    }
                    return table;
                case JTokenType.Array:
                    ArrayList list = new ArrayList();
                    foreach (JToken item in (JArray)token)
                    {
                        list.Add(FromToken(item));
                    }
                    return list;
                case JTokenType.Integer:
                    long value = token.Value<long>();
                    // Example: 5 comes back as int 5, while 3000000000 stays a long, so callers
                    // must accept both types.
                    return value >= int.MinValue && value <= int.MaxValue ? (object)(int)value : value;
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    // Remaining token types, such as strings, unparsed dates and GUIDs, return
                    // their JValue text, which has no surrounding quotes.
                    return token.ToString();
            }
        }
    }
}
