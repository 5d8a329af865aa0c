using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Players on devices of their own, each booting the game (Program.Run) on its own data folder: its device id (the
/// account the server stand-in knows it by) and PlayerPrefs. The game reads its save folder once a process
/// (LocalSaveGame), so the saves of a device whose game is closed are put aside until it opens again, as the phone
/// keeps them. The server stand-in is new for each test and keeps its data beside the devices.
/// </summary>
public abstract class OnlinePlayersTest : GameTest
{
	string playing;

	/// <summary>The operators' analytics campaigns of the test, which the analytics platform keeps across the game's
	/// sessions: set again on each device's new process, which starts without them.</summary>
	protected Action campaigns;

	protected OnlinePlayersTest()
	{
		// The save folder is the data folder for every kind of save, however the tests are ordered.
		LocalSaveGame<GameData>.GetSaveFolderRoot();
		LocalSaveGame<UserLocalData>.GetSaveFolderRoot();
		LocalSaveGame<MatchResult>.GetSaveFolderRoot();
		LocalSaveGame<OnlineTaskManagerData>.GetSaveFolderRoot();
		LocalSaveGame<UserAnalyticsData>.GetSaveFolderRoot();
		// Each device is new: its game opens with the opening fight.
		BeginWithNoData();
		GameSparksServer.Instance = new GameSparksServer(Path.Combine(DataPath, "server"));
	}

	public override void Dispose()
	{
		if (GFFOnlineManager.Instance != null)
		{
			GFFOnlineManager.Instance.Disconnect();
		}
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
		base.Dispose();
	}

	static string Device(string _name)
	{
		return Path.Combine(DataPath, "device-" + _name);
	}

	static void MoveFiles(string _from, string _to)
	{
		Directory.CreateDirectory(_to);
		foreach (string file in Directory.GetFiles(_from))
		{
			File.Move(file, Path.Combine(_to, Path.GetFileName(file)), true);
		}
	}

	/// <summary>Closes the game on the device that plays (its saves kept) and opens it on the named one, which boots
	/// to the city online: a new device makes, registers and saves a new game. Gives the player's id.</summary>
	protected string PlayOn(string _device)
	{
		if (playing != null)
		{
			RunUntil(() => !SaveGameManager.Instance.IsSaving);
			SaveGameManager.Instance.ForceLocalSave();
			RunUntil(() => !SaveGameManager.Instance.IsSaving);
			GFFOnlineManager.Instance.Disconnect();
			EngineLoop.Reset();
			MoveFiles(DataPath, Path.Combine(Device(playing), "saves"));
		}
		bool newDevice = !Directory.Exists(Path.Combine(Device(_device), "saves"));
		if (!newDevice)
		{
			MoveFiles(Path.Combine(Device(_device), "saves"), DataPath);
		}
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Device(_device));
		playing = _device;
		// A new process: no save is loaded, no clan known, no window open, no handler of the other device's game.
		NewProcess();
		if (campaigns != null)
		{
			campaigns();
		}
		int frames;
		if (newDevice)
		{
			// A new game opens with its opening fight (the test's campaign, PvpTests', puts the player in the group that
			// gives orders, whose game opens with the fight with orders); the player closes the game as it leaves for the
			// city and opens it again, as the other tests' games begin (BeginAfterTheOpeningFight).
			if (campaigns != null)
			{
				PlayTheOpeningFightWithOrders(false);
			}
			else
			{
				PlayTheOpeningFight(false);
			}
			QuitTheGame();
			if (campaigns != null)
			{
				campaigns();
			}
		}
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		RunUntil(() => GFFOnlineManager.Instance.IsReady() && !string.IsNullOrEmpty(GameFSM.userSaveGame.GetUserInfo().GetUserId(false)));
		// A new game first plays the city's first tutorials and its first battle: a player past them.
		if (!Tutorial.Instance.isTutorialDone<StartingTutorial>())
		{
			PlayTheFirstTutorial();
			PlayTheFirstBattle();
			RunUntil(() => !SaveGameManager.Instance.IsSaving);
		}
		return GameFSM.userSaveGame.GetUserInfo().GetUserId(false);
	}

	protected static void RunUntil(Func<bool> _done, int _frames = 600)
	{
		EngineLoop.RunUntil(_done, _frames);
		Assert.True(_done());
	}

	protected static void Frames(int _count)
	{
		for (int i = 0; i < _count; i++)
		{
			EngineLoop.Step();
		}
	}

	protected static void Click(Component _button)
	{
		_button.GetComponent<Button>().onClick.Invoke();
	}

	protected static T Find<T>(Component _root, string _path) where T : Component
	{
		return _root.transform.Find(_path).GetComponent<T>();
	}
}

