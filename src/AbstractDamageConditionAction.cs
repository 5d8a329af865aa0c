using UnityEngine;

/// <summary>
/// Behaviour a damage condition brings along: a copy of the prefab lives under the condition's
/// controller while the condition lasts, and is told when the condition is applied, at each turn
/// step it lasts and when it is removed.
/// </summary>
public abstract class AbstractDamageConditionAction : MonoBehaviour
{
	public abstract void ConditionAppliedAction(DamageCondition.DamageConditionSerializable _condition, AbstractFighter _executer, AbstractFighter _target);

	public abstract void ConditionTurnStepAction(DamageCondition.DamageConditionSerializable _condition, AbstractFighter _executer, AbstractFighter _target);

	public abstract void RemoveCondition(DamageCondition.DamageConditionSerializable _condition, AbstractFighter _executer, AbstractFighter _target);
}
