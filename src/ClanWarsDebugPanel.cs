/*
 * Debug UI action that posts a manual attack result for the player's clan and then pushes the
 * server's reply into the cached war data and the matching capture point. The capture-point index
 * typed in the panel is turned into a combat index through that point's MyTeamOptions. That combat
 * index is used both for the server call and for the updates made on success.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanWarsDebugPanel : MonoBehaviour
{
    public InputField index;
    public InputField pointsToAdd;
    public ClanWarsScene scene;
    public void AddPoints()
    {
        PostAttackResult();
    }

    private void PostAttackResult()
    {
        // int.Parse throws if either input field does not hold an integer.
        int _index = ClanWarsManager.Instance.ClanWarGraph.GetCapturePoint(int.Parse(index.text)).MyTeamOptions.combatIndex;
        GFFOnlineManager.Instance.ClanWarsPostAttackResult(Clan.Current.teamId, int.Parse(pointsToAdd.text), _index, (score, nextAttack, wasClamped, success) =>
        {
            if (success)
            {
                ClanWarsData data = ClanWarsManager.Instance.GetClanWarData();
                // Writes the returned score and nextAttack straight into the cached arena entry,
                // then has the capture point redraw itself from the same values.
                data.serverDetails.extraData.arenas[_index].score = score;
                data.serverDetails.extraData.arenas[_index].nextAttack = nextAttack;
                ClanWarsCapturePoint capturePoint = ClanWarsManager.Instance.ClanWarGraph.GetCapturePoint(_index);
                capturePoint.UpdateScore(score);
                capturePoint.UpdateCooldown(nextAttack);
                capturePoint.ForceRefresh();
                string _toggleText = string.Format("<color=green>Post Attack: Success!</color>\nScore: {0}, Next Attack: {1}, Was Clamped: {2}", score, nextAttack, wasClamped);
            }
        });
    }
}