/// <summary>
/// The clans through the clan window, the clan chat and the clan ranking of the city HUD, as the players
/// tap them, against the server stand-in.
/// </summary>
public class ClanTests : OnlinePlayersTest
{
	static ClanWindow OpenClanWindow()
	{
		ClanWindow window = CityHud.Instance.clanWindow;
		// What the clan building's button opens (CityHud.OpenSpecialBuildingWindow); its refresh of the player's clan
		// answers in the next frames.
		window.Open((Building)null);
		Frames(5);
		return window;
	}

	static T Content<T>(ClanWindow _window) where T : ClanWindowBaseContent
	{
		RunUntil(() => _window.mainContent.GetComponentInChildren<T>() != null);
		return _window.mainContent.GetComponentInChildren<T>();
	}

	static ClanWindowCreateContent CreateClan(string _name, string _description, bool _open)
	{
		ClanWindow window = OpenClanWindow();
		Click(window.createButton);
		ClanWindowCreateContent create = Content<ClanWindowCreateContent>(window);
		Find<InputField>(create, "CreateClanWindow/Name").text = _name;
		Find<InputField>(create, "CreateClanWindow/Description").text = _description;
		if (!_open)
		{
			Click(Find<RebornButton>(create, "CreateClanWindow/Permission/Next"));
		}
		EngineLoop.Step();
		Click(create.createClanButton);
		RunUntil(() => Clan.HasClan);
		return create;
	}

	[Fact]
	public void AClanIsCreatedFromTheCreateContentThenEdited()
	{
		PlayOn("A");
		ClanWindow window = OpenClanWindow();
		Click(window.createButton);
		ClanWindowCreateContent create = Content<ClanWindowCreateContent>(window);
		EngineLoop.Step();
		Assert.False(create.createClanButton.interactable);

		// The banner: the flag editor's next pattern, saved back to the create content.
		Click(create.editFlagButton);
		ClanFlagEditorWindow editor = create.flagEditor;
		Click(editor.patternModel.nextColor);
		string banner = editor.bannerData.ToBase64();
		Click(editor.saveChangesButton);
		Find<InputField>(create, "CreateClanWindow/Name").text = "Spartans";
		EngineLoop.Step();
		Assert.False(create.createClanButton.interactable);
		Find<InputField>(create, "CreateClanWindow/Description").text = "For Sparta";
		EngineLoop.Step();
		Assert.True(create.createClanButton.interactable);
		Click(create.createClanButton);
		RunUntil(() => Clan.HasClan && window.windowState == ClanWindow.WindowState.MYCLANSTATE);
		Assert.Equal(("Spartans", "For Sparta", banner), (Clan.Current.teamName, Clan.Current.description, Clan.Current.bannerBase64));

		ClanWindowMyClanContent mine = Content<ClanWindowMyClanContent>(window);
		RunUntil(() => mine.content.activeSelf);
		Assert.Equal("Spartans", mine.clanName.text);
		Click(mine.editClanButton);
		ClanWindowCreateContent edit = Content<ClanWindowCreateContent>(window);
		Find<InputField>(edit, "CreateClanWindow/Name").text = "Spartans of Leonidas";
		Click(edit.applyChangeButton);
		RunUntil(() => Clan.Current.teamName == "Spartans of Leonidas");
		Assert.Equal("For Sparta", Clan.Current.description);
	}

	static UIClanChat OpenChat()
	{
		RunUntil(() => CityHud.Instance.chatButton.gameObject.activeInHierarchy);
		Click(CityHud.Instance.chatButton.button);
		UIClanChat chat = CityHud.Instance.uiClanChat;
		RunUntil(() => chat.HasHistory);
		Frames(2);
		return chat;
	}

	/// <summary>The chat's rows the scroller shows.</summary>
	static List<UIClanChatTemplate> ChatRows(UIClanChat _chat)
	{
		return _chat.scroller.Content.GetComponentsInChildren<UIClanChatTemplate>().Where(r => r.Index >= 0).ToList();
	}

