/// <summary>
/// Gladiator classes. The first four are the basic classes (random AI fighters pick among them);
/// values run from zero without gaps, as StatueSO casts 0..count-1.
/// </summary>
public enum FighterTypes
{
	SWORD_SHIELD,
	TWO_HANDED,
	DUAL_WEAPON,
	SPEAR,
	HERO,
	ALL,
	MAIN_HAND,
	WARRIOR,
	LEADING_GLADIATOR
}
