using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using CielaSpike;
using Newtonsoft.Json;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using System.Threading;
using System.Globalization;
using UnityEngine;

public class SaveGameManager : MonoBehaviour
{
	private static SaveGameManager instance = null;
	public static SaveGameManager Instance
	{
		get
		{
			return SaveGameManager.instance;
		}
	}

	public static void DestroySingleton()
	{
		SaveGameManager.instance = null;
	}

	public const double	HOURS_BETWEEN_SNAPSHOTS		= 6.0;
	public const string NEXT_SNAPSHOT_KEY			= "NEXT_SNAPSHOT";
	public const string TIME_FORMAT					= "dd/MM/yyyy HH:mm:ss";

	// Data severity threshold times (in seconds)
	public static readonly int		SINGLEDEVICE_ONLINE_THRESHOLD		= 600;		// 10 minutes
	public static readonly int		MULTIDEVICE_ONLINE_THRESHOLD		= 5;		// 5 seconds after every save (spam control)
	public static readonly int		SOFT_FORCE_ONLINE_THRESHOLD			= 3;		// 3 seconds after every save (spam control)
	public static readonly int		TIME_TO_RETRY_AFTER_UPLOAD_ERROR	= 10;		// seconds relative to onlineSaveThreshold to force a retry when a previous Upload has failed
	public static readonly int		IS_UPLOADING_TIMEOUT					= 10;	// IsUploading is reset after this time even if the Handler is not called
	public static readonly int		IS_SAVING_TIMEOUT						= 10;	// IsSaving is reset after this time even if the save does not finish

	// SaveGame operation state variables
	private bool					isSaving							= false;								// true while there is an internal saving operation
	private bool					isUploading							= false;								// true while there is an internal uploading operation
	private bool					isSavePending						= false;								// true when a Save() call is made while there is a save operation in progress; after saving it will auto save again
	private bool					isActive							= true;									// SaveGameManager availability toggle, true initially
	private bool					canSave								= true;
	private int						lastModifiedStamp					= -1;

	// Internal Ops
	private bool					cancelSaveGameRequest				= false;								// If the app is closed during saving, the operation is canceled
	private string					saveOnlineReason					= null;

	// Callbacks
	public delegate void			SaveGameHandler(bool _success);											// Declare a new delegate type to handle signalling upload completion
	public event SaveGameHandler	UploadCompleteHandler;													// Instance of delegate type SaveGameHandler

	// Upload operation state variables
	private DateTime				lastTimeUploaded					= DateTime.UtcNow;						// Timestamp of the last time in witch a local save succesfully uploaded online
	private float					isUploadingSecurityTimer			= 0.0f;
	private float					isSavingSecurityTimer				= 0.0f;
	private int						onlineSaveThreshold					= SINGLEDEVICE_ONLINE_THRESHOLD;		// seconds relative to lastTimeUploaded to decide when to call SaveOnline() rather than only SaveLocally()
	private ConversionMode 			conversionMode						= ConversionMode.CompressedAndEncrypted;
	private float					softSaveGameTimeCounter				= float.MaxValue;
	private bool					pendingSoftSaveGame					= false;
	private bool					trashTmpMessages					= false;

	private Dictionary<ConversionMode, SaveFileOptions> saveOptionsDictionary = new Dictionary<ConversionMode, SaveFileOptions>()
	{
		{ ConversionMode.Plain,						new SaveFileOptions() { wantCompress = false, wantEncrypt = false, wantLocalSave = true } },
		{ ConversionMode.Compressed,				new SaveFileOptions() { wantCompress = true, wantEncrypt = false, wantLocalSave = true } },
		{ ConversionMode.CompressedAndEncrypted,	new SaveFileOptions() { wantCompress = true, wantEncrypt = true, wantLocalSave = true } },
	};

	//-------------------
	// Properties
	//-------------------
	// Read-Only access to SavingInProgress
	public bool IsSaving
    {
        get { return this.isSaving; }
    }