	static ClanWindowJoinClanTemplate FindClanRow(string _name)
	{
		ClanWindow window = OpenClanWindow();
		ClanWindowJoinContent join = Content<ClanWindowJoinContent>(window);
		// The list of every clan comes first.
		Frames(3);
		Find<InputField>(join, "SearchField").text = _name;
		Click(join.searchButton);
		Frames(3);
		return join.GetComponentsInChildren<ClanWindowJoinClanTemplate>().Single(r => r.clanName.text == _name);
	}

	[Fact]
	public void ASecondPlayerFindsAClosedClanAsksToJoinAndTheMasterAcceptsTheRequest()
	{
		string joiner = PlayOn("B");
		string master = PlayOn("A");
		CreateClan("Closed", "Ask first", false);
		Assert.False(Clan.Current.isOpen);

		PlayOn("B");
		ClanWindowJoinClanTemplate row = FindClanRow("Closed");
		Assert.Equal("1 / 50", row.clanMembers.text);
		Click(row.joinButton.joinButton);
		RunUntil(() => row.joinButton.joinButtonText.GetComponent<Text>().text == RebornLocalization.Get("_CLAN_PENDING"));
		Assert.False(Clan.HasClan);

		// The master sees the request in the clan's chat, its row with the asker, and accepts it there.
		PlayOn("A");
		UIClanChat chat = OpenChat();
		UIClanMember request = ChatRows(chat).Select(r => r.GetComponentInChildren<UIClanMember>()).Single(m => m != null);
		Assert.Equal(joiner, request.PlayerId);
		Click(Find<Button>(request, "Buttons/AcceptButton"));
		RunUntil(() => !Find<Button>(request, "Buttons/AcceptButton").gameObject.activeSelf);

		PlayOn("B");
		Assert.True(Clan.HasClan);
		Assert.Equal(new[] { master, joiner }, Clan.Current.members.ConvertAll(m => m.id));
	}

	/// <summary>A second player, then the master, play on their devices; the master creates an open clan, which the
	/// second player finds and joins; its game stays open.</summary>
	void SecondPlayerJoinsAnOpenClan()
	{
		PlayOn("B");
		PlayOn("A");
		CreateClan("Spartans", "For Sparta", true);
		PlayOn("B");
		Click(FindClanRow("Spartans").joinButton.joinButton);
		RunUntil(() => Clan.HasClan);
	}

	[Fact]
	public void AMessageSentInTheChatIsReadByTheOtherMember()
	{
		SecondPlayerJoinsAnOpenClan();

		UIClanChat chat = OpenChat();
		chat.messageInput.text = "Ave!";
		Click(chat.sendButton);
		RunUntil(() => chat.ScrollerMessages.Any(m => m.Message == "Ave!"));
		Assert.Equal(string.Empty, chat.messageInput.text);

		PlayOn("A");
		chat = OpenChat();
		ChatSimpleMessage read = ChatRows(chat).Select(r => r.GetComponentInChildren<ChatSimpleMessage>()).Single(m => m != null);
		Assert.Equal(("Ave!", GameSparksServer.Instance.Players.Single(p => p.Id != GameFSM.userSaveGame.GetUserInfo().GetUserId(false)).DisplayName),
			(read.message.text, read.playerName.text));

		// The answer stands below the message: the chat's rows one below the other, in their order.
		chat.messageInput.text = "Ave, Caesar!";
		Click(chat.sendButton);
		RunUntil(() => chat.ScrollerMessages.Any(m => m.Message == "Ave, Caesar!"));
		Frames(2);
		List<float> tops = ChatRows(chat).OrderBy(r => r.Index).Select(r => r.GetComponent<RectTransform>().anchoredPosition.y).ToList();
		Assert.True(tops.Count >= 2);
		Assert.Equal(tops.OrderByDescending(y => y).Distinct(), tops);
	}

