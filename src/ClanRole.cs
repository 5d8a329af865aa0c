/// <summary>
/// Rank of a clan member, lowest first (the successor search keeps the highest).
/// </summary>
public enum ClanRole
{
	None,
	Soldier,
	General,
	ClanMaster
}
