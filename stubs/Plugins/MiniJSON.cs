// Stand-in for the MiniJSON script: hands on to Newtonsoft.Json and gives back what MiniJSON gives,
// Dictionary<string, object>, List<object>, string, long, double, bool or null; Serialize writes a
// value as JSON text.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			try
			{
				return Convertir(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }));
			}
			catch (JsonReaderException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		static object Convertir(JToken t)
		{
			if (t is JObject o)
				return o.Properties().ToDictionary(p => p.Name, p => Convertir(p.Value));
			if (t is JArray a)
				return a.Select(Convertir).ToList();
			return ((JValue)t).Value;
		}
	}
}