	[Fact]
	public void AnOrbRequestFromTheOrbTabGetsTheOrbsAnotherMemberWonAndDonatesFromTheChat()
	{
		SecondPlayerJoinsAnOpenClan();
		// The member asks from the orb tab of the clan window, for the room its clan building has left.
		Raise("ClanBuilding", new Vector3(-40f, 0f, 30f));
		ClanWindow window = OpenClanWindow();
		Click(window.orbsButton);
		ClanWindowOrbContent orbs = Content<ClanWindowOrbContent>(window);
		RunUntil(() => orbs.askClanButton.interactable);
		Click(orbs.askClanButton);
		InputMessageWindow ask = CityHud.Instance.orbsRequestWindow;
		Assert.True(ask.IsOpened);
		Click(ask.sendButton);
		UIClanChat chat = OpenChat();
		RunUntil(() => ChatRows(chat).Any(r => r.GetComponentInChildren<UIOrbRequest>() != null));
		int before = GFFResourcesManager.Instance.GetResource(ResourceTypes.CLAN_BLUE_ORB);

		// The other member wins small blue orbs in the merchant's chest; from the request in the chat it gives two.
		PlayOn("A");
		EventTests.BuyTheMerchantsHardCoinChest();
		int won = OrbManager.Instance.GetOrbQuantity(OrbManager.OrbColor.BLUE, OrbManager.OrbSize.SMALL);
		Assert.True(won >= 2);
		// It holds a small green and a small pink orb as well.
		OrbManager.Instance.Add(new OrbCollection(OrbManager.OrbColor.GREEN, OrbManager.OrbSize.SMALL));
		OrbManager.Instance.Add(new OrbCollection(OrbManager.OrbColor.PINK, OrbManager.OrbSize.SMALL));
		chat = OpenChat();
		UIOrbRequest request = ChatRows(chat).Select(r => r.GetComponentInChildren<UIOrbRequest>()).Single(m => m != null);
		Click(Find<RebornButton>(request, "DonateButton"));
		UIDonateOrbs donate = chat.donatePanel;
		Assert.True(donate.gameObject.activeSelf);
		Frames(3);
		ClanChatOrbsTemplate blue = donate.orbsTemplate.Single(o => o.type == OrbManager.OrbColor.BLUE && o.size == OrbManager.OrbSize.SMALL);
		// With both donation slots taken, by a blue and a green orb, a pink one finds none and stays the player's; closing
		// gives the others back.
		Click(blue.button);
		Click(donate.orbsTemplate.Single(o => o.type == OrbManager.OrbColor.GREEN && o.size == OrbManager.OrbSize.SMALL).button);
		Click(donate.orbsTemplate.Single(o => o.type == OrbManager.OrbColor.PINK && o.size == OrbManager.OrbSize.SMALL).button);
		Assert.Equal(1, OrbManager.Instance.GetOrbQuantity(OrbManager.OrbColor.PINK, OrbManager.OrbSize.SMALL));
		Click(donate.closeButton);
		Assert.Equal((won, 1, 1), (OrbManager.Instance.GetOrbQuantity(OrbManager.OrbColor.BLUE, OrbManager.OrbSize.SMALL),
			OrbManager.Instance.GetOrbQuantity(OrbManager.OrbColor.GREEN, OrbManager.OrbSize.SMALL), OrbManager.Instance.GetOrbQuantity(OrbManager.OrbColor.PINK, OrbManager.OrbSize.SMALL)));
		Click(Find<RebornButton>(request, "DonateButton"));
		Frames(3);
		Click(blue.button);
		Click(blue.button);
		Click(donate.donateButton);
		RunUntil(() => !donate.gameObject.activeSelf);
		Assert.Equal(won - 2, OrbManager.Instance.GetOrbQuantity(OrbManager.OrbColor.BLUE, OrbManager.OrbSize.SMALL));

		// The asker's game opens: the donation is its.
		PlayOn("B");
		RunUntil(() => GFFResourcesManager.Instance.GetResource(ResourceTypes.CLAN_BLUE_ORB) == before + 2);
	}

	[Fact]
	public void TheClanRankingListsTheClansByTheirMembersFame()
	{
		PlayOn("B");
		CreateClan("Small", "Few", true);
		PlayOn("A");
		CreateClan("Great", "Many", true);
		// The fame of the player's matches, kept in the save the game uploads.
		GameFSM.userSaveGame.GetUserInfo().AddFame(300);
		SaveGameManager.Instance.SaveGameAndUpload("test");
		RunUntil(() => !SaveGameManager.Instance.IsSaving);
		Frames(5);

		ClanWindow window = OpenClanWindow();
		ClanWindowMyClanContent mine = Content<ClanWindowMyClanContent>(window);
		RunUntil(() => mine.content.activeSelf);
		Click(mine.goToRankingButton);
		GFFClanRankingWindows ranking = CityHud.Instance.clanRankingWindow;
		Assert.True(ranking.IsOpened);
		RunUntil(() => ranking.gridTransform.GetComponentsInChildren<UIClanOverview>().Length == 2);
		List<string> rows = ranking.gridTransform.GetComponentsInChildren<UIClanOverview>()
			.Select(r => Find<Text>(r, "Ranking").text + " " + Find<Text>(r, "Name").text + " " + Find<Text>(r, "Fame").text).ToList();
		Assert.Equal(new[] { "1 Great 300", "2 Small 0" }, rows);
	}

