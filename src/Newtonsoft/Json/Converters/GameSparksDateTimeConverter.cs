using System;
using System.Globalization;

namespace Newtonsoft.Json.Converters
{
	/// <summary>
	/// Writes a DateTime the way the game's server keeps dates: whole milliseconds since
	/// 1970-01-01 UTC (a local time is turned to UTC first). Reads that number back as a UTC
	/// DateTime, and also accepts a date written as text (ISO 8601).
	/// </summary>
	public class GameSparksDateTimeConverter : JsonConverter
	{
		private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value == null)
			{
				writer.WriteNull();
				return;
			}
			DateTime date = (DateTime)value;
			if (date.Kind == DateTimeKind.Local)
			{
				date = date.ToUniversalTime();
			}
			writer.WriteValue((long)Math.Round((date - EPOCH).TotalMilliseconds));
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			switch (reader.TokenType)
			{
				case JsonToken.Null:
					if (objectType == typeof(DateTime?))
					{
						return null;
					}
					return default(DateTime);
				case JsonToken.Integer:
				case JsonToken.Float:
					return EPOCH.AddMilliseconds(Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture));
				case JsonToken.Date:
					DateTime date = (DateTime)reader.Value;
					return date.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(date, DateTimeKind.Utc) : date.ToUniversalTime();
				case JsonToken.String:
					return DateTime.Parse((string)reader.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
				default:
					throw new JsonSerializationException("Unexpected token parsing a date: " + reader.TokenType);
			}
		}
	}
}
