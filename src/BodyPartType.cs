/// <summary>
/// Body parts a tint can colour.
/// </summary>
public enum BodyPartType
{
	Skin,
	Hair,
	Beard,
	Tattoo
}
