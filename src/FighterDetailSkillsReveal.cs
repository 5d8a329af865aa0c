/*
 * Shows a fighter's two skill choices side by side and hides the single-skill view while they are
 * shown. Clicking the description button opens the skill selection window in preview mode.
 * Initialize stores the fighter, both skills and the level that the click handler uses, so it must
 * run before the button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class FighterDetailSkillsReveal : MonoBehaviour 
{
    #region Fields
    [SerializeField] private Image m_skill0Img;
    [SerializeField] private Image m_skill1Img;
    [SerializeField] private FighterDetailSkill m_relatedSkillDetail;
    [SerializeField] private Text m_levelTxt;
    [SerializeField] private RebornButton skillDescriptionButton;

    private FighterData m_fighterData;
    private SkillScriptableObject m_skill0;
    private SkillScriptableObject m_skill1;
    private int m_skillLevel;
    #endregion

    #region Unity Methods
    private void OnEnable()
    {
        // The handler is subscribed only while enabled, and OnDisable removes it again, so a
        // hidden reveal cannot open the preview and re-enabling never adds a duplicate handler.
        this.skillDescriptionButton.OnClickEvent += OnSkillDescriptionButtonClicked;
    }
    private void OnDisable()
    {
        this.skillDescriptionButton.OnClickEvent -= OnSkillDescriptionButtonClicked;
    }
    #endregion

    #region Methods
    public void Initalize(FighterData fighterData,SkillScriptableObject skill0, SkillScriptableObject skill1, int skillLvl)
    {
        this.gameObject.SetActive(true);
        m_fighterData = fighterData;
        m_skill0 = skill0;
        m_skill1 = skill1;
        m_skillLevel = skillLvl;

        // Both skills must be non-null, because their icons are read without a check.
        m_skill0Img.sprite = skill0.spriteIcon;
        m_skill1Img.sprite = skill1.spriteIcon;
        m_relatedSkillDetail.Toggle(false);

        if (this.m_levelTxt != null)
        {
            this.m_levelTxt.transform.parent.gameObject.SetActive(true);
            this.m_levelTxt.text = (skillLvl + 1).ToString();
        }
    }

    public void ToggleOff()
    {
        this.gameObject.SetActive(false);
    }
    #endregion

    #region Events
    private void OnSkillDescriptionButtonClicked(GameObject _source)
    {
        CityHud.Instance.skillSelectionWindow.OpenForPreview(m_fighterData, m_skillLevel, new SkillScriptableObject[] { m_skill0, m_skill1 });
    }
    #endregion
}
