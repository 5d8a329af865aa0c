using System;
using System.Collections;
using System.Collections.Generic;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The states of the game's machine: one per scene, the loading and restart states that move
/// between them, the content download of the boot, the background state and the multiplayer
/// handshake that finds an opponent before a combat.
/// </summary>
public partial class GameFSM
{
	/// <summary>
	/// Base of the game states; owner is the GameFSM.
	/// </summary>
	[Serializable]
	public class GameState : FSM.FSMState
	{
		protected GameFSM myOwner;

		public override void Init()
		{
			base.Init();
			myOwner = owner as GameFSM;
		}
	}

	/// <summary>
	/// Leaves the current scene: raises SceneExit, loads the next scene with SceneLoader and, once
	/// it is loaded, enters the state of that scene with its parameters.
	/// </summary>
	[Serializable]
	public class LoadingState : GameState
	{
		/// <summary>
		/// Name of the scene that was active when the load started.
		/// </summary>
		public string PreviousScene { get; private set; }
		/// <summary>
		/// The scene state that was left for this load.
		/// </summary>
		public FSM.FSMState PreviousSceneState { get; private set; }

		private FSM.FSMState nextState;
		private Hashtable nextParameters;
		private FSM.FSMState loadedSceneState;

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);

			myOwner.IsExitting = true;
			PreviousScene = SceneManager.GetActiveScene().name;

			PreviousSceneState = loadedSceneState;
			nextState = _parameters["state"] as FSM.FSMState;
			nextParameters = _parameters["parameters"] as Hashtable;

			RaiseSceneExit();

