/// <summary>
/// Kind of a ban, sent and read by name; BAN_TYPE_UNDEFINED is a ban with no end, BAN_TYPE_TIMED ends after its
/// minutes.
/// </summary>
public enum BanType
{
	BAN_TYPE_UNDEFINED,
	BAN_TYPE_TIMED
}
