/*
 * Reads and writes a ScrambledInt as a one-property JSON object, {"b64": text}, where the text
 * comes from Serialize and goes back through TryDeserialize. ReadJson steps through the tokens by
 * hand, so the object must hold exactly that one property followed by EndObject.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ScrambledIntConverter : JsonConverter
{
    public ScrambledIntConverter() : base() {}
    
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(ScrambledInt);
    }
    
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value is ScrambledInt)
        {
            ScrambledInt sInt = value as ScrambledInt;
            writer.WriteStartObject();
            writer.WritePropertyName("b64");
            writer.WriteValue(sInt.Serialize());
            writer.WriteEndObject();
        }
        else
        {
            throw new Exception("This converter only supports objects of type ScrambledInt!");
        }
    }
    
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        ScrambledInt readValue = null;

        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }
        
        // Moves from StartObject onto the property name.
        reader.Read();
        if (String.Compare(reader.Value.ToString(), "b64", System.StringComparison.Ordinal) != 0)
        {
            // A different property name skips its value and the closing token and yields null.
            reader.Read();
            reader.Read();
            return null;
        }
        reader.Read();

        if (reader.TokenType == JsonToken.String && reader.Value != null)
        {
            try
            {
                // If TryDeserialize throws, the exception is swallowed and the ScrambledInt built
                // with 0 is returned; a false result gives null.
                readValue = new ScrambledInt(0);
                if (!readValue.TryDeserialize(reader.Value.ToString()))
                {
                    readValue = null;
                }
            }
            catch (System.Exception)
            {
            }
        }
        else
        {
            throw new Exception("Unexpected value parsing ScrambledInt. Expected String.");
        }
     
        // The reader must end on this object's EndObject so the enclosing read can continue.
        reader.Read();
        if (reader.TokenType != JsonToken.EndObject)
        {
            throw new Exception("Unexpected token parsing ScrambledInt. Expected EndObject");
        }
        
        return readValue;
    }
}
