/*
 * A purchase button that lists several resource costs in icon slots, with an optional duration,
 * plus a separate free button. Initialize stores the costs, the duration and the callback and lays
 * out the slots; InitializeAsFree switches to the free button. While enabled, it listens for
 * resource changes and lays out again in its current mode. A click spends nothing: it tells the
 * callback whether the player can afford the costs, or passes true when there are none.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Reborn.TaskManaging;
public class GFFMultiResourceButton : MonoBehaviour
{
    public GFFResourceIconPair[] resourceIconPairs;
    public Text time;
    public Text buttonTitle;
    public RebornButton buyButton;
    public RebornButton buyFreeButton;
    public Material disabledMaterial;

    public Color normalColor;
    public Color hardColor;

    public GFFResourcesCollection[] Costs { get; private set; }
    public List<Task<TaskTypes>> ActiveTasks { get; private set; }

    private System.Action<bool> buyCallback;
    private GFFResourcesCollection[] originalCost;
    private string targetName;
    private float seconds;

    /// <summary>
    /// The current mode, kept so that refreshes after resource changes stay in free or paid mode.
    /// </summary>
    private bool isFree;
    /// <summary>
    /// When set, costs with a quantity of 0 still take a slot.
    /// </summary>
    public bool showWithZeroQuantity;

    private string titleKey = string.Empty;

    #region MonoBehaviours

    private void OnEnable()
    {
        // Subscribed on each enable and removed on disable; the manager check in OnDisable covers
        // the case where the manager instance no longer exists.
        GFFResourcesManager.Instance.OnResourcesModified += HandleOnResourcesModified;
        buyButton.OnClickEvent += TryToBuy;

        if (buyFreeButton != null)
        {
            buyFreeButton.OnClickEvent += TryToBuy;
        }
    }

    private void OnDisable()
    {
        if (GFFResourcesManager.Instance != null)
        {
            GFFResourcesManager.Instance.OnResourcesModified -= HandleOnResourcesModified;
        }

        buyButton.OnClickEvent -= TryToBuy;

        if (buyFreeButton != null)
        {
            buyFreeButton.OnClickEvent -= TryToBuy;
        }
    }

    #endregion

    #region Initialization

    public void Initialize(GFFResourcesCollection[] _costs, float _seconds, System.Action<bool> _buyCallback, string _titleKey, List<Task<TaskTypes>> _tasks = null)
    {
        titleKey = _titleKey;

        buttonTitle.text = RebornLocalization.Get(titleKey);
        buttonTitle.ArabicFix();

        Costs = _costs;
        seconds = _seconds;
        time.text = Task<ResourceTypes>.GetFormatedDate(_seconds);
        ActiveTasks = _tasks;
        buyCallback = _buyCallback;

        RefreshStateBasedOnResources(false);
    }

    public void Refresh()
    {
        RefreshStateBasedOnResources(false);
    }

    public void InitializeAsFree(System.Action<bool> _buyCallback, string _titleKey)
    {
        buttonTitle.text = RebornLocalization.Get(_titleKey);
        buttonTitle.ArabicFix();

        Costs = null;
        seconds = 0;
        ActiveTasks = null;
        buyCallback = _buyCallback;

        // Free mode shows only the free button and hides the timer. Costs from the last paid
        // setup are cleared.
        RefreshStateBasedOnResources(true);
    }

    #endregion

    #region Callbacks

    public void TryToBuy(GameObject _source)
    {
        if (Costs != null)
        {
            // Affordability is judged on the difference between owned amounts and the costs, and
            // every entry must pass AllPositives.
            ResourcesCollection<ResourceTypes>[] dif = GFFResourcesManager.Instance.GetResourcesDiff(Costs);

            bool canAfford = ResourcesCollection<ResourceTypes>.AllPositives(dif);

            GFFWindow wind = GFFWindow.GetCurrentOpenedWindow();

            if (wind != null)
            {
                // Tracking is skipped when no window is open, but the callback still runs.
                EventTracker.Instance.UIInteraction("Multiresource Button Click", titleKey, wind.name);
            }

            buyCallback(canAfford);
        }
        else
        {
            // Having no costs, as after InitializeAsFree, always counts as affordable.
            buyCallback(true);
        }
    }

    private void HandleOnResourcesModified(ResourceTypes _resource, int _oldQuantity, int _newQuantity, Transform _source)
    {
        RefreshStateBasedOnResources(isFree);
    }

    #endregion

    private void RefreshStateBasedOnResources(bool _free)
    {
        isFree = _free;

        if (isFree)
        {
            buyButton.gameObject.SetActive(false);

            if (buyFreeButton != null)
            {
                buyFreeButton.gameObject.SetActive(true);
            }

            ToggleTime(false);
        }
        else
        {
            buyButton.gameObject.SetActive(true);
            if (buyFreeButton != null)
            {
                buyFreeButton.gameObject.SetActive(false);
            }

            // Costs fill slots from index 0 in order, skipping those not shown. For example, gold
            // 100, wood 0 and stone 50 with showWithZeroQuantity off fill slots 0 and 1 and hide
            // the rest. There must be at least as many slots as shown costs.
            int activeCounter = 0;
            if (Costs != null)
            {
                for (int i = 0; i < Costs.Length; i++)
                {
                    if (Costs[i].quantity > 0 || showWithZeroQuantity)
                    {
                        GFFResourcesCollection resourceCost = Costs[i];
                        GFFResourceIconPair iconPair = resourceIconPairs[activeCounter];

                        iconPair.SetWithQuantityCheck(resourceCost, GFFResourcesManager.Instance.GetResourceIcon(Costs[i].type).sprite);

                        activeCounter++;
                    }
                }
            }

            for (int i = activeCounter; i < resourceIconPairs.Length; i++)
            {
                resourceIconPairs[i].gameObject.SetActive(false);
            }

            // The slots' shared parent image is hidden when no cost is shown; slot 0 must exist.
            if (activeCounter == 0)
            {
                resourceIconPairs[0].transform.parent.GetComponent<Image>().enabled = false;
            }
            else
            {
                resourceIconPairs[0].transform.parent.GetComponent<Image>().enabled = true;
            }

            // A duration of zero or less hides the timer.
            if (seconds <= 0)
            {
                ToggleTime(false);
            }
            else
            {
                ToggleTime(true);
            }

            if (Costs != null)
            {
                // A price made only of hard coins tints the button with hardColor; with null costs
                // the tint stays unchanged.
                if (Costs.Length == 1 && Costs[0].type == ResourceTypes.HARD_COIN)
                {
                    buyButton.Button.targetGraphic.color = hardColor;
                }
                else
                {
                    buyButton.Button.targetGraphic.color = normalColor;
                }
            }
        }
    }

    public void Toggle(bool _toggle)
    {
        buyButton.interactable = _toggle;
        SetMaterial(_toggle);
    }

    private void SetMaterial(bool _toggle)
    {
        // GetComponentsInChildren includes images on this object itself but only active ones, so
        // inactive slots keep their material.
        foreach (Image i in GetComponentsInChildren<Image>())
        {
            if (!_toggle)
            {
                i.material = disabledMaterial;
            }
            else
            {
                i.material = null;
            }
        }
    }

    private void ToggleTime(bool _toggle)
    {
        if (time != null)
        {
            // The timer text's parent object is toggled, not the text alone.
            time.transform.parent.gameObject.SetActive(_toggle);
        }
    }
}
