using System;
using System.Linq;
using GameSparks.Server;
using Helpshift;
using Prime31;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The social and meta jobs from the booted city (Program.Run), through the HUD's windows as a player taps them:
/// the achievement window's claim.
/// </summary>
public class SocialTests : GameTest
{
	public SocialTests()
	{
		GameSparksServer.Instance = new GameSparksServer();
	}

	[Fact]
	public void GoldCollectedCompletesTheGoldAchievementWhoseRewardTheWindowGivesOnce()
	{
		Boot();
		GFFResourcesManager wallet = GFFResourcesManager.Instance;
		wallet.TryAdd(ResourceTypes.GOLD, 300);
		int gold = wallet.GetResource(ResourceTypes.GOLD);

		GFFAchievementWindow window = CityHud.Instance.achievementWindow;
		window.Open();
		GFFAchievementInfo row = window.GetComponentsInChildren<GFFAchievementInfo>().Single(_row => _row.myMission.achievementUniqueId == "GOLD_ACHIEVEMENT");
		Assert.Equal(GFFAchievementInfo.States.complete, row.states);
		Assert.Equal("50", row.revenue.text);
		RebornButton claim = row.btnReclaim;
		Tap(claim);
		Assert.Equal(gold + 50, wallet.GetResource(ResourceTypes.GOLD));
		Assert.Equal(GFFAchievementInfo.States.incomplete, row.states);
		Assert.False(claim.gameObject.activeInHierarchy);
		claim.Button.onClick.Invoke();
		Assert.Equal(gold + 50, wallet.GetResource(ResourceTypes.GOLD));
		Assert.Equal(1, row.myMission.GetCurrentDifficulty());
	}

	[Fact]
	public void SoundMusicQualityAndLanguageSetInTheOptionWindowAreAppliedAndKeptAfterAReload()
	{
		Boot();
		GFFOptionWindow window = CityHud.Instance.optionWindow;
		window.Open();
		Tap(window.musicToggle.btn);
		Tap(window.fxToggle.btn);
		Assert.Equal(0f, SoundManager.Instance.GetMusicVolume());
		Tap(window.graphicsButton);
		window.shadowQuality.value = 2;
		window.resolutionMultiplier.value = 2;
		window.multipleFighters.isOn = true;
		Assert.Equal(RebornLocalization.Get("SHADOW_QUALITY_HIGH"), window.shadowQualityLabel.text);
		Tap(window.languageButton);
		Assert.Equal("FR", LocalizationManager.getInstance().getLanguageLoaded());
		Assert.Equal("Français", window.languageLabel.text);
		Tap(window.closeButton);
		Assert.Equal(4, QualitySettings.GetQualityLevel());
		Assert.Equal(10, QualitySettingsConfigurator.Instance.MaxNumberOfFightersInCity);

		Reboot();
		Assert.False(GameFSM.userSaveGame.music);
		Assert.False(GameFSM.userSaveGame.fx);
		Assert.Equal(0f, SoundManager.Instance.GetMusicVolume());
		Assert.Equal("FR", LocalizationManager.getInstance().getLanguageLoaded());
		Assert.Equal(10, QualitySettingsConfigurator.Instance.MaxNumberOfFightersInCity);
		window = CityHud.Instance.optionWindow;
		window.Open();
		Assert.False(window.musicToggle.isOn);
		Assert.Equal(2f, window.shadowQuality.value);
		Assert.Equal("Hautes", window.shadowQualityLabel.text);
	}

