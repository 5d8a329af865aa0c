/*
 * Shows one highlighted statue reward: a localized label with its quantity, the statue sprite, and
 * rarity-based gradient colours. Initialize picks the sprite and colours from the statue's
 * resource path; SetGradientColors looks up the colour pair and enables each gradient.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOfferWindowHighlightedStatueCentralStatue : MonoBehaviour
{
    #region FIELDS ----------------------------------------
    /// <summary>
    /// Bottom and top arrays are indexed by rarity value, and index 5 is always read for the
    /// equipped statue, so both need at least six entries.
    /// </summary>
    [SerializeField] private Color[] bottomColorForGradientByRarity;
    [SerializeField] private Color[] topColorForGradientByRarity;
    [SerializeField] private GradientV2[] coloredStatueGradient;
    [SerializeField] private Sprite[] statuesSprites;
    [SerializeField] private Color[] statueBorderTintColors;
    [SerializeField] private Image highlightedStatueImage;
    [SerializeField] private Text highlightedStatueText;
    [SerializeField] private Text quantityText;
    [SerializeField] private Text highlightedStatueDesc;
    [SerializeField] private Text highlightedStatueQuantity;
    #endregion

    #region METHODS ----------------------------------------
    /// <summary>
    /// Every text field is optional and skipped when unassigned; the image and gradients are always
    /// used.
    /// </summary>
    public void Initialize(ChestReward.ItemOrLootTable _statue)
    {
        if (highlightedStatueText != null)
        {
            // Loads the StatueSO at the entry's path to get its localization key, so the path must
            // point to such an asset.
            var cardKey = Resources.Load<StatueSO>(_statue.itemOrPath).key;
            highlightedStatueText.text = string.Format("x{0} {1}", _statue.quantityOrRolls.ToString(), RebornLocalization.Get(cardKey));
            highlightedStatueText.ArabicFix();
        }

        if (highlightedStatueQuantity != null)
        {
            highlightedStatueQuantity.text = string.Format("x{0}", _statue.quantityOrRolls.ToString());
        }

        if (quantityText != null)
        {
            quantityText.text = string.Format("x{0}", _statue.quantityOrRolls.ToString());
        }

        // Maps each of the five known statue paths to a sprite index from 4 down to 0 and a
        // gradient rarity; any other path leaves the sprite and gradients as they were.
        switch (_statue.itemOrPath)
        {
            // The equipped statue is the only one that shows the description; its R2 rarity is
            // ignored because the equipped flag makes SetGradientColors use colour index 5.
            case "Statues/Fighter_Statue_Equiped":
                highlightedStatueImage.sprite = statuesSprites[4];
                if (highlightedStatueDesc != null)
                {
                    highlightedStatueDesc.gameObject.SetActive(true);
                }
                for (int i = 0; i < coloredStatueGradient.Length; i++)
                {
                    SetGradientColors(coloredStatueGradient[i], Rarity.R2, true);
                }

                break;
            case "Statues/Fighter_Statue_Gold":
                highlightedStatueImage.sprite = statuesSprites[3];
                if (highlightedStatueDesc != null)
                {
                    highlightedStatueDesc.gameObject.SetActive(false);
                }
                for (int i = 0; i < coloredStatueGradient.Length; i++)
                {
                    SetGradientColors(coloredStatueGradient[i], Rarity.R5);
                }
                break;
            case "Statues/Fighter_Statue_Silver":
                highlightedStatueImage.sprite = statuesSprites[2];
                if (highlightedStatueDesc != null)
                {
                    highlightedStatueDesc.gameObject.SetActive(false);
                }
                for (int i = 0; i < coloredStatueGradient.Length; i++)
                {
                    SetGradientColors(coloredStatueGradient[i], Rarity.R4);
                }

                break;
            case "Statues/Fighter_Statue_Marble":
                highlightedStatueImage.sprite = statuesSprites[1];
                if (highlightedStatueDesc != null)
                {
                    highlightedStatueDesc.gameObject.SetActive(false);
                }
                for (int i = 0; i < coloredStatueGradient.Length; i++)
                {
                    SetGradientColors(coloredStatueGradient[i], Rarity.R3);
                }

                break;
            case "Statues/Fighter_Statue_Wood":
                highlightedStatueImage.sprite = statuesSprites[0];
                if (highlightedStatueDesc != null)
                {
                    highlightedStatueDesc.gameObject.SetActive(false);
                }
                for (int i = 0; i < coloredStatueGradient.Length; i++)
                {
                    SetGradientColors(coloredStatueGradient[i], Rarity.R2);
                }
                break;
        }
    }

    /// <summary>
    /// Without the flag the colour pair comes from the rarity's integer value, e.g. Rarity.R4 reads
    /// index (int)Rarity.R4 of both arrays.
    /// </summary>
    private void SetGradientColors(GradientV2 _gradient, Rarity _rarity, bool _isEquipped = false)
    {
        if (!_isEquipped)
        {
            _gradient.vertex1 = bottomColorForGradientByRarity[(int)_rarity];
            _gradient.vertex2 = topColorForGradientByRarity[(int)_rarity];
        }
        else
        {
            _gradient.vertex1 = bottomColorForGradientByRarity[5];
            _gradient.vertex2 = topColorForGradientByRarity[5];
        }
        _gradient.enabled = true;
    }
    #endregion
}
