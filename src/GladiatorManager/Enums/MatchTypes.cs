namespace GladiatorManager.Enums
{
	/// <summary>
	/// Where a match comes from.
	/// </summary>
	public enum MatchTypes
	{
		CAMPAIGN,
		MISSION_CAMPAIGN,
		CHALLENGE,
		ADVENTURE,
		SINGLE_PLAYER_EVENT,
		MULTIPLAYER,
		MULTIPLAYER_EVENT_CONFIG
	}
}
