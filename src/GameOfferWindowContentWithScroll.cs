/*
 * Fills a scroll area with reward modules for an offer's guaranteed contents, skipping entries
 * listed as exceptions. Equipables and statues get one module per entry, forge stone and
 * customization wildcards one module each, while consumables and boosters are summed into a single
 * module per kind. Every created object is kept in a list so Close can destroy them all.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOfferWindowContentWithScroll : MonoBehaviour
{
    #region FIELDS ----------------------------------------
    [SerializeField] private Transform contentScrollParent;
    [SerializeField] private Sprite[] contentStatuesSprites;
    [SerializeField] private Text contentGemsValue;
    [SerializeField] private ShopOfferRewardsModule equipableReward;
    [SerializeField] private ShopOfferRewardsModule statueReward;
    [SerializeField] private ShopOfferRewardsModule forgeStoneReward;
    [SerializeField] private ShopOfferRewardsModule consumableReward;
    [SerializeField] private ShopOfferRewardsModule boosterReward;
    [SerializeField] private ShopOfferRewardsModule customizationWildCardReward;
    /// <summary>
    /// Holds each instantiated module until Close; Initialize only appends, so calling it twice
    /// without Close in between leaves both sets in the scroll.
    /// </summary>
    private List<GameObject> garbage = new List<GameObject>();
    #endregion
    
    #region METHODS ----------------------------------------
    /// <summary>
    /// _exceptions is matched with Contains against the content entries, so it holds entries from
    /// the same offer already shown elsewhere.
    /// </summary>
    public void Initialize(ChestReward.ChestRewardInfo _content, List<ChestReward.ItemOrLootTable> _exceptions)
    {
        for (int i = 0; i < _content.guaranteeEquipable.Count; i++)
        {
            if (!_exceptions.Contains(_content.guaranteeEquipable[i]))
            {
                var equipable = Instantiate(equipableReward);
                equipable.Initialize(_content.guaranteeEquipable[i].quantityOrRolls, _content.guaranteeEquipable[i].rarity, string.Empty);
                // SetParent keeps world space by default, so localScale is reset to one afterwards
                // to keep the module at its prefab size under the scroll parent.
                equipable.transform.SetParent(contentScrollParent);
                equipable.transform.localScale = Vector3.one;
                garbage.Add(equipable.gameObject);
            }
        }

        // The gem count is shown whatever the exceptions are, and only when the text is assigned.
        if (contentGemsValue != null)
        {
            contentGemsValue.text = _content.hardCoinsContent.ToString();
        }
        
        for (int i = 0; i < _content.guaranteeStatues.Count; i++)
        {
            if (!_exceptions.Contains(_content.guaranteeStatues[i]))
            {
                var statue = Instantiate(statueReward);
                statue.Initialize(_content.guaranteeStatues[i].quantityOrRolls, _content.guaranteeStatues[i].rarity, string.Empty);
                // Sprites are indexed by rarity minus one: a rarity whose integer value is 3 picks
                // contentStatuesSprites[2], so rarities must start at 1 and the array must cover
                // the highest one used.
                statue.rewardImage.sprite = contentStatuesSprites[(int)_content.guaranteeStatues[i].rarity - 1];
                statue.transform.SetParent(contentScrollParent);
                statue.transform.localScale = Vector3.one;
                garbage.Add(statue.gameObject);
            }
        }
        
        // Only the first forge stone entry is shown, and only if it is not an exception.
        if (_content.guaranteeForgeStone.Count > 0)
        {
            if (!_exceptions.Contains(_content.guaranteeForgeStone[0]))
            {
                
                var forgeStone = Instantiate(forgeStoneReward);
                forgeStone.numberOfItems.text = _content.guaranteeForgeStone[0].quantityOrRolls.ToString();
                forgeStone.transform.SetParent(contentScrollParent);
                forgeStone.transform.localScale = Vector3.one;
                garbage.Add(forgeStone.gameObject);
            }
        }

        // Optional: without this prefab assigned, wildcards are not shown even when the offer
        // contains them.
        if (customizationWildCardReward != null)
        {
            if (_content.guaranteeCustomizationWildCard > 0)
            {
                var customizationWildCard = Instantiate(customizationWildCardReward);
                customizationWildCard.numberOfItems.text = _content.guaranteeCustomizationWildCard.ToString();
                customizationWildCard.transform.SetParent(contentScrollParent);
                customizationWildCard.transform.localScale = Vector3.one;
                garbage.Add(customizationWildCard.gameObject);
            }
        }
        
        // Non-excepted quantities are summed into one module; entries of 2 and 3 display as "x5",
        // and a total of 0 creates no module.
        int consumableQuantity = 0;
        for (int i = 0; i < _content.guaranteeConsumables.Count; i++)
        {
            if (!_exceptions.Contains(_content.guaranteeConsumables[i]))
            {
                consumableQuantity += _content.guaranteeConsumables[i].quantityOrRolls;
            }
        }
        
        if (consumableQuantity > 0)
        {
            var consumables = Instantiate(consumableReward);
            consumables.transform.SetParent(contentScrollParent);
            consumables.transform.localScale = Vector3.one;
            consumables.numberOfItems.text = string.Format("x{0}", consumableQuantity.ToString());
            garbage.Add(consumables.gameObject);
        }

        int boosterQuantity = 0;
        for (int i = 0; i < _content.guaranteeBoosters.Count; i++)
        {
            if (!_exceptions.Contains(_content.guaranteeBoosters[i]))
            {
                boosterQuantity += _content.guaranteeBoosters[i].quantityOrRolls;
            }
        }
        if (boosterQuantity > 0)
        {
            var booster = Instantiate(boosterReward);
            booster.transform.SetParent(contentScrollParent);
            booster.transform.localScale = Vector3.one;
            booster.numberOfItems.text = string.Format("x{0}", boosterQuantity.ToString());
            garbage.Add(booster.gameObject);
        }
    }

    /// <summary>
    /// DestroyImmediate removes the modules at once rather than at frame end, and the list is then
    /// emptied for the next Initialize.
    /// </summary>
    public void Close()
    {
        for (int i = 0; i < garbage.Count; i++)
        {
            DestroyImmediate(garbage[i]);
        }
        garbage.Clear();
    }
    #endregion
}
