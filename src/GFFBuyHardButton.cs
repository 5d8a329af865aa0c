/*
 * A button that prices something in hard coins and, when clicked, either opens a confirmation
 * window or deducts the coins directly, then reports the result to a callback. Every Initialize
 * overload ends in the six-argument one, which adds up three parts: resource costs converted to
 * hard coins, the time to skip converted by the normal or the chest formula, and a cost for
 * running active tasks. The int overload then replaces the total with a fixed price. RefreshTime
 * keeps the time part current while a timer runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Reborn.TaskManaging;
using System.Collections.Generic;

public class GFFBuyHardButton : MonoBehaviour
{
    public RebornButton buyHardButton;
    public Text hardCostLabel;
    public string buyHardTitleKey;
    public string buyHardMessageKey;
    public bool launchConfirmationWindow;

    public Material disabledMaterial;

    /// <summary>
    /// The sum shown on the label and charged on purchase; the three parts below are kept so that
    /// the time part can be replaced on its own.
    /// </summary>
    public int TotalHardCost { get; private set; }
    public int QuickCompleteCost { get; private set; }
    public int NeededResourcesCost { get; private set; }
    public int FinishOtherTasksCost { get; private set; }

    private System.Action<bool> buyCallback;
    private string targetKey;
    private ResourcesCollection<ResourceTypes>[] costs;
    private static ResourcesCollection<ResourceTypes>[] originalCost;

    private Building building;
    private string context;
    /// <summary>
    /// Determines whether to use the new time to hardcoins equation for chests or not.
    /// </summary>
    public bool timeToHardcoinsEquationForChests;

    #region Initialization

    private void TryLaunchBuyClick(GameObject _source)
    {
        LaunchBuyWindow();
    }

    #endregion

    #region Monobehaviours

    private void OnEnable()
    {
        buyHardButton.OnClickEvent += TryLaunchBuyClick;
    }

    private void OnDisable()
    {
        buyHardButton.OnClickEvent -= TryLaunchBuyClick;
    }

    #endregion

    #region Setup Request
    public void Initialize(float _time, string _targetKey, string _context, System.Action<bool> _actionWhenBuy)
    {
        // Passes a null cost array and no tasks, so only the time part is priced.
        Initialize(_time, _targetKey, _context, _actionWhenBuy, null, null);
    }

    public void Initialize(string _targetKey, string _context, System.Action<bool> _actionWhenBuy, params ResourcesCollection<ResourceTypes>[] _costs)
    {
        Initialize(0, _targetKey, _context, _actionWhenBuy, null, _costs);
    }

    public void Initialize(string _targetKey, string _context, System.Action<bool> _actionWhenBuy, int _hardCoinsCost)
    {
        // The computed total is discarded; a price of 0 shows the localized free text instead of a
        // number.
        Initialize(0, _targetKey, _context, _actionWhenBuy, null, new ResourcesCollection<ResourceTypes>[0]);
        TotalHardCost = _hardCoinsCost;
        hardCostLabel.text = (_hardCoinsCost != 0) ? TotalHardCost.ToString() : RebornLocalization.Get("_FREE").ArabicFix();
    }

    public void Initialize(float _time, string _targetKey, string _context, System.Action<bool> _actionWhenBuy, List<Reborn.TaskManaging.Task<TaskTypes>> _activeTasks, params ResourcesCollection<ResourceTypes>[] _costs)
    {
        // All parts are reset so that nothing from an earlier call leaks into the new total.
        TotalHardCost = 0;
        QuickCompleteCost = 0;
        NeededResourcesCost = 0;
        FinishOtherTasksCost = 0;

        buyCallback = _actionWhenBuy;
        targetKey = _targetKey;
        costs = _costs;
        context = _context;
        
        if(originalCost == null)
        {
            originalCost = costs;
        }

        if (costs != null)
        {
            // A single hard-coin cost is stored as its price. For example, a price of 50 gives 50.
            if (_costs.Length == 1 && _costs[0].type == ResourceTypes.HARD_COIN)
            {
                NeededResourcesCost = _costs[0].quantity;
            }
            else
            {
                foreach (ResourcesCollection<ResourceTypes> resourceCost in _costs)
                {
                    if (resourceCost.type == ResourceTypes.HARD_COIN)
                    {
                        continue;
                    }
                }

                // Mixed or non-hard-coin costs are converted together by the resources manager.
                NeededResourcesCost = GFFResourcesManager.Instance.ConvertToHardCoin(_costs);
            }
        }
        // The time part is priced even when _time is 0; the chest formula is used only when the
        // inspector flag is set.
        if (!timeToHardcoinsEquationForChests)
            QuickCompleteCost = GFFResourcesManager.Instance.ConvertToHardCoin(_time);
        else
            QuickCompleteCost = GFFResourcesManager.Instance.ConvertToHardCoinForChests(_time);

        // FinishOtherTasksCost is assigned, not added, for each running task, so it holds the
        // value for the last running task in the list.
        if (_activeTasks != null && _activeTasks.Count > 0)
        {
            foreach (Task<TaskTypes> task in _activeTasks)
            {
                if (task.status == Status.RUNNING)
                {
                    FinishOtherTasksCost = GFFResourcesManager.Instance.ConvertToHardCoin(task.GetRemainingSeconds());
                }
            }
        }

        TotalHardCost = NeededResourcesCost + QuickCompleteCost + FinishOtherTasksCost;
        hardCostLabel.text = TotalHardCost.ToString();
    }
    #endregion


    private void LaunchBuyWindow()
    {
        GFFResourcesCollection hardCoins = new GFFResourcesCollection(ResourceTypes.HARD_COIN, TotalHardCost);
        if (launchConfirmationWindow)
        {
            string title = RebornLocalization.Get(buyHardTitleKey);
            string msg = RebornLocalization.Get(buyHardMessageKey, RebornLocalization.Get(targetKey), hardCoins.quantity.ToString());
            GFFBuySellWindow.Instance.Open(RebornLocalization.Get(title), RebornLocalization.Get(msg), context, hardCoins, ConfirmationWindowCallback);
        }
        else
        {
            // Without confirmation the coins are subtracted at once: a non-negative remainder
            // calls back with true, and a shortfall opens the gems shop without calling the
            // callback.
            int resourceDif = GFFResourcesManager.Instance.TrySubstract(hardCoins, buyHardButton.transform).quantity;

            if (resourceDif >= 0)
            {
                buyCallback(true);
            }
            else
            {
                ShopManager.Instance.OpenShopWindows(ShopOpenModes.GEMS, context);
            }
        }
    }

    private void ConfirmationWindowCallback(bool _paid, int _hardCoins)
    {
        // Only the paid flag is passed on; the coin count from the window is ignored.
        buyCallback(_paid);
    }

    public void Toggle(bool _toggle)
    {
        buyHardButton.interactable = _toggle;
    }

    public void RefreshTime(float _newTime)
    {
        int newCost = GFFResourcesManager.Instance.ConvertToHardCoin(_newTime);
        // The total moves by the change in the time part: a quick cost of 30 dropping to 20 gives
        // a difference of 10, so a total of 50 becomes 40. In FTUE segment B the price stays
        // fixed.
        int difHardCost = QuickCompleteCost - newCost;
        if (difHardCost != 0 && SegmentsBoard.Instance.CityFTUE != SegmentTypes.B)
        {
            QuickCompleteCost = newCost;
            TotalHardCost -= difHardCost;
            hardCostLabel.text = TotalHardCost.ToString();
        }
    }
}
