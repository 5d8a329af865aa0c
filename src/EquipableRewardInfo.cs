/// <summary>
/// Constants of the equipable reward card (EquipableItemRewardInfo).
/// </summary>
public static class EquipableRewardInfo
{
	/// <summary>
	/// Thumbnail config used to snapshot an equipable reward, as consumable rewards do.
	/// </summary>
	public static readonly string THUMBNAIL_ID = "DEFAULT";
}
