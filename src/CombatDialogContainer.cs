/*
 * Sets its text to the localized string for a key, then applies the Arabic text fix.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombatDialogContainer : MonoBehaviour
{
    public Text text;

    public void Init(string _textKey)
    {
        text.text = RebornLocalization.Get(_textKey);
        RebornLocalizationExt.ArabicFix(text);
    }
}
