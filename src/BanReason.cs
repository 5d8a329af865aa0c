/// <summary>
/// Why a player was banned, sent and read by name.
/// </summary>
public enum BanReason
{
	BAN_REASON_UNDEFINED,
	BAN_REASON_CHEATING
}
