/// <summary>
/// AI weights of the throwing skills (an action's weight goes up to 2).
/// </summary>
public enum HandUseWeigths
{
	SINGLE_TARGET = 1,
	SINGLE_TARGET_BONUS = 2,
	MULTIPLE_TARGETS = 2,
	THROW_WHEN_WEAK = 1,
	PERPETUAL_THROW = 2
}
