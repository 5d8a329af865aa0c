using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Responses;
using GameSparks.Core;
using GameSparks.Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The boot's answers to what the server says at login (GameFSM): a ban, a maintenance block, a forced update, the
/// server's save offered to another device, a session taken over, the Facebook login, the maintenance boot on a target
/// player, unlinking and logging out, a snapshot restored from the inbox. Each test gets a new server stand-in and
/// boots to the city (Program.Run); the server's state is set through the game's own calls (the operator's admin calls
/// on an admin session) or by another device's connection.
/// </summary>
public class BootTests : GameTest
{
	public BootTests()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		// A new game: the player plays its first tutorial, which holds the saves until its end.
		PlayTheFirstTutorial();
	}

	public override void Dispose()
	{
		GFFOnlineManager.Instance.Disconnect();
		base.Dispose();
	}

	static void RunUntil(Func<bool> done)
	{
		EngineLoop.RunUntil(done, Program.DefaultFrameLimit);
		Assert.True(done());
	}

	static void RestartToTheCity()
	{
		GameFSM.Instance.RestartGame();
		int frames;
		Assert.True(Program.RunUntilInCity(Program.DefaultFrameLimit, out frames));
	}

	/// <summary>Restarts and runs a while: the boot stops in the first scene, short of the city.</summary>
	static void RestartShortOfTheCity()
	{
		GameFSM.Instance.RestartGame();
		int frames;
		Assert.False(Program.RunUntilInCity(600, out frames));
		Assert.Equal(GameFSM.FIRST_SCENE, SceneManager.GetActiveScene().name);
		Assert.False(GameFSM.Instance.InitBoostrapRunning);
		Assert.False(GameFSM.Instance.IsInitializationDone);
	}

	static void AsOperator(Action<Action<LogEventResponse>> _call)
	{
		SignInAsOperator();
		LogEventResponse answer = null;
		_call(r => answer = r);
		RunUntil(() => answer != null);
		Assert.False(answer.HasErrors);
	}

	static int HardCoins()
	{
		return GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN);
	}

	static void SaveAndUpload()
	{
		bool? uploaded = null;
		SaveGameManager.SaveGameHandler onUploaded = ok => uploaded = ok;
		SaveGameManager.Instance.UploadCompleteHandler += onUploaded;
		SaveGameManager.Instance.SaveGameAndUpload("test");
		RunUntil(() => uploaded != null);
		SaveGameManager.Instance.UploadCompleteHandler -= onUploaded;
		Assert.True(uploaded);
	}

	static void SaveLocally()
	{
		SaveGameManager.Instance.ForceLocalSave();
		RunUntil(() => !SaveGameManager.Instance.IsSaving);
	}

	[Fact]
	public void ABannedPlayerBootsToTheBanWindowAndNotToTheCity()
	{
		string player = GameFSM.userSaveGame.user.GetUserId();
		AsOperator(done => GFFOnlineManager.Instance.BanUser(player, "", "", 0, done));

		RestartShortOfTheCity();
		Assert.True(GameFSM.Instance.prefabs.banWindow.gameObject.activeSelf);
		Assert.False(GameFSM.Instance.prefabs.blockPlayWindow.gameObject.activeSelf);
		Assert.True(GameFSM.userSaveGame.user.IsBanned());
	}

	[Fact]
	public void APlayerUnderMaintenanceIsBlockedUntilItEnds()
	{
		string player = GameFSM.userSaveGame.user.GetUserId();
		AsOperator(done => GFFOnlineManager.Instance.SetMaintenanceMode(true, false, player, done));

		RestartShortOfTheCity();
		Assert.True(GameFSM.Instance.prefabs.blockPlayWindow.gameObject.activeSelf);
		Assert.True(GameFSM.userSaveGame.user.IsUnderMaintenance());

		AsOperator(done => GFFOnlineManager.Instance.SetMaintenanceMode(false, true, player, done));
		RestartToTheCity();
		Assert.False(GameFSM.userSaveGame.user.IsUnderMaintenance());
	}

	[Fact]
	public void AForcedUpdateToANewerVersionStopsAtTheForceUpdateWindow()
	{
		// A required update the game already has lets it in.
		AsOperator(done => GFFOnlineManager.Instance.SetForceUpdate(GameFSM.Instance.gameVersion, true, done));
		RestartToTheCity();

		AsOperator(done => GFFOnlineManager.Instance.SetForceUpdate("v.9.0.0", true, done));
		RestartShortOfTheCity();
		Assert.True(GameFSM.Instance.prefabs.forceUpdateWindow.IsOpened);
		Assert.True(GameFSM.userSaveGame.updateInfo.playForbidden);
	}

	/// <summary>
	/// Another device plays on this account and uploads its game, with 1000 hard coins more than this device's own;
	/// then this device restarts and is offered the server's save. Returns this device's hard coins.
	/// </summary>
	static int RestartAfterAnotherDeviceUploaded(out SaveGameConflictWindow _window)
	{
		int local = HardCoins();
		bool registered = false;
		GFFOnlineManager.Instance.RegisterUserDevice("another-device", (multi, changed, ok) => registered = ok);
		RunUntil(() => registered);
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, 1000);
		SaveAndUpload();
		GFFResourcesManager.Instance.TrySubstract(new ResourcesCollection<ResourceTypes>(ResourceTypes.HARD_COIN, 1000));
		SaveLocally();

		GameFSM.Instance.RestartGame();
		SaveGameConflictWindow window = _window = GFFOnlineManager.Instance.conflictWindow;
		RunUntil(() => window.IsOpened);
		Assert.False(GameFSM.Instance.IsInitializationDone);
		return local;
	}

	[Fact]
	public void AnotherDeviceIsOfferedTheCloudSaveAndTheDownloadRestartsOnIt()
	{
		SaveGameConflictWindow window;
		int local = RestartAfterAnotherDeviceUploaded(out window);

		window.yesButton.Button.onClick.Invoke();
		int frames;
		Assert.True(Program.RunUntilInCity(Program.DefaultFrameLimit, out frames));
		Assert.Equal(3, GameFSM.Instance.InitCount);
		Assert.Equal(local + 1000, HardCoins());
		Assert.False(window.IsOpened);
	}

	[Fact]
	public void KeepingTheLocalGameAfterItsConfirmationGoesOnWithIt()
	{
		SaveGameConflictWindow window;
		int local = RestartAfterAnotherDeviceUploaded(out window);

		// "No", then the confirmation that the server's game is overwritten.
		window.noButton.Button.onClick.Invoke();
		Assert.False(GameFSM.Instance.IsInitializationDone);
		window.overwriteOnlineWithLocalConfirmation.yesButton.Button.onClick.Invoke();
		int frames;
		Assert.True(Program.RunUntilInCity(Program.DefaultFrameLimit, out frames));
		Assert.Equal(2, GameFSM.Instance.InitCount);
		Assert.Equal(local, HardCoins());
		Assert.False(window.IsOpened);
	}

	[Fact]
	public void ASessionTakenOverByAnotherDeviceOffersARestart()
	{
		// Another device signs in on the same account.
		GameSparksServer server = GameSparksServer.Instance;
		List<string> received = new List<string>();
		GameSparksServer.Session session = server.Connect(received.Add);
		string nonce = new GSData(GSJson.From(received[0])).GetString("nonce");
		server.Receive(session, GSJson.To(new Dictionary<string, object> { { "@class", ".AuthenticatedConnectRequest" }, { "hmac", GameSparksUtil.MakeHmac(nonce, GameSparksSettings.ApiSecret) } }));
		server.Receive(session, GSJson.To(new Dictionary<string, object> { { "@class", ".AuthenticationRequest" }, { "userName", GFFOnlineManager.Instance.UniqueIdentifier }, { "password", GFFOnlineManager.Instance.UniquePwd } }));

		ConcurrentLoginConflictWindow window = GFFOnlineManager.Instance.concurrentLoginConflictWindow;
		RunUntil(() => window.IsOpened);
		Assert.False(SaveGameManager.Instance.IsActive());

		window.yesButton.Button.onClick.Invoke();
		int frames;
		Assert.True(Program.RunUntilInCity(Program.DefaultFrameLimit, out frames));
		Assert.Equal(2, GameFSM.Instance.InitCount);
		Assert.True(GFFOnlineManager.Instance.IsReady());
		Assert.True(SaveGameManager.Instance.IsActive());
	}

	[Fact]
	public void AFailedFacebookLoginReachesTheCallersCallback()
	{
		GameFSM.userSaveGame.autoLoginFacebook = true;
		bool? logged = null;
		GameFSM.Instance.LoginWithFacebook(ok => logged = ok);
		RunUntil(() => logged != null);
		Assert.False(logged.Value);
		Assert.False(GameFSM.userSaveGame.autoLoginFacebook);
	}

	[Fact]
	public void TheMaintenanceBootLoadsTheTargetPlayersData()
	{
		// The target player's game, with 1000 hard coins more, is on the server.
		string target = GameFSM.userSaveGame.user.GetUserId();
		int coins = HardCoins() + 1000;
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, 1000);
		SaveAndUpload();
		// The operator's device, with its own account and game, named by the admin setting.
		GameFSM.gameData.SetNewUniqueDeviceId(Operator);
		GFFResourcesManager.Instance.TrySubstract(new ResourcesCollection<ResourceTypes>(ResourceTypes.HARD_COIN, 1000));
		SaveLocally();
		Environment.SetEnvironmentVariable(GameSparksServer.AdminAccountsVariable, Operator + ":" + GFFOnlineManager.Instance.UniquePwd);

		GameFSM.Instance.DoMaintenance(target);
		RunUntil(() => (GameFSM.initSuccess || GameFSM.initFailed) && SceneLoader.CanLoad());
		Assert.True(GameFSM.initSuccess);
		Assert.Equal(target, GameFSM.userSaveGame.user.GetUserId());
		Assert.Equal(coins, HardCoins());
		Assert.NotEqual(target, GameFSM.adminId);
		Assert.False(string.IsNullOrEmpty(GameFSM.adminId));
		Assert.False(SaveGameManager.Instance.IsActive());
	}

	[Fact]
	public void AnUnlinkedAndLoggedOutAccountLogsInAfreshWithTheDevice()
	{
		string own = GameFSM.userSaveGame.user.GetUserId();
		// The game is linked to another account.
		GameFSM.gameData.SetNewUniqueDeviceId("linked-device");
		GameFSM.userSaveGame.autoLoginFacebook = true;
		RestartToTheCity();
		Assert.True(GFFOnlineManager.Instance.LinkedAccount);
		Assert.NotEqual(own, GameFSM.userSaveGame.user.GetUserId());

		// The admin menu's unlink and logout.
		GFFOnlineManager.Instance.UnlinkAccount();
		GFFOnlineManager.Instance.Logout();
		RunUntil(() => !GameFSM.userSaveGame.autoLoginFacebook);
		// Back on its own account, the game is offered that account's save (uploaded at the first tutorial's end);
		// the player takes it.
		GameFSM.Instance.RestartGame();
		SaveGameConflictWindow window = GFFOnlineManager.Instance.conflictWindow;
		RunUntil(() => window.IsOpened);
		window.yesButton.Button.onClick.Invoke();
		int frames;
		Assert.True(Program.RunUntilInCity(Program.DefaultFrameLimit, out frames));
		Assert.False(GFFOnlineManager.Instance.LinkedAccount);
		Assert.Equal(own, GameFSM.userSaveGame.user.GetUserId());
		Assert.Equal(LoginTypeEnum.UserPass, GFFOnlineManager.Instance.LoginType);
	}

	[Fact]
	public void ARestoredSnapshotFromTheInboxRebootsToTheCityOnIt()
	{
		// Support sends the player a snapshot of the game with 1000 hard coins more.
		string player = GameFSM.userSaveGame.user.GetUserId();
		int coins = HardCoins() + 1000;
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, 1000);
		SaveLocally();
		string snapshot = GameFSM.gameData.Serialize();
		GFFResourcesManager.Instance.TrySubstract(new ResourcesCollection<ResourceTypes>(ResourceTypes.HARD_COIN, 1000));
		SaveLocally();
		SignInAsOperator();
		bool? sent = null;
		GFFOnlineManager.Instance.SendRecoverySnapshot(player, snapshot, 1, 0, 0, 0, 0, 0, 0, ok => sent = ok);
		RunUntil(() => sent != null);
		Assert.True(sent);
		RestartToTheCity();
		Assert.Equal(coins - 1000, HardCoins());

		// The inbox shows the message with its own view; its action button restores the snapshot.
		OnlineMessagesController.Instance.ForceCheckForNewOnlineMessages();
		Func<OnlineMessage> restore = () => OnlineMessagesController.Instance.Messages?.FirstOrDefault(m => m.extra is OnlineMessageRecoveryData);
		RunUntil(() => restore() != null);
		OnlineMessageRestore view = UnityEngine.Object.Instantiate(Resources.Load<OnlineMessageRestore>("Windows/OnlineMessages/OnlineMessageRestore"));
		view.Initialize(restore());
		view.transform.Find("ActionButton").GetComponent<RebornButton>().Button.onClick.Invoke();
		int frames;
		Assert.True(Program.RunUntilInCity(Program.DefaultFrameLimit, out frames));
		Assert.Equal(3, GameFSM.Instance.InitCount);
		Assert.Equal(coins, HardCoins());
		Assert.Equal(player, GameFSM.userSaveGame.user.GetUserId());
	}
}
