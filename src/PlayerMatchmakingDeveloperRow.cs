/*
 * One row in a developer matchmaking list. Initialize copies a leaderboard entry into the row:
 * user ID, username, score2 shown in the fame label, and upload ID. It also wires the attack
 * button to start a normal-difficulty multiplayer combat against that user for the given event.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerMatchmakingDeveloperRow : MonoBehaviour
{
    public Text userLabel;
    public Text fameLabel;
    public InputField uploadIdLabel;
    public InputField userId;
    public Button attackButton;

    public void Initialize(LeaderboardPlayerInfo _playerLeaderboardInfo, MultiplayerEvent _multiplayerEvent)
    {
        this.userId.text = _playerLeaderboardInfo.userId;
        this.userLabel.text = _playerLeaderboardInfo.username;
        this.fameLabel.text = _playerLeaderboardInfo.score2.ToString();
        this.uploadIdLabel.text = _playerLeaderboardInfo.gameDataUploadId;

        attackButton.onClick.AddListener(() =>
        {
            // The developer menu configures the game FSM first, and only then does the FSM switch
            // to combat.
            DeveloperMenu.instance.ConfigureGameFSMBeforeExitting();
            GameFSM.Instance.GoToMultiplayerCombat(_multiplayerEvent, MatchDifficulties.NORMAL, _playerLeaderboardInfo.userId, null, true);
        });
    }
}
