/// <summary>
/// Who an online message is delivered to.
/// </summary>
public enum OnlineMessageTarget
{
	TARGET_INDIVIDUAL,
	TARGET_BROADCAST,
	TARGET_GROUP,
	TARGET_CUSTOM
}
