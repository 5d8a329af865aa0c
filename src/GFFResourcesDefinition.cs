/*
 * ScriptableObject asset that holds resource icon entries and looks them up by resource type.
 */
using ElmeNex;
using Selsavel;
using UnityEngine;

public class GFFResourcesDefinition : ScriptableObject
{
    public GFFResourcesIcons[] resourcesArray;

    /// <summary>
    /// Linear scan that returns the first entry whose type matches, or null when none does.
    /// </summary>
    public GFFResourcesIcons GetResource(ResourceTypes _type)
    {
        foreach (GFFResourcesIcons resource in resourcesArray)
        {
            if (resource.type == _type)
            {
                return resource;
            }
        }

        return null;
    }
}
