using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel of a combat window listing the rewards a stage guarantees: a title and one row (icon
/// coloured by rarity, "xN") per guaranteed entry of the given chests.
/// </summary>
public class GuaranteeRewardsModule : MonoBehaviour
{
	public Text moduleTitle;
	/// <summary>
	/// Hidden row cloned for each entry, next to itself.
	/// </summary>
	public GuaranteeItemsInModule itemTemplate;

	private List<GameObject> garbage = new List<GameObject>();

	/// <summary>
	/// Replaces the rows with those of _rewards; the title is a localization key.
	/// </summary>
	public void SetGuaranteeItems(string _titleKey, ChestReward.ChestRewardInfo[] _rewards)
	{
		moduleTitle.text = RebornLocalization.Get(_titleKey);

		for (int i = 0; i < garbage.Count; i++)
		{
			Destroy(garbage[i]);
		}
		garbage.Clear();

		foreach (ChestReward.ChestRewardInfo reward in _rewards)
		{
			if (reward == null)
			{
				continue;
			}
			AddRow(reward.hardCoinsContent, Rarity.NONE);
			AddRow(reward.guaranteeCustomizationWildCard, Rarity.NONE);
			AddRow(reward.guaranteeForgeWildCards, Rarity.NONE);
			AddRows(reward.guaranteeEquipable);
			AddRows(reward.guaranteeStatues);
			AddRows(reward.guaranteeForgeStone);
			AddRows(reward.guaranteeConsumables);
			AddRows(reward.guaranteeBoosters);
			foreach (ChestReward.ResourceAndQuantity resource in reward.guaranteeResources)
			{
				AddRow(resource.quantity, resource.rarity);
			}
		}
		itemTemplate.gameObject.SetActive(false);
	}

	private void AddRows(List<ChestReward.ItemOrLootTable> _items)
	{
		foreach (ChestReward.ItemOrLootTable item in _items)
		{
			AddRow(item.quantityOrRolls, item.rarity);
		}
	}

	/// <summary>
	/// Empty entries (zero quantity) get no row.
	/// </summary>
	private void AddRow(int _quantity, Rarity _rarity)
	{
		if (_quantity <= 0)
		{
			return;
		}
		// The template is active only while cloned, so clones start active and it stays hidden.
		itemTemplate.gameObject.SetActive(true);
		GuaranteeItemsInModule row = Instantiate(itemTemplate);
		row.transform.SetParent(itemTemplate.transform.parent, false);
		if (_rarity != Rarity.NONE)
		{
			row.icon.color = GFFEquipableItemManager.Instance.GetColorForRarity(_rarity);
		}
		row.value.text = string.Format("x{0}", _quantity);
		garbage.Add(row.gameObject);
		itemTemplate.gameObject.SetActive(false);
	}
}
