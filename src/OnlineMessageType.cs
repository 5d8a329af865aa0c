/// <summary>
/// What an online message carries and how the inbox handles it.
/// </summary>
public enum OnlineMessageType
{
	TYPE_INFO,
	TYPE_GIFT,
	TYPE_URL,
	TYPE_AUTOGIFT,
	TYPE_CLAN_ACTION,
	TYPE_SEASON_END,
	TYPE_CLAN_SEASON_END,
	TYPE_CLAN_WAR_RESULT,
	TYPE_RECOVERY_DATA
}
