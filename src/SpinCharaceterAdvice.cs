/// <summary>
/// Advice the spin minigame character gives.
/// </summary>
public enum SpinCharaceterAdvice
{
	START_PLAY,
	TRY_AGAIN,
	SPIN_AGAIN,
	SWIPE_TUTO,
	END_MINIGAME
}
