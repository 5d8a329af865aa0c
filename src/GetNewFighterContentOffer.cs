/*
 * Fills one gladiator pack slot. It binds the buy button, totals the guaranteed statues and
 * equipables from the chest reward, and shows those totals with the customization wildcard count.
 * It also picks a statue sprite and a weapon tint from the first statue entry and the first
 * equipable entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetNewFighterContentOffer : MonoBehaviour {
    private const string CONTAINS_KEY = "GET_NEW_GLADIATOR_CONTAINS";

    [SerializeField] private BravoShopItemButton m_buybutton;
    [SerializeField] private RebornText m_containsText;
    [SerializeField] private Text m_statuesText;
    [SerializeField] private Text m_weaponsText;
    [SerializeField] private Image m_weaponsImage;
    [SerializeField] private Text m_customizationText;
    [SerializeField] private Image statueImage;

    /// <summary>
    /// Indexed by statue tier in the switch below: wood 0, marble 1, silver 2, gold 3, equipped 4.
    /// </summary>
    [SerializeField] private Sprite[] statues = new Sprite[5];

    public void Initialize(GladiatorOfferStructure offer)
    {
        m_buybutton.shopItem = offer.GetShopItem();
        m_buybutton.Init();

        int statuesNumber = 0;
        int weponsNumber = 0;
        int customizationNumber = 0;

        for (int i = 0; i < offer.GetChestReward().guaranteeStatues.Count; i++)
        {
            statuesNumber += offer.GetChestReward().guaranteeStatues[i].quantityOrRolls;
        }
        for (int i = 0; i < offer.GetChestReward().guaranteeEquipable.Count; i++)
        {
            weponsNumber += offer.GetChestReward().guaranteeEquipable[i].quantityOrRolls;
        }
        customizationNumber = offer.GetChestReward().guaranteeCustomizationWildCard;

        m_statuesText.text = string.Format("x{0}", statuesNumber.ToString());
        m_weaponsText.text = string.Format("x{0}", weponsNumber.ToString());
        m_customizationText.text = string.Format("x{0}", customizationNumber.ToString());
        // Localized arguments come in the order statues, weapons, customization, as bare numbers
        // without the "x" prefix used by the labels.
        m_containsText.text = RebornLocalization.Get(CONTAINS_KEY, new string[] { statuesNumber.ToString(), weponsNumber.ToString(), customizationNumber.ToString() });

      
        // Matching is on the exact resource path of the first statue entry, and any other path
        // leaves the sprite unchanged.
        switch (offer.GetChestReward().guaranteeStatues[0].itemOrPath)
        {
            case "Statues/Fighter_Statue_Wood":
                statueImage.sprite = statues[0];
                break;

            case "Statues/Fighter_Statue_Marble":
                statueImage.sprite = statues[1];
                break;

            case "Statues/Fighter_Statue_Silver":
                statueImage.sprite = statues[2];
                break;

            case "Statues/Fighter_Statue_Gold":
                statueImage.sprite = statues[3];
                break;

            case "Statues/Fighter_Statue_Equiped":
                statueImage.sprite = statues[4];
                break;
        }

        // The weapon icon is tinted by the rarity of the first equipable entry, so the offer needs
        // at least one; ValidateGetGlads requires exactly one.
        m_weaponsImage.color = GFFEquipableItemManager.Instance.GetColorForRarity(offer.GetChestReward().guaranteeEquipable[0].rarity); 


    }
}
