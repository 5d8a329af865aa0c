/*
 * Offer layout with a scrolling item list: Open passes the offer content to the layout content and
 * the infinite scroll, and Close deactivates the object and resets both.
 */
using UnityEngine;

public class GameOfferWindowItemsScrollLayout : GameOfferWindowLayoutBase
{
    #region FIELDS ----------------------------------------
    [SerializeField] private GameOfferItemsScroll infinityScroll;
    [SerializeField] private GameOfferItemsScrollLayoutContent layoutContent;
    #endregion

    #region METHODS ----------------------------------------
    public override void Open(GameOffer _offer, string _titleKey, bool _openFromStore)
    {
        // base.Open runs first; both children are then handed the inherited offerContent.
        base.Open(_offer, _titleKey, _openFromStore);
        layoutContent.Initialize(offerContent);
        infinityScroll.Initialize(offerContent);
    }
    
    /// <summary>
    /// The base close always runs animated, whatever _withAnimation is.
    /// </summary>
    public override void Close(bool _withAnimation = true)
    {
        base.Close(true);
        RestartContent();
    }
    
    public void RestartContent()
    {
        this.gameObject.SetActive(false);
        layoutContent.RestartContent();
        infinityScroll.Close();
    }
    #endregion
}
