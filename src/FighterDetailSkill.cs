/*
 * Shows one skill icon with an optional level badge and tooltip button, and can reset it to its
 * empty look. Awake keeps the sprite set in the editor so that EmptySkill can restore it.
 * Initialize swaps in the skill's icon and passes the skill and level to the tooltip button if the
 * object has one.
 */
using UnityEngine;
using UnityEngine.UI;

public class FighterDetailSkill : MonoBehaviour 
{
    public Image skillImg;
    public Image revealIcon;
    public Text levelTxt;

    private Sprite originalSprite = null;
    private SkillTooltipButton skillTooltipButton = null;

    #region Methods
    void Awake()
    {
        this.originalSprite = this.skillImg.sprite;
        this.skillTooltipButton = base.GetComponent<SkillTooltipButton>();
        if (this.revealIcon != null)
        {
            this.revealIcon.gameObject.SetActive(false);
        }
    }

    public void Initialize(SkillScriptableObject _skill, int _skillLvl)
    {
		this.skillImg.sprite = _skill.spriteIcon;
		if(this.levelTxt != null)
        {
            this.levelTxt.transform.parent.gameObject.SetActive(true);
            // Levels are zero-based in code and shown one-based, so level 0 reads "1".
            this.levelTxt.text = (_skillLvl + 1).ToString();
		}

        // The button is fetched again here in case Initialize runs before Awake, such as on an
        // object that has not yet been activated.
        if(this.skillTooltipButton == null)
        {
            this.skillTooltipButton = base.GetComponent<SkillTooltipButton>();
        }

        if (this.skillTooltipButton != null)
        {
            this.skillTooltipButton.btn.interactable = true;
            this.skillTooltipButton.skill = _skill;
            this.skillTooltipButton.skillLvl = _skillLvl;
        }
    }

	public void EmptySkill() 
	{
		this.skillImg.sprite = this.originalSprite;
		// As in Initialize, levelTxt is optional.
		if (this.levelTxt != null)
		{
			this.levelTxt.transform.parent.gameObject.SetActive(false);
		}

        if (this.skillTooltipButton != null)
        {
            this.skillTooltipButton.btn.interactable = false;
        }
    }

    public void Toggle(bool _toggle)
    {
        this.gameObject.SetActive(_toggle);
    }

    public void ToggleRevealIcon(bool _toggle)
    {
        if(this.revealIcon != null)
        {
            this.revealIcon.gameObject.SetActive(_toggle);
            if (_toggle)
            {
                // With no material set, the icon falls back to the default UI material.
                this.revealIcon.material = null;
            }
        }
    }
    #endregion
}
