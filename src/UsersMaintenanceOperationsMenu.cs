/*
 * Drives an admin panel that inspects and edits the currently loaded user account: it shows the
 * account's details, blocks or unblocks the account on the server, forces local saves or uploads,
 * resets the game, and copies another player's save data onto this account. Start wires the
 * buttons and picks which ones are visible from GFFOnlineManager.PerformingMaintenance and the
 * user's maintenance flag. Update re-runs RefreshContent whenever GameFSM's InitCount rises, and
 * locks the CanvasGroup while bootstrap runs. Network calls report through callbacks, and the
 * coroutines poll flags once per frame so their steps run in order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Implements IRefreshContent; RefreshContent ignores its payload argument.
/// </summary>
public class UsersMaintenanceOperationsMenu : MonoBehaviour, IRefreshContent
{
	public Button blockPlayerButton;
	public Button unblockPlayerButton;
	public Button saveGameButton;
	public Button uploadNowButton;
	public Button overwriteSavegamesButton;
	public Button resetGamebutton;
	public Button logOutButton;
	public Button copyFromButton;
	public Button applyChangesButton;

	public InputField copyFromInput;

	public Text loggedAsText;
	public Text creationDateText;
	public Text lastSeenText;
	public Text countryText;
	public Text multideviceText;
	public Text deviceChangedText;
	public Text bannedText;
	public Text errorText;
	public Text versionText;

	/// <summary>
	/// Closed in Start, and used to confirm saves, uploads, resets and copies only while
	/// maintenance is being performed.
	/// </summary>
	public YesNoWindow confirmationWindow;
	/// <summary>
	/// Only ever activated here, by the overwrite button; nothing in this class hides it again.
	/// </summary>
	public GameObject overwriteSaveGamesPanel;

	/// <summary>
	/// Fetched in Awake from the same GameObject; Update toggles its interactable flag, so the
	/// component must be present.
	/// </summary>
	private CanvasGroup m_canvasGroup;
	/// <summary>
	/// Unscaled time after which Update may make the panel interactable again.
	/// </summary>
	private float m_enableButtonsAt;

	//--------------------------------------------------------------------------

	private void Awake()
	{
		m_canvasGroup = GetComponent<CanvasGroup>();
	}

	// Use this for initialization
	void Start()
	{
		// Closed before any listener can open it, so the panel starts without a visible dialog.
		confirmationWindow.Close();

		blockPlayerButton.onClick.AddListener(() => { BlockPlayerButtonListener(); });
		unblockPlayerButton.onClick.AddListener(() => { UnblockPlayerButtonListener(); });
		saveGameButton.onClick.AddListener(() => { SaveGameButtonListener(); });
		uploadNowButton.onClick.AddListener(() => { UploadNowButtonListener(); });
		resetGamebutton.onClick.AddListener(() => { ResetGamebuttonListener(); });
		logOutButton.onClick.AddListener(() => { LogOutButtonListener(); });
		// The copy listener is an iterator, so it has to go through StartCoroutine; calling it
		// directly would only build the enumerator and run none of its body.
		copyFromButton.onClick.AddListener(() => { StartCoroutine(CopyFromButtonListener()); });
		overwriteSavegamesButton.onClick.AddListener(() => { overwriteSaveGamesPanel.SetActive(true); });

		//
		bool userUnderMaintenance = GFFOnlineManager.PerformingMaintenance && GameFSM.userSaveGame.GetUserInfo().IsUnderMaintenance();

		// userUnderMaintenance is true only when an admin session is active and the loaded user is
		// flagged, so exactly one of block or unblock is shown.
		unblockPlayerButton.gameObject.SetActive(userUnderMaintenance);
		blockPlayerButton.gameObject.SetActive(!userUnderMaintenance);
		// Outside maintenance the block button stays visible but cannot be pressed.
		blockPlayerButton.interactable = GFFOnlineManager.PerformingMaintenance && !GameFSM.userSaveGame.GetUserInfo().IsUnderMaintenance();

		logOutButton.interactable = GFFOnlineManager.PerformingMaintenance;

		// Save, upload and reset are shown in normal play, and during maintenance only once the
		// user is blocked; for example PerformingMaintenance true with an unflagged user hides all
		// three.
		saveGameButton.gameObject.SetActive(!GFFOnlineManager.PerformingMaintenance || userUnderMaintenance);
		uploadNowButton.gameObject.SetActive(!GFFOnlineManager.PerformingMaintenance || userUnderMaintenance);
		resetGamebutton.gameObject.SetActive(!GFFOnlineManager.PerformingMaintenance || userUnderMaintenance);

		RefreshContent();
	}

	void OnApplicationQuit()
	{
	}

	/// <summary>
	/// Starts at -1 so the first Update refreshes as soon as InitCount is zero or more.
	/// </summary>
	private int initCount = -1;
	/// <summary>
	/// Starts true while m_enableButtonsAt is zero, so the first Update outside bootstrap makes the
	/// panel interactable at once.
	/// </summary>
	private bool m_disabledButtons = true;

	void Update()
	{
		if (GameFSM.Instance.InitCount > initCount)
		{
			initCount = GameFSM.Instance.InitCount;
			RefreshContent();
		}

		// The 0.75 s delay counts from when bootstrap was first seen, not from its end: a
		// bootstrap seen at 10.0 s that ends at 10.2 s re-enables at 10.75 s, and one that ends at
		// 12 s re-enables on the first frame after it ends.
		if (GameFSM.Instance.InitBoostrapRunning)
		{
			if (!m_disabledButtons)
			{
				m_disabledButtons = true;
				m_canvasGroup.interactable = false;
				m_enableButtonsAt = Time.unscaledTime + 0.75f;
			}
		}
		else
		{
			if (m_disabledButtons)
			{
				if (Time.unscaledTime >= m_enableButtonsAt)
				{
					m_disabledButtons = false;
					m_canvasGroup.interactable = true;
				}
			}
		}
	}

	public void RefreshContent(object payload = null)
	{
		string userId = GameFSM.userSaveGame.user.GetUserId();

		if (GFFOnlineManager.PerformingMaintenance)
		{
			string adminId = GameFSM.adminId;

			userId = GameFSM.userSaveGame.user.GetUserId();

			loggedAsText.text = $"Admin ID:\t<b>{adminId}</b>" + '\n' + $"User ID:\t\t<b><color=#55ffffff>{userId}</color></b>";

			// Apply Changes needs both a known user id and maintenance write permission; outside
			// maintenance it is always disabled.
			applyChangesButton.interactable = !string.IsNullOrEmpty(userId) && GFFOnlineManager.MaintenanceWriteEnabled;
		}
		else
		{
			loggedAsText.text = $"User ID: <b>{userId}</b>";

			applyChangesButton.interactable = false;
		}

		// DateTime.MinValue stands for no recorded value and is shown as N/A.
		lastSeenText.text = $"Last Seen: <b>{(GFFOnlineManager.Instance.LastSeenMaintenance != DateTime.MinValue ? GFFOnlineManager.Instance.LastSeenMaintenance.ToString() : "N/A")}</b>";
		// Each flag renders as a plain F, or as a T coloured green.
		multideviceText.text = $"Multi Device: <b>{(!GameFSM.Instance.MultiDeviceMode ? "F" : "<color=#55ff55ff>T</color>")}</b>";
		deviceChangedText.text = $"Changed: <b>{(!GameFSM.Instance.HasDeviceChanged ? "F" : "<color=#55ff55ff>T</color>")}</b>";
		bannedText.text = $"Banned: <b>{(!GameFSM.userSaveGame.user.IsBanned() ? "F" : "<color=#55ff55ff>T</color>")}</b>";
		versionText.text = $"Version: <b>{GameFSM.gameData.gameVersion}</b>";

		// Creation date and country arrive asynchronously and in no fixed order; on error the
		// matching label keeps its previous text, and whichever error arrives last is what
		// errorText shows.
		GFFOnlineManager.Instance.GetCreationDate((_creationDate, _response) =>
		{
			if (_response.HasErrors)
			{
				errorText.text = _response.Errors.JSON;
			}
			else
			{
				creationDateText.text = $"Created: <b>{_creationDate}</b>";
			}
		});

		GFFOnlineManager.Instance.GetPlayerCountry((_country, _response) =>
		{
			if (_response.HasErrors)
			{
				errorText.text = _response.Errors.JSON;
			}
			else
			{
				countryText.text = $"Country: <b>{_country}</b>";
			}
		});
	}

	public void BlockPlayerButtonListener()
	{
		string maintenanceID = GameFSM.userSaveGame.user.GetUserId();
		string playerName = GameFSM.userSaveGame.user.GetUserName();

		// On success a local backup named "<userId>_<userName>" is written before the buttons
		// switch to their blocked layout; on failure the layout is left as it was.
		GFFOnlineManager.Instance.SetMaintenanceMode(true, false, maintenanceID, (response) =>
		{
			if (!response.HasErrors)
			{
				string prefix = string.Format("{0}_{1}", maintenanceID, playerName);

				SaveGameManager.Instance.SaveMaintenanceBackup(prefix);

				blockPlayerButton.gameObject.SetActive(false);
				unblockPlayerButton.gameObject.SetActive(true);

				saveGameButton.gameObject.SetActive(true);
				uploadNowButton.gameObject.SetActive(true);
				resetGamebutton.gameObject.SetActive(true);
			}
			else
			{
				errorText.text = response.Errors.JSON;
			}
		});
	}

	public void UnblockPlayerButtonListener()
	{
		// Reverses the block layout on success; unlike blocking, it writes no backup.
		GFFOnlineManager.Instance.SetMaintenanceMode(false, false, GameFSM.userSaveGame.user.GetUserId(), (response) =>
		{
			if (!response.HasErrors)
			{
				blockPlayerButton.gameObject.SetActive(true);
				unblockPlayerButton.gameObject.SetActive(false);

				saveGameButton.gameObject.SetActive(false);
				uploadNowButton.gameObject.SetActive(false);
				resetGamebutton.gameObject.SetActive(false);
			}
			else
			{
				errorText.text = response.Errors.JSON;
			}
		});
	}

	public void SaveGameButtonListener()
	{
		// A confirmation is asked for only in an admin session; normal play saves straight away.
		if (GFFOnlineManager.PerformingMaintenance)
		{
			confirmationWindow.Open((_confirmSave) =>
			{
				if (_confirmSave)
				{
					ActivateSaveAndDeactivate();
				}
			}, "MAINTENANCE_SAVE_CONFIRMATION_TITLE", "MAINTENANCE_SAVE_CONFIRMATION_BODY");
		}
		else
		{
			ActivateSaveAndDeactivate();
		}
	}

	protected void ActivateSaveAndDeactivate()
	{
		// Saving is allowed only for the duration of this call, and the flag is lowered again as
		// soon as ForceLocalSave returns.
		GameFSM.Instance.EnableSaveGame = true;

		if (GFFOnlineManager.PerformingMaintenance)
			GameFSM.userSaveGame.GetUserInfo().forceMaintenanceUpdate = true;

		SaveGameManager.Instance.ForceLocalSave();

		GameFSM.Instance.EnableSaveGame = false;
	}

	public void UploadNowButtonListener()
	{
		if (GFFOnlineManager.PerformingMaintenance)
		{
			confirmationWindow.Open((_confirmUpload) =>
			{
				if (_confirmUpload)
				{
					ActivateUploadAndDeactivate();
				}
			}, "MAINTENANCE_UPLOAD_CONFIRMATION_TITLE", "MAINTENANCE_UPLOAD_CONFIRMATION_BODY");
		}
		else
		{
			ActivateUploadAndDeactivate();
		}
	}

	public void ActivateUploadAndDeactivate()
	{
		GameFSM.Instance.EnableSaveGame = true;

		if (GFFOnlineManager.PerformingMaintenance)
			GameFSM.userSaveGame.GetUserInfo().forceMaintenanceUpdate = true;

		// Declared before it is assigned so the lambda can refer to itself and unsubscribe after
		// the first completion.
		SaveGameManager.SaveGameHandler saveGameHandler = null;
		saveGameHandler = (bool success) =>
		{
			SaveGameManager.Instance.UploadCompleteHandler -= saveGameHandler;

			// Unlike the local save, EnableSaveGame stays true until the upload reports
			// completion, whether it succeeded or not.
			GameFSM.Instance.EnableSaveGame = false;
		};

		SaveGameManager.Instance.UploadCompleteHandler -= saveGameHandler;
		SaveGameManager.Instance.UploadCompleteHandler += saveGameHandler;
		SaveGameManager.Instance.SaveGameAndUpload("MaintenanceUploadAndDeactivate", null);
	}

	public void ResetGamebuttonListener()
	{
		if (GFFOnlineManager.PerformingMaintenance)
		{
			confirmationWindow.Open((_confirmReset) =>
			{
				if (_confirmReset)
					ResetGame();
			}, "MAINTENANCE_RESET_CONFIRMATION_TITLE", "MAINTENANCE_RESET_CONFIRMATION_BODY");
		}
		else
		{
			ResetGame();
		}
	}

	public void LogOutButtonListener()
	{
		// Logging out reloads the maintenance scene and so drops the loaded user.
		SceneLoader.LoadScene("UsersMaintenanceScene");
	}
	public void PurgeButtonListener()
	{
		GFFOnlineManager.Instance.PurgeSystemUploadedFiles();
	}

	public void ApplyChangesButtonListener()
	{
		if (GFFOnlineManager.PerformingMaintenance)
		{
			string playerID = GameFSM.userSaveGame.user.GetUserId();
			if (!string.IsNullOrEmpty(playerID))
			{
				// The button is disabled before the coroutine starts, so repeated clicks cannot
				// start a second run; FinishApplyChanges enables it again.
				StartApplyChanges();
				StartCoroutine(ApplyChangesCoroutine(playerID));
			}
		}
	}

	public void SerializeButtonListener()
	{
	}
	public void CreateClanButtonListener()
	{
		// These clan helpers pass fixed identifiers and discard whatever the callbacks report.
		GFFOnlineManager.Instance.CreateClan("Test Clan", (teamID, success) => { });
	}

	public void JoinClanButtonListener()
	{
		GFFOnlineManager.Instance.JoinClan("59c377427aadbb051b57c20b", (success, errors) => { });
	}

	public void LeaveClanButtonListener()
	{
		GFFOnlineManager.Instance.LeaveClan("59c377427aadbb051b57c20b", (success) => { });
	}

	public void KickButtonListener()
	{
		string targetPlayerId = "59afe7f3d23ed20500c138aa";
		GFFOnlineManager.Instance.KickPlayerFromClan("59c377427aadbb051b57c20b", targetPlayerId, (success) => { });
	}

	public void GetMyClan()
	{
		GFFOnlineManager.Instance.GetMyClan((clan, success) =>
		{
			// Clan.Current is replaced only by a non-null clan from a successful call.
			if (clan != null && success)
				Clan.Current = clan;
		});
	}

	/// <summary>
	/// Runs in two stages: upload the user info, then save and upload the game; the second stage
	/// runs only if the first succeeded.
	/// </summary>
	IEnumerator ApplyChangesCoroutine(string playerID)
	{
		bool isFinished = false;
		bool success = false;
		string errorStr = null;

		// We know the UserID for sure because we are in maintenance

		GFFOnlineManager.Instance.UploadUserInfo(GameFSM.userSaveGame.user, (response) =>
		{
			isFinished = true;
			success = !response.HasErrors;
			if (!success)
				errorStr = "Failed to upload user info: " + response.Errors.JSON;
		}, GFFOnlineManager.Instance.UserMaintenanceID);

		// Wait to finish
		while (!isFinished)
		{
			// There is no timeout; the loop ends only once the upload callback has set isFinished.
			yield return new WaitForEndOfFrame();
		}

		// Exit if error
		if (!success)
		{
			FinishApplyChanges(success, errorStr);
			yield break;
		}

		// Save game and wait to finish
		SaveGameManager.Instance.SaveGameAndUpload("Maintenance", playerID);

		// FinishApplyChanges gets the first stage's result, so the outcome of the save upload is
		// not reflected in success.
		while (SaveGameManager.Instance.IsSaving)
		{
			yield return new WaitForEndOfFrame();
		}

		FinishApplyChanges(success, errorStr);
	}

	void StartApplyChanges()
	{
		errorText.text = string.Empty;
		applyChangesButton.interactable = false;
	}

	void FinishApplyChanges(bool success, string errorStr)
	{
		// The button is enabled again in every case; errorText changes only for a failure that
		// carries a message.
		applyChangesButton.interactable = true;

		if (!success && !string.IsNullOrEmpty(errorStr))
			errorText.text = errorStr;
	}

	void ResetGame(bool _quit = false)
	{
		// Reset data
		GameFSM.gameData = LocalSaveGame<GameData>.OverwriteData(new GameData());
		GFFOnlineManager.Instance.Disconnect();

		GameFSM.userSaveGame.GetUserInfo().ResetForOnline();

		EventTracker.Instance.ResetAnalyticsData();

		GFFResourcesManager.Instance.ResetAll();
		OrbManager.Instance.ResetAll();

		GameFSM.Instance.EnableSaveGame = true;

		SaveGameManager.Instance.SaveGame();

		// Go back to initial state
		GameFSM.Instance.RestartGame(SceneManager.GetActiveScene().name);
	}

	public IEnumerator CopyFromButtonListener()
	{
		// Copies the player whose id is typed in onto the loaded account; both the admin session
		// and the source player must be in maintenance.
		string fromPlayerID = copyFromInput.text;
		string toPlayerId = GameFSM.userSaveGame.user.GetUserId();

		bool sourcePlayerUnderMaintenance = false;
		bool sourcePlayerMaintenanceRetrieved = false;
		// check if from player is on maintenance
		GFFOnlineManager.Instance.GetMaintenanceMode(fromPlayerID, (_maintenance, _responseMaintenance) =>
		{
			sourcePlayerUnderMaintenance = _maintenance;
			sourcePlayerMaintenanceRetrieved = true;
		});

		// The response's errors are not checked; only the reported maintenance flag is used.
		while(!sourcePlayerMaintenanceRetrieved)
		{
			yield return new WaitForEndOfFrame();
		}

		// If the source is not in maintenance its message wins, even when the admin session is
		// also missing.
		if (GFFOnlineManager.PerformingMaintenance && sourcePlayerUnderMaintenance)
		{
			bool confirmationWindowClosed = false;
			bool doMaintenance = false;

			// Null title and body let the window use whatever defaults it has.
			confirmationWindow.Open((_confirmSave) =>
			{
				doMaintenance = _confirmSave;
				confirmationWindowClosed = true;
			}, null, null);

			while(!confirmationWindowClosed)
			{
				yield return new WaitForEndOfFrame();
			}

			if(!doMaintenance)
			{
				yield break;
			}

			if (fromPlayerID != string.Empty && fromPlayerID != null)
			{
				bool error = false;
				bool userInfoDownloaded = false;
				UserInfo fromPlayeUserInfo = null;
				UserInfo toPlayerUserInfo = GameFSM.userSaveGame.GetUserInfo();

				// The downloaded user info is first written to a local backup file; on success it
				// becomes the user info to copy, flagged for a forced maintenance update.
				GFFOnlineManager.Instance.DownloadUserInfo((UserInfo _userInfo, bool _success) =>
				{
					if (_success)
					{
						UserLocalData userLocalData = new UserLocalData();
						userLocalData.SetUserInfo(_userInfo);
						SaveFile(fromPlayerID, toPlayerId, userLocalData);

						fromPlayeUserInfo = _userInfo;
						if (GFFOnlineManager.PerformingMaintenance)
							fromPlayeUserInfo.forceMaintenanceUpdate = true;
					}
					else
					{
						errorText.text = "Error download user info";
						error = true;
					}
					userInfoDownloaded = true;
				}, fromPlayerID);

				while (!userInfoDownloaded)
				{
					yield return new WaitForEndOfFrame();
				}

				if (error)
					yield break;

				bool gameDataDownloaded = false;
				GameData fromPlayerGameData = null;

				// The source's game data is looked up by its gameDataUploadId and is also backed
				// up locally before use.
				DownloadAndSaveFile<GameData>(fromPlayerID, toPlayerId, fromPlayeUserInfo.gameDataUploadId, (obj, _gameData) =>
				{
					gameDataDownloaded = true;
					error = obj.HasErrors;
					if (!error)
					{
						fromPlayerGameData = _gameData;
					}
				});

				while (!gameDataDownloaded)
				{
					yield return new WaitForEndOfFrame();
				}

				if (error)
				{
					yield break;
				}

				// The target keeps its own upload id when the source has none.
				if (!string.IsNullOrEmpty(fromPlayeUserInfo.gameDataUploadId))
					toPlayerUserInfo.gameDataUploadId = fromPlayeUserInfo.gameDataUploadId;

				if (fromPlayeUserInfo != null && fromPlayerGameData != null)
				{
					// The copied data keeps this device's unique id and takes the target's user
					// id, so the overwrite lands on the target account.
					fromPlayerGameData.uniqueDeviceId = GameFSM.gameData.GetUniqueDeviceId();

					fromPlayeUserInfo.SetUserId(toPlayerId);

					GameFSM.Instance.DoOverwrite(fromPlayeUserInfo, fromPlayerGameData);
				}

				// The overwritten state is uploaded, and the loop waits until SaveGameManager
				// reports it is no longer saving.
				ActivateUploadAndDeactivate();

				while (SaveGameManager.Instance.IsSaving)
				{
					yield return new WaitForEndOfFrame();
				}

				IDictionary<string, UserInfo.MultiplayerEvent> multiplayerEvent = fromPlayeUserInfo.multiplayerEvents;

				// For each of the source's multiplayer events that loads, its entries on three
				// leaderboards are removed; events that fail to load are skipped and the responses
				// are ignored.
				foreach (var item in multiplayerEvent)
				{
					MultiplayerEvent mpEventScriptableObject = MultiplayerEvent.LoadEvent<MultiplayerEvent>(item.Value.eventId);
					if (mpEventScriptableObject != null)
					{
						GFFOnlineManager.Instance.DeleteEntryFromLeaderboard(fromPlayerID, mpEventScriptableObject.matchmakingLeaderboard.leaderboardName, (_response) => { });
						GFFOnlineManager.Instance.DeleteEntryFromLeaderboard(fromPlayerID, mpEventScriptableObject.rankingLeaderboard.leaderboardName, (_response) => { });
						GFFOnlineManager.Instance.DeleteEntryFromLeaderboard(fromPlayerID, mpEventScriptableObject.rankingLocalLeaderboard.leaderboardName, (_response) => { });
					}
				}

				// The collection delete and the maintenance exit start together, so a delete error
				// only updates errorText and does not stop the exit; a successful exit quits the
				// application.
				if(!error)
				{
					// Delete player data info on server
					GFFOnlineManager.Instance.DeleteFromCollection("playerData", "playerID", fromPlayerID, "YOUR_COLLECTION_DELETE_KEY", (_response) =>
					{
						if(_response.HasErrors)
						{
							errorText.text = _response.Errors.JSON;
							error = _response.HasErrors;
						}
					});

					// Exit maintenance
					GFFOnlineManager.Instance.SetMaintenanceMode(false, false, toPlayerId, (_response3) =>
					{
						if (!_response3.HasErrors)
						{
							Application.Quit();
						}
						else
						{
							errorText.text = _response3.Errors.JSON;
						}
					});
				}
			}
		}
		else if(!sourcePlayerUnderMaintenance)
		{
			errorText.text = "The source player needs to be in Maintenance mode";
		}
		else if (!GFFOnlineManager.PerformingMaintenance)
		{
			errorText.text = "You need to be in Maintenance mode";
		}
	}

	/// <summary>
	/// On success the file is backed up locally before the caller receives it; on failure the
	/// caller gets default(T), which is null for class types.
	/// </summary>
	private void DownloadAndSaveFile<T>(string _fromPlayerId, string _toPlayerId, string uploadId, Action<GameSparks.Api.Responses.GetUploadedResponse, T> _onCompleted) where T : new()
	{
		GFFOnlineManager.Instance.DownloadFile<T>(uploadId, (_uploadedResponse, _file) =>
		{
			if (!_uploadedResponse.HasErrors)
			{
				SaveFile(_fromPlayerId, _toPlayerId, _file);

				_onCompleted(_uploadedResponse, _file);
			}
			else
			{
				_onCompleted(_uploadedResponse, default(T));
			}
		}, ConversionMode.None);
	}

	private void SaveFile<T>(string fromPlayerId, string toPlayerId, T _file) where T: new()
	{
		// The name is the type name, then the source and target ids, then the current day, month
		// and year; for ids A and B with UserLocalData it begins "UserLocalData_from_A_to_B_".
		string prefix = string.Format("{0}_from_{1}_to_{2}_{3}", typeof(T), fromPlayerId, toPlayerId, DateTime.Now.ToString("dd_MM_yyyy"));
		SaveGameManager.Instance.SaveFile<T>(_file, GameFSM.Instance.writeMode, true, prefix);
	}
}
