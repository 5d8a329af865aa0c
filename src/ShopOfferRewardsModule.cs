/*
 * UI row for one offer reward: Initialize writes the quantity, optionally tints the image by
 * rarity, and sets a localization key built from the description plus a per-rarity suffix.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;
using DG.Tweening;

public class ShopOfferRewardsModule : MonoBehaviour {
	public Text numberOfItems;
    public CustomLocalization description;
	public Image rewardImage;
    public string r5Key;
    public string r4Key;
    public string r3Key;
    public string r2Key;
    public string r1Key;
    public bool tintByRarirty = true;

	public virtual void Initialize(int _itemQuantity, Rarity _rarity, string _description) {
        // A quantity of 5 shows as x 5.
        this.numberOfItems.text = "x " + _itemQuantity;
        if (this.tintByRarirty) {
            this.rewardImage.color = GFFEquipableItemManager.Instance.GetColorForRarity(_rarity);
        }

        string _finalDesciption = _description;
        // The rarity's suffix is appended, so a description CHEST with rarity R3 and an r3Key of
        // _R3 gives the key CHEST_R3; a rarity outside R1 to R5 keeps the bare description.
        switch (_rarity) {
            case Rarity.R1: {
                    _finalDesciption = _description + r1Key;
                    break;
                }
            case Rarity.R2: {
                    _finalDesciption = _description + r2Key;
                    break;
                }
            case Rarity.R3: {
                    _finalDesciption = _description + r3Key;
                    break;
                }
            case Rarity.R4:
                {
                    _finalDesciption = _description + r4Key;
                    break;
                }
            case Rarity.R5:
                {
                    _finalDesciption = _description + r5Key;
                    break;
                }
        }

        // The key is only applied when a description component is assigned.
        if (this.description != null) {
            this.description.SetKey(_finalDesciption);
        }
	}
}
