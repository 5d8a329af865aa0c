/*
 * Lets a developer replace a fighter's skill in one slot. Open loads every active or passive skill
 * asset from Resources, keeps those listed as available for the fighter's class and visual prefab,
 * and clones a row from the template for each. Clicking a row records it in selectedSkill. Select
 * removes the slot's current skill and any existing copy of the chosen one, then adds the chosen
 * skill at the old level. Unselect only removes the current skill. Close clears the listeners,
 * destroys the cloned rows and unloads unused assets, so it must run before Open is called again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillSelectionDevelopmentWindow : MonoBehaviour
{
    public Button selectButton;
    public Button unselectButton;
    public Button closeButton;

    public SkillSelectionDevelopmentRow skillRowTemplate;


    SkillScriptableObject selectedSkill;
    List<SkillSelectionDevelopmentRow> createdRows = new List<SkillSelectionDevelopmentRow>();
    
	public void Open (FighterData _myFighter, SkillScriptableObject _currentSkill, int _currentSkillLevel, bool _passive)
    {
        gameObject.SetActive(true);
        selectedSkill = null;

        List<SkillScriptableObject> skisSearched = new List<SkillScriptableObject>();
        if (_passive)
        {
            skisSearched.AddRange(Resources.LoadAll<SkillScriptableObject>("Skills/Passive/"));
        }
        else
        {
            skisSearched.AddRange(Resources.LoadAll<SkillScriptableObject>("Skills/Active/"));
        }

        // Assets whose name contains an underscore are dropped before the availability check.
        skisSearched.RemoveAll(x => x.name.Contains("_"));
        // The template is enabled while cloning so each clone starts active, and it is hidden
        // again after the loop.
        skillRowTemplate.gameObject.SetActive(true);

        FighterManager.GladiatorClass fighterClass = FighterManager.Instance.GetFighterClass(_myFighter.type);
        FighterManager.CharacterInfo characterInfo = fighterClass.GetCharacterInfo(_myFighter.visualPrefab);

        List<StaticLootItem> skillsToShow = _passive ? characterInfo.availablePassiveSkills : characterInfo.availableActiveSkills;

        foreach (SkillScriptableObject skill in skisSearched)
        {
            bool showSkill = false;
            // Linear match on ID against the character's allowed list. An asset whose ID is
            // missing from that list gets no row.
            foreach (StaticLootItem item in skillsToShow)
            {
                if (item.ID == skill.ID())
                {
                    showSkill = true;
                    break;
                }
            }

            if (!showSkill)
            {
                continue;
            }

            // Local copy captured by this row's click handler.
            SkillScriptableObject auxSkill = skill;

            SkillSelectionDevelopmentRow newRow = Instantiate(skillRowTemplate);
            newRow.transform.SetParent(skillRowTemplate.transform.parent, false);
            newRow.Initialize(auxSkill);
            createdRows.Add(newRow);
            newRow.button.onClick.AddListener(() => 
            {
                selectedSkill = auxSkill;
                newRow.Select();
            });
        }

        skillRowTemplate.gameObject.SetActive(false);

        selectButton.onClick.AddListener(() => 
        {
            if (selectedSkill == null)
            {
                return;
            }

            if(_currentSkill != null && _myFighter.SkillExist(_currentSkill.ID(), _passive))
            {
                _myFighter.RemoveSkill(_currentSkill.ID(), _passive);
            }

            // Removing any existing copy of the chosen id first keeps it from appearing twice in
            // the list.
            if(_myFighter.SkillExist(selectedSkill.ID(), _passive))
            {
                _myFighter.RemoveSkill(selectedSkill.ID(), _passive);
            }

            // The new skill takes the level of the skill it replaces, or 0 when the slot was
            // empty.
            _myFighter.AddNewSkill(selectedSkill.ID(), _passive, _currentSkillLevel);

            Close();
            FighterDeveloperWindow.Reset();
        });

        unselectButton.onClick.AddListener(() => 
        {
            // With no current skill, Unselect does nothing and the window stays open.
            if(_currentSkill != null)
            {
                if (_myFighter.SkillExist(_currentSkill.ID(), _passive))
                {
                    _myFighter.RemoveSkill(_currentSkill.ID(), _passive);
                }
                Close();
                FighterDeveloperWindow.Reset();
            }
        });

        closeButton.onClick.AddListener(() => { Close(); });
    }

    public void Close()
    {
        selectButton.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();
        unselectButton.onClick.RemoveAllListeners();

        foreach (SkillSelectionDevelopmentRow row in createdRows)
        {
            row.button.onClick.RemoveAllListeners();
            Destroy(row.gameObject);
        }

        createdRows.Clear();

        gameObject.SetActive(false);
        Resources.UnloadUnusedAssets();
    }
}
