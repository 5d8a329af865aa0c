/*
 * One booster row in an offer editor. Initialize stores the consumable and its owning
 * configurator, and GetItem turns the row back into a path and quantity. Edits to the quantity
 * field raise OnSomethingChange for the owner. The remove button hands the row to the owner before
 * destroying it.
 */
using UnityEngine;
using UnityEngine.UI;
using RebornGFF;

public class OfferEntryBooster : MonoBehaviour
{
	public Text boostername;
	public InputField quantity;
	public RebornButton removeButton;

	private ConsumableItemData item;
	private OfferEntryBoosterConfigurator content;

	// OnSomethingChange
	public delegate void SomethingChange();
	public event SomethingChange OnSomethingChange;

	public void OnEnable()
	{
		removeButton.OnClickEvent += OnRemoveClick;
		quantity.onValueChanged.AddListener(OnValueChange);
	}

	public void OnDisable()
	{
		removeButton.OnClickEvent -= OnRemoveClick;
		quantity.onValueChanged.RemoveListener(OnValueChange);
	}

	public void Initialize(ConsumableItemData _consumable, OfferEntryBoosterConfigurator _content)
    {
		item = _consumable;
		content = _content;

		string[] pathParts = item.objPath.Split('/');

		// The label is the last path segment. For example, an objPath of "A/B/C" shows "C", and a
		// path without a slash shows whole.
		boostername.text = pathParts[pathParts.Length - 1];
		boostername.ArabicFix();
	}

	public ChestReward.ItemOrLootTable GetItem()
    {
		ChestReward.ItemOrLootTable itemOrTable = new ChestReward.ItemOrLootTable() { itemOrPath = item.objPath };

		int num = 0;
		// If the text does not parse as an integer, quantityOrRolls is not assigned here.
		bool successfulParse = int.TryParse(quantity.text, out num);
		if (successfulParse)
        {
			itemOrTable.quantityOrRolls = num;
		}

		return itemOrTable;
	}

	private void OnRemoveClick(GameObject _source)
    {
		// RemoveTemplate runs first so the owner unhooks this row's event and drops it from its
		// lists while the object still exists.
		content.RemoveTemplate(item, this);
		DestroyImmediate(gameObject);
	}

	private void OnValueChange(string _s)
    {
		if (OnSomethingChange != null)
        {
			OnSomethingChange();
        }
    }
}
