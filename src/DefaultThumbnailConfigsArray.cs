/*
 * Defines the base thumbnail placement, which copies the stored position, Euler rotation and scale
 * onto the object's local transform. It also defines an array that finds an entry by id through
 * SearchConfig and refreshes every entry.
 */
using System;
using UnityEngine;

[Serializable]
public class DefaultThumbnailConfig : ThumbnailConfig
{
    public Vector3 position;
    public Vector3 rotation;
    /// <summary>
    /// Defaults to unit scale, so an entry with no scale set keeps the object's size.
    /// </summary>
    public Vector3 scale = Vector3.one;

    public override void ApplyConfig(GameObject _gameObject, Camera _camera)
    {
        _gameObject.transform.localPosition = position;
        _gameObject.transform.localRotation = Quaternion.Euler(rotation);
        _gameObject.transform.localScale = scale;
    }
}

public class DefaultThumbnailConfigsArray : ThumbnailConfigsArray
{
    public DefaultThumbnailConfig[] configs;

    public override ThumbnailConfig GetConfig(string _id)
    {
        return SearchConfig(_id, configs);
    }

    public override void RefreshAll()
    {
        foreach (var c in configs)
        {
            c.Refresh();
        }
    }
}
