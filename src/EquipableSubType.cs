/// <summary>
/// Weapon sub-kind read (upper-cased) from the item tables; NONE is the default of items without one.
/// </summary>
public enum EquipableSubType
{
	NONE,
	BLUNT
}