	// Read-Only access to UploadingInProgress
	public bool IsUploading
    {
        get { return this.isUploading; }
    }

	public double SecondsLeftToUpload
	{
		private set
		{
			// Moves lastTimeUploaded back so that exactly 'value' seconds remain: with a 600 s
			// threshold, setting 10 gives lastTimeUploaded = now - 590 s, so the getter reads 10
			// until the clock advances.
			lastTimeUploaded = TimeManager.Instance.GetServerTime().AddSeconds(-onlineSaveThreshold + value);
		}
		get
		{
			// Negative once the threshold has passed; PerformSave treats any value <= 0 as "upload
			// due".
			return (lastTimeUploaded.AddSeconds(onlineSaveThreshold) - TimeManager.Instance.GetServerTime()).TotalSeconds;
		}
	}

	private DateTime fallbackDate;


	//-------------------
	// Initializers
	//-------------------
	private DateTime nextSnapshot;

	//
	//
	// MonoBehaviour ops
	//
	//
	void Awake()
	{
		// If the instance reference is null, we set it to this object.
		// From now on we will be able to reach this object from anywhere by calling SaveGameManager.Instance.
		// NOTE: The object that this script is attached to must be in the scene from the start for this to work.
		if (SaveGameManager.instance == null)
		{
			SaveGameManager.instance = this;
		}

		// The stored snapshot time is written with TIME_FORMAT in SetNextSnapshot and parsed back
		// as UTC here; an unparsable value schedules the next snapshot a full interval ahead
		// instead of sending at once.
		string savedNextSnapshot = PlayerPrefs.GetString(NEXT_SNAPSHOT_KEY, null);
		if (string.IsNullOrEmpty(savedNextSnapshot))
		{
			// With no stored time, the snapshot is due immediately (no delta added).
			SetNextSnapshot(false);
		}
		else
		{
			var cultureInfo = new CultureInfo("en-US");
			if (!DateTime.TryParseExact(savedNextSnapshot, TIME_FORMAT, cultureInfo, DateTimeStyles.AssumeUniversal, out nextSnapshot))
			{
				SetNextSnapshot(true);
			}
		}
	}


	void Update()
	{
		// Destroy temporal messages cache at correct timing
		if (trashTmpMessages)
		{
			// Runs at the top of the frame, before the isActive check, so the cache is still
			// cleared while the manager is deactivated.
			OnlineMessagesController.DestroyTmpJSONCache();
			trashTmpMessages = false;
		}

		if (!isActive)
		{
			return;
		}

		bool doSave = false;
		// A pending soft save waits out its countdown and ignores isSavePending until PostSaveOps
		// clears pendingSoftSaveGame.
		if (pendingSoftSaveGame)
		{
			softSaveGameTimeCounter -= Time.deltaTime;
			if (softSaveGameTimeCounter <= 0f)
			{
				doSave = true;
			}
		}
		else
		{
			doSave = isSavePending;
		}

		if (doSave && !isSaving)
		{
			SaveGame();
		}

		// Update operation timers
		if (IsSaving)
		{
			isSavingSecurityTimer += Time.deltaTime;
		}
		// Checked outside the IsSaving block: PostSaveOps resets the timer to zero, so this fires
		// once per stuck save.
		if (isSavingSecurityTimer >= IS_SAVING_TIMEOUT)
		{
			PostSaveOps();
		}

		if (IsUploading)
		{
			isUploadingSecurityTimer += Time.deltaTime;
		}
		// Timing out an upload goes through the failure path, which also schedules a retry in
		// TIME_TO_RETRY_AFTER_UPLOAD_ERROR seconds.
		if (isUploadingSecurityTimer >= IS_UPLOADING_TIMEOUT)
		{
			PostSaveOnlineOps(false);
		}
	}


	// HANDLE: Cancel GameSparks SaveToOnline Request if the application is closed.
	private void OnApplicationPause(bool _paused)
	{
		if (_paused && this.isSaving)
		{
			this.cancelSaveGameRequest = true;
		}
	}

