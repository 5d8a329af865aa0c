/// <summary>
/// Stage of the clan war lifecycle, in the order the server stores it as a number (clanWarState).
/// </summary>
public enum ClanWarState
{
	None,
	Searching,
	InPreview,
	InWar,
	CalculateWarResults,
	Ended
}
