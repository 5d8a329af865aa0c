/// <summary>
/// Kind of consumable item. Flag values: loot tables hold a set of kinds in one field and test
/// membership with a bitwise AND.
/// </summary>
[System.Flags]
public enum ConsumableType
{
	HEALING = 1,
	TRAINING = 2,
	XP = 4,
	BOOSTER = 8
}
