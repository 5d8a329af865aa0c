using System.Linq;
using GameSparks.Server;
using UnityEngine;
using Xunit;

/// <summary>
/// The start (Program.Run) boots the game as the first scene would, through GameFSM's boot: a first boot on an empty
/// data folder makes a new game, logs in to the server stand-in, plays the opening fight, reaches the city and saves; a
/// second boot on the same folder loads that saved game.
/// </summary>
public class StartTests : GameTest
{
	[Fact]
	public void FirstBootReachesTheCityWithANewGameThatTheSecondBootLoads()
	{
		int frames;
		BeginWithNoData();
		PlayTheOpeningFight();
		Assert.True(GameFSM.Instance.FirstExecution);
		Assert.True(CityManager.Instance.IsInitialized);
		Assert.True(GFFOnlineManager.Instance.IsReady());
		string userId = GameFSM.userSaveGame.GetUserInfo().GetUserId(false);
		Assert.Contains(GameSparksServer.Instance.Players, p => p.Id == userId);
		string deviceId = GameFSM.gameData.GetUniqueDeviceId();
		Assert.False(string.IsNullOrEmpty(deviceId));
		Assert.Equal("v.2.9.0_2", GameFSM.gameData.gameVersion);

		EngineLoop.Reset();
		NewProcess();
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		Assert.False(GameFSM.Instance.FirstExecution);
		Assert.Equal(userId, GameFSM.userSaveGame.GetUserInfo().GetUserId(false));
		Assert.Equal(deviceId, GameFSM.gameData.GetUniqueDeviceId());
		Assert.Equal("v.2.9.0_2", GameFSM.gameData.gameVersion);
	}
}