	//
	//
	// Core Methods
	//
	//
	public void Initialize(ConversionMode _conversionMode)
	{
		// The _conversionMode argument is not used; the mode comes from GameFSM.
		conversionMode	= GameFSM.Instance.writeMode;
	}


	public void SaveGame()
	{
		if (!isActive || !CanSave())
		{
			RefreshCachedData();

			return;
		}

		// Cleared before the isSaving check so that a call made mid-save re-queues exactly one
		// follow-up save, which Update starts after the current one ends.
		isSavePending = false;

		if (isSaving)
		{
			RefreshCachedData();
			isSavePending = true;

			return;
		}

		PerformSave();
	}


	public void SaveGameSoftWithUpload(string _reason)
	{
		if (!isActive || !CanSave())
		{
			return;
		}

		// A negative random stamp never equals the non-negative sums CalculateStamp normally
		// yields, so IsStampModified reports a change and the upload is not skipped.
		lastModifiedStamp			= UnityEngine.Random.Range(-99999, -1);
		// Makes the timed upload due in 3 s, matching the soft save countdown below, so the
		// deferred save also uploads.
		SecondsLeftToUpload			= SOFT_FORCE_ONLINE_THRESHOLD;
		softSaveGameTimeCounter		= SOFT_FORCE_ONLINE_THRESHOLD;
		pendingSoftSaveGame			= true;
		saveOnlineReason			= _reason;
	}


	public void SaveGameAndUpload(string _reason, string playerID = null)
	{
		if (!isActive || !CanSave())
		{
			return;
		}

		// Even if a save is running, zeroing the timer lets the queued follow-up save upload on
		// its own.
		SecondsLeftToUpload = 0.0;

		if (isSaving)
		{
			RefreshCachedData();
			isSavePending = true;

			return;
		}

		saveOnlineReason = _reason;
		// Options are cloned because callers change fields on them; editing the shared dictionary
		// entry would alter every later save.
		SaveFileOptions options = (SaveFileOptions)saveOptionsDictionary[conversionMode].Clone();
		PerformSave(options, true, playerID);
	}


	public void ForceLocalSave()
	{
		SaveFileOptions options = (SaveFileOptions)saveOptionsDictionary[conversionMode].Clone();
		// Local-only: PerformSave never uploads when allowUpload is false, regardless of the
		// timer.
		options.allowUpload = false;

		if (isSaving)
		{
			RefreshCachedData();

			return;
		}

		PerformSave(options);
	}

	public bool IsActive()
	{
		return isActive;
	}

	public void Activate()
	{
		isActive = true;
	}

	public void Deactivate()
	{
		isActive = false;
	}

	// Block savegame while on processes that need local statistics to be locked for a while (AKA GFFResourceManager duoble checking handled buy thousands)
	public void ToggleSaving(bool _toggle)
	{
		if(_toggle==canSave)
		{
			return;
		}

		if(!_toggle)
		{
			// Disabling saves drops any queued follow-up save; it is not replayed when saving is
			// re-enabled.
			isSavePending = false;
		}

		canSave = _toggle;
	}

	public bool CanSave()
	{
		return canSave;
	}

	// Save maintenance backups socket
	public void SaveMaintenanceBackup(string backupPrefix)
	{
		SaveFileOptions options = (SaveFileOptions)saveOptionsDictionary[conversionMode].Clone();
		options.customPrefix = backupPrefix;

		// Ensure user data is also in the save
		GameFSM.userSaveGame.user.OnSave();

		// Save Game and userSave only in local
		SaveFile<GameData>(GameFSM.gameData, options);
		SaveFile<UserLocalData>(GameFSM.userSaveGame, options);
	}

