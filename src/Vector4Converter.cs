using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Writes a Vector4 as {"x": n, "y": n, "z": n, "w": n} and reads the same shape back; a
/// component missing from the JSON reads as 0.
/// </summary>
public class Vector4Converter : JsonConverter
{
	public override bool CanConvert(Type objectType)
	{
		return objectType == typeof(Vector4);
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		Vector4 v = (Vector4)value;
		writer.WriteStartObject();
		writer.WritePropertyName("x");
		writer.WriteValue(v.x);
		writer.WritePropertyName("y");
		writer.WriteValue(v.y);
		writer.WritePropertyName("z");
		writer.WriteValue(v.z);
		writer.WritePropertyName("w");
		writer.WriteValue(v.w);
		writer.WriteEndObject();
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		JObject obj = JObject.Load(reader);
		Vector4 v = new Vector4();
		v.x = obj.Value<float?>("x") ?? 0f;
		v.y = obj.Value<float?>("y") ?? 0f;
		v.z = obj.Value<float?>("z") ?? 0f;
		v.w = obj.Value<float?>("w") ?? 0f;
		return v;
	}
}
