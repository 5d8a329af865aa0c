/*
 * Manages booster rows cloned from a hidden template. Rows come either from the selector window's
 * callback or from SetContent. Each row's change event is relayed through OnValueChange to this
 * component's own OnSomethingChange, which also resets the background colour. GetItems gathers
 * rows with a positive quantity. Initialize sets button visibility for the layout, and the
 * dontActiveButtons flag it sets stops Update from showing the buttons again. When isHighlighted
 * is set, only one row is allowed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RebornGFF;

public class OfferEntryBoosterConfigurator : MonoBehaviour
{
	public RebornButton addConsumables;
	public RebornButton clearAll;
	public GameObject error;
	public BoosterSelectorWindow window;
	public bool isBooster;
	public bool isHighlighted;
	public OfferEntryBooster template;
	public Image bg;
	public Color regularColor;
	public Color validColor;
	public Color invalidColor;

	/// <summary>
	/// Set true only for a non-booster configurator in the highlighted statue-booster layout. While
	/// it is true, Update may hide buttons but never shows them.
	/// </summary>
	private bool dontActiveButtons;
	/// <summary>
	/// Live row instances. Each has OnValueChange subscribed until it is removed or cleared.
	/// </summary>
	private List<OfferEntryBooster> createdConsumbales = new List<OfferEntryBooster>();
	/// <summary>
	/// The selection is passed to the window when it opens. SetContent does not fill it.
	/// </summary>
	private List<ConsumableItemData> addedConsumables = new List<ConsumableItemData>();

	// OnSomethingChange
	public delegate void SomethingChange();
	public event SomethingChange OnSomethingChange;

	/// <summary>
	/// Runs every frame. Clear-all is hidden when there are no rows, and add is hidden once a
	/// highlighted configurator holds its single row. Showing either button is skipped while
	/// dontActiveButtons is set.
	/// </summary>
	public void Update()
    {
		if (createdConsumbales.Count == 0)
        {
			clearAll.gameObject.SetActive(false);
		}
		else
        {
			if (dontActiveButtons == false)
			{
				clearAll.gameObject.SetActive(true);
			}
        }

		if (isHighlighted && createdConsumbales.Count == 1)
        {
			addConsumables.gameObject.SetActive(false);
        }
        else
        {
			if (dontActiveButtons == false)
			{
				addConsumables.gameObject.SetActive(true);
			}
        }
	}

	public void OnEnable()
	{
		addConsumables.OnClickEvent += OnAddButtonClick;
		clearAll.OnClickEvent += OnClearAllClicked;

		RestartColor();
	}

	public void OnDisable()
	{
		addConsumables.OnClickEvent -= OnAddButtonClick;
		clearAll.OnClickEvent -= OnClearAllClicked;
	}

	public void Initialize(GameOfferContent.GameOffersWindowLayout _layout)
    {
        switch (_layout)
        {
			case GameOfferContent.GameOffersWindowLayout.HIGHLITEDSTATUEBOOSTER:
				
				// In this layout a non-booster configurator is switched off: both buttons are
				// hidden, the error is shown and existing rows are cleared.
				if (!isBooster)
                {
					addConsumables.gameObject.SetActive(false);
					clearAll.gameObject.SetActive(false);
					error.SetActive(true);
					ClearTemplates();
					dontActiveButtons = true;
				    break;
				}

				addConsumables.gameObject.SetActive(true);
				clearAll.gameObject.SetActive(true);
				error.SetActive(false);
				dontActiveButtons = false;
				break;

			default:
				addConsumables.gameObject.SetActive(true);
				clearAll.gameObject.SetActive(true);
				error.SetActive(false);
				dontActiveButtons = false;
				break;
        }
    }

	public List<ChestReward.ItemOrLootTable> GetItems()
    {
		List<ChestReward.ItemOrLootTable> list = new List<ChestReward.ItemOrLootTable>();

		for (int i = 0; i < createdConsumbales.Count; i++)
        {
			ChestReward.ItemOrLootTable itemOrTable = createdConsumbales[i].GetItem();

			// Rows whose quantity is zero or negative are left out of the result.
			if (itemOrTable.quantityOrRolls > 0)
            {
				list.Add(itemOrTable);
            }
		}

		return list;
    }
		
	public void SetContent(List<ChestReward.ItemOrLootTable> _content)
    {
		ClearTemplates();
		for (int i = 0; i < _content.Count; i++)
        {
			// A row rebuilt from saved content gets a fresh ConsumableItemData that carries only
			// the path.
			ConsumableItemData item = new ConsumableItemData
			{
				objPath = _content[i].itemOrPath
			};

			OfferEntryBooster booster = InstantiateTemplate();
			booster.Initialize(item, this);
			booster.quantity.text = _content[i].quantityOrRolls.ToString();
		}
    }

	/// <summary>
	/// Listeners are notified before anything is destroyed. Destroy is deferred to the end of the
	/// frame, so the lists are cleared explicitly here.
	/// </summary>
	public void ClearTemplates()
    {
		OnValueChange();
		RestartColor();

		for (int i = 0; i < createdConsumbales.Count; i++)
		{
			createdConsumbales[i].OnSomethingChange -= OnValueChange;
			Destroy(createdConsumbales[i].gameObject);
		}

		createdConsumbales.Clear();
		addedConsumables.Clear();
	}

	/// <summary>
	/// A row calls this just before destroying itself. It only unhooks the row and forgets it.
	/// </summary>
	public void RemoveTemplate(ConsumableItemData _item, OfferEntryBooster _template)
	{
		OnValueChange();

		_template.OnSomethingChange -= OnValueChange;
		createdConsumbales.Remove(_template);
		addedConsumables.Remove(_item);
	}

	public void CallbackFromBoosterConsumbleWindow(List<ConsumableItemData> _consumablesToAdd)
	{
		// The list is stored by reference and replaces the previous selection. Rows are then
		// created for it without clearing existing ones.
		addedConsumables = _consumablesToAdd;

		InstantiateConsumablesTemplates();
	}

	public void Valid()
	{
		bg.color = validColor;
	}

	public void NotValid()
	{
		bg.color = invalidColor;
	}

	public void RestartColor()
    {
		if (bg != null)
		{
			bg.color = regularColor;
		}
    }

	private void InstantiateConsumablesTemplates()
	{
		for (int i = 0; i < addedConsumables.Count; i++)
		{
			// A highlighted configurator builds only the first row. With three consumables
			// selected, only index 0 gets a row.
			if (isHighlighted && i > 0)
			{
				break;
			}

			OfferEntryBooster booster = InstantiateTemplate();
			booster.Initialize(addedConsumables[i], this);
		}
	}

	/// <summary>
	/// The template stays inactive in the scene. It is switched on just long enough to clone it so
	/// the copy starts active, then switched off again. The clone sits beside it with unit scale
	/// and zero local position.
	/// </summary>
	private OfferEntryBooster InstantiateTemplate()
	{
		OnValueChange();

		template.gameObject.SetActive(true);
		OfferEntryBooster newBooster = Instantiate(template);

		newBooster.transform.SetParent(template.transform.parent);
		newBooster.transform.localScale = Vector3.one;
		newBooster.transform.localPosition = Vector3.zero;
		createdConsumbales.Add(newBooster);
		newBooster.OnSomethingChange += OnValueChange;
		template.gameObject.SetActive(false);

		return newBooster;
	}

	/// <summary>
	/// Every change resets the background to the regular colour, clearing an earlier Valid or
	/// NotValid result until validation runs again.
	/// </summary>
	private void OnValueChange()
    {
		if (OnSomethingChange != null)
		{
			OnSomethingChange();
		}
		RestartColor();
	}

	private void OnClearAllClicked(GameObject _source)
    {
		ClearTemplates();
    }

	private void OnAddButtonClick(GameObject _source)
    {
		window.Open(isBooster, this, addedConsumables, isHighlighted);
	}
}
