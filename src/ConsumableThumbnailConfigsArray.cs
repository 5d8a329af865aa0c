/*
 * Holds per-id thumbnail placements for consumables, found by id through SearchConfig on the base
 * array. Each entry sets its object three units further along z than its stored position, then
 * applies the stored Euler rotation and scale to the local transform.
 */
using System;
using UnityEngine;

[Serializable]
public class ConsumableThumbnailConfig : DefaultThumbnailConfig
{
    public bool is3D = false;
    public bool showMannequin = true;

    public override void ApplyConfig(GameObject _gameObject, Camera _camera)
    {
        Vector3 pos = position;
        Vector3 rot = rotation;
        // Adds 3 to local z: a stored position of (0, 1, 0) becomes (0, 1, 3).
        _gameObject.transform.localPosition = pos + (Vector3.forward * 3f);
        _gameObject.transform.localRotation = Quaternion.Euler(rot);
        _gameObject.transform.localScale = scale;
    }
}

public class ConsumableThumbnailConfigsArray : ThumbnailConfigsArray
{
    public ConsumableThumbnailConfig[] configs;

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
