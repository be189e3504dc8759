// Stand-in for the commercial FM.Json class of the FM WebSync library, which is not served.
// Only the members the project calls; the JSON work is handed on to Newtonsoft.Json, which
// honours [DataContract]/[DataMember(Name = ...)] as the original does.
using Newtonsoft.Json;

namespace FM
{
	public static class Json
	{
		public static string Serialize(object value)
		{
			return JsonConvert.SerializeObject(value);
		}

		public static T Deserialize<T>(string json)
		{
			if (json == null) return default(T);
			return JsonConvert.DeserializeObject<T>(json);
		}
	}
}
