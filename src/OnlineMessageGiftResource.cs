using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// this is a UI element (TemplateMessage) for each gift resource that can be added
/// </summary>
public class OnlineMessageGiftResource : MonoBehaviour
{
    /// <summary>
    /// the resource type of this template
    /// e.g. wood or stones or gold etc.
    /// </summary>
    public ResourceTypes m_resourceType;

    /// <summary>
    /// the qunatity of this resource to award
    /// </summary>
    public InputField m_quantityField;

    /// <summary>
    /// resource rarity
    /// </summary>
    public Rarity m_rarity;

    /// <summary>
    /// the resource icon
    /// </summary>
    public Image m_icon;

    // Start is called before the first frame update
    public void Start()
    {
        // Looked up once at start, so changing m_resourceType later does not refresh the icon.
        m_icon.sprite = GFFResourcesManager.Instance.GetResourceIcon(m_resourceType).sprite;
    }


    /// <summary>
    /// add hard coins to the chest reward
    /// </summary>
    /// <param name="reward"></param>
    public void AddHardCoins(ref ChestReward.ChestRewardInfo reward)
    {
        // Only the hard-coin row writes here, so this can be called on every row in turn.
        if (m_resourceType == ResourceTypes.HARD_COIN)
        {
            int quantity = 0;

            bool isOk = int.TryParse(m_quantityField.text, out quantity);

            // Empty or non-numeric text leaves the reward value as it was, and a valid entry
            // overwrites rather than adds, so the last hard-coin row wins.
            if (isOk)
            {
                reward.hardCoinsContent = quantity;
            }
        }
    }

    /// <summary>
    /// Add wild cards to rewards
    /// </summary>
    /// <param name="reward"></param>
    public void AddCustomizationWildCards(ref ChestReward.ChestRewardInfo reward)
    {
        // Only the wildcard row writes here, so this can be called on every row.
        if (m_resourceType == ResourceTypes.CUSTOMIZATION_WILDCARD)
        {
            int quantity = 0;

            bool isOk = int.TryParse(m_quantityField.text, out quantity);

            // Same rule as hard coins: bad text keeps the old value, valid text replaces it.
            if (isOk)
            {
                reward.guaranteeCustomizationWildCard = quantity;
            }
        }
    }

    /// <summary>
    /// add a resource (gold, wood, orb etc) to the list
    /// </summary>
    /// <param name="_temp"></param>
    public void AddResource(ref List<ChestReward.ResourceAndQuantity> _temp)
    {
        // Hard coins and wildcards have their own fields on the reward, so they are left out of
        // the resource list.
        if (m_resourceType != ResourceTypes.HARD_COIN && m_resourceType != ResourceTypes.CUSTOMIZATION_WILDCARD)
        {
            int quantity = GetQuantity(m_quantityField);

            // Zero, negative, empty or unparsable input adds nothing, so blank rows do not create
            // empty entries.
            if (quantity > 0)
            {
                ChestReward.ResourceAndQuantity newResource = new ChestReward.ResourceAndQuantity();

                // The reward path is taken from the resource options for this row's type.
                newResource.reward = GFFResourcesManager.Instance.GetResourceOption(m_resourceType).rewardPath;
                newResource.quantity = quantity;
                newResource.rarity = m_rarity;

                _temp.Add(newResource);
            }
        }
    }


    /// <summary>
    /// resets the field
    /// </summary>
    public void Restart()
    {
        m_quantityField.text = string.Empty;
    }


    /// <summary>
    /// look into the field, returns the int
    /// </summary>
    /// <param name="_temp"></param>
    /// <returns></returns>
    private int GetQuantity(InputField _temp)
    {
        int quantity = 0;
        // TryParse sets quantity to 0 on failure, so bad text reads as zero.
        int.TryParse(_temp.text, out quantity);
        return quantity;
    }
}
