/*
 * Fills one row of a building's property panel: a label, an icon, the current value text, a
 * preview of the next value and two sliders for the building's current and next level. Each public
 * Initialize method formats the value texts in its own way (rank and meta level, plain or
 * percentage numbers, or experience) and then calls CommonInitialize. CommonInitialize sets the
 * level bars, label, icon, hammer marker and tooltip key, and activates the row. SetBonus has to
 * run after initialization, because CommonInitialize hides the bonus text each time.
 */
using UnityEngine;
using UnityEngine.UI;


public class BuildingPropertyRow : MonoBehaviour
{

    public Text value;// Current amount
    public Text nextValue; // Next Value.
    public Text message;
    public Slider barCurrent;
    public Slider barNext;
    public Image icon;
    public Image hammerImg;
    public string tooltipKey;
    public Text bonus;


    GFFTooltipButton btn;

    public void InitializeLvlRow(Building _building, string _message, Sprite _sprite, int _value, int _nextValue, int _maxValue, string _tooltipKey)
    {
        // A next value of -1 means there is nothing to preview, so the preview text is hidden.
        if (_nextValue == -1)
        {
            nextValue.gameObject.SetActive(false);
        }
        else
        {
            // Both values are shifted down by one before formatting, so a value of 1 reaches
            // GetReadableRankAndMetaLevel as 0.
            nextValue.text = FighterManager.Instance.GetReadableRankAndMetaLevel(_nextValue-1);
        }

        value.text = FighterManager.Instance.GetReadableRankAndMetaLevel(_value-1);

        CommonInitialize(_building, _message, _sprite, _value, _nextValue, _maxValue, _tooltipKey);
    }

    /// <summary>
    /// Forwards to InitializeFloatRow with the ints widened to float; _diffValue fills that
    /// method's _nextValue parameter.
    /// </summary>
    public void InitializeIntRow(Building _building, string _message, Sprite _sprite, int _value, int _diffValue, int _maxValue, string _tooltipKey, bool _isProduction = false, bool _percentage = false, bool _inverse = false)
    {
        InitializeFloatRow(_building, _message, _sprite, _value, _diffValue, _maxValue, _tooltipKey, _isProduction, _percentage, _inverse);
    }

    public void InitializeFloatRow(Building _building, string _message, Sprite _sprite, float _value, float _nextValue, float _maxValue, string _tooltipKey, bool _isProduction = false, bool _percentage = false, bool _inverse = false)
    {
        // The preview is hidden when there is no next value (-1) or when the current value already
        // equals the maximum.
        if (_nextValue == -1 || _value == _maxValue)
        {
            nextValue.gameObject.SetActive(false);
        }
        else
        {
            float nextValuePure = 0f;
            // With _inverse, the preview is the complement of the next fraction rather than a
            // difference: a next value of 0.25 shows as 0.75.
            if (_inverse)
            {
                _nextValue = (1f - _nextValue);
                nextValuePure = _nextValue;
            }
            else
            {
                // Without _inverse, the preview is the difference between the next and current
                // values: current 100 and next 150 give +50.
                nextValuePure = (_nextValue - _value);
            }

            if (!_percentage)
            {
                if (nextValuePure > 0)
                {
                    // "#,#0" groups thousands, and Replace turns group commas into dots, so 1234
                    // shows as "+1.234" where the culture's separator is a comma.
                    nextValue.text = string.Format("+{0:#,#0}", nextValuePure).Replace(",", ".");
                }
                else
                {
                    // Zero and negative differences get no plus sign; a negative number keeps its
                    // own minus.
                    nextValue.text = string.Format("{0:#,#0}", nextValuePure).Replace(",", ".");
                }
            }
            else
            {
                // Percentages are scaled by 100 and get no plus sign, so 0.15 shows as "15%".
                nextValue.text = string.Format("{0:#,#0}%", nextValuePure * 100).Replace(",", ".");
            }
        }

        if (_inverse)
        {
            // The current value is complemented as well, and CommonInitialize receives this
            // complemented value.
            _value = (1f - _value);
        }

        if (!_percentage)
        {
            // N0 rounds to whole numbers; dots replace the group commas as in the preview.
            value.text = string.Format("{0:N0}", _value).Replace(",", ".");
        }
        else
        {
            value.text = string.Format("{0:N0}%", _value * 100f).Replace(",", ".");
        }

        CommonInitialize(_building, _message, _sprite, _value, _nextValue, _maxValue, _tooltipKey, _isProduction, _inverse);
    }

    /// <summary>
    /// A _nextExp of -1 means the maximum: the current text shows the localized _MAX label and the
    /// preview is hidden. Otherwise only the gain is shown, as "+" followed by the amount.
    /// </summary>
    public void InitializeXpRow(Building _building, string _message, Sprite _sprite, int _currentExp, int _nextExp, int _totalExp, string _tooltipKey)
    {
        if (_nextExp == -1)
        {
            value.text = RebornLocalization.Get("_MAX");
            value.ArabicFix();
            nextValue.gameObject.SetActive(false);
        }
        else
        {
            value.gameObject.SetActive(false);
            nextValue.text = "+" + _nextExp.ToString("n0");
        }

        CommonInitialize(_building, _message, _sprite, _currentExp, _nextExp, _totalExp, _tooltipKey);
    }

    void CommonInitialize(Building _building, string _message, Sprite _sprite, float _value, float _nextValue, float _maxValue, string _tooltipKey, bool _isProduction = false, bool _inverse = false)
    {
        // The bar positions come from the building level, not from the passed values: level 3 of
        // 10 levels puts the current bar at 0.3 and the next bar at 0.4.
        int _level = _building.GetLevel();
        int _nextLevel = _level + 1;
        // This is held as a float so that the divisions below are not integer divisions.
        float _maxLevel = _building.buildTaskProperty.levels.Length;

        float _currentSlider = _level / _maxLevel;
        float _nextSlider = _nextLevel / _maxLevel;

        barCurrent.value = _currentSlider;
        // At the last level the next bar is hidden, and the bonus text is moved under the value
        // text, 20 units to its right.
        if (_currentSlider == 1)
        {
            barNext.gameObject.SetActive(false);

            if (bonus != null)
            {
                bonus.transform.SetParent(value.transform);
                bonus.transform.localPosition = Vector3.right * 20f;
            }
        }
        else
        {
            barNext.value = _nextSlider;
        }
        message.text = RebornLocalization.Get(_message);
        message.ArabicFix();
        icon.sprite = _sprite;

        tooltipKey = _tooltipKey;

        hammerImg.gameObject.SetActive(_isProduction);
        this.gameObject.SetActive(true);

        // The bonus text starts hidden on every initialization; only SetBonus shows it again.
        if (bonus != null)
        {
            bonus.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only a positive bonus is shown, as a rounded percent: 0.15 is shown as 15. A bonus of zero
    /// or less leaves the text hidden.
    /// </summary>
    public void SetBonus(float _bonus)
    {
        if (_bonus > 0f)
        {
            bonus.gameObject.SetActive(true);
            bonus.text = RebornLocalization.Get("_BONUS", Mathf.RoundToInt(_bonus*100f).ToString());
            bonus.ArabicFix();
            bonus.color = CityHud.Instance.bonusTextColor;
        }
    }
}
