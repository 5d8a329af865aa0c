/// <summary>
/// AI weights of the hit skills (an action's weight goes up to 2).
/// </summary>
public enum Weights
{
	JUST_ATTACK_BACK = 2
}
