/// <summary>
/// Group a building is listed under in the build window; NO_CONSTRUIBLE buildings are never
/// offered for construction.
/// </summary>
public enum BuildingCategories
{
	NONE,
	GLADIATORS,
	SCULPTOR_STATUE,
	NO_CONSTRUIBLE
}
