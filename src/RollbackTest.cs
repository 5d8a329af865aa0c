/*
 * When the component starts, serializes DateTime.MinValue with GFFSerializator and deserializes it
 * back, keeping the results in locals.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

public class RollbackTest : MonoBehaviour
{
    void Start()
    {
        DateTime original = DateTime.MinValue;
        DateTime target = DateTime.MinValue.ToUniversalTime();
        string serialized = GFFSerializator<DateTime>.Serialize(original);
        DateTime deserialized = GFFSerializator<DateTime>.Deserialize(serialized);
    }
}
