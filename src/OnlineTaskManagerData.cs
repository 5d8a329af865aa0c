using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Reborn.TaskManaging;

/// <summary>
/// We need the "uploadId" field. 
/// </summary>
public class OnlineTaskManagerData : TaskManagerData<TaskTypes>
{
    public string uploadId                   = string.Empty;
    public string lastDeviceNameModifier     = string.Empty;
    
    public OnlineTaskManagerData() { }

    public OnlineTaskManagerData(TaskManagerData<TaskTypes> value)
    {
        // The added fields keep their string.Empty defaults.
        activeTasks = value.activeTasks;
        completedTasks = value.completedTasks;
    }
}

public class OnlineTaskManagerDataConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        // Never called while CanWrite is false, because Json.NET then serializes the type without
        // this converter.
        throw new NotImplementedException("Unnecessary because CanWrite is false. The type will skip the converter.");
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(OnlineTaskManagerData);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        OnlineTaskManagerData taskManagerData = null;
        var loadedObject = JObject.Load(reader);
        if(loadedObject != null)
        {
            // Picks the path from the "$type" name. The generic "[TaskTypes]" suffix is stripped
            // from both type names so they can be matched with Contains. A missing "$type" leaves
            // this null and Contains then throws.
            var objectType_field = (string)loadedObject.Property("$type");
            var parentType_type = typeof(TaskManagerData<TaskTypes>).ToString().Replace("[TaskTypes]",string.Empty);
            var objectType_type = typeof(OnlineTaskManagerData).ToString().Replace("[TaskTypes]",string.Empty);
            
            // - SPECIAL CASE FOR THIS TYPE
            // We need to hanlde the "unexistent" field problem, so we always convert to the old version
            // We can do it like this because the field is just a new one, otherwise this can't be done.
            if(objectType_field.Contains(parentType_type))
            {
                // JSON saved as the parent type has no added fields, so it is read as the parent
                // and copied. Only the task lists carry over.
                taskManagerData = new OnlineTaskManagerData(serializer.Deserialize<TaskManagerData<TaskTypes>>(loadedObject.CreateReader()));
            }
            // - END SPECIAL CASE
            else if(objectType_field.Contains(objectType_type))
            {
                taskManagerData = new OnlineTaskManagerData();
                serializer.Populate(loadedObject.CreateReader(), taskManagerData);
            }
            else
            {
                // Any other "$type" makes the read fail instead of returning partial data.
                throw new NotImplementedException($"Type conversion not implemented: {objectType}");
            }
        }

        return taskManagerData;
    }

    public override bool CanRead
    {
        get { return true; }
    }
    
    public override bool CanWrite
    {
        get { return false; }
    }
}
