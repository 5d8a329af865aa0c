/// <summary>
/// The resources of a carnival (season event), mapped to resource types by the live event.
/// </summary>
public enum CarnivalResources
{
	Ticket,
	NormalKey,
	SpecialKey
}
