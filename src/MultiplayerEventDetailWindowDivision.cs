/*
 * One division entry: the logo takes the given name key and division, and the fame label shows the
 * fame needed to ascend out of the previous division.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerEventDetailWindowDivision : MonoBehaviour 
{
    public DivisionLogo logo;
    public Text fame;

    public void Initialize(LeagueEvent _league, int _division, string _fame, string _localizationKey)
    {
        logo.divisionNamekey = _localizationKey;
        logo.Initialize(_league, _division);
    }

    public void SetFameToAscension(int _index, LeagueEvent _leagueEvent)
    {
        // Index 0 keeps the label's existing text; index 2 shows fameToAscendDivision of division
        // 1.
        if(_index > 0) {
            LeagueEvent.DivisionInfo info = _leagueEvent.GetDivisionInfoAtIndex(_index - 1);
            fame.text = info.fameToAscendDivision.ToString();
        }
    }
}
