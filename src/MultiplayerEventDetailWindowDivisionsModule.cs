/*
 * Module listing the league's divisions: each entry is initialized from the league's division info
 * at the same index, and the background of the player's current division is tinted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerEventDetailWindowDivisionsModule : MultiplayerEventDetailWindowModuleBase 
{
    public List<Image> divisionsBackground = new List<Image>();
    public MultiplayerEventDetailWindowDivision[] divisions;
    public Color userActualDivision;


    public override void Initialize(MultiplayerEvent _event, LeagueEvent _leagueEvent, MultiplayerEventDetailWindow _window = null)
    {
        base.Initialize(_event,_leagueEvent, _window);

        //DIVISIONS
        int i = 0;
        // The length of divisions drives the loop, so the league must provide info for that many
        // indexes.
        for (i = 0 ; i < divisions.Length; i++) {
            LeagueEvent.DivisionInfo info = _leagueEvent.GetDivisionInfoAtIndex(i);
            divisions[i].Initialize(_leagueEvent, i, info.fameToAscendDivision.ToString(), info.divisionNameKey);
            divisions[i].SetFameToAscension(i,_leagueEvent);
        }

        // GetDivision(false) is used directly as an index into divisionsBackground, so it must be
        // below that list's count.
        int userDivision = GameFSM.userSaveGame.GetUserInfo().GetDivision(false);
        divisionsBackground[userDivision].color = userActualDivision;

    }

}
