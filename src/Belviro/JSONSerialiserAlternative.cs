using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belviro
{
	/// <summary>
	/// The game's JSON serialiser: public fields and properties, enums by name, unknown keys ignored.
	/// </summary>
	public static class JSONSerialiserAlternative
	{
		private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions
		{
			IncludeFields = true,
			IgnoreReadOnlyProperties = true,
			Converters = { new JsonStringEnumConverter() },
		};

		/// <summary>
		/// The value the JSON describes, or the default when it can't be read.
		/// </summary>
		public static T Parse<T>(string json)
		{
			try
			{
				return JsonSerializer.Deserialize<T>(json, s_options);
			}
			catch (JsonException e)
			{
				Logging.LogWarning("JSONSerialiserAlternative: can't parse " + typeof(T).Name + ": " + e.Message);
				return default(T);
			}
		}

		public static string AsString<T>(T value)
		{
			return JsonSerializer.Serialize(value, s_options);
		}
	}
}
