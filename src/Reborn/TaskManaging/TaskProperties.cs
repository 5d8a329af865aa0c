using UnityEngine;
using System;

namespace Reborn.TaskManaging
{
    /// <summary>
    /// Task properties MonoBehaviour. Use it for all task prefabs.
    /// </summary>
    public abstract class TaskProperties<T> : MonoBehaviour where T : struct, IConvertible
    {
        public string id;

        /// <summary>
        /// Called with the runtime task this prefab describes; subclasses define the effect.
        /// </summary>
        public abstract void DoTaskAction(Task<T> _task);

        /// <summary>
        /// Returns the serialized id; it is empty until set on the prefab.
        /// </summary>
        public string GetId() => id;
    }
}
