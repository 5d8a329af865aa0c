/// <summary>
/// Who an online message is delivered to.
/// </summary>
public enum OnlineMessageTarget
{
	// In the order OnlineMessagingMenu's target dropdown lists them: every player, a group, the players named, a
	// custom query.
	TARGET_BROADCAST,
	TARGET_GROUP,
	TARGET_INDIVIDUAL,
	TARGET_CUSTOM
}
