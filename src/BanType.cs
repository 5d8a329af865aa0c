/// <summary>
/// Kind of a ban, sent and read by name; BAN_TYPE_UNDEFINED is a ban with no end.
/// </summary>
public enum BanType
{
	BAN_TYPE_UNDEFINED
}
