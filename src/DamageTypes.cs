/// <summary>
/// Damage conditions a hit can leave on a fighter.
/// </summary>
public enum DamageTypes
{
	NONE,
	STUN,
	BLIND,
	BLEED,
	POISON,
	CRIPPLE,
	ARMOR_BREAK
}