	// Save any file with global options by default
	public byte[] SaveFile<T>(T _object, ConversionMode? _conversionMode = null, bool saveLocally = true, string _customName = null) where T: new()
	{
		// A null mode falls back to the manager's current conversion mode.
		ConversionMode mode = _conversionMode != null ? (ConversionMode)_conversionMode : conversionMode;
		SaveFileOptions options = (SaveFileOptions)saveOptionsDictionary[mode].Clone();
		options.wantLocalSave = saveLocally;
		options.customPrefix = _customName;

		return SaveFile<T>(_object, options);
	}

	public void RefreshSaveThreshold()
	{
		onlineSaveThreshold = GameFSM.Instance.MultiDeviceMode ? MULTIDEVICE_ONLINE_THRESHOLD : SINGLEDEVICE_ONLINE_THRESHOLD;
	}

	//
	//
	// Internal Ops
	//
	//
	private void PerformSave(SaveFileOptions _options = null, bool _inmediateUploadIfAllowed = false, string playerID = null)
	{
		SaveFileOptions options = _options != null ? _options : (SaveFileOptions)saveOptionsDictionary[conversionMode].Clone();
		// An immediate request uploads even during maintenance or when nothing changed; timed
		// uploads need the threshold elapsed, no maintenance and a changed stamp.
		bool uploadSaveGame = options.allowUpload && (_inmediateUploadIfAllowed || (!GFFOnlineManager.PerformingMaintenance && (SecondsLeftToUpload <= 0.0 && this.IsStampModified())));
		if (uploadSaveGame)
		{
			// The previous online-write time is kept so a failed upload can restore it in
			// DoSaveOnline.
			fallbackDate = GameFSM.userSaveGame.GetUserInfo().lastTimeWriteOnlineUtc;
			GameFSM.userSaveGame.GetUserInfo().SetLastTimeWriteOnlineUtc(TimeManager.Instance.GetServerTime());
		}

		isSaving				= true;
		// Runs on the main thread before the async part, so cached power and device name are in
		// the saved user data.
		RefreshCachedData();
		isSavingSecurityTimer	= 0.0f;

		byte[] gameDataBytes = PrepareGameData(GameFSM.gameData, _options); // Game-data serialization has to be done in the main thread. For Unity reasons

		LaunchAsyncAction(() =>
		{
			// gameDataBytes is replaced by the compressed/encrypted form, which is what
			// DoSaveOnline uploads.
			gameDataBytes = SaveFile<GameData>(gameDataBytes, options);

			// Runs on the background thread started by LaunchAsyncAction, like the rest of this
			// lambda.
			PerformSaveUserData(options);

			// Track user analytics data in saves
			if (EventTracker.Instance != null && EventTracker.Instance.AnalyticsData != null)
			{
				SaveFile<UserAnalyticsData>(EventTracker.Instance.AnalyticsData, options);
			}

			if (uploadSaveGame)
			{
				DoSaveOnline(gameDataBytes, playerID);
			}
			else
			{
				// Without an upload the save ends here; with one, PostSaveOnlineOps calls
				// PostSaveOps when the upload ends.
				PostSaveOps();
			}
		});
	}


	private byte[] PrepareGameData(GameData _gameData, SaveFileOptions _options)
	{
		// Managers that are not initialized leave the previous resource and orb values in
		// gameData.
		if (GFFResourcesManager.Instance.Initialized)
		{
			//
			// Get resources
			//
			Dictionary<string, int> resources		= GFFResourcesManager.Instance.GetAllResources(true);
			if (resources != null)
			{
				_gameData.SetResources(resources);
			}
			//
			// Get scrambled data
			//
			Dictionary<string, ScrambledInt> scrambledData	= GFFResourcesManager.Instance.GetScrambledData();
			if (scrambledData != null)
			{
				_gameData.scrambledData		=scrambledData;
			}
		}

		if (OrbManager.Instance.Initialized)
		{
			//
			// Get orbs
			//
			Dictionary<string, int> orbs			= OrbManager.Instance.GetAllOrbs();
			if (orbs != null)
			{
				_gameData.SetOrbs(orbs);
			}
			//
			// Get scrambled orbs
			//
			Dictionary<string, ScrambledInt> scrambledOrbs	= OrbManager.Instance.GetAllOrbsScrambled();
			if (scrambledOrbs != null)
			{
				_gameData.scrambledOrbs		= scrambledOrbs;
			}
		}

		byte[] gameDataBytes = Serialize<GameData>(_gameData);

		return gameDataBytes;
	}

