/// <summary>
/// How a hit was dealt or answered. NONE (the default) means no type; ANY matches every type in
/// passive filters.
/// </summary>
public enum AttackTypes
{
	NONE,
	NORMAL,
	BACK,
	COUNTER,
	BLOCK,
	DODGE,
	SKILL,
	DAMAGE_CONDITION,
	TRAP,
	WALL,
	CLIFF,
	ANY
}
