/*
 * Shows a dialog that lists the resources the player lacks and offers to cover them with hard
 * currency through a GFFBuyHardButton. Each Open overload fills the message, stores the callback
 * and shows one icon-quantity pair per needed resource, cloned from a hidden template. When the
 * button reports a purchase, BuyCallbackWrapper credits every shortfall, closes the window and
 * then passes true to the stored callback. Otherwise Close reports false, unless a reopen is in
 * progress. While tasks are tracked, finishing one of them closes the dialog and rebuilds it from
 * the same data.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Reborn.TaskManaging;

public class GFFBuyHardWindow : GFFWindow
{
	public event Action <bool> OnYesNoEvent;

    private static GFFBuyHardWindow m_instance;
    /// <summary>
    /// Prefers the window owned by CityHud when its root object is active, then the one owned by
    /// MapHud, and only then the window last registered in Awake.
    /// </summary>
    public static GFFBuyHardWindow Instance
    {
        get
        {
            if (CityHud.Instance != null && CityHud.Instance.transform.root.gameObject.activeSelf)
            {
                return CityHud.Instance.buyHardWindow;
            }
            if (MapHud.Instance != null && MapHud.Instance.transform.root.gameObject.activeSelf)
            {
                return MapHud.Instance.buyHardWindow;
            }
            return m_instance;
        }

        private set
        {
            m_instance = value;
        }
    }

	// Use this for initialization
	protected override void Awake ()
	{
        
	    base.Awake();
	    // Only sets the fallback; the getter can still return a HUD-owned window instead of this
	    // one.
	    Instance = this;
	}

    public Text messageTxt;
    public GFFBuyHardButton hardButton;
    public GFFResourceIconPair referenceIconQuantityPair;
    private Action <bool> buyCallback;
    private List<Task<TaskTypes>> activeTasks;
    /// <summary>
    /// Becomes true only through BuyCallbackWrapper(true). Close uses it to decide whether to
    /// report false, and passes it to OnYesNoEvent.
    /// </summary>
    private bool paid;
    private string messageKey;
    private List<GFFResourceIconPair> createdPairs = new List<GFFResourceIconPair>();
    private List<ResourcesCollection<ResourceTypes>> neededResources = new List<ResourcesCollection<ResourceTypes>>();
    /// <summary>
    /// Set during a task-driven reopen so the inner Close does not send false to a callback that is
    /// about to be reused.
    /// </summary>
    private bool skipCallingCallback;
    public void Open(string _messageKey, Action<bool> _buyCallback, List<Task<TaskTypes>> _activeTasks, params ResourcesCollection<ResourceTypes>[] _neededResources)
    {
        base.Open();
        // Close removes this handler, so every Open has a matching unsubscribe.
        this.hardButton.buyHardButton.OnClickEvent += this.HardButton_buyHardButton_OnClickEvent;
        skipCallingCallback = false;
        messageKey = _messageKey;
        activeTasks = _activeTasks;
        buyCallback = _buyCallback;

        this.messageTxt.text = RebornLocalization.Get(_messageKey);
        messageTxt.ArabicFix();


        //Validate Convertion
        for (int i = 0; i < _neededResources.Length; i++)
        {
            ResourcesOptions<ResourceTypes> _res = GFFResourcesManager.Instance.GetResourceOption(_neededResources[i].type);
            // A negative quantity is a shortfall. If any shortfall cannot be converted, the dialog
            // closes at once with paid false and shows an error. Close then sends false to the
            // callback.
            if (!_res.isConvertible && _neededResources[i].quantity < 0)
            {
                paid = false;
                this.Close(false);
                ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("ERROR_NOT_ENOUGH_RESOURCES_AND_CANT_CHAGE_FOR_HARD_COINS", RebornLocalization.Get(string.Format("_{0}", _res.type.ToString()).ToUpper())), true);
                return;
            }
        }
        ResourcesCollection<ResourceTypes>.CleanPositives(_neededResources);

        foreach (ResourcesCollection<ResourceTypes> resource in _neededResources)
        {
            this.neededResources.Add(resource);
            CreateResourcePair(resource);
        }
        // The template stays hidden; only its clones are shown.
        referenceIconQuantityPair.gameObject.SetActive(false);

        this.hardButton.Initialize(0f, string.Empty, "Needed Resources Window", BuyCallbackWrapper, _activeTasks, _neededResources);


        // These handlers let HandleOnTaskComplete rebuild the dialog. Close removes them.
        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskComplete;
            TaskManager<TaskTypes>.Instance.OnManualTask += HandleOnTaskComplete;
        }
        paid = false;
        // With nothing to pay, the purchase completes at once. BuyCallbackWrapper credits the
        // resources, closes the window and sends true.
        if (hardButton.TotalHardCost == 0)
        {
            BuyCallbackWrapper(true);
        }
            
                
    }

    /// <summary>
    /// Closes with animation. Whether the callback then receives false depends on paid at that
    /// moment.
    /// </summary>
    private void HardButton_buyHardButton_OnClickEvent(GameObject _source)
    {
        this.Close(true);
    }

    void HandleOnTaskComplete(Task<TaskTypes> _task)
    {        
        // Only tasks passed to the current Open trigger a rebuild. Both completed and manual tasks
        // are routed here.
        if (activeTasks != null && activeTasks.Contains(_task))
        {
            // The array is copied before Close, because Close replaces neededResources with an
            // empty list.
            ResourcesCollection<ResourceTypes>[] _resources = neededResources.ToArray();
            skipCallingCallback = true;
            this.Close(false);
            // The reopen resets skipCallingCallback to false.
            Open(messageKey, buyCallback, activeTasks, _resources);
        }
    }
    
    /// <summary>
    /// Single-resource variant. It tracks no tasks, adds no click handler and has no zero-cost
    /// shortcut. It rejects a non-convertible resource whatever the sign of its quantity.
    /// </summary>
    public void Open(string _messageKey, Action<bool> _buyCallback, ResourcesCollection<ResourceTypes> _neededResources)
	{
		base.Open ();
		
		this.messageTxt.text = RebornLocalization.Get(_messageKey);
        messageTxt.ArabicFix();
		buyCallback = _buyCallback;

        ResourcesOptions<ResourceTypes> _res = GFFResourcesManager.Instance.GetResourceOption(_neededResources.type);
        if (!_res.isConvertible) {
            paid = false;
            this.Close(false);
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("ERROR_NOT_ENOUGH_RESOURCES_AND_CANT_CHAGE_FOR_HARD_COINS", RebornLocalization.Get(string.Format("_{0}", _res.type.ToString()).ToUpper())), true);
            return;
        }
        ResourcesCollection<ResourceTypes>.CleanPositives(_neededResources);
        
        neededResources.Add(_neededResources);
        CreateResourcePair(_neededResources);
        referenceIconQuantityPair.gameObject.SetActive(false);

        this.hardButton.Initialize(string.Empty, "Needed Resources Window", this.BuyCallbackWrapper, _neededResources);
        
        paid = false;
	}

	/// <summary>
	/// Variant with a precomputed hard-coin cost. neededResources stays empty, so paying credits
	/// nothing here.
	/// </summary>
	public void Open(string messageKey, Action<bool> callback, int hardCoinCost, Sprite[] sprites, int[] amounts)
	{        
        base.Open ();
        
        this.messageTxt.text = RebornLocalization.Get (messageKey);
        messageTxt.ArabicFix();
		buyCallback = callback;

		// Pairs follow sprites by index, and an amount is used only if it exists and is positive.
		// For example, three sprites with amounts {5, 0} give a single icon for the first sprite.
		for(int i = 0; i < sprites.Length; i++)
		{
			if(amounts.Length > i && amounts[i] > 0)
			{
                CreateResourcePair(amounts[i], sprites[i]);
			}
		}
		referenceIconQuantityPair.gameObject.SetActive(false);

		this.hardButton.Initialize(string.Empty, "Needed Resources Window", this.BuyCallbackWrapper, hardCoinCost);
		
		paid = false;
	}
	
	/// <summary>
	/// Teardown order: remove the click handler, destroy the clones, reset the lists, remove the
	/// task handlers, then report the result.
	/// </summary>
	public override void Close(bool _withAnimation = true)
	{
        base.Close(_withAnimation);
        this.hardButton.buyHardButton.OnClickEvent -= this.HardButton_buyHardButton_OnClickEvent;
        
        foreach (GFFResourceIconPair _icon in createdPairs)
        {
            Destroy(_icon.gameObject);
        }
        
        createdPairs = new List<GFFResourceIconPair>();

        neededResources = new List<ResourcesCollection<ResourceTypes>>();

        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskComplete;
            TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnTaskComplete;
        }

        // After a successful buy nothing is sent here, because BuyCallbackWrapper calls the
        // callback with true itself after closing.
        if (!paid && !skipCallingCallback && buyCallback != null)
		{
            buyCallback(false);
		}
		if (OnYesNoEvent != null)
		{
			OnYesNoEvent(paid);
		}
		// Subscribers are cleared after each close, so every subscription fires once.
		OnYesNoEvent = null;
	}

    private void CreateResourcePair(ResourcesCollection<ResourceTypes> _resource)
    {
        // Zero quantities get no icon. The clone is parented to the template's parent with
        // worldPositionStays false, so it takes the layout's local placement.
        if (_resource.quantity != 0)
        {
            GFFResourceIconPair _resourcePair = Instantiate(referenceIconQuantityPair);
            _resourcePair.transform.SetParent(referenceIconQuantityPair.transform.parent, false);
            _resourcePair.SetResource(_resource, GFFResourcesManager.Instance.GetResourceIcon(_resource.type).sprite);
            createdPairs.Add(_resourcePair);
        }
    }

    private void CreateResourcePair(int amount, Sprite sprite)
    {
        if (amount > 0)
        {
            GFFResourceIconPair _resourcePair = Instantiate(referenceIconQuantityPair);
            _resourcePair.transform.SetParent(referenceIconQuantityPair.transform.parent, false);
            _resourcePair.Set(amount, sprite);
            createdPairs.Add(_resourcePair);
        }
    }

    /// <summary>
    /// Bridge for the hard button's result. It credits, closes, then forwards a success.
    /// </summary>
    void BuyCallbackWrapper(bool _bool)
    {
        paid = _bool;

        //Apply Convertion
        if (paid && neededResources != null)
        {
            foreach (ResourcesCollection<ResourceTypes> _neededResource in neededResources)
            {
                // Shortfalls are negative, so Math.Abs turns them into amounts to add. For
                // example, a GOLD quantity of -30 gives TryAdd(GOLD, 30).
                GFFResourcesManager.Instance.TryAdd(_neededResource.type, Math.Abs(_neededResource.quantity));
            }
        }

        // Close runs while paid is already set, so no false is sent on success. The true callback
        // comes after the window is closed and the credits are applied.
        this.Close(true);
        if (paid)
        {
            this.buyCallback(_bool);
        }
    }

}