	private void PerformSaveUserData(SaveFileOptions _options)
	{
		GameFSM.userSaveGame.user.SetLastTimeWriteLocalUtc(TimeManager.Instance.GetServerTime());
		GameFSM.userSaveGame.user.OnSave();
		SaveFile<UserLocalData>(GameFSM.userSaveGame, _options);
	}

	private void RefreshCachedData()
	{
		int cachedPowerLevel		= GameFSM.gameData.GetBestFightersPower(false);

		GameFSM.userSaveGame.GetUserInfo().OverridePlayerPowerOLD(cachedPowerLevel);
		GameFSM.userSaveGame.GetUserInfo().OverridePlayerPower(cachedPowerLevel);
		GameFSM.userSaveGame.user.RefreshDeviceName();
	}


	// Save Functionality
	private byte[] SaveFile<T>(T _object, SaveFileOptions _options) where T: new()
	{
		byte[] bytes = Serialize<T>(_object);
		bytes = SaveFile<T>(bytes, _options);

		return bytes;
	}
	private byte[] SaveFile<T>(byte[] _bytes, SaveFileOptions _options) where T: new()
	{
		// Compress and Encrypt if required
		if (_options.wantCompress)
		{
			_bytes = Compress(_bytes);
		}
		if (_options.wantEncrypt)
		{
			_bytes = Encrypt(_bytes);
		}
		if (_options.wantLocalSave)
		{
			SaveLocal<T>(_bytes, _options.customPrefix);
		}

		return _bytes;
	}


	private byte[] Serialize<T>(T _object) where T: new()
	{
		// Serialize
		string rawString = GFFSerializator<T>.Serialize(_object);
		// Convert
		return Encoding.UTF8.GetBytes(rawString);
	}


	private byte[] Compress(byte[] _input)
	{
		return DataCompressor.LZ4Compress(_input);
	}


	private byte[] Encrypt(byte[] _input)
	{
		return DataEncryptor.Compressed2Encrypted(_input);
	}


	private void SaveLocal<T>(byte[] _input, string _customPrefix) where T: new()
	{
		// The file name is the optional prefix followed by the type name, so backups with a prefix
		// do not overwrite the normal save.
		string substring = (_customPrefix == null ? string.Empty : _customPrefix) + typeof(T).ToString();

		// The mode passed here is always CompressedAndEncrypted, whatever transforms were applied
		// to _input.
		LocalSaveGame<T>.Save(substring, _input, ConversionMode.CompressedAndEncrypted);
	}


	private void DoSaveOnline(byte[] _saveGameBytes, string playerID = null)
	{
		// Every early return goes through PostSaveOnlineOps(false) so isSaving is released and a
		// retry is scheduled.
		if (GameFSM.Instance.InitBoostrapRunning || !GFFOnlineManager.Instance.IsReady() || _saveGameBytes == null)
		{
			// Save operation aborted OR preconditions unmet
			PostSaveOnlineOps(false);

			return;
		}

		if (this.cancelSaveGameRequest)
		{
			// Cancel the operation if app is closed
			PostSaveOnlineOps(false);

			return;
		}

		// Save Compressed and Encrypted version on server
		isUploading = true;

		if(string.IsNullOrEmpty(saveOnlineReason))
		{
			saveOnlineReason = "Timer";
		}

		if (!GameFSM.gameData.saveGameStats.ContainsKey(saveOnlineReason))
		{
			GameFSM.gameData.saveGameStats.Add(saveOnlineReason, 0);
		}

		// Counts uploads per reason inside gameData; the increment happens before the upload
		// result is known.
		GameFSM.gameData.saveGameStats[saveOnlineReason]++;

		GFFOnlineManager.Instance.UploadSaveGame(typeof(GameData).ToString(), _saveGameBytes, (UploadCompleteMessage _message) =>
		{
			if (!_message.HasErrors)
			{
				// success
				PostSaveOnlineOps(true);
				// Snapshots are sent only after a successful upload, and only if the interval has
				// passed.
				SendSnapshot();
			}
			else
			{
				// error
				PostSaveOnlineOps(false);

				// Restores the online write time captured in PerformSave, then saves again so the
				// restored time is also written locally.
				GameFSM.userSaveGame.GetUserInfo().SetLastTimeWriteOnlineUtc(fallbackDate);
				SaveGame();
			}
		}, playerID, true);
	}


