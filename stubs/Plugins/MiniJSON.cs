// Stand-in for MiniJSON: reads and writes JSON through Json.NET in MiniJSON's shapes (dictionaries, lists, long, double, string, bool, null).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Null when the text is not JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null) {
                return null;
            }
            try {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double }) {
                    return ToPlain(JToken.ReadFrom(reader));
                }
            } catch (JsonException) {
                return null;
            }
        }

        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        static object ToPlain(JToken token)
        {
            switch (token.Type) {
                case JTokenType.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (var property in ((JObject)token).Properties()) {
                        dictionary[property.Name] = ToPlain(property.Value);
                    }
                    return dictionary;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (var item in (JArray)token) {
                        list.Add(ToPlain(item));
                    }
                    return list;
                case JTokenType.Integer:
                    var integer = ((JValue)token).Value;
                    return integer is long ? integer : (object)System.Convert.ToDouble(integer);
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return token.ToString();
            }
        }
    }
}
