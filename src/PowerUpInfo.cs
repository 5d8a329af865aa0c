/*
 * Drives one power-up card. Initialize fills the visuals and tooltip from a definition and stores
 * the manager, round index and purchase callback. ConfigureBuyButtons then shows one of three
 * states: a free button, a paid button showing the price, or a greyed card with an error. Both
 * buttons lead to BuyCallback, which passes the definition to the owner, greys the card and logs
 * the use. Refresh re-runs the button choice after any purchase.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpInfo : MonoBehaviour
{
    public Text titleWithValueLabel;

    public Text errorMsg;
    public Image background;
    public Image icon;
    public Image statIcon;

    public RebornButton freeButton;
    public GFFBuyHardButton buyHardButton;

    public Material blackAndWhiteMaterial;

    private CombatPowerUpManager powerUpManager;
    private int roundIndex;
    private CombatPowerUpManager.PowerUpDefinition powerUpDefinition;
    private Action<CombatPowerUpManager.PowerUpDefinition> buyCallback;

    /// <summary>
    /// Only ever set to true, so once set, ConfigureBuyButtons returns early and the card stays
    /// greyed.
    /// </summary>
    private bool isBought;
    private bool isFree;
    /// <summary>
    /// Kept from the last paid configuration, so the tracker logs the same quantity the button
    /// showed.
    /// </summary>
    private GFFResourcesCollection price;

    public void Initialize(int _roundIndex, CombatPowerUpManager _manager, CombatPowerUpManager.PowerUpDefinition _powerUpDefinition, Action<CombatPowerUpManager.PowerUpDefinition> _buyCallback)
    {
        background.color = _powerUpDefinition.backgroundColor;

        powerUpManager = _manager;
        roundIndex = _roundIndex;
        powerUpDefinition = _powerUpDefinition;
        buyCallback = _buyCallback;

        string statValueStr = _powerUpDefinition.GetFormattedValue();

        titleWithValueLabel.text = string.Format("{0}", statValueStr);

        icon.sprite = _powerUpDefinition.sprite;
        statIcon.sprite = _powerUpDefinition.statIcon;

        GeneralTitleAndDescriptionTooltipButton tooltip = background.GetComponent<GeneralTitleAndDescriptionTooltipButton>();
        tooltip.titleKey = _powerUpDefinition.titleKey;
        // Receives the localized description text, not a key.
        tooltip.descriptionKey = _powerUpDefinition.GetLocalizedDescription();

        ConfigureBuyButtons();
    }

    public void Refresh()
    {
        ConfigureBuyButtons();
    }

    private void SetAsBought()
    {
        isBought = true;
        icon.material = blackAndWhiteMaterial;
        background.material = blackAndWhiteMaterial;
        freeButton.gameObject.SetActive(false);
        buyHardButton.gameObject.SetActive(false);
    }

    private void ConfigureBuyButtons()
    {
        if(isBought)
        {
            return;
        }

        string errorKey = null;
        // errorKey is read only when this check fails.
        bool result = powerUpManager.CanApplyPowerUp(powerUpDefinition, out errorKey);
        if(result)
        {
            errorMsg.gameObject.SetActive(false);
            // Free or paid status is worked out again on each call, so a Refresh after another
            // purchase can switch this card between the two buttons.
            isFree = powerUpManager.IsPowerUpFree(roundIndex, powerUpDefinition.powerUpType);

            if (isFree)
            {
                // Removing the handler first keeps a single subscription when Refresh runs
                // ConfigureBuyButtons again.
                freeButton.OnClickEvent -= FreeButton_OnClickEvent;
                freeButton.OnClickEvent += FreeButton_OnClickEvent;
                freeButton.gameObject.SetActive(true);
                buyHardButton.gameObject.SetActive(false);
            }

            else
            {
                freeButton.gameObject.SetActive(false);

                buyHardButton.gameObject.SetActive(true);

                price = powerUpManager.GetPowerUpPrice(roundIndex, powerUpDefinition.powerUpType);
                // The paid button gets empty texts and only the price quantity, and it reports its
                // result through BuyCallback.
                buyHardButton.Initialize(string.Empty, string.Empty, BuyCallback, price.quantity);
            }
        }

        else
        {
            // A power-up that can't be applied is greyed out like a bought one, and isBought locks
            // that state, so later Refreshes won't enable it again.
            SetAsBought();
            errorMsg.gameObject.SetActive(true);
            errorMsg.text = RebornLocalization.Get(errorKey);
            errorMsg.ArabicFix();
        }
    }

    private void FreeButton_OnClickEvent(GameObject _source)
    {
        // A free click counts as a confirmed purchase.
        BuyCallback(true);        
    }

    private void BuyCallback(bool _buy)
    {
        // A false result leaves the card unchanged.
        if (_buy)
        {
            // The owner's callback runs first; in SelectPowerUpWindow it applies the power-up and
            // refreshes every card, so this card refreshes before SetAsBought marks it.
            buyCallback(powerUpDefinition);
            SetAsBought();

            if (isFree)
            {
                EventTracker.Instance.PowerUpUsed(CombatManager.Instance.MatchSnapshot, powerUpDefinition, 0, CombatManager.Instance.RoundIndex);
            }

            else
            {
                // Paid uses are logged with their price and as a hard-coin removal, while free
                // uses are logged with a cost of 0.
                EventTracker.Instance.PowerUpUsed(CombatManager.Instance.MatchSnapshot, powerUpDefinition, price.quantity, CombatManager.Instance.RoundIndex);
                EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, price.quantity, EventTracker.ResourcesEventsTypes.Combat, powerUpDefinition.titleKey);
            }
        }
    }
}
