/*
 * Hosts six offer layouts and opens the one matching the offer's windowLayout, falling back to the
 * statue layout for any other value. Open subscribes to the close event of every layout and Close
 * removes those subscriptions, so the two calls must be paired. Each path also sets whether the
 * parent shop window may be closed by tapping the background, and every close path sets that back
 * to true before raising OnCloseWindow.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOfferWindow : MonoBehaviour
{
    #region FIELDS ----------------------------------------
    public GameOfferWindowStatueLayout statueLayout;
    public GameOfferWindowItemsScrollLayout specialOffer;
    public GameOfferWindowThreeOffersLayout threeOffersLayout;
    public GameOfferWindowThreeOffersScrollLayout threeOffersScrollLayout;
    public GameOfferWindowUnlockClassOfferLayout unlockClassLayout;
    public GameOfferWindowCustomizationOfferLayout customizationLayout;
    private GladiatorShopWindows shopWindow;
    public delegate void OnClose();
    public event OnClose OnCloseWindow;
    #endregion
    
    #region METHODS ----------------------------------------
    /// <summary>
    /// _shopWindow is optional; with null, the background-close flag is simply not touched.
    /// </summary>
    public void Open(GameOffer _offer, string _titleKey, bool _openFromStore = false, GladiatorShopWindows _shopWindow = null)
    {
        shopWindow = _shopWindow;
        // Handlers are added on every call, so a second Open without Close in between subscribes
        // twice and OnCloseWindow is raised twice when a layout closes.
        statueLayout.OnCloseWindow += OnCloseOtherWindow;
        specialOffer.OnCloseWindow += OnCloseOtherWindow;
        threeOffersLayout.OnCloseWindow += OnCloseOtherWindow;
        threeOffersScrollLayout.OnCloseWindow += OnCloseOtherWindow;
        unlockClassLayout.OnCloseWindow += OnCloseOtherWindow;
        customizationLayout.OnCloseWindow += OnCloseOtherWindow;
        if (_offer.content.windowLayout == GameOfferContent.GameOffersWindowLayout.ITEMSSCROOL ||
            _offer.content.windowLayout == GameOfferContent.GameOffersWindowLayout.ITEMSSCROLLWITHBOOSTER)
        {
            if (shopWindow != null) {
                shopWindow.canCloseWithBg = true;
            }
            specialOffer.Open(_offer, _titleKey, _openFromStore);
        }
        else if (_offer.content.windowLayout == GameOfferContent.GameOffersWindowLayout.THREEOFFERS)
        {
            if (shopWindow != null) {
                shopWindow.canCloseWithBg = true;
            }
            threeOffersLayout.Open(_offer, _titleKey, _openFromStore);
        }
        else if (_offer.content.windowLayout == GameOfferContent.GameOffersWindowLayout.THREEOFFERSCROLL)
        {
            // Only the scrolling three-offers layout turns background closing off.
            if (shopWindow != null)
            {
                shopWindow.canCloseWithBg = false;
            }
            threeOffersScrollLayout.Open(_offer, _titleKey, _openFromStore);
        }
        else if (_offer.content.windowLayout == GameOfferContent.GameOffersWindowLayout.UNLOCKCLASS)
        {
            if (shopWindow != null)
            {
                shopWindow.canCloseWithBg = true;
            }
            unlockClassLayout.Open(_offer, _titleKey, _openFromStore);
        }
        else if (_offer.content.windowLayout == GameOfferContent.GameOffersWindowLayout.CUSTOMIZABLE)
        {
            if (shopWindow != null)
            {
                shopWindow.canCloseWithBg = true;
            }
            customizationLayout.Open(_offer, _titleKey, _openFromStore);
        }
        else
        {
            if (shopWindow != null) {
                shopWindow.canCloseWithBg = true;
            }
            statueLayout.Open(_offer, _titleKey, _openFromStore);
        }
    }
    
    /// <summary>
    /// Called when any layout closes itself; restores background closing and passes the event on to
    /// this window's listeners.
    /// </summary>
    private void OnCloseOtherWindow()
    {
        if (shopWindow != null) {
            shopWindow.canCloseWithBg = true;
        }
        if(OnCloseWindow != null) OnCloseWindow();
    }
    
    /// <summary>
    /// Closes every layout, not just the one that was opened.
    /// </summary>
    public void Close()
    {
        // Handlers are removed first, so events the layouts raise while closing below do not reach
        // OnCloseOtherWindow; OnCloseWindow is raised once at the end instead.
        statueLayout.OnCloseWindow -= OnCloseOtherWindow;
        specialOffer.OnCloseWindow -= OnCloseOtherWindow;
        threeOffersLayout.OnCloseWindow -= OnCloseOtherWindow;
        threeOffersScrollLayout.OnCloseWindow -= OnCloseOtherWindow;
        unlockClassLayout.OnCloseWindow -= OnCloseOtherWindow;
        customizationLayout.OnCloseWindow -= OnCloseOtherWindow;
        if (shopWindow != null) {
            shopWindow.canCloseWithBg = true;
        }
        specialOffer.Close(true);
        threeOffersLayout.Close(true);
        threeOffersScrollLayout.Close(true);
        unlockClassLayout.Close(true);
        statueLayout.Close(true);
        customizationLayout.Close(true);
        if(OnCloseWindow != null) OnCloseWindow();
    }
    #endregion
}
