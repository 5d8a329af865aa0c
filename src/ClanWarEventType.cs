/// <summary>
/// Kind of a CLAN_WAR_EVENT push, sent by the server as the number "type".
/// </summary>
public enum ClanWarEventType
{
	ArenaStateChange,
	ConfigurationChange,
	Order
}
