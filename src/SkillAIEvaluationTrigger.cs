/// <summary>
/// Moments at which the skills AI evaluates the skills. A forced evaluation walks them in this
/// order and stops at the first one that applies a skill.
/// </summary>
public enum SkillAIEvaluationTrigger
{
	Timer,
	OnStepStart,
	OnStepEnd,
	OnMovementEnd,
	OnAllyMovementStarted,
	OnEnemyMovementStarted,
	OnEnemyPreAttack
}
