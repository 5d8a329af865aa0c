/*
 * Shows a consumables shop page with three tabs, each switching the same three offer slots between
 * one family of offers fetched from GladiatorOffersShopWindows.Instance. Open resets the
 * remembered tab to NONE, activates the object and selects HEALTH. Activation runs OnEnable, which
 * hooks the three tab buttons, and Close deactivates the object so OnDisable unhooks them. Every
 * tab change goes through RefreshOffers, which ignores repeats and hides all descriptions and
 * glows. It then lets one state method show its own description and glow and initialize the slots.
 */
using UnityEngine;

public class ConsumablesContent : MonoBehaviour
{

    /// <summary>
    /// NONE matches no tab and is used only as a reset value, so the next RefreshOffers call always
    /// repaints.
    /// </summary>
    public enum State
    {
        NONE, HEALTH, EXP, TRAINING
    }

    [SerializeField] private RebornButton m_healthTap;
    [SerializeField] private RebornButton m_expTap;
    [SerializeField] private RebornButton m_trainTap;

    [SerializeField] private GameObject m_healingDesc;
    [SerializeField] private GameObject m_expDesc;
    [SerializeField] private GameObject m_trainDesc;

    [SerializeField] private GameObject m_healingGlow;
    [SerializeField] private GameObject m_expGlow;
    [SerializeField] private GameObject m_trainGlow;

    [SerializeField] private ConsumablesContentOffer m_offer1;
    [SerializeField] private ConsumablesContentOffer m_offer2;
    [SerializeField] private ConsumablesContentOffer m_offer3;

    /// <summary>
    /// Last tab painted; RefreshOffers compares against it to skip redundant work.
    /// </summary>
    State m_currentState;


    public void Open()
    {
        // Resetting to NONE first makes the HEALTH refresh below go through even if HEALTH was the
        // tab shown when the page was last closed.
        m_currentState = State.NONE;
        this.gameObject.SetActive(true);
        RefreshOffers(State.HEALTH);
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }


    void OnEnable()
    {
        // Hooking here ties the handlers to activation, so a hidden page does not react to taps,
        // and calling Open on an already active page does not subscribe twice.
        m_healthTap.OnClickEvent += OnClickHealthTap;
        m_expTap.OnClickEvent += OnClickExpTap;
        m_trainTap.OnClickEvent += OnClickTrainTap;
    }

    void OnDisable()
    {
        m_healthTap.OnClickEvent -= OnClickHealthTap;
        m_expTap.OnClickEvent -= OnClickExpTap;
        m_trainTap.OnClickEvent -= OnClickTrainTap;
    }



    void RefreshOffers(State state)
    {
        // Clicking the tab that is already shown does nothing, so the offers are not
        // reinitialized.
        if (m_currentState == state) return;

        //restart the grafic style
        m_currentState = state;
        // Everything is hidden before the chosen state turns its own pieces back on, so only that
        // tab's description and glow stay visible.
        RestartStyle();

        //activate the desc/content/offers selected
        switch (m_currentState)
        {
            case State.HEALTH:
                HealthState();
                break;

            case State.EXP:
                ExpState();
                break;
            case State.TRAINING:
                TrainState();
                break;
        }
    }



    void HealthState()
    {
        m_healingDesc.SetActive(true);
        m_healingGlow.SetActive(true);


        m_offer1.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.CONSUMABLE_HEALTH_PACK_1));
        m_offer2.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.CONSUMABLE_HEALTH_PACK_2));
        m_offer3.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.CONSUMABLE_HEALTH_PACK_3));

    }

    private void ExpState()
    {
        m_expDesc.SetActive(true);
        m_expGlow.SetActive(true);

        m_offer1.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.CONSUMABLE_EXP_PACK_1));
        m_offer2.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.CONSUMABLE_EXP_PACK_2));
        m_offer3.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.CONSUMABLE_EXP_PACK_3));
    }

    private void TrainState()
    {
        m_trainDesc.SetActive(true);
        m_trainGlow.SetActive(true);

        m_offer1.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.CONSUMABLE_TRAIN_PACK_1));
        m_offer2.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.CONSUMABLE_TRAIN_PACK_2));
        m_offer3.Initialize(GladiatorOffersShopWindows.Instance.GetOfferFromType(NewOffers.CONSUMABLE_TRAIN_PACK_3));
    }

    void RestartStyle()
    {
        m_healingDesc.SetActive(false);
        m_expDesc.SetActive(false);
        m_trainDesc.SetActive(false);

        m_healingGlow.SetActive(false);
        m_expGlow.SetActive(false);
        m_trainGlow.SetActive(false);
    }



    void OnClickHealthTap(GameObject source)
    {
        RefreshOffers(State.HEALTH);
    }

    void OnClickExpTap(GameObject source)
    {
        RefreshOffers(State.EXP);
    }

    void OnClickTrainTap(GameObject source)
    {
        RefreshOffers(State.TRAINING);
    }
}
