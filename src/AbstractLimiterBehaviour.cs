/*
 * Asset base class whose subclasses report one float value through GetNormalizedValue.
 */
using UnityEngine;

public abstract class AbstractLimiterBehaviour : ScriptableObject
{
    public abstract float GetNormalizedValue();
}
