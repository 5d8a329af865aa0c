using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Writes a Vector2 as {"x": n, "y": n} and reads the same shape back; a
/// component missing from the JSON reads as 0.
/// </summary>
public class Vector2Converter : JsonConverter
{
	public override bool CanConvert(Type objectType)
	{
		return objectType == typeof(Vector2);
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		Vector2 v = (Vector2)value;
		writer.WriteStartObject();
		writer.WritePropertyName("x");
		writer.WriteValue(v.x);
		writer.WritePropertyName("y");
		writer.WriteValue(v.y);
		writer.WriteEndObject();
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		JObject obj = JObject.Load(reader);
		Vector2 v = new Vector2();
		v.x = obj.Value<float?>("x") ?? 0f;
		v.y = obj.Value<float?>("y") ?? 0f;
		return v;
	}
}
