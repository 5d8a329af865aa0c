/// <summary>
/// Which hands a fighter class holds weapons in.
/// </summary>
public enum WeaponCatchingTypes
{
	NO_WEAPONS,
	RIGHT_ONLY,
	LEFT_ONLY,
	BOTH
}
