/*
 * Shows rarity as star images, either for one rarity or for a min–max pair separated by a dash.
 * Each group spans five slots. Stars up to the rarity's integer value are lit, and the rest of
 * that group is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script for controlling rarity star sections of UI
/// </summary>
public class RarityStars : MonoBehaviour
{
    public Image[] rarityStars;
    public GameObject dash;

    public void SetRarity(Rarity _rarity)
    {
        ToggleRarityStars(0, rarityStars.Length, true);
        ConfigureRarityStars(_rarity, 0);
        // For rarity 2, stars 0–2 stay lit and every star from index 3 on is turned off, including
        // any second group.
        ToggleRarityStars((int)_rarity + 1, rarityStars.Length, false);

        if (dash != null)
        {
            dash.gameObject.SetActive(false);
        }
    }

    public void SetRarities(Rarity _min, Rarity _max)
    {
        if (_min == _max)
        {
            SetRarity(_min);
        }
        else
        {
            ToggleRarityStars(0, rarityStars.Length, true);
            ConfigureRarityStars(_min, 0);
            // The second group starts halfway through the array, at index 5 for ten stars. Its lit
            // stars come from the all-on pass above, and Configure hides those after 5 + rarity.
            // Example with min 1 and max 3: stars 0–1 and 5–8 are lit.
            ConfigureRarityStars(_max, Mathf.RoundToInt(rarityStars.Length / 2f));

            if (dash != null)
            {
                dash.gameObject.SetActive(true);
            }
        }
    }

    public void SetColor(Color _color)
    {
        for (int i = 0; i < rarityStars.Length; i++)
        {
            rarityStars[i].color = _color;
        }
    }

    /// <summary>
    /// Configures the rarity star images in UI
    /// <para>Disables irrelevant stars</para>
    /// </summary>
    private void ConfigureRarityStars(Rarity _rarity, int _initialIndex)
    {
        int maxActiveIndex = (int)_rarity + 1;
        int maxInactiveIndex = _initialIndex + 4 + 1;

        for (int i = _initialIndex; i < maxActiveIndex; i++)
        {
            rarityStars[i].gameObject.SetActive(true);
        }

        // With _initialIndex 0 and rarity 1, stars 0–1 are lit and 2–4 are hidden.
        ToggleRarityStars(_initialIndex + maxActiveIndex, maxInactiveIndex, false);
    }

    private void ToggleRarityStars(int _from, int _to, bool _toggle)
    {
        // Only the upper bound is clamped to the array length; _from is used as given.
        if (_to > rarityStars.Length)
        {
            _to = rarityStars.Length;
        }

        for (int i = _from; i < _to; i++)
        {
            rarityStars[i].gameObject.SetActive(_toggle);
        }
    }    
}
