/// <summary>
/// Size bracket of a clan for clan wars; the tiers index the capture points' dead zone and
/// score clamp tables, and a clan of the wrong size can't play.
/// </summary>
public enum ClanTier
{
	CANT_PLAY = -1,
	TIER1,
	TIER2,
	TIER3
}
