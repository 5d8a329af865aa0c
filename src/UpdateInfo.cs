/*
 * Serializable holder for an app update requirement, defaulting to an empty minimum version and no
 * restrictions.
 */
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class UpdateInfo
{
    public string minimumVersion;
    public bool isRequired;
    public bool playForbidden;

    public UpdateInfo()
    {
        minimumVersion = string.Empty;
        isRequired = false;
        playForbidden = false;
    }
}
