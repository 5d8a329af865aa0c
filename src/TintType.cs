/// <summary>
/// Bottle kind of a customization tint. Basic..Premium index the bottle and liquid sprite arrays
/// in this order; None is out of range, so it leaves the bottle visuals untouched.
/// </summary>
public enum TintType
{
	None = -1,
	Basic,
	Medium,
	Skin,
	Premium
}
