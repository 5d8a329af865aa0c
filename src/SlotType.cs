/// <summary>
/// Equipment slot of a fighter or inventory an item goes into.
/// </summary>
public enum SlotType
{
	None,
	Head,
	RightWeapon,
	LeftWeapon,
	Utility1,
	Utility2,
	Generic
}