	/// <summary>The city's clan war window through the multiplayer events' clan war panel (what the HUD's
	/// multiplayer button opens, past the multiplayer tutorials), once the manager has read the clan's war.</summary>
	static ClanWarsInfoWindow OpenClanWarInfo()
	{
		Frames(5);
		RunUntil(() => !ClanWarsManager.Instance.IsRequestingDetails());
		MultiplayerEventsWindow events = CityHud.Instance.multiplayerEventsWindow;
		Tap(CityHud.Instance.multiplayerButton);
		RunUntil(() => !events.syncronizingParent.activeSelf);
		MultiplayerEventClanWarInfo panel = events.defaultEventInfoTemplate.transform.parent.GetComponentInChildren<MultiplayerEventClanWarInfo>();
		Click(panel.goToClanWarSceneButton);
		Click(events.closeButton);
		ClanWarsInfoWindow window = CityHud.Instance.clanWarInfoWindow;
		Assert.True(window.IsOpened);
		return window;
	}

	[Fact]
	public void TwoClansAreMatchedAndTheirWarRunsThroughPreviewWarAndResultsOnTheMap()
	{
		string enemy = PlayOn("B");
		// Its member's defence team, set up in the league (by the multiplayer tutorials) and uploaded.
		PvpTests.PlayTheMultiplayerTutorials(1);
		CreateClan("Persians", "Immortals", true);
		RunUntil(() => GameSparksServer.Instance.FindPlayer(enemy).UserInfo.ContainsKey("gameDataUploadId"));
		ClanWarsInfoWindow info = OpenClanWarInfo();
		Assert.True(info.seachStateSection.activeSelf);
		Click(info.startWarButton);
		RunUntil(() => ClanWarsManager.Instance.ClanWarState == ClanWarState.Searching && info.searchingStateSection.activeSelf);
		Assert.True(info.searchingStateSection.activeSelf);

		PlayOn("A");
		PvpTests.PlayTheMultiplayerTutorials();
		CreateClan("Spartans", "For Sparta", true);
		info = OpenClanWarInfo();
		Click(info.startWarButton);
		RunUntil(() => ClanWarsManager.Instance.ClanWarState == ClanWarState.InPreview);
		Assert.True(info.warInfoStateSection.activeSelf);
		Assert.Equal(("Spartans", "Persians"), (ClanWarsManager.Instance.MyTeam.teamName, ClanWarsManager.Instance.EnemyTeam.teamName));

		// The HUD's clan wars button (shown in the preview and the war) leads to the map.
		Click(info.closeButton);
		RunUntil(() => CityHud.Instance.clanWarsButton.gameObject.activeSelf);
		Click(CityHud.Instance.clanWarsButton);
		RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == GameFSM.CLAN_WARS_SCENE && ClanWarsHud.Instance != null
			&& SceneLoader.CanLoad());
		Frames(5);
		ClanWarsMap map = UnityEngine.Object.FindObjectOfType<ClanWarsMap>();
		ClanWarsCapturePointVisual center = (ClanWarsCapturePointVisual)map.visualCapturePoints[1];
		Assert.Same(ClanWarsManager.Instance.ClanWarGraph.GetCapturePoint(1), center.capturePoint);
		Assert.Equal("Spartans", ClanWarsHud.Instance.score.myTeamName.text);
		Click(center);
		ClanWarsCapturePointWindows window = ClanWarsHud.Instance.capturePointWindow;
		RunUntil(() => window.IsOpened && Find<Transform>(window, "Content").gameObject.activeSelf);
		// No attack counts in the preview.
		Click(Find<RebornButton>(window, "Content/PlayButton"));
		Assert.Equal(GameFSM.CLAN_WARS_SCENE, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

		// The developer's skip of the preview (ClanWarsDemo's): the war has started when the game opens again.
		string teamId = Clan.Current.teamId;
		bool? skipped = null;
		GFFOnlineManager.Instance.ClanWarsSkipPreview(teamId, ok => skipped = ok);
		RunUntil(() => skipped == true);
		PlayOn("A");
		RunUntil(() => ClanWarsManager.Instance.ClanWarState == ClanWarState.InWar);

		// An attack on the clan's own base, the capture point it may fight for: a member of the enemy clan is found.
		HireTwoGladiators();
		Click(CityHud.Instance.clanWarsButton);
		RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == GameFSM.CLAN_WARS_SCENE && ClanWarsHud.Instance != null
			&& SceneLoader.CanLoad());
		Frames(5);
		map = UnityEngine.Object.FindObjectOfType<ClanWarsMap>();
		Click(map.visualCapturePoints[0]);
		window = ClanWarsHud.Instance.capturePointWindow;
		RunUntil(() => window.IsOpened && Find<Transform>(window, "Content").gameObject.activeSelf);
		Click(Find<RebornButton>(window, "Content/PlayButton"));
		RunUntil(() => CombatManager.Instance != null && CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.idleState
			&& UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.StartsWith("Battle_"), 600);
		Frames(2);
		// The war's battle against the enemy clan's member, in the clan war event.
		Assert.Equal(enemy, CombatManager.Instance.MatchSnapshot.enemyInfo.id);
		Assert.Equal(ClanWarsManager.Instance.LoadClanWarsMultiplayerEvent().GetName(), CombatManager.Instance.BaseMatch.GetName());
		// Fought to its result, back to the city.
		Assert.NotEmpty(CombatManager.Instance.MatchSnapshot.enemyInfo.fighters);
		NewCombatHud hud = PvpTests.PlaceTeam(UnityEngine.Object.FindObjectOfType<NewCombatHud>().multiplayerState);
		RunUntil(() => CombatManager.Instance.CanStartCombat(), 120);
		// Its combat seed, which the game takes from the clock, fixed so the battle repeats.
		CombatManager.Instance.MatchSnapshot.randomSeed = BattleTests.BattleSeed;
		Click(hud.multiplayerState.toCombatButton);
		RunUntil(() => CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.shwoingResultsState, BattleFrames);
		MatchResult fought = CombatManager.Instance.MatchResults;
		RunUntil(() => hud.endGameWindow.gameObject.activeInHierarchy, 300);
		Click(hud.endGameWindow.skipBtn);
		int frames;
		Assert.True(Program.RunUntilInCity(1200, out frames));
		// Its score is posted to the capture point (none for a lost battle).
		Assert.Single(fought.matchSnapshot.enemyInfo.fighters);
		int points = ClanWarsManager.Instance.LoadClanWarsMultiplayerEvent().CalculateMatchScore(fought);
		Assert.Equal(fought.IAmTheWinner(), points > 0);
		RunUntil(() => ClanWarsManager.Instance.GetClanWarData().serverDetails.extraData.arenas[0].score == points);
		// A won attack on the centre (the developers' post of its result, ClanWarsDemo's), past the dead zone, makes it
		// the clan's: back on the map the centre's attack marker takes the clan's own material, not the attackable one.
		bool? posted = null;
		GFFOnlineManager.Instance.ClanWarsPostAttackResult(teamId, 20, 1, (score, next, ending, ok) => posted = ok);
		RunUntil(() => posted == true);
		Click(CityHud.Instance.clanWarsButton);
		RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == GameFSM.CLAN_WARS_SCENE && ClanWarsHud.Instance != null
			&& SceneLoader.CanLoad());
		Frames(5);
		map = UnityEngine.Object.FindObjectOfType<ClanWarsMap>();
		Assert.Equal("IsMine", Find<SpriteRenderer>(map.visualCapturePoints[1], "Model/CanBeAttacked").sharedMaterial.name);

		// And its end: the war's results are shown in the city.
		skipped = null;
		GFFOnlineManager.Instance.ClanWarsSkipWar(teamId, ok => skipped = ok);
		RunUntil(() => skipped == true);
		PlayOn("A");
		RunUntil(() => ClanWarsManager.Instance.ClanWarState == ClanWarState.Ended || ClanWarsManager.Instance.ClanWarState == ClanWarState.None);
		Assert.True(ClanWarsManager.Instance.HasPreviousClanWars());
		// The clan window's button for the last war's results.
		ClanWindowMyClanContent mine = Content<ClanWindowMyClanContent>(OpenClanWindow());
		RunUntil(() => mine.content.activeSelf);
		Click(mine.clanWarsPreviousResult);
		ClanWarsPreviousInfoWindows results = CityHud.Instance.pastClanWarInfoWindow;
		Assert.True(results.IsOpened);
		Assert.Equal(RebornLocalization.Get("_DRAW"), results.lastWarInfo.resultText.text);
	}

	/// <summary>The member's row in the clan window's member list, tapped: its tooltip with what the viewer may do.</summary>
	static ClanMemberTooltip TapMember(string _id)
	{
		ClanWindowMyClanContent mine = Content<ClanWindowMyClanContent>(OpenClanWindow());
		RunUntil(() => mine.content.activeSelf);
		ClanWindowMyClanMemberTemplate row = mine.clanMemberTemplate.transform.parent.GetComponentsInChildren<ClanWindowMyClanMemberTemplate>()
			.Single(r => Clan.Current.members.Find(m => m.id == _id).name == r.playerName.text.Substring(r.playerName.text.IndexOf(". ") + 2).TrimEnd());
		Click(row);
		Assert.True(row.clanMemberTooltip.gameObject.activeSelf);
		return row.clanMemberTooltip;
	}

	/// <summary>Taps the tooltip's button and says yes to its question.</summary>
	static void Confirm(RebornButton _button)
	{
		Click(_button);
		Assert.True(CityHud.Instance.confirmationWindow.IsOpened);
		Click(CityHud.Instance.confirmationWindow.yesButton);
	}

	/// <summary>The master who leaves hands the clan to the highest role; fame decides only between equal roles, and
	/// power only between equal fame.</summary>
	[Fact]
	public void TheLeavingMastersSuccessorIsTheHighestRoleThenTheMostFameThenTheMostPower()
	{
		Clan clan = new Clan();
		clan.members.Add(new ClanMember { id = "master", role = ClanRole.ClanMaster });
		clan.members.Add(new ClanMember { id = "general", role = ClanRole.General, fame = 10, power = 10 });
		clan.members.Add(new ClanMember { id = "famousSoldier", role = ClanRole.Soldier, fame = 50, power = 50 });
		clan.members.Add(new ClanMember { id = "strongGeneral", role = ClanRole.General, fame = 5, power = 99 });
		Assert.Equal("general", Clan.GetNextClanMasterID(clan));

		clan.members.Add(new ClanMember { id = "strongerGeneral", role = ClanRole.General, fame = 10, power = 20 });
		Assert.Equal("strongerGeneral", Clan.GetNextClanMasterID(clan));
	}

	[Fact]
	public void TheMasterPromotesAndKicksThroughTheMemberTooltipAMemberLeavesAndTheLastOneDisbands()
	{
		string member = PlayOn("B");
		string master = PlayOn("A");
		CreateClan("Spartans", "For Sparta", true);
		PlayOn("B");
		Click(FindClanRow("Spartans").joinButton.joinButton);
		RunUntil(() => Clan.HasClan);

		PlayOn("A");
		ClanMemberTooltip tooltip = TapMember(member);
		Assert.False(tooltip.leaveButton.gameObject.activeSelf);
		Click(tooltip.promoteButton);
		RunUntil(() => Clan.Current.members.Find(m => m.id == member).role == ClanRole.General);

		Confirm(TapMember(member).kickButton);
		RunUntil(() => Clan.Current.members.Count == 1);

		PlayOn("B");
		Assert.False(Clan.HasClan);
		Click(FindClanRow("Spartans").joinButton.joinButton);
		RunUntil(() => Clan.HasClan);
		Confirm(TapMember(member).leaveButton);
		RunUntil(() => !Clan.HasClan);

		// The master alone: leaving drops the clan.
		PlayOn("A");
		Assert.Equal(new[] { master }, Clan.Current.members.ConvertAll(m => m.id));
		Confirm(TapMember(master).leaveButton);
		RunUntil(() => !Clan.HasClan);
		Assert.Empty(GameSparksServer.Instance.Teams);
	}
}
