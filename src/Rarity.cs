/// <summary>
/// Rarity of items, gladiators and statues. R1..R5 are zero-based (tables number them from 1, so
/// readers subtract one); NONE lies below R1, so "rarity >= Rarity.R1" means any rarity is set.
/// </summary>
public enum Rarity
{
	NONE = -1,
	R1,
	R2,
	R3,
	R4,
	R5
}
