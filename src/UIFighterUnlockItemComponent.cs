/*
 * Draws one node of a fighter's evolution track for a given unlock. Rank-up nodes show the rank
 * number and the fighter's class sprite. Other nodes show level and rank, plus an icon that is the
 * chosen skill's sprite when a skill fills that slot. They look unlocked or locked depending on
 * how the node's meta level compares with the fighter's, and locked nodes show a skill reveal slot
 * when the reveal controller reports one. A progress slider and its indicator show how far the
 * fighter is toward the next unlock. Init must run first, since locked nodes reach the reveal
 * controller through the stored evolution view.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIFighterUnlockItemComponent : MonoBehaviour {

    public Image UnlockeableImage;
    public Text LevelText;
    public Text RankText;
    public Slider ProgressSlider;
    public GameObject Glow;
    public GameObject Indicator;

    public Image badgeImg;
    public Text badgeTxt;

	[Header("Rank Up base")]
    public Text RankUPRankText;
    public Image TypeGladidatorImage;

    [SerializeField] private FighterDetailSkillsReveal m_skillRevealSlot;

    /// <summary>
    /// Set by Init and read by ConfigureComponent to reach the skill reveal controller for locked
    /// nodes.
    /// </summary>
    private FighterEvolutionView m_fighterEvolutionView;

    public void Init(FighterEvolutionView fighterEvolutionView)
    {
        m_fighterEvolutionView = fighterEvolutionView;

		if (UnlockeableImage != null){
			UnlockeableImage.gameObject.SetActive(true);
		}
		if (LevelText != null){
			LevelText.gameObject.SetActive(true);
		}
		if (RankText != null){
			RankText.gameObject.SetActive(true);
		}
        if (Indicator != null)
        {
            // Init makes the image and both texts visible again but hides the progress indicator;
            // GetSliderValue turns it back on when progress is partial.
            Indicator.SetActive(false);
        }

    }

    public void ConfigureComponent(int itemMetaLevel, UnlockTypes unlockType, int unlockLevel, FighterData fighter, int nextUnlockMetalevel){

        if (m_skillRevealSlot != null)
        {
            // The reveal slot is switched off on every configure and only set up again when a
            // locked node's skill is revealed.
            m_skillRevealSlot.ToggleOff();
        }   

        int fighterMetaLevel = fighter.GetMetaLevel();

        if(unlockType == UnlockTypes.RankUp)
        {
            if (RankUPRankText != null)
            {
                RankUPRankText.text = (FighterManager.Instance.GetLevelDataFromMetaLevel(itemMetaLevel).rank + 1).ToString();
            }
            if (TypeGladidatorImage != null)
            {
                TypeGladidatorImage.overrideSprite =  FighterManager.Instance.GetClassSprite(fighter.type);
            }
        }
        else{
			if (LevelText != null)
			{
				LevelText.text = RebornLocalization.Get("_LEVEL") + " " + (FighterManager.Instance.GetLevelDataFromMetaLevel(itemMetaLevel).lvl + 1).ToString();
				LevelText.ArabicFix();
			}
			if (RankText != null)
			{
				RankText.text = RebornLocalization.Get("_RANK") + " " + (FighterManager.Instance.GetLevelDataFromMetaLevel(itemMetaLevel).rank + 1).ToString();
				RankText.ArabicFix();
			}
            
            if (UnlockeableImage != null)
            {
                bool selectedSkill;
                // The node counts as unlocked when its meta level is at or below the fighter's.
                // Clearing the materials puts the image, badge image and badge text back on the
                // default UI material.
                if (itemMetaLevel <= fighterMetaLevel)
                {
                    UnlockeableImage.overrideSprite = GetActiveSkillSprite(unlockType, fighter, out selectedSkill);
                    UnlockeableImage.gameObject.SetActive(true);
                    UnlockeableImage.material = null;
                    badgeImg.material = null;
                    badgeTxt.material = null;
                    Glow.SetActive(true);
                }
                else
                {
                    Glow.SetActive(false);
                    UnlockeableImage.overrideSprite = GetActiveSkillSprite(unlockType, fighter, out selectedSkill);
                    UnlockeableImage.gameObject.SetActive(true);
    
                    SkillsRevealController skillRevealController = m_fighterEvolutionView.GetSkillsRevealController();
                    int unlockRevealLevel = 0;

                    bool skillUnlockRevealed = skillRevealController.IsSkillUnlockRevealeded(fighter, unlockType, out unlockRevealLevel);

                    // A revealed locked slot hides the plain icon and lets the reveal slot show
                    // the skill at unlockRevealLevel.
                    if (skillUnlockRevealed)
                    {
                        skillRevealController.ConfigureSkillRevealSlot(fighter, m_skillRevealSlot, unlockRevealLevel, unlockLevel);                        
                        UnlockeableImage.gameObject.SetActive(false);
                    }
                }

                // The badge shows the one-based unlock level (unlockLevel 2 shows "3"), and only
                // when a chosen skill's sprite was used.
                if (selectedSkill)
                {
                    badgeTxt.text = (unlockLevel + 1).ToString();
                    badgeImg.gameObject.SetActive(true);
                }
            }
        }
        if (ProgressSlider != null)
        {
            // Nodes behind the fighter, or at meta level 49, show progress toward the next unlock.
            // Other nodes show an empty bar with the indicator hidden.
            if(itemMetaLevel < fighterMetaLevel || itemMetaLevel == 49)
            {
                ProgressSlider.value = GetSliderValue(fighterMetaLevel, nextUnlockMetalevel);
            }
            else if(itemMetaLevel >= fighterMetaLevel)
            {
                ProgressSlider.value = 0;
                Indicator.SetActive(false);
            }
         }

    }

    /**
     * Returns if the unlock type is a skill slot (actives and passives)
     */ 
    private static bool IsSkill(UnlockTypes unlockType)
    {
        bool isSkill = false;
        switch (unlockType)
        {
            case UnlockTypes.ActiveSkill1:
            case UnlockTypes.ActiveSkill2:
            case UnlockTypes.PassiveSkill1:
            case UnlockTypes.PassiveSkill2:
            case UnlockTypes.PassiveSkill3:
                isSkill = true;
                break;
        }
        return isSkill;
    }

    #region Protected methods

    /// <summary>
    /// Below the target, returns initLevel / finalLevel with the indicator shown; 12 of 20 gives
    /// 0.6. At or past the target, returns 1 and hides the indicator.
    /// </summary>
    protected float GetSliderValue(int initLevel, int finalLevel){
        float value = 0;
        if (initLevel > finalLevel){
            value = 1;
            Indicator.SetActive(false);
        }
        else if(initLevel == finalLevel){
            value = 1;
            Indicator.SetActive(false);
        }else{
            value = (float)decimal.Divide(initLevel,finalLevel);
            Indicator.SetActive(true);
        }
        return value;
    }
    /// <summary>
    /// Picks the icon for an unlock slot. By default this is the unlock type's own icon, replaced
    /// by a skill's sprite when the fighter has a skill at that slot's index. _selectedSkill
    /// reports whether the replacement happened.
    /// </summary>
    public static Sprite GetActiveSkillSprite(UnlockTypes unlockType, FighterData fighter, out bool _selectedSkill)
    {
        bool selectedSkill = false;
        Sprite unlockTypeSprite = FighterManager.Instance.GetUnlockTypeIcon(unlockType);

        List<SkillScriptableObject> activeSkillsList = new List<SkillScriptableObject>();
        List<SkillScriptableObject> passiveSkillsList = new List<SkillScriptableObject>();


        Dictionary<string, int> skillList = fighter.GetSkillList(false);
        Dictionary<string, int> compoundSkillList = fighter.GetSkillList(true);

        // Skills from GetSkillList(false) fill the active list and those from GetSkillList(true)
        // fill the passive list. Null loads are skipped, so list indices follow the dictionary's
        // enumeration order over the skills that loaded.
        foreach (KeyValuePair<string, int> kv in skillList)
        {
            var skill = FighterManager.Instance.LoadSkill(kv.Key);
            if (skill != null) activeSkillsList.Add(skill);
        }

        foreach (KeyValuePair<string, int> kv in compoundSkillList)
        {
            var skill = FighterManager.Instance.LoadSkill(kv.Key, true);
            if (skill != null) passiveSkillsList.Add(skill);
        }

        #region ActiveSkills selecinado
        //Uso el sprite de los skills activos seleccionados
        if (activeSkillsList.Count > 0)
        {

            // ActiveSkill1 and ActiveSkill2 read indices 0 and 1. With only one active skill
            // loaded, ActiveSkill2 keeps the default icon.
            switch (unlockType)
            {
                //En el caso de que el slot se corresponda a un skill activo
                case UnlockTypes.ActiveSkill1:
                    if (activeSkillsList[0] != null)
                    {
                        unlockTypeSprite = activeSkillsList[0].spriteIcon;
                        selectedSkill = true;
                    }
                    break;
                case UnlockTypes.ActiveSkill2:
                    if (activeSkillsList.Count > 1)
                    {
                        if (activeSkillsList[1] != null)
                        {
                            unlockTypeSprite = activeSkillsList[1].spriteIcon;
                            selectedSkill = true;
                        }
                    }
                    break;
				default:
					break;
            }

        }
        #endregion

        #region PassiveSkills selecinado
        //Uso el sprite de los skills pasivos seleccionados
        if (passiveSkillsList.Count > 0)
        {
            // PassiveSkill1 to PassiveSkill3 read indices 0 to 2. With two passive skills,
            // PassiveSkill3 fails the Count > 2 check and keeps the default icon.
            switch (unlockType)
            {
                //En el caso de que el slot se corresponda a un skill pasivo
                case UnlockTypes.PassiveSkill1:
                    if (passiveSkillsList[0] != null)
                    {
                        unlockTypeSprite = passiveSkillsList[0].spriteIcon;
                        selectedSkill = true;
                    }
                    break;
                case UnlockTypes.PassiveSkill2:
                    if (passiveSkillsList.Count > 1)
                    {
                        if (passiveSkillsList[1] != null)
                        {
                            unlockTypeSprite = passiveSkillsList[1].spriteIcon;
                            selectedSkill = true;
                        }
                    }
                    break;
                case UnlockTypes.PassiveSkill3:
                    if (passiveSkillsList.Count > 2)
                    {
                        if (passiveSkillsList[2] != null)
                        {
                            unlockTypeSprite = passiveSkillsList[2].spriteIcon;
                            selectedSkill = true;
                        }
                    }
                    break;
            }
        }
        #endregion

        _selectedSkill = selectedSkill;
        
        return unlockTypeSprite;
    }
    # endregion
}