			SceneLoader.OnSceneLoaded += OnSceneLoaded;
			SceneLoader.LoadScene((string)_parameters["scene"], false);
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			SceneLoader.OnSceneLoaded -= OnSceneLoaded;
			myOwner.IsExitting = false;
		}

		private void OnSceneLoaded()
		{
			SceneLoader.OnSceneLoaded -= OnSceneLoaded;
			loadedSceneState = nextState;
			ChangeState(nextState, nextParameters);
		}
	}

	/// <summary>
	/// Loads the given scene and runs the boot again.
	/// </summary>
	[Serializable]
	public class RestartState : GameState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);

			myOwner.IsExitting = true;
			RaiseSceneExit();

			SceneLoader.OnSceneLoaded += OnSceneLoaded;
			SceneLoader.ForceCanLoad();
			SceneLoader.LoadScene((string)_parameters["scene"], false);
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			SceneLoader.OnSceneLoaded -= OnSceneLoaded;
			myOwner.IsExitting = false;
		}

		private void OnSceneLoaded()
		{
			SceneLoader.OnSceneLoaded -= OnSceneLoaded;
			myOwner.EndLoadingScreen();
			myOwner.CompleteInitBoostrap();
		}
	}

	/// <summary>
	/// Boot step that fetches the live event and the single player event images. Done when both
	/// have answered (with content or, offline, without).
	/// </summary>
	[Serializable]
	public class DownloadContentState : GameState
	{
		[NonSerialized]
		public bool allSinglePlayerEventsImagesDownloaded;

		private bool liveEventDownloaded;

		public bool Done
		{
			get { return liveEventDownloaded && allSinglePlayerEventsImagesDownloaded; }
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);

			liveEventDownloaded = LiveEventManager.Instance == null;
			allSinglePlayerEventsImagesDownloaded = SinglePlayerEventsManager.Instance == null;

			if (LiveEventManager.Instance != null)
			{
				LiveEventManager.Instance.Initialize((bool _success) =>
				{
					liveEventDownloaded = true;
				});
			}

			if (SinglePlayerEventsManager.Instance != null)
			{
				SinglePlayerEventsManager.Instance.StartCoroutine(SinglePlayerEventsManager.Instance.GetImagesFromAllEvents());
			}
		}
	}

	/// <summary>
	/// The city: the player's own, or another player's when visiting (spectator).
	/// </summary>
	[Serializable]
	public class CityState : GameState
	{
		/// <summary>
		/// Developer option: the city is shown without its obstacles.
		/// </summary>
		public bool removeAllObstacles;

		/// <summary>
		/// The user whose city is shown.
		/// </summary>
		public UserInfo UserInfo { get; private set; }

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);

			GameData cityData = null;
			UserInfo userInfo = null;

			if (_parameters != null)
			{
				cityData = _parameters["gameData"] as GameData;
				userInfo = _parameters["userInfo"] as UserInfo;
			}

			myOwner.isSpectator = cityData != null;
			UserInfo = userInfo != null ? userInfo : userSaveGame.GetUserInfo();

			if (CityManager.Instance != null)
			{
				CityManager.Instance.Initialize(cityData);

				// The player's own storage capacities come from the city's warehouses; later upgrades add to them.
				if (cityData == null)
				{
					GFFResourcesManager.Instance.OverwriteCapacities(CityManager.Instance.GetAllMaxCapacities());
				}

				if (TaskManager<TaskTypes>.Instance != null)
				{
					GameData tasksOwner = cityData != null ? cityData : gameData;
					TaskManager<TaskTypes>.Instance.Load(tasksOwner.taskSaveGame, CityManager.Instance.cityEntities);
				}
			}

			RaiseSceneInitialized(UserInfo);

			// The player's own city runs its tutorials; the first one places a new game's starting buildings.
			if (CityManager.Instance != null && cityData == null)
			{
				Tutorial.Init();
			}
			myOwner.EndLoadingScreen();
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);

			if (CityManager.Instance != null)
			{
				CityManager.Instance.ExitScene();
			}

			myOwner.isSpectator = false;
			myOwner.spectatorBanner = null;
		}
	}

	/// <summary>
	/// The campaign world map.
	/// </summary>
	[Serializable]
	public class MapState : GameState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);

			if (MapManager.Instance != null)
			{
				MapManager.Instance.Initialize();
			}

			RaiseSceneInitialized(userSaveGame.GetUserInfo());
			// The map runs its own tutorials.
			Tutorial.Init();
			myOwner.EndLoadingScreen();
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);

			if (MapManager.Instance != null)
			{
				MapManager.Instance.ExitScene();
			}
		}
	}

	/// <summary>
	/// A combat scene. The match is set by Configure before the scene loads; CombatManager ends the
	/// loading screen itself once its fighters are in place.
	/// </summary>
	[Serializable]
	public class CombatState : GameState
	{
		[NonSerialized]
		public MatchSnapshot matchSnapshot;
		[NonSerialized]
		public bool exploreMode;
		/// <summary>
		/// The base match of the snapshot being played.
		/// </summary>
		[NonSerialized]
		public BaseMatch exampleMatch;
		/// <summary>
		/// Result of the last combat played, set by CombatManager.
		/// </summary>
		[NonSerialized]
		public MatchResult lastCombatResult;

		private MatchResult replay;
		private SerializableChainedMatch chainedMatch;

		public void Configure(MatchSnapshot _matchSnapshot, bool _exploreMode, MatchResult _replay, SerializableChainedMatch _chainedMatch)
		{
			matchSnapshot = _matchSnapshot;
			exploreMode = _exploreMode;
			replay = _replay;
			chainedMatch = _chainedMatch;
			exampleMatch = _matchSnapshot.LoadBaseMatch<BaseMatch>();
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);

			if (CombatManager.Instance != null)
			{
				if (replay != null)
				{
					CombatManager.Instance.InitializeForReplay(replay);
				}
				else if (chainedMatch != null)
				{
					CombatManager.Instance.InitializeForChainedMatch(chainedMatch, matchSnapshot);
				}
				else
				{
					CombatManager.Instance.Initialize(matchSnapshot, exploreMode);
				}
			}

			RaiseSceneInitialized(userSaveGame.GetUserInfo());
			// The battle runs its own tutorials.
			Tutorial.Init();
		}
	}

	/// <summary>
	/// The clan wars map.
	/// </summary>
	[Serializable]
	public class ClanWarsState : GameState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);

			if (ClanWarsScene.Instance != null)
			{
				ClanWarsScene.Instance.Initialize();
			}

			RaiseSceneInitialized(userSaveGame.GetUserInfo());
			myOwner.EndLoadingScreen();
		}
	}

	/// <summary>
	/// The developer scene.
	/// </summary>
	[Serializable]
	public class DeveloperSceneState : GameState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			RaiseSceneInitialized(userSaveGame.GetUserInfo());
			myOwner.EndLoadingScreen();
		}
	}

	/// <summary>
	/// The application is in the background; returning from it restarts the game.
	/// </summary>
	[Serializable]
	public class GoToBackgroundState : GameState
	{
	}

	/// <summary>
	/// Finds the opponent of a multiplayer combat before the combat scene loads: the given player,
	/// or the next matchmaking candidate not yet offered in this search that has a team for the
	/// event. The opponent's user info and game data are downloaded; with no opponent, or when a
	/// download fails, the match is played against generated fighters.
	/// </summary>
	[Serializable]
	public class MultiplayerCombatHandshakeState : GameState
	{
		private const int MATCHMAKING_RESULTS = 20;

		private List<LeaderboardPlayerInfo> candidates;
		private HashSet<string> offeredCandidates = new HashSet<string>();
		private int newOpponentCounter = -1;
		private Coroutine handshake;

		/// <summary>
		/// How many other opponents were asked for in this search.
		/// </summary>
		public int GetNewOpponentCounter()
		{
			return Mathf.Max(newOpponentCounter, 0);
		}

		/// <summary>
		/// Forgets the candidates; with _resetCounter the next combat starts a new search.
		/// </summary>
		public void ResetCandidates(bool _resetCounter)
		{
			candidates = null;
			offeredCandidates.Clear();

			if (_resetCounter)
			{
				newOpponentCounter = -1;
			}
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);

			newOpponentCounter++;
			handshake = myOwner.StartCoroutine(Handshake(_parameters));
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);

			if (handshake != null)
			{
				myOwner.StopCoroutine(handshake);
				handshake = null;
			}
		}

		private IEnumerator Handshake(Hashtable _parameters)
		{
			MultiplayerEvent multiplayerEvent = (MultiplayerEvent)_parameters["event"];
			MatchDifficulties difficulty = (MatchDifficulties)_parameters["difficulty"];
			string playerId = _parameters["playerId"] as string;
			string gameDataId = _parameters["gameDataId"] as string;
			string revengeId = _parameters["revengeId"] as string;
			UserInfo myUser = userSaveGame.GetUserInfo();

			if (string.IsNullOrEmpty(playerId) && GFFOnlineManager.Instance != null && GFFOnlineManager.Instance.IsReady())
			{
				if (candidates == null)
				{
					bool searched = false;
					GFFOnlineManager.Instance.MatchmakingRetrievePlayerByDifficulty(multiplayerEvent.matchmakingLeaderboard.leaderboardName,
						myUser.GetPlayerPower(false), myUser.GetFame(false), MATCHMAKING_RESULTS, false, false,
						(List<LeaderboardPlayerInfo> _players) =>
						{
							candidates = _players != null ? _players : new List<LeaderboardPlayerInfo>();
							searched = true;
						});

					while (!searched)
					{
						yield return null;
					}
				}

				foreach (LeaderboardPlayerInfo candidate in candidates)
				{
					if (candidate.userId != myUser.GetUserId(false) && !offeredCandidates.Contains(candidate.userId))
					{
						playerId = candidate.userId;
						gameDataId = candidate.gameDataUploadId;
						break;
					}
				}
			}

			UserInfo enemyUser = null;
			GameData enemyGameData = null;

			if (!string.IsNullOrEmpty(playerId) && GFFOnlineManager.Instance != null && GFFOnlineManager.Instance.IsReady())
			{
				offeredCandidates.Add(playerId);

				bool downloaded = false;
				GFFOnlineManager.Instance.DownloadUserInfo((UserInfo _userInfo, bool _success) =>
				{
					if (_success)
					{
						enemyUser = _userInfo;
					}

					downloaded = true;
				}, playerId);

				while (!downloaded)
				{
					yield return null;
				}

				if (enemyUser != null)
				{
					if (string.IsNullOrEmpty(gameDataId))
					{
						gameDataId = enemyUser.gameDataUploadId;
					}

					downloaded = false;
					SaveGameManager.Instance.DownloadByUploadId<GameData>(gameDataId, (GameData _gameData, bool _success) =>
					{
						if (_success)
						{
							enemyGameData = _gameData;
						}

						downloaded = true;
					});

					while (!downloaded)
					{
						yield return null;
					}
				}
			}

			// A clan war has no team of its own (its panel offers no set-up): the enemy member defends with its
			// league team.
			ClanWarMultiplayerEvent clanWar = multiplayerEvent as ClanWarMultiplayerEvent;
			MultiplayerEventData enemyEventData = enemyGameData != null ? enemyGameData.SearchMultiplayerEvent(clanWar != null ? clanWar.leagueEvent.GetName() : multiplayerEvent.GetName()) : null;
			bool enemyHasTeam = enemyEventData != null && enemyEventData.fightersConfig.Count > 0;

			// A matchmaking candidate without a team for the event is passed over for the next one.
			if (enemyGameData != null && !enemyHasTeam && string.IsNullOrEmpty(_parameters["playerId"] as string))
			{
				yield return Handshake(_parameters);
				yield break;
			}

			DateTime serverTime = TimeManager.Instance.GetServerTime();
			MatchSnapshot matchSnapshot;

			if (enemyUser != null && enemyGameData != null)
			{
				matchSnapshot = MatchsFactory.Instance.GenerateOnlineMatch(multiplayerEvent, enemyUser, enemyEventData, enemyGameData, difficulty, serverTime, revengeId);
			}
			else
			{
				matchSnapshot = MatchsFactory.Instance.GenerateOnlineMatchWithDummyEnemy(multiplayerEvent, serverTime, difficulty);
			}

			handshake = null;
			myOwner.GoToCombatScene(matchSnapshot, false);
		}
	}
}
