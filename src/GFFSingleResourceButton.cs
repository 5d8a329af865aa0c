/*
 * Button for a single resource amount that either spends it (buying mode) or grants it (adding
 * mode) and reports the result through a callback. Initialize must run before any click, because
 * the click handlers use the stored cost and callback. The button colour is refreshed whenever the
 * resource manager reports a change, showing whether the cost can be paid in buying mode.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Reborn.TaskManaging;

public class GFFSingleResourceButton : MonoBehaviour
{

    public Text costLabel;
    public Image resourceIcon;
    public Image btnImg;
    public Color canBuyColor;
    public Color cantBuyColor;

    private RebornButton uiButton;

    private GFFResourcesCollection cost;
    /// <summary>
    /// Called with whether the action went through and how much hard currency was spent.
    /// </summary>
    private Action<bool, int> callback;
    private bool isBuying;
    private string context;

    void Awake()
    {
        uiButton = GetComponent<RebornButton>();
    }

    void OnEnable()
    {
        GFFResourcesManager.Instance.OnResourcesModified += HandleOnResourcesModified;
        uiButton.OnClickEvent += OnClickTryBuy;
    }

    private void OnClickTryBuy(GameObject _source)
    {
        if (isBuying)
        {
            TryToBuy();
        }
        else
        {
            TryToAdd();
        }
    }

    void OnDisable()
    {
        if (GFFResourcesManager.Instance != null)
        {
            GFFResourcesManager.Instance.OnResourcesModified -= HandleOnResourcesModified;
        }

        uiButton.OnClickEvent -= OnClickTryBuy;
    }

    public void Initialize(GFFResourcesCollection _cost, string _context, Action<bool, int> _callback, bool _isBuying)
    {
        // For example, a quantity of 50 shows "50" when buying and "+50" when adding.
        costLabel.text = _isBuying ? _cost.quantity.ToString() : string.Format("+{0}", _cost.quantity);
        resourceIcon.sprite = GFFResourcesManager.Instance.GetResourceIcon(_cost.type).sprite;
        resourceIcon.preserveAspect = true;
        cost = _cost;
        callback = _callback;
        isBuying = _isBuying;

        RefreshStateBasedOnResources();

        context = _context;
    }

    /// <summary>
    /// Grants the amount through the resource manager, then reports success with no hard currency
    /// spent.
    /// </summary>
    private void TryToAdd()
    {
        GFFResourcesManager.Instance.TryAdd(cost.type, cost.quantity, uiButton.transform, false);

        callback(true, 0);
    }

    private void TryToBuy()
    {
        // A diff where every value is positive lets the purchase go through with no hard currency.
        // Otherwise, a hard-coin cost opens the gems shop (with no callback), and any other type
        // opens the buy-hard window for the missing resources.
        var missingResources = GFFResourcesManager.Instance.GetResourcesDiff(cost);
        var currentBuildingTask = TaskManager<TaskTypes>.Instance.GetActiveTasks(TaskTypes.UPGRADE);
        if (ResourcesCollection<ResourceTypes>.AllPositives(missingResources))
        {
            CallbackWrapper(true, 0);
        }
        else if (cost.type == ResourceTypes.HARD_COIN)
        {
            ShopManager.Instance.OpenShopWindows(ShopOpenModes.GEMS, context);
        }
        else
        {
            GFFBuyHardWindow.Instance.Open("BUY_RESOURCES_SIMPLE_MESSAGE", (_paid) => {
                // Reports the window's result and the hard currency total shown on its button.
                CallbackWrapper(_paid, GFFBuyHardWindow.Instance.hardButton.TotalHardCost);
            }, currentBuildingTask, missingResources);
        }
    }

    private void CallbackWrapper(bool _paid, int _hardCoins)
    {
        callback(_paid, _hardCoins);
    }

    void HandleOnResourcesModified(ResourceTypes _resource, int _oldQuantity, int _newQuantity, Transform _source)
    {
        RefreshStateBasedOnResources();
    }

    private void RefreshStateBasedOnResources()
    {
        // Adding mode always uses canBuyColor; only buying mode checks the player's stock.
        btnImg.color = isBuying && !GFFResourcesManager.Instance.HasEnoughResource(cost.type, cost.quantity)
            ? cantBuyColor : canBuyColor;
    }
}
