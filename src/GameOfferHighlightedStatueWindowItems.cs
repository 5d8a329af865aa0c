using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The highlighted items of an offer, one slot per item with its quantity; spare slots are hidden.
/// </summary>
public class GameOfferHighlightedStatueWindowItems : MonoBehaviour
{
	public List<Text> quantities = new List<Text>();

	public void Initialize(ChestReward.ChestRewardInfo _content)
	{
		gameObject.SetActive(true);

		for (int i = 0; i < quantities.Count; i++)
		{
			bool used = i < _content.highlightedItem.Count;
			quantities[i].gameObject.SetActive(used);
			if (used)
			{
				quantities[i].text = string.Format("x{0}", _content.highlightedItem[i].quantityOrRolls);
			}
		}
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
}
