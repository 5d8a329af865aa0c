/// <summary>
/// Material look of an equipable item, read (upper-cased) from the item tables.
/// </summary>
public enum Skin
{
	NONE,
	NORMAL,
	CHEAP,
	WOOD,
	RUST,
	BRONZE,
	SILVER,
	GOLD,
	DAMASCUS
}
