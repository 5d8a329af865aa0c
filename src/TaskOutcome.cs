using VALVAVEL.Utils;
using UnityEngine;

/// <summary>
/// Task outcome abstract MonoBehavior script. Use it for all outcome prefabs.
///</summary>
/// <seealso cref="UnityEngine.MonoBehaviour" />
public abstract class TaskOutcome : MonoBehaviour
{

    /// <summary>
    /// Identifier used to match this outcome prefab; must be unique among outcomes.
    /// </summary>
    public abstract string GetId();

}
