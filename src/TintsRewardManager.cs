/*
 * Holds the catalog of tint rewards loaded from Resources, together with the configured prices.
 * RefreshData fills and orders m_tintRewards, and the lookup methods then read that array, so type
 * queries return tints in that order. Tint prices come in two serialized sets, and the
 * customization price segment on the segment board chooses between them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "TintsManager", menuName = "Managers/Tints Manager")]
public class TintsRewardManager : ScriptableObject
{
    [SerializeField]
    private TintReward[] m_tintRewards;

    [SerializeField]
    private string m_path;

    /// <summary>
    /// Each tint cost has a plain value and a B-suffixed value, and GetCost(TintType) reads the B
    /// one when the customization price segment is B.
    /// </summary>
    [SerializeField]
    private int m_basicCost = 125;

    [SerializeField]
    private int m_basicCostB = 125;

    [SerializeField]
    private int m_mediumCost = 250;

    [SerializeField]
    private int m_mediumCostB = 250;

    [SerializeField]
    private int m_skinCost = 250;

    [SerializeField]
    private int m_skinCostB = 250;

    [SerializeField]
    private int m_premiumCost = 500;

    [SerializeField]
    private int m_premiumCostB = 500;

    /// <summary>
    /// Body part costs have no B variant, so they are the same for every segment.
    /// </summary>
    [SerializeField]
    private int m_hairCost = 100;

    [SerializeField]
    private int m_beardCost = 100;

    [SerializeField]
    private int m_bodyCost = 200;

    [SerializeField]
    private int m_tattooCost = 300;

    [SerializeField]
    private int m_offerDurationHours = 24;

    public TintReward[] TintsReward
    {
        get
        {
            return m_tintRewards;
        }
    }

    public int OfferDurationHours
    {
        get
        {
            return m_offerDurationHours;
        }
    }

    /// <summary>
    /// Replaces the array with every TintReward found under m_path and then orders it, with
    /// non-skin tints first by ascending m_sortingOrder and skin tints after them. For example,
    /// non-skin orders 3 and 1 plus a skin order 2 give 1, 3, 2.
    /// </summary>
    public void RefreshData()
    {
        m_tintRewards = Resources.LoadAll<TintReward>(m_path);

        List<TintReward> tintsRewardNoSkin = new List<TintReward>(m_tintRewards.Length);
        List<TintReward> tintsRewardSkin = new List<TintReward>(m_tintRewards.Length);
        for (int i = 0; i < m_tintRewards.Length; i++)
        {
            if (m_tintRewards[i].TintType != TintType.Skin)
            {
                tintsRewardNoSkin.Add(m_tintRewards[i]);
            }
            else
            {
                tintsRewardSkin.Add(m_tintRewards[i]);
            }
        }

        tintsRewardNoSkin.Sort(delegate (TintReward x, TintReward y)
        {
            return x.m_sortingOrder - y.m_sortingOrder;
        });
        tintsRewardSkin.Sort(delegate (TintReward x, TintReward y)
        {
            return x.m_sortingOrder - y.m_sortingOrder;
        });

        // Appending skin tints after the sorted non-skin list keeps them at the end whatever their
        // sorting order.
        for (int i = 0; i < tintsRewardSkin.Count; i++)
        {
            tintsRewardNoSkin.Add(tintsRewardSkin[i]);
        }

        m_tintRewards = tintsRewardNoSkin.ToArray();
    }

    public TintReward[] GetAllTintsOfType(TintType tintType)
    {
        // Returns a new array in catalog order, empty when no tint has that type.
        return System.Array.FindAll(m_tintRewards, x => x.TintType == tintType);
    }

    /// <summary>
    /// Draws without replacement, removing each picked tint from the working list so it cannot
    /// repeat. quantity must not exceed the number of tints of that type, or indexing the emptied
    /// list throws.
    /// </summary>
    public TintReward[] GetRandomQuantity(TintType tintType, int quantity)
    {
        List<TintReward> tintRewards = GetAllTintsOfType(tintType).ToList();
        TintReward[] selectedTints = new TintReward[quantity];

        for (int i = 0; i < quantity; ++i)
        {
            int randomIndex = Random.Range(0, tintRewards.Count);
            selectedTints[i] = tintRewards[randomIndex];
            tintRewards.Remove(tintRewards[randomIndex]);
        }

        return selectedTints;
    }

    public TintReward GetTint(string key)
    {
        // Returns the first tint whose key matches, or null when none does.
        return System.Array.Find<TintReward>(m_tintRewards, x => x.key == key);
    }

    public int GetCost(TintType type)
    {
        if (SegmentsBoard.Instance.CustomizationPrice == SegmentTypes.B)
        {
            switch (type)
            {
                case TintType.Basic:
                    return m_basicCostB;
                case TintType.Medium:
                    return m_mediumCostB;
                case TintType.Skin:
                    return m_skinCostB;
                case TintType.Premium:
                    return m_premiumCostB;
                // Types without a case fall back to m_mediumCost in both branches.
                default:
                    return m_mediumCost;
            }
        }
        else
        {
            switch (type)
            {
                case TintType.Basic:
                    return m_basicCost;
                case TintType.Medium:
                    return m_mediumCost;
                case TintType.Skin:
                    return m_skinCost;
                case TintType.Premium:
                    return m_premiumCost;
                default:
                    return m_mediumCost;
            }
        }
    }

    public int GetCost(BodyPartType type)
    {
        switch (type)
        {
            case BodyPartType.Hair: return m_hairCost;
            case BodyPartType.Beard: return m_beardCost;
            // Body part Skin is priced by m_bodyCost, and unlisted parts fall back to the hair
            // cost.
            case BodyPartType.Skin: return m_bodyCost;
            case BodyPartType.Tattoo: return m_tattooCost;
            default: return m_hairCost;
        }
    }
}
