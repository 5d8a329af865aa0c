/*
 * Fills the forge screen's experience widgets for a main weapon: two sliders (current xp and xp to
 * gain) and their texts. Every figure comes from ForgeWeaponSO, which the caller passes in. Each
 * Initialize overload fits a different screen state: plain view, with secondaries selected, main
 * forge window, and after a forge. InitializeAtMaxLevel replaces them once the weapon cannot level
 * further.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GFFForgeExperienceBar : MonoBehaviour
{
    public Slider exp;
    public Slider expToGain;

    public Text nextLevelExp;
    public Text currentExp;
    public Text nextLevelExpDiference;
    public Text expToSum;
    public GameObject nextLevel;
    public Color colorForMaxLevel;
    public Color normalColor;

    public void Initialize(EquipableItemData _mainItem, ForgeWeaponSO _forgeWeaponsScriptable)
    {
        // Shows the xp still missing for the next level: the requirement minus the xp already
        // held.
        nextLevelExp.text = (_forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_mainItem)- _mainItem.GetXpCurrentLevel()).ToString();
        if (nextLevel != null)
        {
            nextLevel.SetActive(true);
        }
        currentExp.text = string.Format("{0}/{1} ",  _mainItem.GetXpCurrentLevel(),
        _forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_mainItem)) ;
        currentExp.color = normalColor;
        exp.value = _forgeWeaponsScriptable.GetExpBarRatio(_mainItem);
        expToGain.value = 0;
    }

    /// <summary>
    /// Updates only the sliders and the gain text, leaving nextLevelExp and currentExp as an
    /// earlier call set them.
    /// </summary>
    public void Initialize(EquipableItemData _mainItem,List<EquipableItemData> _secondaryItems , ForgeWeaponSO _forgeWeaponsScriptable)
    {
        int expGain = _forgeWeaponsScriptable.GetExpToSumFromWeapon(_secondaryItems, _mainItem); ;
        expToSum.text = expGain.ToString();
        exp.value = _forgeWeaponsScriptable.GetExpBarRatio(_mainItem);
        expToGain.value = _forgeWeaponsScriptable.GetExpGainBarRatio(_mainItem,_secondaryItems);
    }

    public void Initialize(EquipableItemData _mainItem, List<EquipableItemData> _secondaryItems, ForgeWeaponSO _forgeWeaponsScriptable, bool isForgeMainWindow)
    {

        this.nextLevelExp.text = (_forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_mainItem) - _mainItem.GetXpCurrentLevel()).ToString();

        if (nextLevel != null)
        {
            nextLevel.SetActive(true);
        }
        // expToSum is optional here, so the gain is computed only when there is a text to show it.
        if (expToSum != null)
        {
            int expGain = _forgeWeaponsScriptable.GetExpToSumFromWeapon(_secondaryItems, _mainItem); ;
            expToSum.text = expGain.ToString();
        }


        currentExp.text = string.Format("{0}/{1} ", _mainItem.GetXpCurrentLevel(),
       _forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_mainItem));
        currentExp.color = normalColor;
        exp.value = _forgeWeaponsScriptable.GetExpBarRatio(_mainItem);
        expToGain.value = _forgeWeaponsScriptable.GetExpGainBarRatio(_mainItem, _secondaryItems);
    }

    /// <summary>
    /// Called after forging with the weapon already holding its new level and xp. _oldLevel tells
    /// whether the forge crossed a level.
    /// </summary>
    public void Initialize(EquipableItemData _mainItem, int _oldLevel, List<EquipableItemData> _secondaryItems , ForgeWeaponSO _forgeWeaponsScriptable)
    {
        this.nextLevelExp.text = (_forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_mainItem) - _mainItem.GetXpCurrentLevel()).ToString();

        if (nextLevel != null)
        {
            nextLevel.SetActive(true);
        }
        int expGain = _forgeWeaponsScriptable.GetExpToSumFromWeapon(_secondaryItems, _mainItem);
        if (expToSum != null)
        {
            expToSum.text = expGain.ToString();
        }


        currentExp.text = string.Format("{0}/{1} ", _mainItem.GetXpCurrentLevel(),
       _forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_mainItem));
        currentExp.color = normalColor;

        int newLevel = _mainItem.GetForgeLevel(false);
        if ( newLevel - _oldLevel == 0 ) 
        {
            // With no level change, subtracting the gain recovers the xp held before forging; that
            // value fills the main bar.
            int expRes = _mainItem.GetXpCurrentLevel() - _forgeWeaponsScriptable.GetExpToSumFromWeapon(_secondaryItems,_mainItem);
            exp.value = _forgeWeaponsScriptable.GetExpBarRatio(_mainItem, expRes);
            
            // GetExpConsumed returns 0 when the level is unchanged, so this bar shows the gain
            // alone.
            expToGain.value = _forgeWeaponsScriptable.GetExpBarRatio(_mainItem,expGain - GetExpConsumed(_mainItem, _oldLevel, _forgeWeaponsScriptable));
        }
        else
        {
            //Si los niveles no son parecidos
            expToGain.value = _forgeWeaponsScriptable.GetExpBarRatio(_mainItem,_mainItem.GetXpCurrentLevel());
        }
    }

    /// <summary>
    /// nextLevel is hidden only when assigned, as in the other overloads.
    /// </summary>
    public void InitializeAtMaxLevel(EquipableItemData _item , ForgeWeaponSO _forgeWeaponsScriptable)
    {
        if (nextLevel != null)
        {
            nextLevel.gameObject.SetActive(false);
        }
        currentExp.text = "MAX";
        currentExp.color = colorForMaxLevel;
        exp.value = 1;
        expToGain.value = 0;
    }

    /// <summary>
    /// Adds the requirements of the levels from the current level down to one above _oldLevel. For
    /// example, old 2 and new 4 sums the values at levels 4 and 3. It returns 0 when the level did
    /// not rise.
    /// </summary>
    public int GetExpConsumed(EquipableItemData _mainItem, int _oldLevel, ForgeWeaponSO _forgeWeaponsScriptable)
    {
        int a = 0;
        for (int i = 0; i < _mainItem.GetForgeLevel(false) - _oldLevel; i++)
        {
            a += _forgeWeaponsScriptable.GetExpToASelectLevel(_mainItem, _mainItem.GetForgeLevel(false) - i);
        }
        return a;
    }
}
