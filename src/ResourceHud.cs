using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// HUD with the player's resource counters, shared by the city and world map HUDs. It creates the
/// HUD windows on ordered canvas layers, keeps the counters in step with the resources manager and
/// destroys the objects registered for the current scene when the scene is left.
/// </summary>
public abstract class ResourceHud : AbstractHud
{
	/// <summary>
	/// Values are indexes of this object's child transforms, so the order must match the hierarchy.
	/// </summary>
	public enum CanvasLayer
	{
		FLOATING_BACK = 0,
		FLOATING_FRONT,
		HUD,
		WINDOWS,
		RESOURCES,
		CHAT,
	}

	public GFFResourcesBar goldBar;
	/// <summary>
	/// Every resource counter of the HUD; goldBar is added when missing.
	/// </summary>
	public List<GFFResourcesBar> resourcesBars = new List<GFFResourcesBar>();
	public RebornButton addHardCoinsButton;
	public ResourcesParticlesFeedback particlesFeedback;

	private List<GameObject> destroyOnExit = new List<GameObject>();
	/// <summary>
	/// Visibility of each counter before EnableSpecificResources; null while no selection is
	/// active.
	/// </summary>
	private bool[] barsActiveBeforeSelection;

	protected override void Awake()
	{
		base.Awake();

		if (goldBar != null && !resourcesBars.Contains(goldBar))
		{
			resourcesBars.Add(goldBar);
		}

		GameFSM.SceneExit += DestroyRegisteredObjects;
	}

	/// <summary>
	/// Subscriptions are made here and dropped in OnDisable, since the HUDs call Start again when
	/// their root is shown again.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		GFFResourcesManager.Instance.OnResourcesModified -= HandleOnResourcesModified;
		GFFResourcesManager.Instance.OnResourcesModified += HandleOnResourcesModified;

		if (addHardCoinsButton != null)
		{
			addHardCoinsButton.OnClickEvent -= OpenBuyHardCoins;
			addHardCoinsButton.OnClickEvent += OpenBuyHardCoins;
		}

		RefreshResources();
	}

	protected virtual void OnDisable()
	{
		if (GFFResourcesManager.Instance != null)
		{
			GFFResourcesManager.Instance.OnResourcesModified -= HandleOnResourcesModified;
		}

		if (addHardCoinsButton != null)
		{
			addHardCoinsButton.OnClickEvent -= OpenBuyHardCoins;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		GameFSM.SceneExit -= DestroyRegisteredObjects;
	}

	public override void Init(UserInfo _user)
	{
		base.Init(_user);

		RefreshResources();
	}

	/// <summary>
	/// Instantiates a prefab under the canvas child of the given layer and returns the copy.
	/// </summary>
	public T CreateChild<T>(T _prefab, CanvasLayer _layer, bool _worldPositionStays = false) where T : Component
	{
		return CreateChild(_prefab, transform.GetChild((int)_layer), _worldPositionStays);
	}

	public T CreateChild<T>(T _prefab, Transform _parent, bool _worldPositionStays = false) where T : Component
	{
		return Instantiate(_prefab, _parent, _worldPositionStays);
	}

	/// <summary>
	/// Shows only the counters of the given resources until RestoreResources.
	/// </summary>
	public void EnableSpecificResources(params ResourceTypes[] _resources)
	{
		// A second selection keeps the visibility recorded before the first one.
		if (barsActiveBeforeSelection == null)
		{
			barsActiveBeforeSelection = new bool[resourcesBars.Count];
			for (int i = 0; i < resourcesBars.Count; i++)
			{
				barsActiveBeforeSelection[i] = resourcesBars[i].gameObject.activeSelf;
			}
		}

		foreach (GFFResourcesBar bar in resourcesBars)
		{
			bar.gameObject.SetActive(Array.IndexOf(_resources, bar.type) >= 0);
			if (bar.gameObject.activeSelf)
			{
				bar.ManualUpdate(GFFResourcesManager.Instance.GetResource(bar.type), true);
			}
		}
	}

	/// <summary>
	/// Shows again the counters that were visible before EnableSpecificResources.
	/// </summary>
	public void RestoreResources()
	{
		if (barsActiveBeforeSelection == null)
			return;

		for (int i = 0; i < resourcesBars.Count && i < barsActiveBeforeSelection.Length; i++)
		{
			resourcesBars[i].gameObject.SetActive(barsActiveBeforeSelection[i]);
		}

		barsActiveBeforeSelection = null;
	}

	/// <summary>
	/// Updates the counters of the resource; a gain coming from an object in the world also
	/// launches the particles from it to the counter.
	/// </summary>
	public void HandleOnResourcesModified(ResourceTypes _resource, int _oldQuantity, int _newQuantity, Transform _source = null)
	{
		foreach (GFFResourcesBar bar in resourcesBars)
		{
			if (bar.type != _resource)
				continue;

			if (particlesFeedback != null && _source != null && _newQuantity > _oldQuantity)
			{
				particlesFeedback.Launch(_resource, _source.position, bar.transform, _newQuantity - _oldQuantity);
			}

			bar.ManualUpdate(_newQuantity);
		}
	}

	/// <summary>
	/// The object is destroyed when the current scene is left.
	/// </summary>
	public void RegisterDestroyOnExit(GameObject _object)
	{
		destroyOnExit.Add(_object);
	}

	/// <summary>
	/// The object is no longer destroyed on exit (e.g. it is being destroyed already).
	/// </summary>
	public void DeregisterDestroyOnExit(GameObject _object)
	{
		destroyOnExit.Remove(_object);
	}

	private void DestroyRegisteredObjects()
	{
		foreach (GameObject registered in destroyOnExit)
		{
			if (registered != null)
			{
				Destroy(registered);
			}
		}

		destroyOnExit.Clear();
	}

	private void RefreshResources()
	{
		if (GFFResourcesManager.Instance == null)
			return;

		foreach (GFFResourcesBar bar in resourcesBars)
		{
			bar.ManualUpdate(GFFResourcesManager.Instance.GetResource(bar.type), true);
		}
	}

	private void OpenBuyHardCoins(GameObject _source)
	{
		if (!GameFSM.Instance.IsTutorialActive())
		{
			ShopManager.Instance.OpenShopWindows(ShopOpenModes.GEMS, name + " Add HardCoins Button");
		}
	}
}