	private void PostSaveOps()
	{
		// A cancelled or timed-out save keeps the temporary message cache; it is cleared only
		// after a normal finish.
		if (!cancelSaveGameRequest && isSavingSecurityTimer < IS_SAVING_TIMEOUT)
		{
			trashTmpMessages = true;
		}

		isSaving					= false;
		softSaveGameTimeCounter		= float.MaxValue;
		cancelSaveGameRequest		= false;
		isSavingSecurityTimer		= 0.0f;
		pendingSoftSaveGame			= false;

		saveOnlineReason			= null;
	}


	private void PostSaveOnlineOps(bool _success)
	{
		PostSaveOps();

		isUploading					= false;
		isUploadingSecurityTimer	= 0.0f;

		if (_success)
		{
			lastTimeUploaded		= TimeManager.Instance.GetServerTime();
			// Recording the stamp after success makes later timed saves skip uploading until
			// resources, xp, fame or division change.
			lastModifiedStamp		= CalculateStamp();
		}
		else
		{
			// Force next attempt in 10 seconds
			SecondsLeftToUpload		= TIME_TO_RETRY_AFTER_UPLOAD_ERROR;
		}

		if (UploadCompleteHandler != null)
		{
			UploadCompleteHandler(_success);
		}
	}

    /// <summary>
    /// Download a savegame previously uploaded online, identified by its upload id
    /// </summary>
    /// <param name="uploadId">The upload id of the stored savegame; if empty, the callback receives a default value</param>
    /// <param name="filename">The identifier for the file store in GameSparks</param>
    public void Download<T>(string uploadId, string filename, Action<T, bool> _OnLoadCompleted) where T : new()
    {
        if (string.IsNullOrEmpty(uploadId))
        {

            if (_OnLoadCompleted != null)
            {
                // An empty id reports failure without calling the server.
                _OnLoadCompleted(default(T), true);
            }

            return;
        }
        GFFOnlineManager.Instance.DownloadSaveGameByUploadId(uploadId, (response, fileBytes) =>
        {
            if (!response.HasErrors)
            {
                T saveGame = default(T);
                bool _HasErrors;

                DownloadResponseHandler<T>(ref saveGame, response, fileBytes, out _HasErrors);

                if (_OnLoadCompleted != null)
                {
                    // Unlike DownloadByUploadId, the flag passed here is the error flag, not a
                    // success flag.
                    _OnLoadCompleted(saveGame, _HasErrors);
                }
            }
            else
            {
                if (_OnLoadCompleted != null)
                {
                    _OnLoadCompleted(default(T), true);
                }
            }
        });
    }

