using UnityEngine;
using Xunit;

/// <summary>
/// The tutorials (job 52), from the start (Program.Run) on a new game, as a player who follows the arrows meets them:
/// after the first tutorial the residence's (the first gladiator hired); when the game opens again, with a gladiator
/// in the city, the city's arrow to the map, the map's first mission and the first battle's. Each ends by its own
/// steps and is saved consumed, and a later boot repeats none of them.
/// </summary>
public class TutorialTests : GameTest
{
	[Fact]
	public void ANewPlayerFollowingTheArrowsPlaysTheResidenceMapAndFirstBattleTutorialsAndABootRepeatsNone()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		PlayTheFirstTutorial();
		Assert.False(CityHud.Instance.mapButton.gameObject.activeSelf);

		Reboot();
		Assert.True(Tutorial.Instance.isTutorialDone<StartingTutorial>());
		Assert.True(Tutorial.Instance.isTutorialDone<StatueTutorial>());
		Assert.IsType<GoToMapTutorial>(Tutorial.Instance.ActiveStage);
		NextDialog();
		Tap(CityHud.Instance.mapButton);
		CampaignMissionWindow window = PlayTheMapsFirstMissionTutorial();
		Tap(window.costButton.buyButton);
		NewCombatHud hud = PlayTheFirstBattlesTutorial();
		RunToResults();
		Assert.Null(Tutorial.Instance.ActiveStage);
		Assert.True(Tutorial.Instance.isTutorialDone<SelectCombatGladiatorTutorial>());
		Assert.True(Tutorial.Instance.isTutorialDone<MissionOneTutorial>());
		Assert.True(Tutorial.Instance.isTutorialDone<GoToMapTutorial>());
		OpenChestAndClaim(hud);
		Assert.True(Program.RunUntilInCity(600, out frames));
		Assert.Null(Tutorial.Instance.ActiveStage);

		Reboot();
		Assert.Null(Tutorial.Instance.ActiveStage);
		Assert.True(Tutorial.Instance.isTutorialDone<GoToMapTutorial>());
		Assert.True(Tutorial.Instance.isTutorialDone<MissionOneTutorial>());
		Assert.True(Tutorial.Instance.isTutorialDone<SelectCombatGladiatorTutorial>());
		Assert.True(CityHud.Instance.mapButton.gameObject.activeSelf);
	}

	/// <summary>The game is closed and opened again on the same data.</summary>
	static void Reboot()
	{
		EngineLoop.Reset();
		NewProcess();
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
	}
}
