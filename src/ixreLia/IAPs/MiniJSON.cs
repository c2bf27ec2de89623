using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ixreLia.IAPs
{
	/// <summary>
	/// JSON in the old MiniJSON shapes: objects as Hashtable, arrays as ArrayList, numbers as long
	/// or double.
	/// </summary>
	public static class MiniJSON
	{
		public static string JsonEncode(object json)
		{
			return JsonConvert.SerializeObject(json);
		}

		/// <summary>
		/// Null when the text is not JSON.
		/// </summary>
		public static object JsonDecode(string json)
		{
			if (string.IsNullOrEmpty(json)) return null;
			try
			{
				using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
				{
					return ToPlain(JToken.ReadFrom(reader));
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var table = new Hashtable();
					foreach (var property in ((JObject)token).Properties())
					{
						table[property.Name] = ToPlain(property.Value);
					}
					return table;
				case JTokenType.Array:
					var list = new ArrayList();
					foreach (var item in (JArray)token)
					{
						list.Add(ToPlain(item));
					}
					return list;
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)token).Value;
			}
		}
	}

	public static class MiniJSONExt
	{
		/// <summary>
		/// Null unless the text is a JSON object.
		/// </summary>
		public static Hashtable HashtableFromJson(string json)
		{
			return MiniJSON.JsonDecode(json) as Hashtable;
		}
	}
}
