/// <summary>
/// How a fighter visual config picks the skin for a rarity.
/// </summary>
public enum RaritySkinConfigs
{
	RANDOM,
	FIXED,
	PREMIUM
}
