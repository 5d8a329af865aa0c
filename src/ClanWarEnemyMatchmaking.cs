using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds an enemy clan member to fight at a capture point and starts the clan war match against
/// them. When no enemy is found, or the search fails, no match starts.
/// </summary>
public class ClanWarEnemyMatchmaking : MonoBehaviour
{
	public void LaunchClanWarMatchmaking(ClanWarsCapturePoint _capturePoint)
	{
		ClanWarMultiplayerEvent _event = ClanWarsManager.Instance.LoadClanWarsMultiplayerEvent();
		GFFOnlineManager.Instance.ClanWarsFindEnemyPlayers(Clan.Current.teamId, delegate (List<ClanWarDetails.WarPlayer> _players, bool _success)
		{
			if (!_success || _players == null || _players.Count == 0)
			{
				return;
			}

			ClanWarDetails.WarPlayer _enemy = _players[Random.Range(0, _players.Count)];
			GameFSM.Instance.GoToMultiplayerCombat(_event, MatchDifficulties.NORMAL, _enemy.id);
		});
	}
}