	[Fact]
	public void NotificationsSwitchedOnInTheOptionsAreScheduledWhenTheGameGoesToTheBackgroundAndClearedOnReturn()
	{
		Boot();
		Building infirmary = CityManager.Instance.InstantiateBuilding(Resources.Load<Building>("Buildings/Logic/Infirmary"), Vector3.zero);
		infirmary.ManuallyInitializeBuilding("Infirmary");
		CityManager.Instance.AddBuilding(infirmary, false);
		TaskManager<TaskTypes>.Instance.CreateTask(infirmary, 600, TaskTypes.UPGRADE, false);
		GFFOptionWindow window = CityHud.Instance.optionWindow;
		window.Open();
		Tap(window.notificationsButton);
		Assert.False(window.notificationsToggle.isOn);
		window.notificationsToggle.isOn = true;
		Assert.True(GameFSM.userSaveGame.localNotifications);

		EngineLoop.Pause(true);
		string[] scheduled = GameFSM.userSaveGame.androidNotificationsId.Select(_id => EtceteraAndroid.Scheduled[_id].title).ToArray();
		Assert.Contains(RebornLocalization.Get("BUILDING_UPGRADE_NOTIFICATION", RebornLocalization.Get(infirmary.nameKey)), scheduled);
		Assert.Contains(RebornLocalization.Get("TOURNAMENT_ENDED_BODY"), scheduled);
		int[] ids = GameFSM.userSaveGame.androidNotificationsId.ToArray();

		// Back in the game: they are cleared, and the game starts again to the city.
		EngineLoop.Pause(false);
		Assert.Empty(GameFSM.userSaveGame.androidNotificationsId);
		Assert.DoesNotContain(EtceteraAndroid.Scheduled.Keys, ids.Contains);
		int frames;
		Assert.True(Program.RunUntilInCity(Program.DefaultFrameLimit, out frames));
	}

	[Fact]
	public void TheHelpButtonsOpenTheSupportDeskAndTheRateWindowSendsThePlayerToTheStoreOnce()
	{
		Boot();
		HelpshiftSdk support = HelpshiftSdk.getInstance();
		GFFOptionWindow options = CityHud.Instance.optionWindow;
		options.Open();
		Tap(options.helpButton);
		Assert.Equal("faqs", support.Shown);
		Tap(options.termsAndConditions);
		Assert.Equal("section:55", support.Shown);
		Tap(options.closeButton);
		// The HUD's feedback button.
		CityHud.Instance.WriteYourOpinionClick(null);
		Assert.Equal("conversation", support.Shown);

		RateWindow rate = CityHud.Instance.rateWindow;
		CityHud.Instance.OpenRateWindow();
		Assert.Equal(1, GameFSM.userSaveGame.timesRateWindowHasBeenShowed);
		Tap(rate.rateBtn);
		Assert.StartsWith("https://play.google.com/store/apps/details?id=", Application.openedURL);
		Assert.True(GameFSM.userSaveGame.rateThisApp);
		Assert.False(rate.IsOpened);
		Assert.False(rate.CanShow());
	}

	[Fact]
	public void TheOptionWindowsFacebookButtonLogsInAndShowsTheFailureOfTheNeverLoggedInStandIn()
	{
		Boot();
		GFFOptionWindow window = CityHud.Instance.optionWindow;
		window.Open();
		Tap(window.fbButton);
		// The login's answer reaches the button: it is usable again, the window stays open and no login is kept.
		EngineLoop.RunUntil(() => window.fbButton.interactable, 30);
		Assert.True(window.fbButton.interactable);
		Assert.Equal(RebornLocalization.Get("SETTINGS_LOGIN"), window.facebookText.GetComponent<Text>().text);
		Assert.True(window.IsOpened);
		Assert.False(GameFSM.userSaveGame.autoLoginFacebook);
	}

	/// <summary>Boots to the city, as a new process does (the game's static click delay and window stack start
	/// afresh).</summary>
	static void Boot()
	{
		GFFUIFloat.NextClick = 0f;
		GFFWindow.Reset();
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
	}

	/// <summary>The game is closed and opened again on the same data.</summary>
	static void Reboot()
	{
		EngineLoop.Reset();
		Boot();
	}

	/// <summary>A player's tap on a shown, usable button.</summary>
	static void Tap(RebornButton _button)
	{
		EngineLoop.RunUntil(() => Time.unscaledTime >= GFFUIFloat.NextClick, 30);
		Assert.True(_button.gameObject.activeInHierarchy, _button.name + " is not shown");
		Assert.True(_button.interactable, _button.name + " is not usable");
		_button.Button.onClick.Invoke();
	}
}
