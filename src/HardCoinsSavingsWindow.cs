/*
 * Window that shows the hard-coin savings held by HardCoinsSavingsController and lets the player
 * buy them through a shop item button. Open fills the description with the savings percentage and
 * the current amount. It wires and initializes the purchase button only when the savings are above
 * zero. After a successful purchase, the savings registry is read and the savings are consumed.
 * The window in the current scene's HUD is then closed, and a rewards window opens with that
 * registry. Close removes both handlers.
 */
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;


public class HardCoinsSavingsWindow : GFFWindow
{
    [SerializeField]
    private Text savingsQuantity;
    [SerializeField]
    private Text savingsText;

    [SerializeField]
    private GladiatorHeroesShopItemButton purchaseButton;

    public override void Open()
    {
        base.Open();

        // The controller keeps the percentage as a fraction, so 0.25 is shown as "25%".
        string percent = string.Format("{0}%", HardCoinsSavingsController.Instance.percentajeToAddToTheSavingsNormalized * 100);
        savingsText.text = RebornLocalization.Get("HARD_COINS_SAVINGS_WINDOW_DESC", new string[] { percent });
        int hcSavings = HardCoinsSavingsController.Instance.GetSavings();
        savingsQuantity.text = hcSavings.ToString();

        // With zero or negative savings the button is disabled and no handlers are attached;
        // removing an unattached handler in Close is a no-op for C# events.
        if(hcSavings > 0)
        {
            purchaseButton.buyButton.interactable = true;
            this.purchaseButton.buyButton.OnClickEvent += OnClickBuyButton;
            this.purchaseButton.OnPurchaseSuccesfull += OnPurchaseFinish;
            this.purchaseButton.Init();
        }
        else
        {
            purchaseButton.buyButton.interactable = false;
        }

        
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);


        this.purchaseButton.buyButton.OnClickEvent -= OnClickBuyButton;
        this.purchaseButton.OnPurchaseSuccesfull -= OnPurchaseFinish;
    }

    public void OnPurchaseFinish()
    {
        // The registry is taken before ConsumeTheHardCoinsSavings runs, so the rewards window gets
        // the data as it was at purchase time.
        RewardsRegistry rewardsData =  HardCoinsSavingsController.Instance.GetSavingsRegistry(true);
        HardCoinsSavingsController.Instance.ConsumeTheHardCoinsSavings();
        // Any state other than City is treated as the map scene, closing the MapHud copy of this
        // window instead.
        if (GameFSM.Instance.ActualGameStateBasedOnCurrentScene() == GameFSM.GameStates.City)
        {
            CityHud.Instance.hardCoinsSavingsWindow.Close(true);
            CityHud.Instance.pendingRewardsWindow.Open(rewardsData);
        }
        else
        {
            MapHud.Instance.hardCoinsSavingsWindow.Close(true);
            MapHud.Instance.worldMapRewardsWindow.Open(rewardsData);
        }
        
    }

    private void OnClickBuyButton(GameObject _source)
    {
        // Marks the PiggyBank offer for consumption and tracks the attempt with a
        // "savings_<amount>" label, e.g. "savings_120" for 120 saved coins.
        ShopOffersManager.Instance.SetConsumeOfferId("PiggyBank");
        EventTracker.Instance.TryingToBuyInApp(string.Format("{0}_{1}", "savings", HardCoinsSavingsController.Instance.GetSavings().ToString()));
    }

}
