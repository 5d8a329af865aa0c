using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Summary of an offer's contents beside the items scroll: hard coins and number of items.
/// </summary>
public class GameOfferItemsScrollLayoutContent : MonoBehaviour
{
	public Text hardCoinsText;
	public Text itemsText;
	public ScrollRect scroll;

	public void Initialize(ChestReward.ChestRewardInfo _content)
	{
		gameObject.SetActive(true);

		if (hardCoinsText != null)
		{
			hardCoinsText.text = _content.hardCoinsContent.ToString();
		}

		if (itemsText != null)
		{
			int items = 0;
			foreach (ChestReward.ItemOrLootTable item in _content.fixedItems)
			{
				items += Mathf.Max(1, item.quantityOrRolls);
			}
			itemsText.text = items.ToString();
		}

		RestartContent();
	}

	/// <summary>
	/// Scrolls the content back to its start.
	/// </summary>
	public void RestartContent()
	{
		if (scroll != null)
		{
			scroll.normalizedPosition = Vector2.one;
		}
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
}
