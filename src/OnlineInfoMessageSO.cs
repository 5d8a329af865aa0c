using UnityEngine;

/// <summary>
/// A ScriptableObject designed to store text that a Message can contain
/// </summary>
public class OnlineInfoMessageSO : OnlineMessagesSO
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Plain text messages carry no gift payload, so they serialise to an empty string.
    /// </summary>
    public override string GenerateJson()
    {
        return string.Empty;
    }
}
