using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Component that controls the bar of the selected items window in the forge process.
/// </summary>
public class GFFForgeItemForgedWindowInfoBar : MonoBehaviour
{
    /// <summary>
    /// The info bar object.
    /// </summary>
    public GameObject infoBar;
    /// <summary>
    /// Text that shows the current level of the main item.
    /// </summary>
    public Text currentLevelName;
    /// <summary>
    /// Text that shows the current level of the main item.
    /// </summary>
    public Text currentLevel;
    /// <summary>
    /// Text that shows the next level of the main item.
    /// </summary>
    public Text nextLevelName;
    /// <summary>
    /// Text that shows the next level of the main item.
    /// </summary>
    public Text nextLevel;
    /// <summary>
    /// Text that shows the level of the secondary items.
    /// </summary>
    public Text expToSum;
    /// <summary>
    /// THe slider of the exp bar.
    /// </summary>
    public Slider expBar;
    /// <summary>
    /// The slider of the exp gained bar.
    /// </summary>
    public Slider expGainedBar;
    /// <summary>
    /// The next level image icon.
    /// </summary>
    public Image nextLevelImage;
    /// <summary>
    /// The level separator icon.
    /// </summary>
    public Image separator;
    /// <summary>
    /// The level of the secondary items.
    /// </summary>
    public GFFForgeExperienceBar experienceBar;
    /// <summary>
    /// The cost template to copy.
    /// </summary>
    public GFFResourceIconPair costTemplate;
    /// <summary>
    /// The next button.
    /// </summary>
    public RebornButton nextButton;
    /// <summary>
    /// The forge building reference.
    /// </summary>
    private Forge forgeBuilding;
    /// <summary>
    /// The array of costs of the next level.
    /// </summary>
    private GFFResourcesCollection[] costs;
    /// <summary>
    /// The list of cost UI components created.
    /// </summary>
    private List<GFFResourceIconPair> garbage = new List<GFFResourceIconPair>();
    /// <summary>
    /// The list of secutory items to forge.
    /// </summary>
    private List<EquipableItemData> secondaryItems = new List<EquipableItemData>();

    /// <summary>
    /// Refresh info bar.
    /// </summary>
    /// <param name="_mainItem">The main item to forge.</param>
    /// <param name="_secondaryItems">The list of secundary items to forge.</param>
    /// <param name="_forgeBuilding">The forge building reference.</param>
    public void UpdateInfoBar(EquipableItemData _mainItem, List<EquipableItemData> _secondaryItems, Forge _forgeBuilding)
    {
        // The bar is shown on every refresh; the caller hides it again when no secondary items
        // remain, so this must come before that check.
        infoBar.SetActive(true);
        forgeBuilding = _forgeBuilding;
        // The list is stored by reference, so later changes made by the caller to the same list
        // are seen here without another call.
        secondaryItems = _secondaryItems;

        // The experience bar is initialized before the level texts so both reflect the same main
        // item and selection.
        experienceBar.Initialize(_mainItem, secondaryItems, _forgeBuilding.forgeWeaponsScriptable);

        // Experience the secondary items would add to the main item, used below to work out the
        // level it would reach.
        int expToSum = forgeBuilding.forgeWeaponsScriptable.GetExpToSumFromWeapon(_secondaryItems, _mainItem);

        /// Refresh costs.
        UpdateCost(_mainItem, _secondaryItems);

        /// Refresh levels.
        int newWeaponLevel = forgeBuilding.GetLevelFromWeapon(_mainItem);
        // The final false argument is passed as is; its meaning is decided inside the forge
        // building.
        int newLevel = forgeBuilding.GetNewLevelFromExp(expToSum, _mainItem, false);
        
        // Level texts are shown only when the selection would raise the level; for example, level
        // 3 reaching 5 shows "3" and "5", while a gain that stays at 3 hides both.
        if (newLevel - newWeaponLevel > 0)
        {
            currentLevel.gameObject.SetActive(true);
            nextLevel.gameObject.SetActive(true);
            nextLevelImage.gameObject.SetActive(true);
            separator.gameObject.SetActive(true);
            currentLevel.text = forgeBuilding.GetLevelFromWeapon(_mainItem).ToString();
            nextLevel.text = newLevel.ToString();
        }
        else
        {
            // With no level gain, the current and next level, the arrow icon and the separator are
            // all hidden together so no half pair is left on screen.
            currentLevel.gameObject.SetActive(false);
            nextLevelImage.gameObject.SetActive(false);
            nextLevel.gameObject.SetActive(false);
            separator.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Refresh exp bars.
    /// </summary>
    /// <param name="_mainItem">The main item to forge.</param>
    /// <param name="_secondaryItems">The list of secundary items to forge.</param>
    public void UpdateExpBar(EquipableItemData _mainItem, List<EquipableItemData> _secondaryItems)
    {
        expBar.value = forgeBuilding.forgeWeaponsScriptable.GetExpBarRatio(_mainItem);
        expGainedBar.value = forgeBuilding.forgeWeaponsScriptable.GetExpGainBarRatio(_mainItem, _secondaryItems);
    }

    /// <summary>
    /// Refresh costs bar.
    /// </summary>
    /// <param name="_mainItem">The main item to forge.</param>
    /// <param name="_secondaryItems">The list of secundary items to forge.</param>
    public void UpdateCost(EquipableItemData _mainItem, List<EquipableItemData> _secondaryItems)
    {
        // The cost array is kept in a field, replacing the previous one on every refresh.
        costs = forgeBuilding.GetCostToForgeWeapon(_mainItem, _secondaryItems);
        int count = 0;

        // DestryAll costs state.
        for (int i = 0; i < garbage.Count; i++)
        {
            // All cost rows from the previous refresh are destroyed first; without this, rows
            // would pile up each time the selection changes.
            Destroy(garbage[i].gameObject);
        }
        garbage.Clear();

        // Create costs State.
        for (int i = 0; i < costs.Length; i++)
        {
            // The template is activated only while it is cloned, so each copy starts active, and
            // it is deactivated again below so the template itself never shows as a cost.
            costTemplate.gameObject.SetActive(true);
            GFFResourceIconPair cost = Instantiate(costTemplate);
            // Clones go under the template's parent so they sit in the same layout; scale is reset
            // to one after reparenting.
            cost.transform.SetParent(costTemplate.transform.parent);
            cost.transform.localScale = new Vector3(1, 1, 1);

            // If it haster quantity to show it
            if (costs[i].quantity > 0)
            {
                GFFResourcesCollection resource = costs[i];
                GFFResourceIconPair use = cost;
                use.SetWithQuantityCheck(resource, GFFResourcesManager.Instance.GetResourceIcon(costs[i].type).sprite);
                count++;
            }
            else
            {
                // Zero quantity entries still get a hidden row and are tracked for destruction, so
                // every created row is removed on the next refresh.
                cost.gameObject.SetActive(false);
            }
            garbage.Add(cost);
            costTemplate.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hide info bar.
    /// </summary>
    public void HideInfoBar()
    {
        infoBar.SetActive(false);
    }
}
