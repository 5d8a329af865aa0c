/// <summary>
/// Why a general bonus was granted.
/// </summary>
public enum GeneralBonusReason
{
	VIPPLAYER
}
