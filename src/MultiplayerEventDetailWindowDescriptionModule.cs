/*
 * Detail-window module that, after the base setup, sets its localized text to the event's
 * description key.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerEventDetailWindowDescriptionModule : MultiplayerEventDetailWindowModuleBase 
{
    public CustomLocalization eventInformation;

    public override void Initialize(MultiplayerEvent _event, LeagueEvent _leagueEvent = null, MultiplayerEventDetailWindow _window = null)
    {
        base.Initialize(_event, _leagueEvent, _window);
        eventInformation.SetKey(_event.eventDescriptionKey);
    }
}
