/*
 * Tabbed offers shop shown as a persistent singleton window. Init registers the instance, keeps it
 * across scene loads and hides every content panel. Open turns on the shop camera and background
 * button and switches to a WindowStates value. ChangeState closes the current panel, clears all
 * tabs, reports the tab view, then opens the new panel and highlights its tab. Close shuts the
 * camera, blurred background, subscription confirmation and current panel. Tab clicks feed back
 * into ChangeState, so currentState always names the single open panel, or NONE.
 */
using System.Collections.Generic;
using UnityEngine;

public class GladiatorOffersShopWindows : MonoBehaviour {

    [SerializeField]
    private List<BravoShopItemButton> m_shopItemButtons;

    [SerializeField]
    private RebornButton m_closeButton;

    [SerializeField]
    private RebornButton m_backgroundButton;

    [SerializeField]
    private RebornButton m_restoreButton;

    [SerializeField]
    private GameObject m_shopCamera;

    [SerializeField]
    private RenderTextureBackground m_background;

    [SerializeField]
    private GetNewFighterContent m_getNewFighterContent;

    [SerializeField]
    private BoostFighterContent m_boostFighterContent;

    [SerializeField]
    private HardCoinsContent m_hardCoinsContent;

    [SerializeField]
    private VipContent m_vipContent;

    [SerializeField]
    private CustomizeContent m_customizeContent;

    [SerializeField]
    private ConsumablesContent m_consumablesContent;

    [SerializeField]
    private ForgeContent m_forgeContent;

    [SerializeField]
    private YesNoWindow m_subscriptionConfirmationWindow;

    [SerializeField]
    private List<GladiatorOffersWindowTap> m_taps = new List<GladiatorOffersWindowTap>();

    [SerializeField]
    GladiatorNewOffersSO m_offersSo;


    //Subscription window
    private const string CONFIRM_SUBSCRIPTION_TITLE_KEY = "CONFIRM_SUBSCRIPTION_TITLE";
    private const string CONFIRM_SUBSCRIPTION_BODY_ITUNES_KEY = "CONFIRM_SUBSCRIPTION_BODY_ITUNES";
    private const string CONFIRM_SUBSCRIPTION_BODY_GOOGLE_KEY = "CONFIRM_SUBSCRIPTION_BODY_GOOGLE";
    private const string SUBSCRIBE_KEY = "_SUBSCRIBE";
    private const string CANCEL_KEY = "_CANCEL";


    //Tab Names
    private const string GET_GLAD_TAB_NAME = "GetGlads";
    private const string BOOST_GLAD_TAB_NAME = "Boost";
    private const string CUSTOMIZATION_TAB_NAME = "Customization";
    private const string FORGE_TAB_NAME = "Forge";
    private const string CONSUMABLE_TAB_NAME = "Consumable";
    private const string HARDCOINS_TAB_NAME = "Hardcoin";
    


    /// <summary>
    /// NONE means no content panel is open; it is also the value CloseState leaves behind.
    /// </summary>
    public enum WindowStates
    {
        NONE,
        GETGLADIATOR,
        BOOSTGLADIATOR,
        HARDCOINS,
        VIP,
        CUSTOMIZATION,
        CONSUMABLES,
        FORGE,
    }

    private WindowStates currentState = WindowStates.NONE;

    private static GladiatorOffersShopWindows instance;
    /// <summary>
    /// Lazily found in the scene when unset; OnDestroy clears it so a later lookup finds a fresh
    /// window.
    /// </summary>
    public static GladiatorOffersShopWindows Instance
    {
        get
        {
            if (instance == null)
            {

                instance = FindObjectOfType(typeof(GladiatorOffersShopWindows)) as GladiatorOffersShopWindows;

            }

            return instance;
        }
        private set
        {
            instance = value;
        }
    }

    /// <summary>
    /// An already registered instance is kept. Deactivating the object here also runs OnDisable,
    /// removing the button and tab handlers until Open enables it again.
    /// </summary>
    public void Init()
    {
        if (instance == null)
        {
            Instance = this;
        }
        DontDestroyOnLoad(this);
        this.gameObject.SetActive(false);
        m_getNewFighterContent.gameObject.SetActive(false);
        m_boostFighterContent.gameObject.SetActive(false);
        m_hardCoinsContent.gameObject.SetActive(false);
        m_vipContent.gameObject.SetActive(false);
        m_customizeContent.gameObject.SetActive(false);
        m_consumablesContent.gameObject.SetActive(false);
        m_forgeContent.gameObject.SetActive(false);

        AllTapsOff();
    }

