/*
 * Shows one skill choice with its icon, localized name and level-0 description. A static field
 * shared by all rows tracks the selection, so selecting a row turns it yellow and greys the one
 * selected before.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillSelectionDevelopmentRow : MonoBehaviour
{
    public Image icon;
    public Text nameLabel;
    public Text descriptionLabel;
    public Image background;
    public Button button;

    /// <summary>
    /// Shared by every row instance, so at most one row is yellow at a time.
    /// </summary>
    static SkillSelectionDevelopmentRow currentSelected;
	
	public void Initialize(SkillScriptableObject _skill)
    {
        icon.sprite = _skill.spriteIcon;
        nameLabel.text = RebornLocalization.Get(_skill.nameKey);
        descriptionLabel.text = _skill.GetLocalizedDescriptionWithValues(0);
    }

    public void Select()
    {
        if(currentSelected != null)
        {
            currentSelected.Unselect();
        }

        currentSelected = this;
        background.color = Color.yellow;
    }

    void Unselect()
    {
        background.color = Color.grey;
    }
}
