/*
 * Shows an offer built around one highlighted statue. After the base setup, the best statue is
 * placed centrally. Depending on the offer's window layout, either a scrolling view of the whole
 * content or a single highlighted booster with hard coins is shown, followed by a localized
 * savings line. Closing runs the base close and then shuts every sub-view.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOfferWindowStatueLayout : GameOfferWindowLayoutBase
{
    private const string SAVE_PERCENTAJE_KEY = "STARTER_PACK_SAVE_PERCENTAJE";

    [SerializeField] private GameOfferHighlightedStatueWindowItems highlighteditems;
    [SerializeField] private GameOfferWindowHighlightedStatueCentralStatue highlightedStatue;
    [SerializeField] private GameOfferWindowContentWithScroll content;
    [SerializeField] private GameOfferHighlightedStatueWindowBooster highlightedBooster;
    [SerializeField] private Text savingPercentageText;

    /// <summary>
    /// Declared without override, so it runs only when called on this type; a call through a
    /// GameOfferWindowLayoutBase reference runs the base Open alone.
    /// </summary>
    public void Open(GameOffer _offer, string _titleKey, bool _openFromStore)
    {
        base.Open(_offer, _titleKey, _openFromStore);

        highlighteditems.Initialize(offerContent);
        // Picking the statue also adds it to itemsShown, which the scroll content receives below.
        highlightedStatue.Initialize(offerContent.guaranteeStatues[GetBetterStatueIndexAndAddedToProcessList()]);
        if (currentOffer.content.windowLayout == GameOfferContent.GameOffersWindowLayout.HIGHLITEDSTATUECONTENT)
        {
            content.gameObject.SetActive(true);
            highlightedBooster.gameObject.SetActive(false);
            ChestReward.ChestRewardInfo bottomObjects = new ChestReward.ChestRewardInfo();
            bottomObjects.guaranteeForgeStone = offerContent.guaranteeForgeStone;
            bottomObjects.guaranteeResources = offerContent.guaranteeResources;
            bottomObjects.fixedItems = offerContent.fixedItems;
            bottomObjects.guaranteeStatues = offerContent.guaranteeStatues;
            bottomObjects.hardCoinsContent = offerContent.hardCoinsContent;
            bottomObjects.guaranteeConsumables = offerContent.guaranteeConsumables;
            bottomObjects.guaranteeBoosters = offerContent.guaranteeBoosters;
            bottomObjects.guaranteeCustomizationWildCard = offerContent.guaranteeCustomizationWildCard;
            content.Initialize(bottomObjects, itemsShown);
        }
        else
        {
            highlightedBooster.gameObject.SetActive(true);
            content.gameObject.SetActive(false);
            // Only hard coins and the single best booster are displayed in this layout; that
            // booster is also added to itemsShown.
            ChestReward.ChestRewardInfo bottomObjects = new ChestReward.ChestRewardInfo();
            bottomObjects.hardCoinsContent = offerContent.hardCoinsContent;
            bottomObjects.guaranteeBoosters.Add(GetBetterBoosterAndRemoveFromList(offerContent.guaranteeBoosters));
            highlightedBooster.Initialize(bottomObjects);
        }


        // The [VALUE] placeholder is replaced with the offer's savings percentage.
        savingPercentageText.text = RebornLocalization.GetAndReplace(SAVE_PERCENTAJE_KEY, "[VALUE]",
            currentOffer.content.percentageOfSavings.ToString());
        savingPercentageText.ArabicFix();
    }

    /// <summary>
    /// RestartContent runs after the base Close, so OnCloseWindow listeners fire before the
    /// sub-views are closed.
    /// </summary>
    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);

        RestartContent();
    }

    public void RestartContent()
    {
        gameObject.SetActive(false);
        highlighteditems.Close();
        content.Close();
        highlightedBooster.Close();
    }
}
