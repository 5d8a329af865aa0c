/*
 * Merchant screen. Open subscribes the hard-coin button, hides the resource HUD, resets the
 * horizontal scroll and initializes each chest column; Close reverses these steps and also closes
 * the preview window if it is open. It also hosts CreateChestAsync, the coroutine the preview
 * window uses to load chest models.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using Game;
using GameSparks.RT;
using System.Collections.Generic;

public class MerchantWindow : GFFWindow  {

    public RebornButton buyHardCoins;
    public ScrollRect scroll;
    public RectTransform scroolContent;

    public List<MerchantChestColumn> chestColumns = new List<MerchantChestColumn>();

    public override void Open ()
    {
        base.Open();
        EventTracker.Instance.OpenMerchantWindow();
        buyHardCoins.OnClickEvent += new RebornButton.SourceDelegate (OnBuyHardCoinsClicked);
        CityHud.Instance.DisableResourcesHud();
        // Only x is reset to 0, so the list starts at its first column while y is kept.
        scroolContent.anchoredPosition = new Vector2(0f, scroolContent.anchoredPosition.y);
        for (int i = 0; i < chestColumns.Count; i++)
        {
            chestColumns[i].Initialize();
        }
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        // A new delegate built from the same method compares equal to the one added in Open, so
        // this removes that subscription.
        buyHardCoins.OnClickEvent -= new RebornButton.SourceDelegate (OnBuyHardCoinsClicked);
        CityHud.Instance.ActivateResourcesHud();
        for (int i = 0; i < chestColumns.Count; i++)
        {
            chestColumns[i].OnCloseWindow();
        }
        if (CityHud.Instance.merchantPreviewWindow.IsOpened)
        {
            CityHud.Instance.merchantPreviewWindow.Close();
        }
    }

	/// <summary>
	/// Loads a Resources path without blocking; the callback is always invoked, with null when the
	/// asset is missing or is not a GameObject (the as cast).
	/// </summary>
	public virtual IEnumerator CreateChestAsync(string _chest, Action<GameObject> _callback)
	{
        GameObject chestInstance = null;
		ResourceRequest request = Resources.LoadAsync (_chest);
		yield return request;

		if (request != null && request.asset != null)
		{
			chestInstance = Instantiate(request.asset) as GameObject;
		}

        _callback(chestInstance);
	}
    
    public void OnBuyHardCoinsClicked(GameObject _source)
    {
        if(!GameFSM.Instance.IsTutorialActive())
        {
            ShopManager.Instance.OpenShopWindows(ShopOpenModes.REGULAR, "Merchant Window Add HardCoins Button", null, null);
        }
    }
}
