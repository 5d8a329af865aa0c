/*
 * Component base that lets Thumbnail look up a config by id. SearchConfig returns the first exact
 * id match, or null.
 */
using System;
using UnityEngine;

public abstract class ThumbnailConfigsArray :
    MonoBehaviour
{
    public abstract ThumbnailConfig GetConfig( string _id );

    public abstract void RefreshAll();

    protected T SearchConfig<T>(string _id, T[] _configs) where T : ThumbnailConfig
    {	
        T config = null;

        config = Array.Find(_configs, x => x.id == _id);
        return config;
    }
}
