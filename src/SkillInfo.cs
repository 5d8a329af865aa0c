/*
 * Fills one skill card from a skill asset: its icon, its localized name and its description for
 * the given level, plus a level badge. The Skill property keeps the asset so a click handler can
 * report which skill the card shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillInfo : MonoBehaviour
{

    public Image skillImage;
    public Text skillName;
    public Text skillDesc;
    public Text skilllevelText;
    
    public RebornButton selectButton;
    public GameObject levelBadge;

    public SkillScriptableObject Skill { get; private set; }

    public void Initialize(SkillScriptableObject _skill, int _skillLevel)
    {
        Skill = _skill;
        skillImage.sprite = _skill.spriteIcon;
        if (skillName != null)
        {
            skillName.text = RebornLocalization.Get(_skill.nameKey);
            skillName.ArabicFix();
        }
        skillDesc.text = _skill.GetLocalizedDescriptionWithValues(_skillLevel);
        skillDesc.ArabicFix();
        levelBadge.gameObject.SetActive(true);
        // Levels are zero-based here, so level 0 shows as "1".
        skilllevelText.text = ((_skillLevel+1)).ToString();
    }
}
