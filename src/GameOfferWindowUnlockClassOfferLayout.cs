/*
 * Shows an offer that unlocks a gladiator class. The first guaranteed statue is loaded as a
 * GroupUnlockStatueSO, whose unlock group picks the portrait, the class name and an analytics
 * suffix. The full offer content is listed below, with a savings line. Portrait sprites are loaded
 * from Resources on open and unloaded on close, followed by a sweep of unused assets. With no
 * guaranteed statues, the female sword-and-shield image is shown without loading a sprite or
 * setting the class name.
 */
using UnityEngine;
using UnityEngine.UI;
using static FighterTypeUnlockSO;

public class GameOfferWindowUnlockClassOfferLayout : GameOfferWindowLayoutBase
{
    private const string SAVE_PERCENTAJE_KEY = "STARTER_PACK_SAVE_PERCENTAJE";
    private const string CLASS_DESC_KEY = "UNLOCKCLASS_OFFER_DESC";

    private const string SS_FEMALE_PATH_FULLBODY = "HireGladiatorsFullBody/HireGladiator_Sword_And_Shield_Female_FullBody";
    private const string HULKA_PATH_FULLBODY = "HireGladiatorsFullBody/HireGladiator_Hulk_Female_FullBody";
    private const string DUMB_PATH_FULLBODY = "HireGladiatorsFullBody/HireGladiator_Dumb_Male_FullBody";

    [SerializeField] private GameObject ssFemaleImage;
    [SerializeField] private GameObject dumbImage;
    [SerializeField] private GameObject hulkaImage;
    [SerializeField] private Image hulka;
    [SerializeField] private Image ssFemale;
    [SerializeField] private Image dumb;
    [SerializeField] private RebornText className;
    [SerializeField] private RebornText classDesc;
    [SerializeField] private GameOfferHighlightedStatueWindowItems highlighteditems;
    [SerializeField] private GameOfferWindowContentWithScroll content;
    [SerializeField] private GameOfferHighlightedStatueWindowBooster highlightedBooster;
    [SerializeField] private Text savingPercentageText;

    public override void Open(GameOffer _offer, string _titleKey, bool _openFromStore)
    {
        base.Open(_offer, _titleKey, _openFromStore);

        GroupUnlockStatueSO theGroupUnlockStatuSO;

        if (offerContent.guaranteeStatues.Count > 0)
        {
            // Requires the first statue's path to name a GroupUnlockStatueSO resource; if the
            // asset is missing, the reference is null and the calls below fail.
            theGroupUnlockStatuSO = Resources.Load<GroupUnlockStatueSO>(offerContent.guaranteeStatues[0].itemOrPath);
            ConfigureClass(theGroupUnlockStatuSO.GetUnlockGroup());
            EventTracker.Instance.GladiatorClassShowInOffer(theGroupUnlockStatuSO.GetUnlockGroup().ToString());
            string nameAnalitycs = theGroupUnlockStatuSO.GetUnlockGroup().ToString().Replace("_", string.Empty);
            // Appends the group name to the analytics id, so "<id>_1" becomes "<id>_1_SS_FEMALE"
            // for that group; the buy click and the reward use this id.
            offerIdToAnalitycs = string.Format("{0}_{1}", offerIdToAnalitycs, theGroupUnlockStatuSO.GetUnlockGroup().ToString());
        }
        else
        {
            ssFemaleImage.SetActive(true);
            dumbImage.SetActive(false);
            hulkaImage.SetActive(false);
        }


        // The description's [VALUE] placeholder is always filled with 1.
        classDesc.text = RebornLocalization.GetAndReplace(CLASS_DESC_KEY, "[VALUE]", "1");
        highlighteditems.Initialize(offerContent);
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
        // No statue or booster is picked for highlighting in this layout, so itemsShown reaches
        // the content view with no additions from this method.
        content.Initialize(bottomObjects, itemsShown);

        savingPercentageText.text = RebornLocalization.GetAndReplace(SAVE_PERCENTAJE_KEY, "[VALUE]", currentOffer.content.percentageOfSavings.ToString());
        savingPercentageText.ArabicFix();
    }

    /// <summary>
    /// Runs the base close, unloads the portrait sprites, and then lets Unity release any assets
    /// left unreferenced.
    /// </summary>
    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);

        RestartContent();
        Resources.UnloadUnusedAssets();
    }

    public void RestartContent()
    {
        gameObject.SetActive(false);
        highlighteditems.Close();
        content.Close();
        highlightedBooster.Close();
        RestartClassImages();
    }

    /// <summary>
    /// Hides all three portraits first so only the matching one shows; a group outside these three
    /// leaves them all hidden. The class name is localized using the enum name as the key.
    /// </summary>
    public void ConfigureClass(FighterTypeUnlockSO.UnlockGroup unlock)
    {
        ssFemaleImage.SetActive(false);
        dumbImage.SetActive(false);
        hulkaImage.SetActive(false);

        className.text = RebornLocalization.Get(unlock.ToString());

        switch (unlock)
        {
            case FighterTypeUnlockSO.UnlockGroup.SS_FEMALE:
                ssFemaleImage.SetActive(true);
                ssFemale.sprite = Resources.Load<Sprite>(SS_FEMALE_PATH_FULLBODY);
                break;
            case FighterTypeUnlockSO.UnlockGroup.TH_FEMALE:
                hulkaImage.SetActive(true);
                hulka.sprite = Resources.Load<Sprite>(HULKA_PATH_FULLBODY);
                break;
            case FighterTypeUnlockSO.UnlockGroup.TH_DUMB:
                dumbImage.SetActive(true);
                dumb.sprite = Resources.Load<Sprite>(DUMB_PATH_FULLBODY);
                break;
        }
    }

    /// <summary>
    /// Unloads each portrait sprite that is assigned; the Image sprite fields themselves are left
    /// set.
    /// </summary>
    private void RestartClassImages()
    {
        if (hulka.sprite != null)
            Resources.UnloadAsset(hulka.sprite);

        if (ssFemale.sprite != null)
            Resources.UnloadAsset(ssFemale.sprite);

        if (dumb.sprite != null)
            Resources.UnloadAsset(dumb.sprite);
    }
}
