/*
 * One editable offer row: a dropdown that picks a rarity or a statue, a quantity field, and a
 * remove button. Dropdown and quantity edits are forwarded as OnSomethingChange, and the remove
 * button raises OnDeleteItem with the row itself so its owner can remove it.
 */
using UnityEngine;
using UnityEngine.UI;

public class OfferEntry : MonoBehaviour 
{
	public enum EntryType
	{
		item,
		statue
	}

	public Image image;
	/// <summary>
	/// Decides whether a dropdown change swaps the row's sprite (statue) or tints it by rarity
	/// (item).
	/// </summary>
	public EntryType type;
	public Dropdown value;
	public InputField quantity;
	public RebornButton removeButton;


	public delegate void SomethingChange();
	public event SomethingChange OnSomethingChange;

	public delegate void DeleteItem(OfferEntry entry);
	public event DeleteItem OnDeleteItem;

    #region Unity Events


    public void OnEnable()
	{
		removeButton.OnClickEvent  += OnClickRemove;
		value.onValueChanged.AddListener(OnIntChange);
		quantity.onValueChanged.AddListener(OnStringChange);
	}

	public void OnDisable()
	{
		removeButton.OnClickEvent  -= OnClickRemove;
		value.onValueChanged.RemoveListener(OnIntChange);
		quantity.onValueChanged.RemoveListener(OnStringChange);
	}

    #endregion

	#region Entry


	/// <summary>
	/// Nothing happens when no owner has subscribed.
	/// </summary>
	void OnClickRemove(GameObject _source)
	{
		if(OnDeleteItem != null)
			OnDeleteItem(this);
	}

    #endregion

    #region Events


    void OnStringChange(string _s)
    {
        OnValueChange();
    }

    /// <summary>
    /// Statue rows show the chosen option's sprite. Item rows map index 0 to 4 onto R1 to R5 and
    /// take the colour for that rarity, so index 3 tints by R4, while an index above 4 keeps R1.
    /// </summary>
    void OnIntChange(int _i)
    {
        Dropdown.OptionData aux = value.options[_i];
        if (type == EntryType.statue)
        {
            image.sprite = aux.image;
        }else
        {
            Rarity r = Rarity.R1;
            switch (_i)
            {
                case 0:
                    r = Rarity.R1;
                    break;
                case 1:
                    r = Rarity.R2;
                    break;
                case 2:
                    r = Rarity.R3;
                    break;
                case 3:
                    r = Rarity.R4;
                    break;
                case 4:
                    r = Rarity.R5;
                    break;
            }
            image.color = GFFEquipableItemManager.Instance.GetColorForRarity(r);
        }

        OnValueChange();
    }

    void OnValueChange()
    {

        if (OnSomethingChange != null)
            OnSomethingChange();
    }
    #endregion
}
