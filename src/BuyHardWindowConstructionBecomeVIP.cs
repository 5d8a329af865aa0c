/*
 * A buy-hard window variant with an extra become-VIP button. Clicking that button opens the shop
 * in VIP mode, logs the click and closes this window without animation.
 */
using UnityEngine;

public class BuyHardWindowConstructionBecomeVIP : GFFBuyHardWindow
{
    [SerializeField]
    private RebornButton becomeVIPAdvertButton;

	protected override void OnEnable()
    {
        base.OnEnable();
        // The handler is attached on enable and detached on disable, so it is subscribed once for
        // each enabled period.
        this.becomeVIPAdvertButton.OnClickEvent += OnBecomeVIPClicked;       
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        this.becomeVIPAdvertButton.OnClickEvent -= OnBecomeVIPClicked;
    }

    private void OnBecomeVIPClicked(GameObject source)
    {
        ShopManager.Instance.OpenShopWindows(ShopOpenModes.VIP, "Finish Other Building Window");
        EventTracker.Instance.UIInteraction("Become VIP clicked", "Finish another building window", "Button");


        Close(false);

    }
}
