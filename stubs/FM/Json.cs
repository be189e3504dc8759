// Stand-in for the commercial FM.Json class of the FM WebSync library, which is not served.
// Only the members the project calls; the JSON work is handed on to Newtonsoft.Json, which
// honours [DataContract]/[DataMember(Name = ...)] as the original does. A value that is no Int32
// fails with the message of the framework's DataContractJsonSerializer, which callers read
// (Forms.FormInputFinalizeObj).
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml;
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
			try
			{
				return JsonConvert.DeserializeObject<T>(json, new Int32Converter());
			}
			catch (XmlException e)
			{
				throw new SerializationException(string.Format("There was an error deserializing the object of type {0}. {1}", typeof(T).FullName, e.Message), e);
			}
		}

		class Int32Converter : JsonConverter
		{
			public override bool CanConvert(Type type) { return type == typeof(int); }
			public override bool CanWrite { get { return false; } }
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }

			public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
			{
				int value;
				if (reader.TokenType == JsonToken.Null) throw new JsonSerializationException("ValueType 'System.Int32' cannot be null.");
				string text = Convert.ToString(reader.Value, CultureInfo.InvariantCulture);
				if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
					throw new XmlException(string.Format("The value '{0}' cannot be parsed as the type 'Int32'.", text));
				return value;
			}
		}
	}
}
