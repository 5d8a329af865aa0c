/*
 * Popup that lists consumable items so that an offer's booster configurator can pick some. Open
 * sets the title and clones the template once for each entry in the manager's consumable list;
 * each clone then hides itself if it doesn't fit the mode. Clicks on the clones call
 * OnClickOnItem, which edits the list that was passed to Open. Update shows the confirm button
 * only while that list is non-empty. Confirming hands the list to the caller and closes the
 * window, and closing destroys the clones and clears the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoosterSelectorWindow : MonoBehaviour
{
	public Text title;

	public BoosterSelectorEntry template;

	public RebornButton close;

	public RebornButton addConsumablesButton;

	private OfferEntryBoosterConfigurator caller;

	public List<GameObject> createdConsumables = new List<GameObject>();

	private List<ConsumableItemData> addedConsumables = new List<ConsumableItemData>();

	public void Update()
	{
		if (addedConsumables.Count == 0)
		{
			addConsumablesButton.gameObject.SetActive(false);
		}
		else
		{
			addConsumablesButton.gameObject.SetActive(true);
		}
	}

	public void Open(bool _isBooster, OfferEntryBoosterConfigurator _contentCaller, List<ConsumableItemData> _addedConsumables, bool _allConsumables = false)
	{
		if (_allConsumables)
		{
			title.text = "Boosters & Consumables";
		}
		else if (_isBooster)
		{
			title.text = "Boosters";
		}
		else
		{
			title.text = "Consumables";
		}
		base.gameObject.SetActive(true);
		if (ThumbnailManager.Instance.hudCamera == null)
		{
			ThumbnailManager.Instance.Initialize();
		}
		close.OnClickEvent += OnCloseHandler;
		// Removing the handler before adding it keeps the confirm button at one handler across
		// repeated Opens.
		addConsumablesButton.OnClickEvent -= OnAddConsumablesButtonClicked;
		addConsumablesButton.OnClickEvent += OnAddConsumablesButtonClicked;
		caller = _contentCaller;
		// The window keeps the caller's own list object, not a copy. Entry clicks edit that list,
		// and closing clears it for the caller as well.
		addedConsumables = _addedConsumables;
		// The template is enabled only while cloning, so the clones start active; it is hidden
		// again afterwards.
		template.gameObject.SetActive(true);
		for (int i = 0; i < GFFConsumableItemManager.Instance.consumableList.Length; i++)
		{
			BoosterSelectorEntry boosterSelectorEntry = Object.Instantiate(template);
			boosterSelectorEntry.transform.SetParent(template.transform.parent, false);
			boosterSelectorEntry.Initialize(GFFConsumableItemManager.Instance.consumableList[i], _isBooster, this, _allConsumables);
			createdConsumables.Add(boosterSelectorEntry.gameObject);
		}
		template.gameObject.SetActive(false);
	}

	private void OnAddConsumablesButtonClicked(GameObject _source)
	{
		caller.CallbackFromBoosterConsumbleWindow(addedConsumables);
		OnCloseHandler(base.gameObject);
	}

	public void OnCloseHandler(GameObject _source)
	{
		base.gameObject.SetActive(false);
		for (int i = 0; i < createdConsumables.Count; i++)
		{
			// Each entry's thumbnail is released before the entry's object is destroyed
			// immediately.
			createdConsumables[i].GetComponent<BoosterSelectorEntry>().icon.Remove(false);
			Object.DestroyImmediate(createdConsumables[i].gameObject);
		}
		createdConsumables.Clear();
		addedConsumables.Clear();
	}

	public void OnDisabled()
	{
		for (int i = 0; i < createdConsumables.Count; i++)
		{
			Object.Destroy(createdConsumables[i]);
		}
		createdConsumables.Clear();
	}

	/// <summary>
	/// True adds the item; false removes one matching element from the shared list.
	/// </summary>
	public void OnClickOnItem(bool _added, ConsumableItemData _consumable)
	{
		if (_added)
		{
			addedConsumables.Add(_consumable);
		}
		else
		{
			addedConsumables.Remove(_consumable);
		}
	}
}
