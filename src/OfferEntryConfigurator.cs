/*
 * Edits a list of OfferEntry rows, either statues picked by dropdown index or items picked by
 * rarity. Rows are cloned from a disabled template and tracked in items. Each row's delete and
 * change events route back here, and every change raises OnSomethingChange and resets the
 * background colour. SetContent rebuilds rows from saved ItemOrLootTable data, and GetContet
 * returns rows whose quantity parses to a positive number. For the ITEMSSCROLLWITHBOOSTER layout,
 * InitializeStatues hides the buttons, shows the error and clears all rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RebornGFF;

public class OfferEntryConfigurator : MonoBehaviour
{
	/// <summary>
	/// SetContent matches the full statue paths as literal strings and maps them to indices 0 to 4.
	/// </summary>
	public const string STATUE_BASE_PATH = "Statues/";
	public const string STATUE_EQUIPPED_PATH = "Fighter_Statue_Equiped";
	public const string STATUE_GOLD_PATH = "Fighter_Statue_Gold";
	public const string STATUE_SILVER_PATH = "Fighter_Statue_Silver";
	public const string STATUE_MARBLE_PATH = "Fighter_Statue_Marble";
	public const string STATUE_WOOD_PATH = "Fighter_Statue_Wood";

	[SerializeField]
	private RebornButton addButton;
	[SerializeField]
	private RebornButton clearAllButton;
	[SerializeField]
	private OfferEntry template;
	[SerializeField]
	private Image bg;
	[SerializeField]
	private Color regularColor;
	[SerializeField]
	private Color validColor;
	[SerializeField]
	private Color invalidColor;
	[SerializeField]
	private GameObject error;

	private List<OfferEntry> items = new List<OfferEntry>();

	// OnSomethingChange
	public delegate void SomethingChange();
	public event SomethingChange OnSomethingChange;

	/// <summary>
	/// Clear-all is shown whenever rows exist, regardless of what InitializeStatues set. With no
	/// rows, it stays hidden.
	/// </summary>
	public void Update()
    {
		if (items.Count == 0)
        {
			clearAllButton.gameObject.SetActive(false);
            return;
		}

		clearAllButton.gameObject.SetActive(true);
	}

	public void OnEnable()
    {
		template.gameObject.SetActive(false);
		bg.color = regularColor;

		addButton.OnClickEvent += OnAddTemplateClicked;
		clearAllButton.OnClickEvent += OnClearAllClicked;

		// Removing before adding keeps each row subscribed only once. Rows already carry the
		// handler from InstantiateTemplate when OnEnable first runs.
		for (int i = 0; i < items.Count; i++)
		{
			items[i].OnSomethingChange -= OnValueChange;
			items[i].OnSomethingChange += OnValueChange;
		}
	}

	public void OnDisable()
	{
		addButton.OnClickEvent -= OnAddTemplateClicked;
		clearAllButton.OnClickEvent -= OnClearAllClicked;

		for (int i = 0; i < items.Count; i++)
        {
			items[i].OnSomethingChange -= OnValueChange;
		}
	}

	public void InitializeStatues(GameOfferContent.GameOffersWindowLayout _layout)
	{
		if (_layout == GameOfferContent.GameOffersWindowLayout.ITEMSSCROLLWITHBOOSTER)
		{
			addButton.gameObject.SetActive(false);
			clearAllButton.gameObject.SetActive(false);
			error.SetActive(true);
			ClearTemplates();
			return;
		}

		addButton.gameObject.SetActive(true);
		clearAllButton.gameObject.SetActive(true);
		error.SetActive(false);
	}

	/// <summary>
	/// Returns the row components themselves. For example, quantities "3", "0" and "x" yield only
	/// the first row.
	/// </summary>
	public List<OfferEntry> GetContet()
    {
		List<OfferEntry> off = new List<OfferEntry>();
		int num;

		for (int i = 0; i < items.Count; i++)
        {
			bool successfulParse = int.TryParse(items[i].quantity.text, out num);

			if (successfulParse && num > 0)
            {
				off.Add(items[i]);
            }
		}
		return off;
    }

	public void SetContent(List<ChestReward.ItemOrLootTable> _content, bool _statues)
    {
		ClearTemplates();
		for (int i = 0; i < _content.Count; i++)
        {
			OfferEntry entry = InstantiateTemplate();
			entry.quantity.text = _content[i].quantityOrRolls.ToString();

			// Statue paths map to dropdown index 0 (equipped) through 4 (wood). An unmatched path
			// leaves the clone's own dropdown value.
			if (_statues)
			{
				switch (_content[i].itemOrPath)
				{
					case "Statues/Fighter_Statue_Equiped":
						entry.value.value = 0;
						break;

					case "Statues/Fighter_Statue_Gold":
						entry.value.value = 1;
						break;

					case "Statues/Fighter_Statue_Silver":
						entry.value.value = 2;
						break;

					case "Statues/Fighter_Statue_Marble":
						entry.value.value = 3;
						break;

					case "Statues/Fighter_Statue_Wood":
						entry.value.value = 4;
						break;
				}
			}
			else
			{
				// Rarities R1 to R5 map to indices 0 to 4. The continue only moves on to the next
				// entry, because nothing follows the switch in the loop.
				switch (_content[i].rarity)
				{
					case Rarity.R1:
						entry.value.value = 0;
						continue;

					case Rarity.R2:
						entry.value.value = 1;
						continue;

					case Rarity.R3:
						entry.value.value = 2;
						continue;

					case Rarity.R4:
						entry.value.value = 3;
						continue;

					case Rarity.R5:
						entry.value.value = 4;
						continue;
				}
			}
		}
    }

	/// <summary>
	/// Does not raise OnSomethingChange itself. OnClearAllClicked raises it before calling this.
	/// </summary>
	public void ClearTemplates()
	{
		RestartColor();

		for (int i = 0; i < items.Count; i++)
		{
			OfferEntry entry = items[i];
			entry.OnSomethingChange -= OnValueChange;
			Destroy(entry.gameObject);
		}

		items.Clear();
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
		bg.color = regularColor;
	}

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
		OnValueChange();
		ClearTemplates();
    }

	// Template item callbacks -----
	private void OnRemoveTemplateClicked(OfferEntry _entry)
	{
		// Both handlers are detached before the row is destroyed, so no further events from it
		// reach this component.
		_entry.OnDeleteItem -= OnRemoveTemplateClicked;
		_entry.OnSomethingChange -= OnValueChange;

		OnValueChange();
		items.Remove(_entry);
		Destroy(_entry.gameObject);
	}

	// Main window callbacks -----
	private void OnAddTemplateClicked(GameObject _source)
    {
		InstantiateTemplate();
	}

	// Instantiation -----
	private OfferEntry InstantiateTemplate()
    {
		// The template is activated only for cloning, so the clone starts active while the
		// template stays hidden. The clone is placed beside it with unit scale and zero local
		// position.
		template.gameObject.SetActive(true);
		OfferEntry newEntry = Instantiate(template);

		newEntry.transform.SetParent(template.transform.parent);
		newEntry.transform.localScale = Vector3.one;
		newEntry.transform.localPosition = Vector3.zero;
		items.Add(newEntry);
		template.gameObject.SetActive(false);

		newEntry.OnDeleteItem += OnRemoveTemplateClicked;
		newEntry.OnSomethingChange += OnValueChange;
		// Raised after the row is added and hooked up, so listeners already see the new row in
		// items.
		OnValueChange();

		return newEntry;
	}
}