	public void DownloadByUploadId<T>(string _uploadId, Action<T, bool> _OnLoadCompleted) where T : new()
    {
        if (string.IsNullOrEmpty(_uploadId))
        {

            if (_OnLoadCompleted != null)
            {
                _OnLoadCompleted(default(T), false);
            }

            return;
        }

        GFFOnlineManager.Instance.DownloadSaveGameByUploadId(_uploadId, (response, fileBytes) =>
        {
            if (!response.HasErrors)
            {
                T saveGame = default(T);
                bool _HasErrors;

                DownloadResponseHandler<T>(ref saveGame, response, fileBytes, out _HasErrors);

                if (_OnLoadCompleted != null)
                {
                    // The second argument here means success, so the deserialization error flag is
                    // inverted.
                    _OnLoadCompleted(saveGame, !_HasErrors);
                }
            }
            else
            {
                if (_OnLoadCompleted != null) // Raising completed call to avoid infinite loop
                {
                    _OnLoadCompleted(default(T), false);
                }
            }
        });
    }

    private void DownloadResponseHandler<T>(ref T saveGame, GetUploadedResponse response, byte[] fileBytes, out bool _HasErrors) where T : new()
    {
        saveGame = default(T);
        _HasErrors = false;
        if (response != null && !response.HasErrors && fileBytes != null)
        {
            // ConversionMode.None: the downloaded bytes are deserialized without applying this
            // manager's compression or encryption.
            saveGame = GFFSerializator<T>.TryToDeserialize(fileBytes, out _HasErrors, ConversionMode.None);
        }
    }

    private void SendSnapshot(bool sendNow = false)
    {
        // Check for snapshots
        if (sendNow || DateTime.UtcNow > nextSnapshot)
        {
            // send a snapshot in a Roundabaut way to foolproof snapshot saving
            string gameDataSnapshot = null;
            // Any serialization failure leaves the snapshot null and nothing is sent; the schedule
            // only advances on a successful send, so the next upload tries again.
            try
            {
                GameFSM.gameData.FillExtraData(GameFSM.userSaveGame.GetUserInfo());
                gameDataSnapshot = GameFSM.gameData.Serialize();
            }
            catch (Exception)
            {
            }

            if (!string.IsNullOrEmpty(gameDataSnapshot))
            {
                GFFOnlineManager.Instance.SaveSnapshot(
                    gameDataSnapshot,
                    (success) =>
                    {
                        if (success)
                        {
                            SetNextSnapshot();
                        }
                    });
            }
        }
    }

    private void SetNextSnapshot(bool addDelta = true)
    {
        nextSnapshot = DateTime.UtcNow;
        if (addDelta)
        {
            nextSnapshot = nextSnapshot.AddHours(HOURS_BETWEEN_SNAPSHOTS);
        }
        PlayerPrefs.SetString(NEXT_SNAPSHOT_KEY, nextSnapshot.ToString(TIME_FORMAT));
        PlayerPrefs.Save();
    }

    //
    //
    // Async Ops
    //
    //
    private System.Collections.IEnumerator EnumeratorWrapper(System.Action _asyncAction)
	{
		// The whole action runs in one step before the single yield; StartCoroutineAsync runs it
		// off the main thread.
		_asyncAction();
		yield return null;
	}


    private void LaunchAsyncAction(System.Action _asyncAction)
    {
		this.StartCoroutineAsync(EnumeratorWrapper(_asyncAction));
    }

	/// <summary>
	/// The stamp is a plain sum of resource values plus xp, fame and division, so different states
	/// with equal totals count as unchanged; int overflow wraps silently.
	/// </summary>
	private static int CalculateStamp()
	{
		int result = 0;
	
		// WARNING: this exception should not exits
		if (GFFResourcesManager.Instance == null)
		{
			return 0;
		}

		//
		// Get resources
		//
		Dictionary<string, int> resources		= GFFResourcesManager.Instance.GetAllResources(false);
		if (resources != null)
		{
			foreach(var resource in resources)
			{
				result							+= resource.Value;
			}
		}

		result									+= GameFSM.userSaveGame.GetUserInfo().GetXp(true);
		result									+= GameFSM.userSaveGame.GetUserInfo().GetFame(true);
		result									+= GameFSM.userSaveGame.GetUserInfo().GetDivision(true);

		return result;
	}

	public bool IsStampModified()
	{
		return lastModifiedStamp != CalculateStamp();
	}
}
