/*
 * Fills one skill slot of a fighter's developer panel. The slot's unlockType picks a position
 * among the keys of the fighter's active or passive skill collection, and the skill asset is
 * loaded through FighterManager. Icon, name, description and level dropdown are then set from that
 * asset. Changing the dropdown levels the skill up and resets FighterDeveloperWindow, and the
 * select button opens the window's skills picker with the current skill, level and passive flag.
 * Initialize adds listeners without removing earlier ones, so Close has to run before the next
 * Initialize or the handlers stack up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillDevelopmentInfo : MonoBehaviour
{
    /// <summary>
    /// Picks the slot: ActiveSkill1 and ActiveSkill2 read positions 0 and 1 of the active keys, and
    /// PassiveSkill1 to PassiveSkill3 read positions 0 to 2 of the passive keys.
    /// </summary>
    public UnlockTypes unlockType;

    public Image skillIcon;
    public Text nameLabel;
    public Text descriptionLabel;
    public Dropdown levelDropdown;
    public Button selectSkillButton;
    public Button cleanSkill;

    bool canSelect;

	// Use this for initialization
	public void Initialize (FighterData _fighter, FighterDeveloperWindow _developerWindow, bool _canSelect = true)
    {
        gameObject.SetActive(true);
        canSelect = _canSelect;

        bool passive = false;
        string skillId = null;

        // Keys are copied into arrays so a slot can be read by position, in the order the Keys
        // collection yields them. A null collection gives a zero-length array.
        string[] activeSkills = new string[_fighter.activeSkills != null ? _fighter.activeSkills.Keys.Count : 0];
        string[] passiveSkills = new string[_fighter.passiveSkills != null ? _fighter.passiveSkills.Keys.Count : 0];

        if (_fighter.activeSkills != null)
        {
            _fighter.activeSkills.Keys.CopyTo(activeSkills, 0);
        }
        if (_fighter.passiveSkills != null)
        {
            _fighter.passiveSkills.Keys.CopyTo(passiveSkills, 0);
        }

        if (unlockType == UnlockTypes.ActiveSkill1)
        {
            if (_fighter.activeSkills != null && _fighter.activeSkills.Count > 0)
            {
                skillId = activeSkills[0];
            }
        }
        else if (unlockType == UnlockTypes.ActiveSkill2)
        {
            if (_fighter.activeSkills != null && _fighter.activeSkills.Count > 1)
            {
                skillId = activeSkills[1];
            }
        }
        else if (unlockType == UnlockTypes.PassiveSkill1)
        {
            if (_fighter.passiveSkills != null && _fighter.passiveSkills.Count > 0)
            {
                skillId = passiveSkills[0];
            }
            // passive is set even when the slot is empty, because the select button below still
            // passes it on, so an empty passive slot opens the passive picker.
            passive = true;
        }
        else if (unlockType == UnlockTypes.PassiveSkill2)
        {
            if (_fighter.passiveSkills != null && _fighter.passiveSkills.Count > 1)
            {
                skillId = passiveSkills[1];
            }
            passive = true;
        }
        else if (unlockType == UnlockTypes.PassiveSkill3)
        {
            if (_fighter.passiveSkills != null && _fighter.passiveSkills.Count > 2)
            {
                skillId = passiveSkills[2];
            }
            passive = true;
        }

        SkillScriptableObject skill = null;
        int skillLevel = 0;

        // An empty slot leaves skillId null and falls through to the placeholder branch, which
        // shows the enum name.
        if(!string.IsNullOrEmpty(skillId))
        {
            skill = FighterManager.Instance.LoadSkill(skillId, passive);

            if(skill != null)
            {
                skillLevel = _fighter.GetSkillLevel(skillId, passive);
                skillIcon.sprite = skill.spriteIcon;
                nameLabel.text = RebornLocalization.Get(skill.nameKey);
                descriptionLabel.text = skill.GetLocalizedDescriptionWithValues(skillLevel);

                // The value is set before the listener is attached, so this first assignment
                // cannot call LevelUpSkill.
                levelDropdown.value = skillLevel;
                // The dropdown value is read when it changes: picking option 3, for example, calls
                // LevelUpSkill(skillId, passive, 3).
                levelDropdown.onValueChanged.AddListener(delegate { _fighter.LevelUpSkill(skillId, passive, levelDropdown.value); FighterDeveloperWindow.Reset(); });
                cleanSkill.gameObject.SetActive(false);

            }
            else
            {
                if(canSelect)
                {
                    cleanSkill.gameObject.SetActive(true);
                }
                else
                {
                    cleanSkill.gameObject.SetActive(false);
                }
                nameLabel.text = "<color=red>ERROR LOADING SKILL: " + skillId + "</color>";
                // The handler does not check which list holds the id that failed to load, so it
                // removes it from both. It then closes the developer window and reopens it with
                // its stored fighter and menu to rebuild the slots.
                cleanSkill.onClick.AddListener(() => 
                {
                    _fighter.RemoveSkill(skillId,passive);
                    _fighter.RemoveSkill(skillId, !passive);
                    _developerWindow.Close();
                    _developerWindow.Open(_developerWindow.MyFighterData, _developerWindow.MyDeveloperMenu);
                });
            }
        }
        else
        {
            skillIcon.sprite = null;
            nameLabel.text = unlockType.ToString();
            descriptionLabel.text = unlockType.ToString() + " Description";
            // The placeholder branch leaves cleanSkill's visibility as it was.
            levelDropdown.value = 0;
        }


        if (canSelect)
        {
            // skill and skillLevel are captured here. For an empty slot they are null and 0, so
            // the picker opens with no current skill to replace.
            selectSkillButton.onClick.AddListener(() => { _developerWindow.skillsWindow.Open(_fighter, skill, skillLevel, passive); });
        }
	}

    /// <summary>
    /// Drops every listener Initialize may have added; the GameObject stays active.
    /// </summary>
    public void Close()
    {
        selectSkillButton.onClick.RemoveAllListeners();
        levelDropdown.onValueChanged.RemoveAllListeners();
        cleanSkill.onClick.RemoveAllListeners();
    }
}
