/*
 * Shows a skill's icon and its point cost at the fighter's current level of that skill, or a
 * placeholder sprite with the cost hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillPreviewInfo : MonoBehaviour
{    
    public Image skillIcon;
    public Text skillPoints;
    public Sprite noSkillSprite;	

    public void Initialize(ActiveSkillSO _skillSO, FighterData _fighterData)
    {
        skillIcon.sprite = _skillSO.spriteIcon;

        int level = _fighterData.GetSkillLevel(_skillSO.ID(), false, false);
        // The cost shown is the skill's point value at the level read from the fighter data.
        int points = _skillSO.GetSkillPoints(level);

        skillPoints.text = points.ToString();
    }

    public void ToggleOff()
    {
        skillIcon.sprite = noSkillSprite;
        skillPoints.transform.parent.gameObject.SetActive(false);
    }
}
