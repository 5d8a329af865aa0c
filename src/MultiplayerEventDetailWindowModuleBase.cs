/*
 * Base class for the modules of the multiplayer event detail window, with empty Initialize and
 * Close hooks for subclasses and shared checks for whether an event can be played. An event counts
 * as playable only when it is released at server time and either has no password or the saved
 * password is accepted.
 */
using UnityEngine;

public class MultiplayerEventDetailWindowModuleBase : MonoBehaviour
{
    public virtual void Initialize(MultiplayerEvent _event, LeagueEvent _leagueEvent = null, MultiplayerEventDetailWindow _window = null)
    {
    }

    public virtual void Close()
    {
    }

    public bool IsPLayable(MultiplayerEvent _event)
    {
        return IsReleased(_event) && IsFreeByPassword(_event);
    }

    public bool IsReleased(MultiplayerEvent _event)
    {
        return _event.IsReleased(TimeManager.Instance.GetServerTime());
    }

    public bool IsFreeByPassword(MultiplayerEvent _event)
    {
        if (_event.HasPassword())
        {
            string password = null;
            // With no saved record the password stays null and the event alone decides whether
            // null is valid.
            MultiplayerEventData data = GameFSM.gameData.SearchMultiplayerEvent(_event.GetName());

            if (data != null)
            {
                password = data.GetSavedPassword();
            }

            return _event.IsPasswordValid(password);
        }

        return true;
    }
}
