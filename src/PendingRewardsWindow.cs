/*
 * Shows a reward chest, lets the player tap to open it, then lists the rewards in a separate
 * rewards window. Open closes other windows, hides the HUD floating layers and moves some objects
 * to the front canvas. It then asks the loader helper to build and render the chest. The load
 * callback stores the chest, subscribes to its opened event and enables the tap area. Opening the
 * chest hands the registry to the rewards window, and closing that window closes this one, which
 * restores the HUD and destroys the chest.
 */
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;

public class PendingRewardsWindow : GFFWindow
{
	public RectTransform chestAnchor;
	public RectTransform rewardsWindowAnchor;

	public ChestController chestprefab;
	public ChestRewardsWindow chestRewardsWindowPrefab;
		
	public GameObject touchToOpenMsg;

	/// <summary>
	/// Tapping this area opens the chest. It stays inactive until the chest has loaded and after
	/// the chest has been opened.
	/// </summary>
	public RebornButton areaToClickAndOpenChest;  //Aka background button

	public RewardsWindowLoadAndRenderChestHelper chestLoaderHelper;

    /// <summary>
    /// These objects are moved to the HUD's front canvas in Open and returned to their original
    /// canvas in Close.
    /// </summary>
    [SerializeField] private List<Transform> m_objectsForFrontCanvas;


    /// <summary>
    /// Assigned only inside the loader callback, so it stays null until the chest has finished
    /// loading.
    /// </summary>
    ChestController chestControllerInstance;
	protected RewardsRegistry rewardsRegistry;
	ChestRewardsWindow chestRewardsWindowInstance;

	protected override void Awake()
	{
		base.Awake();

		closeIfBackgroundIsClicked = false;
		// The rewards window is created once per window instance and kept hidden until the chest
		// is opened.
		chestRewardsWindowInstance = GameObject.Instantiate<ChestRewardsWindow>(chestRewardsWindowPrefab);
		chestRewardsWindowInstance.transform.SetParent(rewardsWindowAnchor, false);
		chestRewardsWindowInstance.gameObject.SetActive(false);
	}


	protected override void OnEnable()
	{
		base.OnEnable();
		// Each subscription made here is removed in OnDisable.
		areaToClickAndOpenChest.OnClickEvent += HandleBackgroundClicked;
		
		chestRewardsWindowInstance.OnClose += HandleOnClose;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Unity's overloaded null check skips references whose objects are already destroyed, for
		// example during scene teardown.
		if (areaToClickAndOpenChest != null)
		{
			areaToClickAndOpenChest.OnClickEvent -= HandleBackgroundClicked;
		}
		if (chestControllerInstance != null)
		{
			// This covers a chest that was loaded but never opened; HandleOnChestOpened already
			// unsubscribes once it is opened.
			chestControllerInstance.OnChestOpened -= HandleOnChestOpened;
		}
		if (chestRewardsWindowInstance != null)
		{
			chestRewardsWindowInstance.OnClose -= HandleOnClose;
		}
	}

	/// <summary>
	/// Opens the USW with all the info related to the passed rewards
	/// </summary>
	/// <param name="_rewardsRegistry"></param>
	public virtual void Open(RewardsRegistry _rewardsRegistry)
	{
		GFFWindow.CloseAll();

	    if (CityHud.Instance != null)
	    {
	        CityHud.Instance.TogglePiggyBankButton(false);
	    }

        CityHud.Instance.buildingSelectedButtons.Close();
        CityHud.Instance.obstacleSelectedButtons.Close();

        // Both floating HUD layers are hidden while the window is up; Close sets their alpha back
        // to 1.
        CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_BACK).alpha = 0.0f;
        CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_FRONT).alpha = 0.0f;


        base.Open();

		rewardsRegistry = _rewardsRegistry;

		//Make bg and the chest inactive before loading
		areaToClickAndOpenChest.gameObject.SetActive(false);

        CityHud.Instance.SetObjectsToCanvasFront(m_objectsForFrontCanvas.ToArray());

        // The callback runs once the helper has instantiated and rendered the chest. Only then do
        // the prompt and the tap area become active, so a tap can't reach a chest that doesn't
        // exist yet.
        chestLoaderHelper.Initialize(
			(ChestController _newChest) =>
			{
				chestControllerInstance = _newChest;
				chestControllerInstance.OnChestOpened += HandleOnChestOpened;

				touchToOpenMsg.gameObject.SetActive(true);
				areaToClickAndOpenChest.gameObject.SetActive(true);
			}, 
			rewardsRegistry.chestPath
		);

		//Analytics
		if (!_rewardsRegistry.isViewed && _rewardsRegistry.sendAnalitycs)
		{
			// The flag is set before tracking, so opening the same registry again sends no second
			// event.
			_rewardsRegistry.isViewed = true;
			EventTracker.Instance.InAppReceived(_rewardsRegistry.analitycsId);
		}
	}


	public override void Close(bool _withAnimation = true)
	{
		base.Close(_withAnimation);

		if (CityHud.Instance != null)
		{
			CityHud.Instance.TogglePiggyBankButton(true);
		}
		CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_BACK).alpha = 1f;
		CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_FRONT).alpha = 1f;

		// Closing before the load callback runs leaves chestControllerInstance null here.
		if (chestControllerInstance != null)
		{
			// The chest was instantiated by the loader helper, so this window destroys it. The
			// helper's Close then shuts down the renderer.
			Destroy(chestControllerInstance.gameObject);
		}
		chestRewardsWindowInstance.Close();
		chestLoaderHelper.Close();

		// This undoes SetObjectsToCanvasFront from Open.
		CityHud.Instance.ReturnAllObjectsToOriginalCanvas();
	}


	void HandleBackgroundClicked(GameObject _sender)
	{
		// Further taps on an already opened chest do nothing.
		if (!chestControllerInstance.IsAlreadyOpen)
		{
			chestControllerInstance.Open();
		}
	}

	/// <summary>
	/// Runs once per chest. It hides the prompt, shows every reward from the stored registry, hides
	/// the chest and disables the tap area, and it unsubscribes so the chain can't run twice.
	/// </summary>
	void HandleOnChestOpened(ChestController _chest)
	{
		touchToOpenMsg.gameObject.SetActive(false);

		chestRewardsWindowInstance.OpenAndShowAll(rewardsRegistry, GetType().ToString());

		chestControllerInstance.gameObject.SetActive(false);
		chestControllerInstance.OnChestOpened -= HandleOnChestOpened;

		areaToClickAndOpenChest.gameObject.SetActive(false);
	}
	
	void HandleOnClose()
	{
		// When the player dismisses the rewards list, the whole pending rewards window closes.
		Close();
	}

	/// <summary>
	/// Loads the chest prefab named by the registry's chestPath. If the path is empty or nothing
	/// loads, it falls back to chestprefab, so the result is never left unset.
	/// </summary>
	ChestController LoadAndInstantiateChest()
	{
		ChestController instance = null;

		string chestPath = rewardsRegistry.chestPath;
		if (!string.IsNullOrEmpty(chestPath))
		{
			ChestController chestRessource = Resources.Load<ChestController>(chestPath);
			if (chestRessource != null)
			{
				instance = GameObject.Instantiate<ChestController>(chestRessource);
			}
		}

		if (instance == null)
		{
			instance = GameObject.Instantiate<ChestController>(chestprefab);
		}

		return instance;
	}
}