    /// <summary>
    /// Opens on the get-gladiator panel unless another state is given.
    /// </summary>
    public void Open(WindowStates state = WindowStates.GETGLADIATOR)
    {
        m_shopCamera.gameObject.SetActive(true);
        m_backgroundButton.gameObject.SetActive(true);
        this.gameObject.SetActive(true);
        ChangeState(state);
    }

    /// <summary>
    /// Bound to the background button; it closes the same way as the close button.
    /// </summary>
    public void CloseAll(GameObject _target = null)
    {
        Close(_target);
    }

    /// <summary>
    /// CloseState resets currentState to NONE, so reopening into the same tab is not skipped by
    /// ChangeState's same-state check.
    /// </summary>
    public virtual void Close(GameObject _target = null)
    {
        m_shopCamera.gameObject.SetActive(false);
        CloseBlurbakcground();
        m_backgroundButton.gameObject.SetActive(false);
        m_subscriptionConfirmationWindow.Close(false);
        CloseState(this.currentState);
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Expects the item's store product to be loaded, as its localized price is read straight into
    /// the body text. The body always uses the Google key. The yes and no labels are set to
    /// subscribe and cancel keys, and the item is bought only when the player confirms.
    /// </summary>
    public void OpenSubscriptionConfirmationWindow(BravoShopItem _item)
    {
        string title = CONFIRM_SUBSCRIPTION_TITLE_KEY;
        string body = null;
        var itemId = _item.GetProductId(ShopManager.Instance.GetStorePlatform());
        UnityEngine.Purchasing.Product product = ShopManager.Instance.GetShopInfoProductById(itemId);
        body = RebornLocalization.Get(CONFIRM_SUBSCRIPTION_BODY_GOOGLE_KEY,new string[] { product.metadata.localizedPriceString });
        
        CustomLocalization confirmText = m_subscriptionConfirmationWindow.yesButton.GetComponentInChildren<CustomLocalization>();
        confirmText.SetKey(SUBSCRIBE_KEY);
        CustomLocalization cancelText = m_subscriptionConfirmationWindow.noButton.GetComponentInChildren<CustomLocalization>();
        cancelText.SetKey(CANCEL_KEY);

        m_subscriptionConfirmationWindow.Open((_subscribe) => {
            if (_subscribe)
            {
                _item.Buy();
            }
        }, title, body);
    }

    public void OpenSubscriptionWindowFromOutside(string _context, bool _openShopToo)
    {
        
    }

    public GladiatorOfferStructure GetOfferFromType(NewOffers offer) {
       return m_offersSo.GetOffer(offer);
    }

    /// <summary>
    /// Handlers are attached on enable and removed on disable. The tap list must stay the same
    /// between the two so every subscription is undone.
    /// </summary>
    private void OnEnable()
    {
        m_backgroundButton.OnClickEvent += CloseAll;
        m_closeButton.OnClickEvent += Close;
        for (int i = 0; i < m_taps.Count; i++)
        {
            m_taps[i].OnTapClicked += OnTapClicked;
        }
    }
    private void OnDisable()
    {
        m_backgroundButton.OnClickEvent -= CloseAll;
        m_closeButton.OnClickEvent -= Close;
        for (int i = 0; i < m_taps.Count; i++)
        {
            m_taps[i].OnTapClicked -= OnTapClicked;
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Drops the render-texture background and switches the main camera back on when a
    /// CameraBehaviour exists.
    /// </summary>
    private void CloseBlurbakcground()
    {
        m_background.DisableRenderTexture();
        var cameraBehaviour = CameraBehaviour.Instance;
        if (cameraBehaviour != null)
        {
            cameraBehaviour.ToggleCamera(true);
        }
    }

    private void AllTapsOff()
    {
        for (int i = 0; i < m_taps.Count; i++)
        {
            m_taps[i].ToggleTap(false);
        }
    }
    /// <summary>
    /// Highlights only the first tap whose state matches and leaves the rest as they are, so
    /// callers clear all taps first.
    /// </summary>
    private void ToggleSelectedTap(WindowStates state)
    {
        for (int i = 0; i < m_taps.Count; i++)
        {
            if (m_taps[i].GetStateToInvoke() == state)
            {
                m_taps[i].ToggleTap(true);
                break;
            }
        }
    }

    

    /// <summary>
    /// Asking for the current state does nothing. Example: from HARDCOINS to FORGE, the hard-coins
    /// panel closes and the state becomes NONE. All taps go off, "Forge" is reported as viewed, and
    /// then FORGE is set, its tap lit and its panel opened. VIP reports no tab view. NONE or an
    /// unknown value leaves every panel closed.
    /// </summary>
    public void ChangeState(WindowStates state)
    {
        if (currentState == state)
        {
            return;
        }
        CloseState(currentState);
        AllTapsOff();
        switch (state)
        {
            case WindowStates.GETGLADIATOR:
                ChangeTab(GET_GLAD_TAB_NAME);
                GetGladiatorState();
                break;
            case WindowStates.BOOSTGLADIATOR:
                ChangeTab(BOOST_GLAD_TAB_NAME);
                BoostGladiatorState();
                break;
            case WindowStates.HARDCOINS:
                ChangeTab(HARDCOINS_TAB_NAME);
                HardCoinsState();
                break;
            case WindowStates.VIP:
                VipState();
                break;
            case WindowStates.CUSTOMIZATION:
                ChangeTab(CUSTOMIZATION_TAB_NAME);
                CustomizationState();
                break;
            case WindowStates.CONSUMABLES:
                ChangeTab(CONSUMABLE_TAB_NAME);
                ConsumablesState();
                break;
            case WindowStates.FORGE:
                ChangeTab(FORGE_TAB_NAME);
                ForgeState();
                break;

            default:
                break;
        }
    }

    private void GetGladiatorState()
    {
        currentState = WindowStates.GETGLADIATOR;
        ToggleSelectedTap(WindowStates.GETGLADIATOR);
        m_getNewFighterContent.Open();
    }

    private void BoostGladiatorState()
    {
        currentState = WindowStates.BOOSTGLADIATOR;
        ToggleSelectedTap(WindowStates.BOOSTGLADIATOR);
        m_boostFighterContent.Open();
    }

    private void HardCoinsState()
    {
        currentState = WindowStates.HARDCOINS;
        ToggleSelectedTap(WindowStates.HARDCOINS);
        m_hardCoinsContent.Open();
    }

    private void VipState()
    {
        currentState = WindowStates.VIP;
        m_vipContent.Open();
        ToggleSelectedTap(WindowStates.VIP);
    }

    private void CustomizationState()
    {
        currentState = WindowStates.CUSTOMIZATION;
        ToggleSelectedTap(WindowStates.CUSTOMIZATION);
        m_customizeContent.Open();
    }

    private void ConsumablesState()
    {
        currentState = WindowStates.CONSUMABLES;
        ToggleSelectedTap(WindowStates.CONSUMABLES);
        m_consumablesContent.Open();
    }

    private void ForgeState()
    {
        currentState = WindowStates.FORGE;
        ToggleSelectedTap(WindowStates.FORGE);
        m_forgeContent.Open();
    }

    /// <summary>
    /// Always ends with currentState at NONE, even for NONE itself.
    /// </summary>
    private void CloseState(WindowStates state)
    {
        switch (state)
        {
            case WindowStates.GETGLADIATOR:
                m_getNewFighterContent.Close();
                break;
            case WindowStates.BOOSTGLADIATOR:
                m_boostFighterContent.Close();
                break;
            case WindowStates.HARDCOINS:
                m_hardCoinsContent.Close();
                break;
            case WindowStates.VIP:
                m_vipContent.Close();
                break;
            case WindowStates.CUSTOMIZATION:
                m_customizeContent.Close();
                break;
            case WindowStates.CONSUMABLES:
                m_consumablesContent.Close();
                break;
            case WindowStates.FORGE:
                m_forgeContent.Close();
                break;
            default:
                break;
                    
        }
        currentState = WindowStates.NONE;
    }

    /// <summary>
    /// Only reports the tab name to the event tracker; it changes nothing on screen.
    /// </summary>
    private void ChangeTab(string name)
    {
        EventTracker.Instance.TabViewed(name);
    }

    private void OnTapClicked(WindowStates state)
    {
        ChangeState(state);
    }

}
