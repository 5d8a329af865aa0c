/*
 * Drives the booted game through the HUD's windows as a player would, checking achievement claims,
 * option settings, languages, notifications, the support desk, the rate window, the Facebook
 * login, rankings, spectating and online gifts. Each test starts from Boot or
 * CityAfterTheFirstTutorial, taps buttons, and advances frames with EngineLoop.RunUntil wherever
 * an answer comes back through a callback, which sets a local the loop polls. Reboot resets the
 * engine loop and starts a new process on the same data, so a test can check what the save keeps.
 * PostFameOnNewDevice and Send put players, fame and messages on GameSparksServer.Instance, which
 * the constructor replaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Responses;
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
	/// <summary>
	/// xUnit builds a new instance of this class for every [Fact], so each test starts on a fresh
	/// GameSparksServer with no players, fame or messages left by another test.
	/// </summary>
	public SocialTests()
	{
		GameSparksServer.Instance = new GameSparksServer();
	}

	[Fact]
	public void GoldCollectedCompletesTheGoldAchievementWhoseRewardTheWindowGivesOnce()
	{
		CityAfterTheFirstTutorial();
		GFFResourcesManager wallet = GFFResourcesManager.Instance;
		// Gold spent leaves the warehouse room for what is collected and for the reward.
		wallet.TrySubstract(new GFFResourcesCollection(ResourceTypes.GOLD, 500));
		// Adding 300 counts as gold collected, and the test expects that to complete the current
		// tier of GOLD_ACHIEVEMENT.
		wallet.TryAdd(ResourceTypes.GOLD, 300);
		// Baseline for the claim: whatever gold holds here, one claim must raise it by exactly 50,
		// the reward the row's revenue label shows.
		int gold = wallet.GetResource(ResourceTypes.GOLD);

		GFFAchievementWindow window = CityHud.Instance.achievementWindow;
		window.Open();
		// Single throws when no row, or more than one, carries the id, so this also checks that
		// the window lists the achievement exactly once.
		GFFAchievementInfo row = window.GetComponentsInChildren<GFFAchievementInfo>().Single(_row => _row.myMission.achievementUniqueId == "GOLD_ACHIEVEMENT");
		Assert.Equal(GFFAchievementInfo.States.complete, row.states);
		Assert.Equal("50", row.revenue.text);
		RebornButton claim = row.btnReclaim;
		Tap(claim);
		Assert.Equal(gold + 50, wallet.GetResource(ResourceTypes.GOLD));
		Assert.Equal(GFFAchievementInfo.States.incomplete, row.states);
		Assert.False(claim.gameObject.activeInHierarchy);
		// Invoking the listener directly, past the hidden button, checks that the claim itself
		// refuses a second payout: gold stays at gold + 50.
		claim.Button.onClick.Invoke();
		Assert.Equal(gold + 50, wallet.GetResource(ResourceTypes.GOLD));
		// The mission's difficulty is expected to be 1 after the one paid claim, with the repeated
		// click not advancing it further.
		Assert.Equal(1, row.myMission.GetCurrentDifficulty());
	}

	[Fact]
	public void TheGoldAchievementsRewardClaimedFromTheFlagsLogIsNotOfferedAgainAfterARestartAndGoldCountsOnToItsNextTier()
	{
		CityAfterTheFirstTutorial();
		PlayTheFirstBattle();
		// The clan building's price leaves the warehouse room for the reward and a harvest.
		CityTests.Build(0, "ClanBuilding");
		FlagBehaviour flag = UnityEngine.Object.FindObjectOfType<FlagBehaviour>();
		Tap(flag.xBtn);
		// The condition never holds, so RunUntil always runs the full 30 frames, letting what the
		// flag's tap started play out before the log button is tapped.
		EngineLoop.RunUntil(() => false, 30);
		Tap(flag.logBtn);
		// A function rather than a value, because after the restart the window and its rows are
		// new objects; each call finds the row again.
		Func<GFFAchievementInfo> row = () => CityHud.Instance.achievementWindow.GetComponentsInChildren<GFFAchievementInfo>().Single(_row => _row.myMission.achievementUniqueId == "GOLD_ACHIEVEMENT");
		Tap(row().btnReclaim);

		// After a restart the reward is not offered again, and the gold harvested counts toward the next tier.
		QuitTheGame();
		Boot();
		CityHud.Instance.achievementWindow.Open();
		// The reward was claimed before the restart, so the row must come back incomplete rather
		// than claimable again.
		Assert.Equal(GFFAchievementInfo.States.incomplete, row().states);
		AchievementMission mission = row().myMission;
		Tap(CityHud.Instance.achievementWindow.closeButton);
		// Worked case: if counted is X and a 40 minute harvest yields 50 gold, the wallet rises by
		// 50 and the mission's count must reach X + 50.
		float counted = mission.GetAccumulatedQuantity();
		int gold = GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD);
		PassTime(TimeSpan.FromMinutes(40));
		Tap(CityHud.Instance.GetComponentsInChildren<HarvestIcon>().First().GetComponent<RebornButton>());
		Assert.Equal(gold + 50, GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
		Assert.Equal(counted + 50, mission.GetAccumulatedQuantity());
	}

	[Fact]
	public void SoundMusicQualityAndLanguageSetInTheOptionWindowAreAppliedAndKeptAfterAReload()
	{
		CityAfterTheFirstTutorial();
		GFFOptionWindow window = CityHud.Instance.optionWindow;
		window.Open();
		// Both toggles start on, so one tap each turns music and effects off; the music volume
		// drops to zero at once.
		Tap(window.musicToggle.btn);
		Tap(window.fxToggle.btn);
		Assert.Equal(0f, SoundManager.Instance.GetMusicVolume());
		Tap(window.graphicsButton);
		// Setting a Unity control's value fires its change listener, the same path a drag or pick
		// takes; 2 is expected to select the high shadow label.
		window.shadowQuality.value = 2;
		window.resolutionMultiplier.value = 2;
		window.multipleFighters.isOn = true;
		Assert.Equal(RebornLocalization.Get("SHADOW_QUALITY_HIGH"), window.shadowQualityLabel.text);
		// One tap moves to the next language, which here is expected to be French.
		Tap(window.languageButton);
		Assert.Equal("FR", LocalizationManager.getInstance().getLanguageLoaded());
		Assert.Equal("Français", window.languageLabel.text);
		Tap(window.closeButton);
		// These are asserted only after the window closes, so the graphics choices take effect
		// when the window is closed.
		Assert.Equal(4, QualitySettings.GetQualityLevel());
		Assert.Equal(10, QualitySettingsConfigurator.Instance.MaxNumberOfFightersInCity);

		Reboot();
		Assert.False(GameFSM.userSaveGame.music);
		Assert.False(GameFSM.userSaveGame.fx);
		Assert.Equal(0f, SoundManager.Instance.GetMusicVolume());
		Assert.Equal("FR", LocalizationManager.getInstance().getLanguageLoaded());
		Assert.Equal(10, QualitySettingsConfigurator.Instance.MaxNumberOfFightersInCity);
		// The reboot made a new HUD, so the window is looked up again.
		window = CityHud.Instance.optionWindow;
		window.Open();
		Assert.False(window.musicToggle.isOn);
		Assert.Equal(2f, window.shadowQuality.value);
		// The label is read after the reboot, so it shows both the kept shadow choice and the kept
		// French texts.
		Assert.Equal("Hautes", window.shadowQualityLabel.text);
	}

	/// <summary>A language's texts as shipped (Localization/CODE), by key.</summary>
	static Dictionary<string, string> Texts(string _language)
	{
		// Keeps only lines whose first '=' is past the first character, so lines with no '=' or
		// starting with '=' are dropped. The key is the text before that '=', the value all after
		// it, and for a repeated key the last line wins: "A=x=y" gives key "A" and value "x=y".
		return Resources.Load<TextAsset>("Localization/" + _language).text.Split('\n').Where(_line => _line.IndexOf('=') > 0)
			.GroupBy(_line => _line.Substring(0, _line.IndexOf('='))).ToDictionary(_key => _key.Key, _key => _key.Last().Substring(_key.Key.Length + 1));
	}

	[Fact]
	public void EachLanguageTheOptionsOfferHoldsEveryTextOfTheDefaultOneAndSwitchingChangesTheTextsOfTheWindows()
	{
		// Every key of the default language (the first) has a text, with the same values to fill, in each language
		// offered.
		string[] languages = LocalizationManager.GetAllAvailableLanguages();
		Dictionary<string, string> defaults = Texts(languages[0]);
		// Gathers the placeholders of a text, such as [VALUE] and [VALUE2], sorts and joins them,
		// so a translation may reorder them but must use the same set.
		Func<string, string> values = _text => string.Join(" ", System.Text.RegularExpressions.Regex.Matches(_text, @"\[VALUE\d*\]").Select(_match => _match.Value).OrderBy(_value => _value));
		foreach (string language in languages)
		{
			Dictionary<string, string> texts = Texts(language);
			// The keys listed are those missing in a language, blank there, or with other
			// placeholders; Assert.Empty names them on failure. The default language is checked
			// against itself and always passes.
			Assert.Empty(defaults.Keys.Where(_key => !texts.ContainsKey(_key) || string.IsNullOrWhiteSpace(texts[_key]) || values(texts[_key]) != values(defaults[_key])));
		}

		CityAfterTheFirstTutorial();
		CityManager city = CityManager.Instance;
		Building mine = city.FindBuilding("GoldMine");
		city.SelectBuildingManually(mine);
		Tap(CityHud.Instance.buildingSelectedButtons.upgradeButton);
		GFFBuildingSelectedWindow window = CityHud.Instance.buildingSelectedWindow;
		// Read before the switch, so the title is in the default language.
		Assert.Equal("GOLD MINE", window.title.text);
		Tap(window.closeButton);
		city.UnselectBuilding();

		// The options cycle to the second language; the windows a player opens then show its texts.
		GFFOptionWindow options = CityHud.Instance.optionWindow;
		options.Open();
		Tap(options.languageButton);
		Assert.Equal(languages[1], LocalizationManager.getInstance().getLanguageLoaded());
		// A language's own display name is its text under the key "_" plus its code, taken from
		// that language's file.
		Assert.Equal(Texts(languages[1])["_" + languages[1]], options.languageLabel.text);
		Tap(options.closeButton);
		city.SelectBuildingManually(mine);
		Tap(CityHud.Instance.buildingSelectedButtons.upgradeButton);
		// The same window object opens again, since nothing was rebooted; only its texts change.
		Assert.True(window.IsOpened);
		Assert.Equal("MINE D'OR", window.title.text);
		Tap(window.closeButton);
		city.UnselectBuilding();
		Tap(CityHud.Instance.buildButton);
		Assert.True(CityHud.Instance.constructionWindow.IsOpened);
		Tap(CityHud.Instance.constructionWindow.closeButton);
		CityHud.Instance.achievementWindow.Open();
		GFFAchievementInfo row = CityHud.Instance.achievementWindow.GetComponentsInChildren<GFFAchievementInfo>().Single(_row => _row.myMission.achievementUniqueId == "GOLD_ACHIEVEMENT");
		Assert.StartsWith("Récoltez ", row.desc.text);
	}

	[Fact]
	public void NotificationsSwitchedOnInTheOptionsAreScheduledWhenTheGameGoesToTheBackgroundAndClearedOnReturn()
	{
		Boot();
		Building infirmary = CityManager.Instance.InstantiateBuilding(Resources.Load<Building>("Buildings/Logic/Infirmary"), Vector3.zero);
		infirmary.ManuallyInitializeBuilding("Infirmary");
		CityManager.Instance.AddBuilding(infirmary, false);
		// A pending upgrade on the infirmary gives the game a building event to notify about.
		TaskManager<TaskTypes>.Instance.CreateTask(infirmary, 600, TaskTypes.UPGRADE, false);
		GFFOptionWindow window = CityHud.Instance.optionWindow;
		window.Open();
		Tap(window.notificationsButton);
		// Notifications start switched off, so switching them on is a change that must reach the
		// save.
		Assert.False(window.notificationsToggle.isOn);
		window.notificationsToggle.isOn = true;
		Assert.True(GameFSM.userSaveGame.localNotifications);

		// Pausing the engine loop stands for the game going to the background, when the
		// notifications are scheduled and their ids are kept in the save.
		EngineLoop.Pause(true);
		// The indexer throws on an id that was never scheduled, so every saved id must have a
		// scheduled notification.
		string[] scheduled = GameFSM.userSaveGame.androidNotificationsId.Select(_id => EtceteraAndroid.Scheduled[_id].title).ToArray();
		Assert.Contains(RebornLocalization.Get("BUILDING_UPGRADE_NOTIFICATION", RebornLocalization.Get(infirmary.nameKey)), scheduled);
		Assert.Contains(RebornLocalization.Get("TOURNAMENT_ENDED_BODY"), scheduled);
		// Copied now, because returning to the game empties the saved list.
		int[] ids = GameFSM.userSaveGame.androidNotificationsId.ToArray();

		// Back in the game: they are cleared, and the game starts again to the city.
		EngineLoop.Pause(false);
		Assert.Empty(GameFSM.userSaveGame.androidNotificationsId);
		// None of the ids scheduled before the return may still be scheduled.
		Assert.DoesNotContain(EtceteraAndroid.Scheduled.Keys, ids.Contains);
		int frames;
		Assert.True(Program.RunUntilInCity(Program.DefaultFrameLimit, out frames));
	}

	[Fact]
	public void TheHelpButtonsOpenTheSupportDeskAndTheRateWindowSendsThePlayerToTheStoreOnce()
	{
		Boot();
		// Shown holds the last screen the support desk was asked to show; each tap below is
		// checked against it.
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
		// Opening the window counts one showing in the save.
		Assert.Equal(1, GameFSM.userSaveGame.timesRateWindowHasBeenShowed);
		Tap(rate.rateBtn);
		Assert.StartsWith("https://play.google.com/store/apps/details?id=", Application.openedURL);
		Assert.True(GameFSM.userSaveGame.rateThisApp);
		Assert.False(rate.IsOpened);
		// Once the player has rated, the window is never offered again.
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

	[Fact]
	public void TheRankingWindowListsThePlayersTheServerRanksWithThePlayersOwnRow()
	{
		Boot();
		// The second device to post stays the current player, so its id is the player's own row.
		string first = PostFameOnNewDevice("device-A", "Aurelia", 500);
		string me = PostFameOnNewDevice("device-B", "Brutus", 300);

		GFFRankingWindow window = CityHud.Instance.rankingWindow;
		// Single throws unless exactly one league event is known locally.
		window.Open(MultiplayerEventsController.Instance.GetAllLocalEvents().OfType<LeagueEvent>().Single());
		EngineLoop.RunUntil(() => window.GetComponentsInChildren<GFFRankingRow>().Length >= 2, 30);
		GFFRankingRow[] rows = window.GetComponentsInChildren<GFFRankingRow>();
		// Rows are ordered by fame, so 500 comes before 300 and the ranks read "1." and "2.".
		Assert.Equal(new[] { first, me }, rows.Select(_row => _row.userID).Take(2));
		Assert.Equal(new[] { "1.", "2." }, rows.Select(_row => _row.rankPosTxt.text).Take(2));
		Assert.Equal("500", rows[0].fameTxt.text);
		// Only the current player's row takes the active user colour.
		Assert.Equal(rows[1].colorActiveUser, rows[1].GetComponent<Image>().color);
		Assert.NotEqual(rows[0].colorActiveUser, rows[0].GetComponent<Image>().color);
	}

	[Fact]
	public void FromARankingRowAnotherPlayersCityOpensAsASpectatorAndGoingHomeReturnsToThePlayersOwnCity()
	{
		// Past the first tutorials and the first battle, the game is saved and uploaded.
		CityAfterTheFirstTutorial();
		PlayTheFirstBattle();
		string visited = PostFameOnNewDevice("device-A", "Aurelia", 500);
		// Posting from a second device leaves that player current, so the visit leaves and returns
		// to this player's city.
		PostFameOnNewDevice("device-B", "Brutus", 300);

		GFFRankingWindow window = CityHud.Instance.rankingWindow;
		window.Open(MultiplayerEventsController.Instance.GetAllLocalEvents().OfType<LeagueEvent>().Single());
		EngineLoop.RunUntil(() => window.GetComponentsInChildren<GFFRankingRow>().Length >= 2, 30);
		GFFRankingRow row = window.GetComponentsInChildren<GFFRankingRow>().Single(_row => _row.userID == visited);
		// Tapping the row opens its options tooltip, which holds the visit button.
		Tap(row.rowBtn);
		Tap(row.optionsTooltip.visitCity);
		int frames;
		Assert.True(Program.RunUntilInCity(Program.DefaultFrameLimit, out frames));
		Assert.True(GameFSM.Instance.isSpectator);
		SpectatorHud spectator = CityHud.Instance.spectatorHud.GetComponent<SpectatorHud>();
		Assert.True(spectator.gameObject.activeInHierarchy);
		Assert.Equal("Aurelia", spectator.userName.text);
		// While spectating, the player's own HUD is hidden and the spectator HUD shows the visited
		// player's name.
		Assert.False(CityHud.Instance.hud.activeSelf);

		Tap(spectator.goBackButton);
		Assert.True(Program.RunUntilInCity(Program.DefaultFrameLimit, out frames));
		Assert.False(GameFSM.Instance.isSpectator);
		Assert.False(CityHud.Instance.spectatorHud.activeSelf);
		Assert.True(CityHud.Instance.hud.activeSelf);
		Assert.Equal("Brutus", CityHud.Instance.userName.text);
	}

	[Fact]
	public void AGiftAndAnAutogiftPostedToThePlayerReachTheMessagesWindowAndTheGiftClaimedAddsItsRewards()
	{
		Boot();
		// Taken before the operator sign-in, so the messages target this player.
		string me = GameFSM.userSaveGame.GetUserInfo().GetUserId(false);
		// The operators send the player a gift to open from the inbox and an autogift.
		SignInAsOperator();
		// The gift carries an empty chest reward and one concrete 50 hard coin reward, opened
		// later from the inbox.
		OnlineGiftMessageSO.GiftContent gift = new OnlineGiftMessageSO.GiftContent { chestReward = new ChestReward.ChestRewardInfo() };
		gift.concreteGifts.Add(new GiftManager.Gift("ResourceGift", "Hard Reward", 50));
		Send(new OnlineMessage { messageType = OnlineMessageType.TYPE_GIFT, messageTarget = OnlineMessageTarget.TARGET_INDIVIDUAL, targetPlayerIds = me, titleKey = "GIFT_TITLE", descriptionKey = "GIFT_DESCRIPTION", body = GFFSerializator<OnlineGiftMessageSO.GiftContent>.Serialize(gift) });
		// The autogift's body is a plain list of gifts; it goes straight to pending rewards rather
		// than the inbox.
		Send(new OnlineMessage { messageType = OnlineMessageType.TYPE_AUTOGIFT, messageTarget = OnlineMessageTarget.TARGET_INDIVIDUAL, targetPlayerIds = me, titleKey = "AUTOGIFT_TITLE", descriptionKey = "GIFT_DESCRIPTION",
			body = GFFSerializator<List<GiftManager.Gift>>.Serialize(new List<GiftManager.Gift> { new GiftManager.Gift("ResourceGift", "Gold Reward", 120) }) });
		// The reboot and the forced check make the game fetch the messages from the server.
		Reboot();
		OnlineMessagesController.Instance.ForceCheckForNewOnlineMessages();
		EngineLoop.RunUntil(() => GameFSM.gameData.pendingRewardsFromGifts.Count > 0, 30);
		// Only the autogift lands in pending rewards; the gift waits in the inbox.
		RewardsRegistry.SaveableRegistry autogift = Assert.Single(GameFSM.gameData.pendingRewardsFromGifts);
		Assert.Equal("AUTOGIFT_TITLE", autogift.msg);

		CityHud.Instance.OpenOnlineMessagesWindow();
		OnlineMessagesAndSocialWindow inbox = CityHud.Instance.onlineMessageAndSocialWindow;
		OnlineMessageGift entry = Assert.IsType<OnlineMessageGift>(Assert.Single(inbox.GetComponentsInChildren<OnlineMessageAbstract>()));
		Assert.Equal(RebornLocalization.Get("GIFT_TITLE"), entry.titleLabel.text);
		// Its description, being short, is its preview in full.
		Assert.Equal(RebornLocalization.Get("GIFT_DESCRIPTION"), entry.previewLabel.text);
		Tap(entry.showAndHideButton);
		Tap(entry.openGiftButton);
		PendingRewardsWindow gifts = CityHud.Instance.pendingGiftRewardsWindow;
		EngineLoop.RunUntil(() => gifts.IsOpened, 30);
		Assert.True(gifts.IsOpened);
		// Opening the gift marks its message as acted on.
		Assert.True(Assert.Single(OnlineMessagesController.Instance.Messages).actionPerformed);

		// The chest opens on a tap and shows the gift's rewards; the claim adds them.
		int hardCoins = GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN);
		Tap(gifts.areaToClickAndOpenChest);
		ChestRewardsWindow rewards = null;
		// The assignment inside the condition keeps the rewards window once it appears, within 60
		// frames.
		EngineLoop.RunUntil(() => (rewards = gifts.GetComponentInChildren<ChestRewardsWindow>()) != null, 60);
		Tap(rewards.claimBtn);
		// Worked case: with 200 hard coins before, the gift's 50 hard coin reward brings them to
		// 250.
		Assert.Equal(hardCoins + 50, GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN));
		Assert.False(gifts.IsOpened);
	}

	/// <summary>Boots to the city.</summary>
	internal static void Boot()
	{
		int frames;
		// Program.Run reports whether the city was reached within the frame limit; the frame count
		// is not used.
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
	}

	/// <summary>Boots a new game and plays its first tutorial through as the city's tests do (the name kept, the
	/// residence built), then says no to the notifications question that follows.</summary>
	internal static void CityAfterTheFirstTutorial()
	{
		Boot();
		PlayTheFirstTutorial();
	}

	/// <summary>The game is closed and opened again on the same data.</summary>
	internal static void Reboot()
	{
		// The loop is reset before the new process, so nothing queued from the old run reaches the
		// new boot.
		EngineLoop.Reset();
		NewProcess();
		Boot();
	}

	/// <summary>The game is played on another device (a new player there, given a name), whose fame reaches the
	/// rankings and whose save is uploaded; gives the player's id.</summary>
	static string PostFameOnNewDevice(string _deviceId, string _name, int _fame)
	{
		// The new device id is saved locally before the reboot, so the game comes up as a new
		// player on that device.
		GameFSM.gameData.SetNewUniqueDeviceId(_deviceId);
		SaveGameManager.Instance.ForceLocalSave();
		Reboot();
		GameFSM.userSaveGame.GetUserInfo().SetUserName(_name);
		// Null until the post's callback answers; the loop below waits for that.
		bool? posted = null;
		// Power is fame divided by ten: 500 fame posts 50 power.
		GFFOnlineManager.Instance.PostFameAndPower(_fame, _fame / 10, _ok => posted = _ok);
		EngineLoop.RunUntil(() => posted != null, 30);
		SaveGameManager.Instance.SaveGameAndUpload("test");
		// Waits up to 300 frames for both the save and the upload to finish.
		EngineLoop.RunUntil(() => !SaveGameManager.Instance.IsSaving && !SaveGameManager.Instance.IsUploading, 300);
		// The id of the player now running, whom later calls and tests treat as current.
		return GameFSM.userSaveGame.GetUserInfo().GetUserId(false);
	}

	/// <summary>An online message sent through the game's own call.</summary>
	internal static void Send(OnlineMessage _message)
	{
		// Null until the server answers; a reply with errors fails the test.
		LogEventResponse sent = null;
		GFFOnlineManager.Instance.SendOnlineMessage(_message, _response => sent = _response);
		EngineLoop.RunUntil(() => sent != null, 30);
		Assert.False(sent.HasErrors);
	}
}
