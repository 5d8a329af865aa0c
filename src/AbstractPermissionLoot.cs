/*
 * Asset base class whose subclasses answer a single yes-or-no permission check.
 */
using UnityEngine;

public abstract class AbstractPermissionLoot : ScriptableObject
{
    public abstract bool HasPermission();
}
