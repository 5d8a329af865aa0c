/*
 * Extends the single-offer window to three offers laid out in a horizontal scroll, each offer with
 * its own buy button. All three buttons share the base click and purchase handlers, so whatever is
 * bought is rewarded from the content selected by the last scroll index. While any inner scroll is
 * being dragged, the outer scroll is disabled so the two do not move together.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOfferWindowThreeOffersScrollLayout : GameOfferWindowLayoutBase, IScrollIndex
{
    [SerializeField] private GameOfferItemsScroll itemsScrollManager;
    [SerializeField] private GameOfferItemsScrollLayoutContent offer1;
    [SerializeField] private GameOfferItemsScrollLayoutContent offer2;
    [SerializeField] private GameOfferItemsScrollLayoutContent offer3;

    [SerializeField] public GladiatorHeroesShopItemButton buyButton2;
    [SerializeField] public GladiatorHeroesShopItemButton buyButton3;

    public UIScrollRect scroll1;
    public UIScrollRect scroll2;
    public UIScrollRect scroll3;

    public ScrollRect mainScroll;

    [SerializeField]
    private GameObject scrollParent;

    void Update()
    {
        // Re-evaluated every frame, so the main scroll is enabled again as soon as no inner scroll
        // is dragging.
        bool isDragging = scroll1.IsDragging || scroll2.IsDragging || scroll3.IsDragging;

        mainScroll.enabled = !isDragging;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Buttons two and three reuse the base handlers; the base reward content, not the button
        // pressed, decides which offer is granted.
        buyButton2.buyButton.OnClickEvent += OnClickBuyButton;
        buyButton3.buyButton.OnClickEvent += OnClickBuyButton;
        buyButton3.OnPurchaseSuccesfull += OnPurchaseSuccesfull;
        buyButton2.OnPurchaseSuccesfull += OnPurchaseSuccesfull;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        buyButton2.buyButton.OnClickEvent -= OnClickBuyButton;
        buyButton3.buyButton.OnClickEvent -= OnClickBuyButton;
        buyButton3.OnPurchaseSuccesfull -= OnPurchaseSuccesfull;
        buyButton2.OnPurchaseSuccesfull -= OnPurchaseSuccesfull;
    }

    public override void Open(GameOffer _offer, string _titleKey, bool _openFromStore = false)
    {
        base.Open(_offer, _titleKey, _openFromStore);
        itemsScrollManager.Initialize(_offer.content.offer1);

        buyButton2.shopItem = ShopManager.Instance.GetItemFromId(currentOffer.properties.inApp2Id);
        buyButton2.Init();
        buyButton3.shopItem = ShopManager.Instance.GetItemFromId(currentOffer.properties.inApp3Id);
        buyButton3.Init();
        // Resets the horizontal scroll position to x 0 while keeping y and z.
        scrollParent.transform.localPosition = new Vector3(0, scrollParent.transform.localPosition.y, scrollParent.transform.localPosition.z);
        // Index 1 maps to offer2, so after Open the reward content and analytics id are those of
        // the second offer ("<id>_2"), replacing the base default of offer1.
        SetInAppState(1);
        offer1.Initialize(_offer.content.offer1);
        offer2.Initialize(_offer.content.offer2);
        offer3.Initialize(_offer.content.offer3);
    }


    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        itemsScrollManager.Close();
        offer1.Close();
        offer2.Close();
        offer3.Close();
    }

    /// <summary>
    /// Called with the scroll's current index; for example, index 2 selects offer3 and sets the
    /// analytics id to "&lt;id&gt;_3".
    /// </summary>
    public void OnScrollChangeIndex(int _index)
    {
        SetInAppState(_index);
    }

    public void RestartContent()
    {
        gameObject.SetActive(false);
        itemsScrollManager.Close();
        offer1.Close();
        offer2.Close();
        offer3.Close();
    }

    /// <summary>
    /// Indices 0 to 2 map to offer1 to offer3 with suffixes 1 to 3; any other index leaves the
    /// previous selection in place.
    /// </summary>
    public void SetInAppState(int index)
    {
        switch (index)
        {
            case 0:
                SetContentToCreateReward(currentOffer.content.offer1, 1);
                break;
            case 1:
                SetContentToCreateReward(currentOffer.content.offer2, 2);
                break;
            case 2:
                SetContentToCreateReward(currentOffer.content.offer3, 3);
                break;
        }
    }
}
