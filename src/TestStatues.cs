/*
 * Tests how often each fighter unlock group is drawn from a StaticLootTable loaded from Resources.
 * Items are filtered to the groups unlocked at testHqLevel, and the draws are counted into one
 * field per group.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TestStatues : MonoBehaviour
{

    private const string FIGHTER_TYPES_TABLE_PATH = "LootTables/InitialTable/FighterClassTableTestScene";

    public FighterTypeUnlockSO fighterTypeUnlockTable;


    public int testHqLevel;
    /// <summary>
    /// Compared against an int counter, so 2.5 runs three draws (i = 0, 1, 2).
    /// </summary>
    public float numberOfIterations;

    int ss_male;
    int ss_female;

    int spear_male;

    int dual_female;

    int th_male;
    int th_female;
    int th_dumb;

    private FighterTypeUnlockSO.UnlockGroup selectedFigtherGroup = FighterTypeUnlockSO.UnlockGroup.NONE;
    private FighterTypes selectedFighterType = FighterTypes.ALL;

    public void RunTest()
    {


        // Each item's ID is parsed as an UnlockGroup member name; Enum.Parse throws if the ID
        // names no member. The unlocked groups are fetched again for every item checked.
        System.Predicate<GenericLootInfo> _getUnlockedGroup = delegate (GenericLootInfo _lootInfo) {
            List<FighterTypeUnlockSO.UnlockGroup> _groups = fighterTypeUnlockTable.GetUnlocksGroups(testHqLevel, true);
            FighterTypeUnlockSO.UnlockGroup _unlockGroup = (FighterTypeUnlockSO.UnlockGroup)Enum.Parse(typeof(FighterTypeUnlockSO.UnlockGroup), _lootInfo.ID);
            return _groups.Contains(_unlockGroup);
        };

        StaticLootTable fighterTypesLootTable = Resources.Load<StaticLootTable>(FIGHTER_TYPES_TABLE_PATH);
        // Counters are zeroed so each run reports only its own draws.
        ss_male = 0;
        ss_female = 0;
        dual_female = 0;
        spear_male = 0;
        th_dumb = 0;
        th_male = 0;
        th_female = 0;
        RandomItemOptions query = null;
        StaticLootItem retVal = null;

        for (int i = 0; i < numberOfIterations; i++)
        {
            // A new query on each pass; its empty tag lets RandomItem fill in the table's own tag.
            // The level of -1 has no effect, because StaticLootTable ignores the variable.
            query = new RandomItemOptions(Rarity.NONE, string.Empty, false);
            retVal = fighterTypesLootTable.RandomItem(query, -1, _getUnlockedGroup);
            selectedFigtherGroup = (FighterTypeUnlockSO.UnlockGroup)Enum.Parse(typeof(FighterTypeUnlockSO.UnlockGroup), retVal.ID);
            selectedFighterType = this.fighterTypeUnlockTable.SearchUnlockGroup(selectedFigtherGroup).fighterType;
            switch (selectedFigtherGroup)
            {
                case FighterTypeUnlockSO.UnlockGroup.SS_MALE:
                    ss_male++;
                    break;
                case FighterTypeUnlockSO.UnlockGroup.SS_FEMALE:
                    ss_female++;
                    break;
                case FighterTypeUnlockSO.UnlockGroup.DW_FEMALE:
                    dual_female++;
                    break;
                case FighterTypeUnlockSO.UnlockGroup.SP_MALE:
                    spear_male++;
                    break;
                case FighterTypeUnlockSO.UnlockGroup.TH_DUMB:
                    th_dumb++;
                    break;
                case FighterTypeUnlockSO.UnlockGroup.TH_MALE:
                    th_male++;
                    break;
                case FighterTypeUnlockSO.UnlockGroup.TH_FEMALE:
                    th_female++;
                    break;
                // Groups without a counter of their own are drawn but not counted.
                default:
                    break;
            }
        }
    }
}
