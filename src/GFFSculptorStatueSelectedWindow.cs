/*
 * Building detail window for sculptor statues. Open lists the localized names of the buildings the
 * statue's bonus applies to, by cloning a hidden text template, or hides the list when the bonus
 * is global. Close destroys those clones. CreateRows fills in the description, the bonus as a
 * whole percentage and, for fighter-stat bonuses, a special property name and icon loaded from
 * Resources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class GFFSculptorStatueSelectedWindow : GFFBuildingSelectedWindow {
    public Text description;
    public Text bonus;
    public Text specialProperty;
    public Image specialPropertyIcon;
    public GameObject compatibleBuildingsParent;
    public Text compatibleBuildingNameTemplate;
    List<Text> buildingNameTexts = new List<Text>();

    public override void Open(Building _selectedBuilding) {
        base.Open(_selectedBuilding);
        errorGrp.gameObject.SetActive(false);
        // The cast result is used without a null check, so the selected building must be a
        // SculptorStatue here.
        var statueBuilding = myBuilding as SculptorStatue;
        if (statueBuilding.bonusIsGlobal) {
            compatibleBuildingsParent.gameObject.SetActive(false);
        }
        else {
            compatibleBuildingsParent.gameObject.SetActive(true);
            // The template is shown while cloning so the clones start active, then hidden again
            // after the loop.
            compatibleBuildingNameTemplate.gameObject.SetActive(true);
            foreach (var building in statueBuilding.compatibleBuildings) {
                var text = Instantiate(compatibleBuildingNameTemplate);
                text.transform.SetParent(compatibleBuildingNameTemplate.transform.parent, false);
                text.text = string.Format("- {0}", RebornLocalization.Get(building.nameKey));
                RebornLocalizationExt.ArabicFix(text);
                buildingNameTexts.Add(text);
            }
            compatibleBuildingNameTemplate.gameObject.SetActive(false);
        }
    }

    protected override void CreateRows(int _nextLevel) {
        SculptorStatue sculptor = myBuilding as SculptorStatue;
        if (sculptor != null) {
            description.text = RebornLocalization.Get(myBuilding.descriptionKey);
            RebornLocalizationExt.ArabicFix(description);
            // The bonus is stored as a fraction: 0.15 becomes 15 and is formatted with "0", which
            // rounds to a whole number and is passed as the "_BONUS" argument.
            float value = sculptor.GetBonusValue() * 100f;
            string text = value.ToString("0");
            // A zero bonus clears the text instead of showing "0".
            if (sculptor.GetBonusValue() == 0f) {
                bonus.text = String.Empty;
            } else {
                bonus.text =
                RebornLocalization.Get("_BONUS", new string[] { text });
                RebornLocalizationExt.ArabicFix(bonus);
                bonus.color = CityHud.Instance.bonusTextColor;
            }
            string random = sculptor.GetStatueRandomProperty();

            if (random != null) {
                specialPropertyIcon.gameObject.SetActive(true);
                if (sculptor.bonusType == BonusTypes.FIGHTER_STATS) {
                    // The stat asset is loaded by name from the "Fighter Stats" Resources folder;
                    // if none is found, the text and sprite keep their previous values.
                    string _path = string.Format("Fighter Stats/{0}", random);
                    FighterStatSO _fighterStat = Resources.Load<FighterStatSO>(_path);
                    if (_fighterStat != null) {
                        specialProperty.text = RebornLocalization.Get(_fighterStat.statType.ToString());
                        RebornLocalizationExt.ArabicFix(specialProperty);
                        specialPropertyIcon.sprite = _fighterStat.sprite;
                    }
                }
            } else {
                specialPropertyIcon.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// The clones are destroyed and the list emptied so the next Open starts from an empty list.
    /// </summary>
    public override void Close(bool _withAnimation = true) {
        base.Close(_withAnimation);
        foreach (var text in buildingNameTexts) {
            Destroy(text.gameObject);
        }
        buildingNameTexts.Clear();
    }
}
