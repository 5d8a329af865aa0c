/// <summary>
/// Buildings the city holds only one of, found through CityManager.FindBuilding.
/// </summary>
public enum UniqueBuildingTypes
{
	HQ,
	GLADIATOR_RESIDENCE,
	HEROES_RESIDENCE,
	INFIRMARY,
	STOREHOUSE,
	ARMORY,
	FORGE,
	MERCHANT,
	SCULPTOR,
	CLAN,
	SWORD_SHIELD_TRAINING,
	TWO_HANDED_TRAINING,
	DUAL_WEAPON_TRAINING,
	SPEAR_TRAINING
}
