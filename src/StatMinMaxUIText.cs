/*
 * Shows a stat as one value or a range, in a given colour, and switches the level-up particles on
 * and off.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatMinMaxUIText : MonoBehaviour
{
    public Text text;
    public ParticleSystem levelUpParticles;

    public void ActivateParticles()
    {
        levelUpParticles.gameObject.SetActive(true);
    }

    public void DeactivateParticles()
    {
        levelUpParticles.gameObject.SetActive(false);
    }

    public void SetStat(string _value, Color _color)
    {
        SetStat(_value, string.Empty, _color);
    }

    public void SetStat(string _firstValue, string _secondValue = "", Color _color = default)
    {
        // An empty second value or two equal values show only the first; otherwise it shows a
        // range such as "10 ~ 15".
        if (string.IsNullOrEmpty(_secondValue) || _firstValue == _secondValue)
        {
            text.text = _firstValue;
        }
        else
        {
            text.text = string.Format("{0} ~ {1}", _firstValue, _secondValue);
        }

        // The default colour, clear black with all channels at zero, becomes white, including when
        // it is passed explicitly.
        if (_color == default)
        {
            _color = Color.white;
        }

        text.color = _color;
    }
}
