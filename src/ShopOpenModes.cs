/// <summary>
/// Which part of the shop ShopManager.OpenShopWindows shows.
/// </summary>
public enum ShopOpenModes
{
	REGULAR,
	GEMS,
	OFFER,
	VIP
}
