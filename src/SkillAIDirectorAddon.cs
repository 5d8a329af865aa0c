/*
 * Abstract ScriptableObject base whose subclasses score an executing fighter, a target fighter and
 * a world position as an integer.
 */
using UnityEngine;

public abstract class SkillAIDirectorAddon : ScriptableObject {
    /// <summary>
    /// Left unassigned, so it holds the int default of 0.
    /// </summary>
    protected static readonly int MIN;
    protected static readonly int MAX = 2;
    protected static readonly int NORMAL = 1;
    protected static readonly int DISCARD = int.MinValue + 1;

    public abstract int EvaluateAddon(AbstractFighter _executer, AbstractFighter _target, Vector3 _position);
}
