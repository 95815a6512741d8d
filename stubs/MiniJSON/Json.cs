// Stand-in for MiniJSON (the small JSON reader/writer bundled with Unity plug-ins): MiniJSON.Json
// hands on to Newtonsoft and returns the shapes MiniJSON callers expect: objects as
// Dictionary<string, object>, arrays as List<object>, whole numbers as long, others as double.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>Parses json; returns null when the text is null or not valid JSON.</summary>
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None };
				return ToPlain(JToken.ReadFrom(reader));
			}
			catch (JsonReaderException)
			{
				return null;
			}
		}

		static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var dict = new Dictionary<string, object>();
					foreach (var property in ((JObject)token).Properties())
					{
						dict[property.Name] = ToPlain(property.Value);
					}
					return dict;
				case JTokenType.Array:
					var list = new List<object>();
					foreach (var item in (JArray)token)
					{
						list.Add(ToPlain(item));
					}
					return list;
				case JTokenType.Integer:
					var value = ((JValue)token).Value;
					return value is System.Numerics.BigInteger ? (object)(double)(System.Numerics.BigInteger)value : System.Convert.ToInt64(value);
				case JTokenType.Float:
					return System.Convert.ToDouble(((JValue)token).Value);
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				case JTokenType.Boolean:
					return (bool)token;
				default:
					return token.ToString();
			}
		}
	}
}
