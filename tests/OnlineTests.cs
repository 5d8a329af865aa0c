/*
 * Boots to the city in the constructor, which also requires the online manager to be ready, and
 * disconnects in Dispose, so each test starts logged in. Every asynchronous call is wrapped in a
 * helper that stores the callback's answer in a nullable local and pumps the engine with RunUntil
 * until it is set. Players are switched by writing a new device id into the save and
 * authenticating again, and LogIn also keeps the returned player id in the user's save. Gifts,
 * inbox messages, uploads, clans and server time are then checked against what the callbacks and
 * the server's inboxes report.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using GameSparks.Server;
using UnityEngine;
using Xunit;

/// <summary>
/// The online jobs through the game's own GFFOnlineManager / GameSparksManager / OnlineMessagesController / Clan,
/// answered by the GameSparks server stand-in. Each test gets a new server and boots to the city (Program.Run), which
/// makes the online objects from the Splash scene's shipped prefabs and logs in. Players are told apart by the device
/// id kept in the save (GameData's unique device id); logging in again with another id on the same connection
/// switches the player.
/// </summary>
public class OnlineTests : GameTest
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this boot runs before every test.
	/// </summary>
	public OnlineTests()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		Assert.True(GFFOnlineManager.Instance.IsReady());
	}

	public override void Dispose()
	{
		GFFOnlineManager.Instance.Disconnect();
		base.Dispose();
	}

	/// <summary>
	/// Pumps up to 300 frames, then asserts the condition itself, so a callback that never fires
	/// fails here instead of at a null value later.
	/// </summary>
	static void RunUntil(Func<bool> done)
	{
		EngineLoop.RunUntil(done, 300);
		Assert.True(done());
	}

	/// <summary>The boot's login: AuthenticateWithDevice with the device id kept in the save.</summary>
	static (bool ok, bool switched, bool created, string id) Authenticate(string deviceId)
	{
		// Written before authenticating, so it decides which player the login answers for.
		GameFSM.gameData.SetNewUniqueDeviceId(deviceId);
		(bool, bool, bool, string)? answer = null;
		// Only the first four callback values are kept; the last three are ignored.
		GFFOnlineManager.Instance.AuthenticateWithDevice((ok, switched, created, id, check, maintenance, banned) => answer = (ok, switched, created, id));
		RunUntil(() => answer != null);
		return answer.Value;
	}

	/// <summary>Logs in and keeps the player id in the save, as the boot does.</summary>
	static string LogIn(string deviceId)
	{
		var login = Authenticate(deviceId);
		Assert.True(login.ok);
		GameFSM.userSaveGame.user.SetUserId(login.id);
		return login.id;
	}

	static string CreateClan(string name, bool isOpen)
	{
		(string id, bool ok)? created = null;
		// The clan gets a default banner encoded as Base64; the test fails unless the callback
		// reports success.
		GFFOnlineManager.Instance.CreateClan(name, "For Sparta", new ClanBanner().ToBase64(), isOpen, 0, "en", (id, ok) => created = (id, ok));
		RunUntil(() => created != null);
		Assert.True(created.Value.ok);
		return created.Value.id;
	}

	static List<Clan> FindClans(string name)
	{
		List<Clan> found = null;
		// A failed search yields an empty list rather than null, so RunUntil still ends.
		GFFOnlineManager.Instance.FindClan(name, 20, 0, false, (clans, ok) => found = ok ? clans : new List<Clan>());
		RunUntil(() => found != null);
		return found;
	}

	static (bool ok, string error) JoinClan(Clan clan)
	{
		(bool, string)? joined = null;
		Clan.JoinClan(clan, (ok, error) => joined = (ok, error));
		RunUntil(() => joined != null);
		return joined.Value;
	}

	static void LoadMyClan()
	{
		bool? loaded = null;
		Clan.GetMyClan(ok => loaded = ok);
		RunUntil(() => loaded != null);
		Assert.True(loaded);
	}

	static OnlineMessage Gift(string receiver, int hardCoins)
	{
		// One hard-coin resource gift, serialized into the body and addressed to a single player
		// id.
		return new OnlineMessage
		{
			messageType = OnlineMessageType.TYPE_AUTOGIFT,
			messageTarget = OnlineMessageTarget.TARGET_INDIVIDUAL,
			targetPlayerIds = receiver,
			titleKey = "GIFT_TITLE",
			body = GFFSerializator<List<GiftManager.Gift>>.Serialize(new List<GiftManager.Gift> { new GiftManager.Gift("ResourceGift", "Hard Reward", hardCoins) })
		};
	}

	static void Send(OnlineMessage message)
	{
		LogEventResponse sent = null;
		GFFOnlineManager.Instance.SendOnlineMessage(message, response => sent = response);
		RunUntil(() => sent != null);
		// Only an answer without errors counts as sent.
		Assert.False(sent.HasErrors);
	}

	[Fact]
	public void DeviceLoginRegistersANewDeviceAndRecognisesItAfterwards()
	{
		var first = Authenticate("device-A");
		Assert.True(first.ok);
		Assert.True(first.created);
		GameFSM.userSaveGame.user.SetUserId(first.id);

		var again = Authenticate("device-A");
		// The same device logs in as the same player: not switched and not created.
		Assert.Equal((true, false, false, first.id), again);

		var other = Authenticate("device-B");
		// Another device id on the same connection switches to a newly created player with a
		// different id.
		Assert.True(other.ok && other.switched && other.created);
		Assert.NotEqual(first.id, other.id);
	}

	[Fact]
	public void OnlineGiftSentToAPlayerIsReceivedAndItsRewardStored()
	{
		// B logs in first only to learn its id; A then sends, and B logs in again to receive.
		string receiver = LogIn("device-B");
		LogIn("device-A");
		Send(Gift(receiver, 50));

		LogIn("device-B");
		// Checking for messages stores the gift's reward in pendingRewardsFromGifts and marks the
		// server's inbox entry as consumed.
		OnlineMessagesController.Instance.ForceCheckForNewOnlineMessages();
		RunUntil(() => GameFSM.gameData.pendingRewardsFromGifts.Count > 0);
		RewardsRegistry.SaveableRegistry stored = Assert.Single(GameFSM.gameData.pendingRewardsFromGifts);
		Assert.Equal("GIFT_TITLE", stored.msg);
		Assert.Equal(50, Assert.Single(stored.saveableRewards[typeof(ResourceReward)]).Value.quantity);
		Assert.True(Assert.Single(GameSparksServer.Instance.Inboxes[receiver]).Consumed);
	}

	[Fact]
	public void AnAutogiftBesideAnInboxMessageLeavesOnlyTheMessageInTheInbox()
	{
		string receiver = LogIn("device-B");
		LogIn("device-A");
		Send(Gift(receiver, 50));
		Send(new OnlineMessage { messageType = OnlineMessageType.TYPE_INFO, messageTarget = OnlineMessageTarget.TARGET_INDIVIDUAL, targetPlayerIds = receiver, titleKey = "NEWS" });

		LogIn("device-B");
		bool announced = false;
		OnlineMessagesController.OnNewOnlineMessages += () => announced = true;
		OnlineMessagesController.Instance.ForceCheckForNewOnlineMessages();
		RunUntil(() => GameFSM.gameData.pendingRewardsFromGifts.Count > 0);
		Assert.True(announced);
		// The autogift becomes a stored reward, so only the info message is left in Messages.
		Assert.Equal("NEWS", Assert.Single(OnlineMessagesController.Instance.Messages).titleKey);
	}

	[Fact]
	public void AMatchResultUploadedWhileTheSaveUploadsHearsOfItsOwnFileAndTheSaveOfItsOwn()
	{
		LogIn("device-A");
		UploadCompleteMessage match = null;
		UploadCompleteMessage save = null;
		// Both uploads run at once; each callback must receive its own file's name.
		GFFOnlineManager.Instance.UploadFile("MatchResult_1_a_b", new byte[] { 1 }, message => match = message);
		GFFOnlineManager.Instance.UploadSaveGame(typeof(GameData).ToString(), new byte[] { 2 }, message => save = message);
		RunUntil(() => match != null && save != null);
		Assert.Equal("MatchResult_1_a_b", match.UploadData.FileName);
		Assert.Equal(typeof(GameData).ToString(), save.UploadData.FileName);
	}

	[Fact]
	public void AClosedClanTakesAJoinRequestAndAClanMemberCannotJoinAnother()
	{
		LogIn("device-A");
		CreateClan("Closed", false);
		LogIn("device-C");
		CreateClan("Open", true);

		LogIn("device-B");
		// A closed clan answers success with no error, but this only leaves a join request
		// pending: after loading, the player still has no clan.
		Assert.Equal((true, string.Empty), JoinClan(FindClans("Closed")[0]));
		Assert.True(FindClans("Closed")[0].joinRequestPending);
		LoadMyClan();
		Assert.False(Clan.HasClan);

		LogIn("device-C");
		// C already belongs to the clan it created, so joining another fails with the membership
		// error.
		Assert.Equal((false, "_CLAN_MAX_MEMBERSHIP_ERROR"), JoinClan(FindClans("Closed")[0]));
	}

	[Fact]
	public void ServerTimeFallsBackToTheDeviceClockWhenTheServerFailsAndIsNullOffline()
	{
		LogIn("device-A");
		DateTime before = DateTime.UtcNow;
		DateTime? time = null;
		bool answered = false;
		GFFOnlineManager.Instance.GetServerTime(t => { time = t; answered = true; });
		RunUntil(() => answered);
		// While online, the time answered lies between the moments just before and after the
		// request.
		Assert.InRange(time.Value, before, DateTime.UtcNow);

		GFFOnlineManager.Instance.Disconnect();
		answered = false;
		// Offline, the callback runs before the call returns and passes null, so no frames are
		// pumped.
		GFFOnlineManager.Instance.GetServerTime(t => { time = t; answered = true; });
		Assert.True(answered);
		Assert.Null(time);
	}
}
