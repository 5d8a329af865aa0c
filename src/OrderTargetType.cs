/// <summary>
/// What an order dragged from a fighter points at.
/// </summary>
public enum OrderTargetType
{
	None,
	Enemy,
	Position,
	Cover,
	ClearAll
}
