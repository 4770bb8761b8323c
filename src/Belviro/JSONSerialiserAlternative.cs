using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belviro
{
	/// <summary>
	/// The game's JSON serialiser: public fields and properties, enums by name, dates with any offset form, unknown keys ignored.
	/// </summary>
	public static class JSONSerialiserAlternative
	{
		private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions
		{
			IncludeFields = true,
			IgnoreReadOnlyProperties = true,
			Converters = { new JsonStringEnumConverter(), new DateTimeConverter() },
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

		/// <summary>
		/// Reads dates in ISO 8601 and also as some services write them, e.g. Facebook's "2014-01-27T16:12:06+0000" (as UTC).
		/// </summary>
		private class DateTimeConverter : JsonConverter<DateTime>
		{
			public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
			{
				DateTime value;
				return reader.TryGetDateTime(out value) ? value : DateTime.Parse(reader.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
			}

			public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
			{
				writer.WriteStringValue(value);
			}
		}
	}
}
