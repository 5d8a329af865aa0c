/*
 * Restore-purchases button that starts hidden and calls ShopManager.RestorePurchases when clicked.
 */
using UnityEngine;

public class BravoShopRestoreButton : MonoBehaviour
{
	public RebornButton restoreButton;

	private void Awake()
	{
		// Awake hides it, so it stays invisible until other code activates it.
		base.gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		restoreButton.OnClickEvent += Restore;
	}

	private void OnDisable()
	{
		restoreButton.OnClickEvent -= Restore;
	}

	private void Restore(GameObject _target)
	{
		ShopManager.Instance.RestorePurchases();
	}
}
