using UnityEngine;
using AdvancedInspector;

/// <summary>
/// This class is a container for the curve, we do this so we can share the curve among different instances
/// </summary>
public class CurveScriptableObject : ScriptableObject
{
    /// <summary>
    /// Shared asset, so changing this curve affects every table that points to it.
    /// </summary>
    [Inspect]
    public AnimationCurve curve;
}
