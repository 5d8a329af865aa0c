namespace GladiatorManager.Enums
{
	/// <summary>
	/// Where a match comes from.
	/// </summary>
	public enum MatchTypes
	{
		CAMPAIGN,
		/// <summary>The campaign mission's other name, the one the map's boss compares with.</summary>
		MISSION_CAMPAIGN = CAMPAIGN,
		CHALLENGE,
		ADVENTURE,
		SINGLE_PLAYER_EVENT,
		MULTIPLAYER,
		MULTIPLAYER_EVENT_CONFIG
	}
}
