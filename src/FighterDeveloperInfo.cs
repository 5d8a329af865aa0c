/*
 * Fills one developer-menu row for a fighter. Initialize spawns the fighter with the global stat
 * bonus, takes a thumbnail, stores its power, sets the name and wires the button to open the
 * fighter window; Update then refreshes the rank text every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FighterDeveloperInfo : MonoBehaviour
{
    public Thumbnail thumbnail;
    public Text nameText;
    public Text levelAndRank;
    public Button openFighterDeveloperWindow;
    public FighterStatsMonobehaviourWrapper exampleStats;

    FighterData fighter;

    /// <summary>
    /// Overwrites _fighter.power with the power computed from the spawned instance, so the caller's
    /// data changes.
    /// </summary>
    public void Initialize(FighterData _fighter, DeveloperMenu _developerMenu)
    {
        fighter = _fighter;

        Dictionary<StatType, float> globalBonus = GameFSM.gameData.GetGlobalAccumulatedStatsBonus(exampleStats.fighterStats);

        // Heroes are spawned with toXReborn false; every other type gets true.
        bool toXReborn = true;

        if (_fighter.type == FighterTypes.HERO)
        {
            toXReborn = false;
        }
        GameObject auxGO = FighterManager.Instance.InstantiateFighter(_fighter, toXReborn, globalBonus, FIGHTER_PREFABS.STATS, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY);

        _fighter.power = auxGO.GetComponent<FighterStatsMonobehaviourWrapper>().fighterStats.GetPower();
        thumbnail.TakeSnapshot(_fighter.id, auxGO, "FIGHTER_WINDOW_3D", true, new Vector2(), false);
        
        // Hero names are passed through RebornLocalization.Get; other names are shown as stored.
        if(_fighter.type != FighterTypes.HERO)
            nameText.text = _fighter.name;
        else
            nameText.text = RebornLocalization.Get(_fighter.name);
        
        RebornLocalizationExt.ArabicFix(nameText);

        openFighterDeveloperWindow.onClick.AddListener(() => {
            _developerMenu.fighterDeveloperWindow.Open(_fighter, _developerMenu);
        });
    }

    void Update()
    {
        // Stays blank until Initialize has set the fighter.
        if (fighter != null)
        {
            levelAndRank.text = FighterManager.Instance.GetReadableRankAndMetaLevel(fighter.GetMetaLevel());
        }
    }
}
