/*
 * Base for named snapshot settings. PreApplyConfig runs before frame waits and does nothing by
 * default. ApplyConfig runs just before rendering. Refresh raises the static OnRefresh event only
 * in play mode.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class ThumbnailConfig
{
    public string id;

    public delegate void RefreshHandler(ThumbnailConfig _config);
    public static event    RefreshHandler OnRefresh;

    public virtual void PreApplyConfig(GameObject _gameObject, Camera _camera)
    {
    }

    public abstract void ApplyConfig(GameObject _gameObject, Camera _camera);


    public void Refresh()
    {
        if (Application.isPlaying && OnRefresh != null)
        {
            OnRefresh(this);
        }
    }

    public static void CleanListeners()
    {
        // The event is static, so this removes all subscribers across every config.
        OnRefresh = null;
    }
}
