/*
 * Shows one stat row: an icon, the localized stat name, a value shown as a whole number or as a
 * percentage, and an optional bonus line. Initialize must run before SetBonusIfAvailable, which
 * reads the stored stat type and value. InitializeNullMainStat hides the row's widgets when an
 * item has no main stat.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Assertions;

public class StatDetail : MonoBehaviour
{

    public Text statTxt;
    public Text valueTxt;
    public Text bonusText;
    public Image statImg;
    public StatType statType;
    float value;


    public void Initialize(Sprite _sprite, StatType _statType, float _value, bool _showPercentage = false)
    {
        statType = _statType;
        value = _value;
        statImg.sprite = _sprite;
        if (statTxt != null)
        {
            statTxt.text = RebornLocalization.Get(_statType.ToString());
            statTxt.ArabicFix();
        }
        if (_showPercentage)
        {
            // Percentage mode treats the value as a multiplier: 1.25 gives (0.25 * 100) = 25,
            // shown as "25 %". The int cast truncates toward zero.
            int percentValue = (int)((value-1) * 100f);
            valueTxt.text = string.Format("{0} %", percentValue);
        }
        else
        {
            valueTxt.text = ((int)value).ToString();
        }
        if(bonusText != null)
        {
            bonusText.gameObject.SetActive(false);
        }
    }

    public void InitializeNullMainStat()
    {
        statImg.gameObject.SetActive(false);
        if (statTxt != null)
        {
            statTxt.gameObject.SetActive(false);
        }
        valueTxt.gameObject.SetActive(false);
        if (bonusText != null)
        {
            bonusText.gameObject.SetActive(false);
        }
    }

    public void Initialize(EquipableItemDefinition _item)
    {
        FighterStatModifierSO.SerializableFighterStatModifier mainStat = _item.GetMainStat();
        if (mainStat != null)
        {
            // Non-additive stats are shown as percentages and additive ones as plain numbers; 0 is
            // passed to GetValue.
            Initialize(mainStat.statModifier.fighterStat.sprite, mainStat.GetStatType(), mainStat.GetValue(0), !mainStat.isAdditive);
        }
        else
        {
            InitializeNullMainStat();
        }
    }

    public void SetBonusIfAvailable(Dictionary<StatType, float> _statBonus)
    {
        if (_statBonus != null && _statBonus.ContainsKey(statType) && bonusText!=null)
        {
            bonusText.gameObject.SetActive(true);
            // The bonus is the stored value times this stat type's ratio, rounded: value 40 with
            // ratio 0.15 shows "+6". Nothing changes when the dictionary is null or lacks the
            // type.
            float bonusStat = value * _statBonus[statType];
            bonusText.text = string.Format("+{0}", Mathf.RoundToInt(bonusStat));
        }
    }

}
