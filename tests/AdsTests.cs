using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zalrinix.Hexagons;

/// <summary>
/// The rewarded video, from the booted city: a challenge won on the map ends in the multi-chest rewards window, whose
/// video button, once the keys are spent, would give a key for one more chest; no ad is ever ready (the ads
/// stand-in), so it stays off and nothing more is given.
/// </summary>
public class AdsTests : GameTest
{
	/// <summary>Cells the player taps to place the two gladiators, far from the enemies' side.</summary>
	static readonly HexCoord[] PlayerCells = { new HexCoord(0, -3), new HexCoord(1, -3) };

	[Fact]
	public void WithNoVideoReadyTheMultiChestWindowsVideoButtonStaysOffAndTheClaimHoldsTheOneChestTheKeyOpened()
	{
		NewCombatHud hud = WinANormalChallenge();
		Assert.True(CombatManager.Instance.MatchResults.multiChests);
		hud.endGameWindow.skipBtn.Button.onClick.Invoke();
		MultiChestsRewardsWindow window = hud.multiChestsRewardsWindow;
		ChestController[] chests = null;
		EngineLoop.RunUntil(() => window.IsOpened && (chests = Object.FindObjectsOfType<ChestController>()).Length == 3 && chests.All(_chest => _chest.ReadyToBeOpened), 600);
		MultiChestsController multiChests = MatchsFactory.Instance.multiChestController;
		List<RewardCollection> opened = new List<RewardCollection>();
		multiChests.OnChestOpened += (ChestController _chest, RewardCollection _reward, int _keys) => opened.Add(_reward);
		Assert.Equal(1, multiChests.AvailableKeys);

		// The one key opens a chest; then the window shows the video button, which no ready ad lets work.
		Assert.False(window.watchVideo.gameObject.activeInHierarchy);
		OpenChest(chests[0]);
		EngineLoop.RunUntil(() => window.watchVideo.gameObject.activeInHierarchy, 300);
		Assert.Equal(0, multiChests.AvailableKeys);
		Assert.False(window.watchVideo.interactable);
		window.watchVideo.Button.onClick.Invoke();
		EngineLoop.Step();
		Assert.False(window.VideoAlreadyWatched);
		Assert.Equal(0, multiChests.AvailableKeys);

		EngineLoop.RunUntil(() => window.nextButton.gameObject.activeInHierarchy, 300);
		Tap(window.nextButton);
		// The claim holds the match's fixed rewards and what the one chest gave.
		MatchResult result = CombatManager.Instance.MatchResults;
		Assert.Single(opened);
		Assert.Equal(result.GetLoadedFixedRewards().rewards.Values.SelectMany(_rewards => _rewards.Values).Sum(_reward => _reward.quantity) + opened.Sum(_reward => _reward.quantity),
			result.randomRewardsRegistry.saveableRewards.Values.SelectMany(_rewards => _rewards.Values).Sum(_reward => _reward.quantity));
	}

	/// <summary>A tap on a chest of the window, and the frames until it has opened.</summary>
	static void OpenChest(ChestController _chest)
	{
		int used = MatchsFactory.Instance.multiChestController.UsedKeys;
		_chest.GetComponent<RebornButton>().Button.onClick.Invoke();
		Assert.Equal(used + 1, MatchsFactory.Instance.multiChestController.UsedKeys);
		EngineLoop.RunUntil(() => false, 120);
	}

	/// <summary>Boots to the city with two gladiators hired at the fighter manager's statue, opens the map, buys the
	/// first normal challenge, places the team by tapping its cards and cells, starts the combat and runs it to its
	/// results, which are a win.</summary>
	static NewCombatHud WinANormalChallenge()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		StatueSO statue = FighterManager.Instance.statueTypesAvailables[0];
		for (int i = 0; i < 2; i++)
		{
			CityManager.Instance.AddGladiator(FighterManager.Instance.GetRandomStatueFighter(statue, GameFSM.gameData.GetHqLevel()));
		}
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.GOLD, 500);
		GameFSM.Instance.GoToMapScene();
		EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GameFSM.MAP_SCENE && SceneLoader.CanLoad() && MapManager.Instance.IsIdle(), 600);
		// The challenge's seeds, which the game takes from the clock, are fixed, so the battle repeats.
		RandomMissionButton challenge = MapManager.Instance.generateNormalChallenges.ChallengesButtonsCreated.First();
		((RandomMapMission)challenge.mapMission).RandomMatchSnapshot.fixedSeed = 1;
		challenge.btn.Button.onClick.Invoke();
		MapHud.Instance.randomMissionWindow.MatchSnapshot.randomSeed = 1;
		MapHud.Instance.randomMissionWindow.costButton.buyButton.Button.onClick.Invoke();

		EngineLoop.RunUntil(() => CombatManager.Instance != null && CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.idleState, 300);
		NewCombatHud hud = Object.FindObjectOfType<NewCombatHud>();
		CombatFighterInfo[] cards = hud.placeFightersState.fightersScroll.ToArray();
		for (int i = 0; i < cards.Length; i++)
		{
			cards[i].button.Button.onClick.Invoke();
			EngineLoop.Step();
			Input.Tap(Camera.main.WorldToScreenPoint(PlayerCells[i].Position3D()));
			EngineLoop.RunUntil(() => CombatManager.Instance.GetFighters(true).Length == i + 1, 120);
		}
		EngineLoop.RunUntil(() => CombatManager.Instance.CanStartCombat(), 120);
		hud.placeFightersState.toCombatButton.Button.onClick.Invoke();
		EngineLoop.RunUntil(() => CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.shwoingResultsState, 5000);
		Assert.True(CombatManager.Instance.MatchResults.IAmTheWinner());
		EngineLoop.RunUntil(() => hud.endGameWindow.gameObject.activeInHierarchy, 300);
		return hud;
	}
}
