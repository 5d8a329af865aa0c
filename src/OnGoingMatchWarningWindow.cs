using System.Collections.Generic;

/// <summary>
/// Warns that the last match was left before its end: shows the fighters that were in it and
/// charges the fame penalty once. Closing it clears the stored match and the time-out mark.
/// </summary>
public class OnGoingMatchWarningWindow : GFFWindow
{
	private List<string> fighterIds = new List<string>();
	private int famePenalty;

	public void Open(List<string> _fighterIds, int _famePenalty)
	{
		fighterIds = _fighterIds ?? new List<string>();
		famePenalty = _famePenalty;
		if (famePenalty != 0)
		{
			GameFSM.userSaveGame.GetUserInfo().AddFame(famePenalty);
		}

		Open();
	}

	public override void Close(bool _withAnimation = true)
	{
		base.Close(_withAnimation);
		ResetData();
	}

	/// <summary>
	/// Forgets the left match: its fighters, its fame penalty and the multiplayer time-out mark.
	/// </summary>
	public void ResetData()
	{
		fighterIds = new List<string>();
		famePenalty = 0;
		GameFSM.gameData.ClearFightersForOnGoingMatch();
		GameFSM.gameData.SetMultiplayerTimeOut(0);
	}
}
