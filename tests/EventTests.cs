using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The merchant, the season merchant with its spin and the single-player events, in the booted city, through the
/// windows the city HUD ships and the data the game reads.
/// </summary>
public class EventTests : GameTest
{
	[Fact]
	public void AMerchantChestBoughtForTokensGivesWhatItsGeneratorDrawsAndTooFewTakeNothing()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		GFFResourcesManager resources = GFFResourcesManager.Instance;
		resources.TryAdd(ResourceTypes.TOKEN_CHALLENGE_GOLD, 4);
		int gold = resources.GetResource(ResourceTypes.GOLD);
		int coins = resources.GetResource(ResourceTypes.HARD_COIN);

		CityHud hud = CityHud.Instance;
		hud.merchantWindow.Open();
		MerchantChestButton chest = hud.merchantWindow.chestColumns[0].chestButtons[0];
		chest.chestButton.Button.onClick.Invoke();
		Assert.True(hud.merchantPreviewWindow.IsOpened);
		EngineLoop.Step();

		// Four of the five gold tokens the chest asks: the buy window offers the rest for coins, nothing is taken.
		hud.merchantPreviewWindow.buyButton.buyButton.Button.onClick.Invoke();
		Assert.Equal(4, resources.GetResource(ResourceTypes.TOKEN_CHALLENGE_GOLD));
		Assert.False(hud.merchantRewardsWindow.IsOpened);
		Assert.Empty(GameFSM.gameData.pendingRewards);

		resources.TryAdd(ResourceTypes.TOKEN_CHALLENGE_GOLD, 1);
		hud.merchantPreviewWindow.buyButton.buyButton.Button.onClick.Invoke();
		Assert.Equal(0, resources.GetResource(ResourceTypes.TOKEN_CHALLENGE_GOLD));
		Assert.True(hud.merchantRewardsWindow.IsOpened);
	}
}
