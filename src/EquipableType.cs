/// <summary>
/// Kind of equipable item. Names are upper case: item tables give the type as text that is
/// upper-cased and parsed.
/// </summary>
public enum EquipableType
{
	NONE,
	ONEHAND,
	SWORD,
	SHIELD,
	TWOHANDS,
	DUAL,
	SPEAR,
	HELMET,
	UTIL1,
	UTIL2,
	SCRAP,
	FORGEWILDCARD
}
