/*
 * Fills a stat bonus badge with the stat's sprite and a percentage label, and tints both with the
 * bonus color of the combat HUD found by tag.
 */
using UnityEngine;
using UnityEngine.UI;

public class FighterStatBonus : MonoBehaviour
{
    public Image classIcon;

    public Text quantityText;

    public void Initialize(FighterStatSO _stat, float _bonus)
    {
        Color bonusColor = GameObject.FindGameObjectWithTag("HudCamera").GetComponent<NewCombatHud>().bonusColor;
 
        classIcon.sprite = _stat.sprite;
        // A bonus of 0.25 becomes 25 and reads "+25%".
        quantityText.text = string.Format("+{0}%", Mathf.RoundToInt(_bonus * 100f));

        Image image = classIcon;
        Text text = quantityText;

        image.color = bonusColor;
        text.color = bonusColor;
    }
}
