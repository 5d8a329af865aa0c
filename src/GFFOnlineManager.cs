/*
 * Fronts the online backend for the rest of the game. It is one scene component whose public
 * methods mostly check InternetAvailable first. When offline they answer at once with a prebuilt
 * error response from the GameSparksManager on the same GameObject; otherwise they forward the
 * call to that manager. Awake sets up the singleton, the connection checker relays and the
 * session-terminated listener, and Init must then run while connected to subscribe to
 * authentication and availability events, start the manager, and report success through either an
 * availability event or a timeout. The login paths (device id, Facebook, admin) record the login
 * type and copy server script data into GameFSM before calling back. The file helpers and the
 * match-saving chain wrap binary uploads and downloads with filename matching and corruption
 * detection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using KolkataMemory;
using GameSparks.Core;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GeneraUtils;
using System.Collections;
using UnityEngine.SocialPlatforms;
using Stores;

/// <summary>
/// Singleton MonoBehaviour. Instance points at the most recently awakened copy and is set to null
/// in OnDestroy, so it is null before Awake and after destruction. Callers reaching Instance at
/// those times get null.
/// </summary>
public class GFFOnlineManager : MonoBehaviour
{
    // Maintenance static vars
    private static bool performingMaintenance = false;
    private static bool maintenanceWriteEnabled = false;

    public delegate void InternetConnectionFound();
    public delegate void InternetConnectionLost();    
    public delegate void AuthenticatedHandler(string userId);
    public delegate void AvailableHandler(bool _available);
    /// <summary>
    /// Shared callback shape for the login paths, in this order: login result, whether the account
    /// differs from the previously saved user id, whether the server created a new player, the
    /// server user id, then the forceDataCheck, maintenance and banned flags read from the response
    /// script data. The offline and error paths pass false for every flag and a null id.
    /// </summary>
    public delegate void OnAuthenticatedDelegated(bool _loginResult, bool _userSwitched, bool _newUser, string _userId, bool _forceDataCheck, bool _maintenance, bool _banned);

    /// <summary>
    /// Read by Init through OnlineActivated. When false, Init reports false at once and never
    /// starts the backend manager.
    /// </summary>
    public bool onlineActivated = true;

    /// <summary>
    /// These three windows are assigned in the scene, not looked up in Awake. They are opened by
    /// OpenCloudDataCheckWindow, OpenSocialDataCheckWindow and OpenConcurrentLoginConflictWindow.
    /// </summary>
    public SaveGameConflictWindow           conflictWindow;
    public SaveGameSocialConflictWindow     socialConflictWindow;
    public ConcurrentLoginConflictWindow    concurrentLoginConflictWindow;
    
    /// <summary>
    /// Overwritten in Awake by the InternetConnectionChecker found on the same GameObject. Almost
    /// every request below reads its InternetAvailable flag before doing anything else.
    /// </summary>
    public InternetConnectionChecker internetConnectionChecker;

    /// <summary>
    /// Scene names allowed to stay on the live backend. When the active scene is not listed, Awake
    /// may switch GameSparksSettings to the preview build.
    /// </summary>
    public List<string> scensCanBeInLiveServer;

    /// <summary>
    /// Changed only after a successful login response, to UserPass or Facebook, and reset to None
    /// by Logout. A failed login leaves the previous value in place.
    /// </summary>
    protected LoginTypeEnum loginType;
    protected GameSparksManager onlineManagerImpl;

    /// <summary>
    /// Failure response that DownloadFile returns in place of the server's response when a
    /// downloaded file turns out to be corrupt. It is built once in Awake.
    /// </summary>
    private GetUploadedResponse uploadedResponseError;

    /// <summary>
    /// Set true by InitWhenConnection right after the backend manager starts, before availability
    /// is known. It therefore records that initialization ran, not that it succeeded.
    /// </summary>
    private bool initialized = false;

    public bool Initialized
    {
        get { return initialized; }
        set{ initialized = value; }
    }

    /// <summary>
    /// Will be true when the game is performing a maintenance action. In that case,
    /// - DO NOT SEND ANY PUSHES
    /// - ADD _ADMIN_ TO EVERY QUARANTINE COLLECTION THAT WE MANAGE
    /// Some APIs may be affected by these conditions.
    /// This value is never to be saved into the gamedata
    /// </summary>
    public static bool PerformingMaintenance
    {
        get { return performingMaintenance; }
        set { performingMaintenance = value; }
    }
    public static bool MaintenanceWriteEnabled
    {
        get { return maintenanceWriteEnabled; }
        set { maintenanceWriteEnabled = value; }
    }

    private string userMaintenanceID = null;
    public string UserMaintenanceID
    {
        get { return userMaintenanceID; }
        set { userMaintenanceID = value; }
    }

    private DateTime lastSeenMaintenance = DateTime.MinValue;

    public DateTime LastSeenMaintenance
    {
        get { return lastSeenMaintenance; }
        set { lastSeenMaintenance = value; }
    }

    public LogEventResponse ResponseOK
    {
        get {
            // Exposes the success response kept statically on GameSparksManager, so a caller can
            // hand a success value to a LogEventResponse callback without making a request.
            return GameSparksManager.logEventOkResponse;
        }
    }

    public bool InternetAvailable
    {
        get {
            return internetConnectionChecker.InternetAvailable;
        }
    }

    public static event InternetConnectionFound OnInternetConnectionFound;
    public static event InternetConnectionLost OnInternetConnectionLost;
    public static event AuthenticatedHandler OnAuthenticated;
    public static event AvailableHandler OnAvailable;

    /// <summary>
    /// Ready requires all three conditions at once: a logged-in session, the backend manager
    /// reporting available, and the connection checker seeing internet. Any single false makes the
    /// result false.
    /// </summary>
    public bool IsReady()
    {
        bool logged = onlineManagerImpl.IsLogged;
        bool available = onlineManagerImpl.IsAvailable;
        bool internet = InternetAvailable;
        return logged && available && internet;
    }

    public bool IsAvailable()
    {
        return onlineManagerImpl.IsAvailable;
    }

    public bool OnlineActivated
    {
        get
        {
            return onlineActivated;
        }
        set
        {
            onlineActivated = value;
        }
    }

    public LoginTypeEnum LoginType
    {
        get { return loginType; }
    }

    /// <summary>
    /// Resolves the device identity used as the login name for device authentication.
    /// </summary>
    public string UniqueIdentifier
    {
        get
        {
            string uniqueId = null;

            // A stored id always wins. The social platform id is consulted only while game data
            // has none yet.
            if(!GameFSM.gameData.HasUniqueId()){
                // The id is null when the platform user is not authenticated. In that case the
                // getter returns null and nothing is stored.
                uniqueId = (Social.localUser.authenticated) ? Social.localUser.id : null;
                // During maintenance the platform id is returned but not written to game data, so
                // every later read asks the platform again until a non-maintenance read stores it.
                if(uniqueId != null && !PerformingMaintenance){
                    GameFSM.gameData.SetNewUniqueDeviceId(uniqueId);
                }
            }else{
                uniqueId = GameFSM.gameData.GetUniqueDeviceId();
            }

            return uniqueId;
        }
    }

    private string PrimalUniqueDeviceIdentifier
    {
        get {
            return (Social.localUser.authenticated) ? Social.localUser.id : null;
        }
    }

    /// <summary>
    /// True only when the platform reports an id and that id differs from the stored unique id.
    /// </summary>
    public bool LinkedAccount
    {
        get
        {
            // The platform id is read before UniqueIdentifier, which may store it as a side
            // effect. Example: stored id A with platform id B gives true. With no stored id,
            // outside maintenance, B is stored, both sides are B and the result is false.
            string primalUniqueDeviceIdentifier = PrimalUniqueDeviceIdentifier;
            return (primalUniqueDeviceIdentifier != Instance.UniqueIdentifier) && (primalUniqueDeviceIdentifier != null);
        }
    }

    /// <summary>
    /// Device password: the unique id with GameFSM's gamePWD appended. AuthenticateWithDevice
    /// builds the same form from a fake id when one is supplied.
    /// </summary>
    public string UniquePwd
    {
        get
        {
            return UniqueIdentifier + GameFSM.Instance.gamePWD;
        }
    }

    public static GFFOnlineManager Instance
    {
        get
        {
            return instance;
        }
    }

    static GFFOnlineManager instance = null;

    //MONO
    void Awake()
    {
        // Assigned before anything else in Awake, so Instance is usable as soon as this component
        // has awakened. A second GFFOnlineManager awakening later would take over Instance.
        instance = this;

        // GetComponent searches only this GameObject, so the connection checker and
        // GameSparksManager must sit beside this component.
        internetConnectionChecker = gameObject.GetComponent<InternetConnectionChecker>();
        onlineManagerImpl = gameObject.GetComponent<GameSparksManager>();
        // Backend selection happens before any connection. A scene missing from
        // scensCanBeInLiveServer is switched to the preview build when the developer menu is
        // enabled or when running in the editor, both only outside maintenance. Listed scenes keep
        // whatever PreviewBuild already holds.
        string activeSceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        bool canBeLive = scensCanBeInLiveServer.Contains(activeSceneName);
        if (!canBeLive)
        {
            if (!PerformingMaintenance)
            {
                if (DeveloperMenu.DeveloperMenuEnabled)
                    GameSparksSettings.PreviewBuild = true;
            }
            // ONLY FOR EDITOR BUILD!!
            if (Application.isEditor && !PerformingMaintenance)
            {
                GameSparksSettings.PreviewBuild = true;
            }
        }

        // Relays the checker's static events through this class's own static events (see
        // OnConnectionFound and OnConnectionLost), so listeners can subscribe here.
        InternetConnectionChecker.OnInternetConnectionFound += OnConnectionFound;
        InternetConnectionChecker.OnInternetConnectionLost += OnConnectionLost;

        // Lets a session ended by the server open the concurrent-login window, subject to the
        // maintenance rule in SessionTerminatedListener.
        GameSparks.Api.Messages.SessionTerminatedMessage.Listener += SessionTerminatedListener;

        // DUMMY. It avoids the callback call be null until we  have an internet connection that is
        // doing the callback trigger.
        Dictionary<string, object> errorMessage = new Dictionary<string, object>();
        errorMessage.Add("message", "Couldn 't connect to Game Center");
        GSData errorData = new GSData(errorMessage);
        Dictionary<string, object> completeSample = new Dictionary<string, object>();
        completeSample.Add("error", errorData);
        GSData errorAllData = new GSData(completeSample);
        // Stored in uploadedResponseError. It uses the nested shape {error: {message: text}}, the
        // same shape that CreateCustomLogEventResponseError builds, so the response carries an
        // error entry.
        uploadedResponseError = new GetUploadedResponse(errorAllData);
    }

    /// <summary>
    /// Removes the subscriptions made in Awake and InitWhenConnection. Removing a C# event handler
    /// that was never added has no effect, so this also holds when Init never ran.
    /// </summary>
    void OnDisable()
    {
        GameSparksManager.OnAuthenticated  -= OnAuthenticateResponse;
        GameSparksManager.OnAvailable   -= OnAvailableResponse;
        InternetConnectionChecker.OnInternetConnectionFound -= OnConnectionFound;
        InternetConnectionChecker.OnInternetConnectionLost -= OnConnectionLost;
        GameSparks.Api.Messages.SessionTerminatedMessage.Listener -= SessionTerminatedListener;
    }

    /// <summary>
    /// Clears the singleton and drops every subscriber of the static authentication and
    /// availability events. Subscribers of the internet found/lost events are left attached.
    /// </summary>
    void OnDestroy()
    {
        instance = null;
        OnAuthenticated = null;
        OnAvailable = null;
    }

    void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Initializes the class. On _onInitialized, (bool)true if we were able to init the connection, (bool)false otherwise.
    /// </summary>    
    public void Init(Action<bool> _onInitialized = null)
    {
        // Every early exit reports false through the optional callback. Only an online-activated
        // manager with internet goes on to InitWhenConnection, which reports the real result
        // later.
        if (!OnlineActivated)
        {
            if (_onInitialized != null)
            {
                _onInitialized(false);
            }
            return;
        }
        if(internetConnectionChecker.InternetAvailable)
        {
            InitWhenConnection(_onInitialized);
        }
        else if (_onInitialized != null)
        {
            _onInitialized(false);
        }
    }

    /*!
     *  Will take care of personal server initialization. OnInitialized callback will be invoked with basically loginResult
     */
    private void InitWhenConnection(Action<bool> _onInitialized)
    {
        // Subscribed before the backend manager is started, so that authentication or availability
        // events raised during its Init reach the relays.
        GameSparksManager.OnAuthenticated  += OnAuthenticateResponse;
        GameSparksManager.OnAvailable   += OnAvailableResponse;

        onlineManagerImpl               .Init();

        initialized = true;

        // If the manager is already available right after Init, success is reported synchronously
        // and no timeout coroutine is started.
        bool imAvailable = onlineManagerImpl.IsAvailable;
        if(imAvailable)
        {
            if (_onInitialized != null)
                _onInitialized(true);
        }else{
            // We need a copy of the action delegate to be used in the closure
            GameSparksManager.AvailableHandler onAvailableDelegate = null;

            // We need to do a timeout to handle the error cases where no response is received from the server.            
            Coroutine handleTimeout = StartCoroutine(HandleTimeout((bool _timeoutResult) => {
                // The timeout path removes the availability handler, so a late availability event
                // cannot report a second time. onAvailableDelegate is read only when this runs,
                // GS_TIMEOUT seconds later. The lambda captures the variable itself, so by then it
                // holds the handler assigned below. HandleTimeout only ever passes false here.
                GameSparksManager.OnAvailable -= onAvailableDelegate;
                if (_onInitialized != null)
                    _onInitialized(_timeoutResult);
            }, GS_TIMEOUT));

            // Here's the anonymous function which will receive the availability callback.
            onAvailableDelegate = (bool _isAvailable) => {
                // Remember to deregister the action because it will receive multiple requests otherwise
                GameSparksManager.OnAvailable -= onAvailableDelegate;

                // Kill the timeout coroutine
                StopCoroutine(handleTimeout);


                // The result is the event's own flag. A backend reporting unavailable therefore
                // also ends initialization with false, without waiting for the timeout.
                if (_onInitialized != null)
                    _onInitialized(_isAvailable);
            };

            // Registered after the timeout has started. The handler stops that coroutine and
            // unsubscribes itself, and the timeout path unsubscribes the handler, so each path
            // cancels the other.
            GameSparksManager.OnAvailable += onAvailableDelegate;            
        }
    }


    /// <summary>
    /// Used to stop connection after a _time seconds. This is needed because when the game try to connect, if there's no internet access
    /// the connection never gets an answer. To avoid blocking the game, we timeout it. If we have internet access, the connection gets done and
    /// the coroutine is stopped anyways.
    /// </summary>
    /// <param name="_onInitialized">Initialize function.</param>
    /// <param name="_time">Timeout time in seconds.</param>
    private float GS_TIMEOUT = 5.0f;

    /// <summary>
    /// After the wait, the callback runs only while the manager still reports unavailable, and then
    /// always with false.
    /// </summary>
    private IEnumerator HandleTimeout(Action<bool> _onInitialized, float _time)
    {
        yield return new WaitForSeconds(_time);

        if(onlineManagerImpl.IsAvailable == false && _onInitialized != null)
        {
            _onInitialized(false);
        }
    }

    /*!
     *  We'll invoke the authenticate callback if it's not null.
     *  Be sure to pass to _userId a valid userId, to avoid an error when accessing to uploadUserInfo file function.
     */
    void OnAuthenticateResponse(string _userId)
    {
        // Forwards the manager's authentication event to this class's static event. With no
        // subscribers the user id is simply dropped.
        if(OnAuthenticated != null)
            OnAuthenticated(_userId);
    }

    /*!
     *  We'll invoke the onAvailable callback if it's not null. If our backend services are available, we can
     * download credentials faster than when we realize we're back online.
     */
    void OnAvailableResponse(bool _available)
    {
        // Same relay for availability. Listeners can react to the backend becoming available
        // without waiting for the connection checker.
        if(OnAvailable != null)
            OnAvailable(_available);
    }

    public void SessionTerminatedListener(SessionTerminatedMessage message)
    {
        // If this device has been banned we should not open the conflict window (the one we call)
        if (GameFSM.userSaveGame.GetUserInfo().IsUnderMaintenance() && !PerformingMaintenance)
        {
            return;
        }

        OpenConcurrentLoginConflictWindow();
    }

    /*!
     *  Opens a Retriever Data window
     */
    public void OpenCloudDataCheckWindow(UserInfo _userInfo, Action<bool> _callback)
    {
        conflictWindow.Open(_callback, _userInfo);
    }

    public void OpenSocialDataCheckWindow(UserInfo _onlineUserInfo, Action<bool> _callback)
    {
        socialConflictWindow.Open(_callback, _onlineUserInfo);
    }

    public void OpenConcurrentLoginConflictWindow()
    {
        //... we're already in maintenance
        SaveGameManager.Instance.Deactivate();
        // SaveGameManager is deactivated before the window opens. The window receives a null
        // callback and the two connection-lost text keys.
        concurrentLoginConflictWindow.Open(null, "SERVER_CONNECTION_LOST_TITLE", "SERVER_CONNECTION_LOST_BODY");
    }

    public void Register(string username, string password, System.Action<GameSparks.Api.Responses.RegistrationResponse> _OnRegistrationResponse)
    {
        // Offline, the caller receives the manager's prebuilt registration error response instead
        // of a server reply.
        if (!InternetAvailable)
        {
            if (_OnRegistrationResponse != null)
            {
                _OnRegistrationResponse(onlineManagerImpl.registrationErrorResponse);
            }
            return;
        }

        // Registration sends an empty player data payload. The same name is passed as both of the
        // manager's first two name arguments.
        Dictionary<string, object> playerData = new Dictionary<string, object>();
        GSRequestData requestData = new GSRequestData(playerData);
        onlineManagerImpl.Register(username, username, password, requestData, _OnRegistrationResponse);
    }

    /// <summary>
    /// Authenticate with facebook in gamesparks.
    /// </summary>
    public void AuthenticateWithFacebook(OnAuthenticatedDelegated _OnAuthenticated)
    {
        // The previously saved user id is captured before login so it can be compared with the
        // response id. It stays null when there is no save game or user info, which makes
        // userSwitched false.
        string oldId = null;
        if(GameFSM.userSaveGame != null && GameFSM.userSaveGame.GetUserInfo() != null)
        {
            oldId = GameFSM.userSaveGame.GetUserInfo().GetUserId(false);
        }

        GameSparksFacebookLogin((gsFacebookResponse) => {
            if(gsFacebookResponse.HasErrors)
            {
                // A failed Facebook login clears the save game's autoLoginFacebook flag before
                // reporting failure.
                GameFSM.userSaveGame.autoLoginFacebook = false;
                _OnAuthenticated(false, false, false, null, false, false, false);
            }else{
                if(_OnAuthenticated != null)
                {
                    // Example: saved id p1 and response id p2 gives true. A null or empty saved id
                    // always gives false, so a first login is never counted as a switch.
                    bool userSwitched = !string.IsNullOrEmpty(oldId) && oldId != gsFacebookResponse.UserId;
                    bool forceDataCheck = false;
                    bool maintenanceCheck = false;
                    bool bannedCheck = false;

                    // A missing key leaves its flag false. maintenance and banned also fall back
                    // to false when the key exists but holds no boolean.
                    if(gsFacebookResponse.ScriptData.ContainsKey(FORCE_DATA_CHECK_KEY))
                    {
                        forceDataCheck = gsFacebookResponse.ScriptData.GetBoolean(FORCE_DATA_CHECK_KEY).Value;
                    }
                    if(gsFacebookResponse.ScriptData.ContainsKey("maintenance"))
                    {
                        bool check = gsFacebookResponse.ScriptData.GetBoolean("maintenance") ?? false;
                        maintenanceCheck = check;
                    }
                    if(gsFacebookResponse.ScriptData.ContainsKey("banned"))
                    {
                        bool check = gsFacebookResponse.ScriptData.GetBoolean("banned") ?? false;
                        bannedCheck = check;
                    }

                    // Update info and live data are read from the script data before the callback
                    // runs, so the caller already sees GameFSM.liveData refreshed by this login.
                    onlineManagerImpl.ReadUpdateInfoFromGSData(gsFacebookResponse.ScriptData);
                    GetLiveDataFromServer(gsFacebookResponse.ScriptData);

                    // A missing NewPlayer value counts as an existing player.
                    _OnAuthenticated(true, userSwitched, (gsFacebookResponse.NewPlayer ?? false), gsFacebookResponse.UserId, forceDataCheck, maintenanceCheck, bannedCheck);
                }
                            
            }
        });
    }

    /// <summary>
    /// Logs in to GameSparks using the Facebook account.
    /// </summary>
    public void GameSparksFacebookLogin(Action<ServerTimedAuthenticationResponse> _OnCompleted)
    {
        if(!InternetAvailable)
        {
            if(_OnCompleted != null)
            {
                // Offline, the caller receives the prebuilt authentication error response, which
                // lets it run its normal HasErrors handling.
                _OnCompleted(onlineManagerImpl.authenticateErrorResponse);
            }
            return;
        }

        onlineManagerImpl.GameSparksFacebookLogin((ServerTimedAuthenticationResponse authenticationResponse) => {
            if(authenticationResponse.HasErrors == false)
            {
                // The login type changes only on success. A failed attempt leaves the previous
                // login type.
                loginType = LoginTypeEnum.Facebook;
            }
            if(_OnCompleted != null)
            {
                _OnCompleted(authenticationResponse);
            }
        });
    }

    /// <summary>
    /// Disconnects the Facebook account from GameSparks. The callback receives true if there were errors.
    /// </summary>
    public void SocialDisconnect(Action<bool> _actionEnded = null)
    {
        if(!InternetAvailable)
        {
            return;
        }

        // The callback receives the HasErrors flag, so true means the disconnect failed.
        onlineManagerImpl.GameSparksFacebookDisconnect((SocialDisconnectResponse _disconnectResponse) => {
            if(_actionEnded != null)
            {
                _actionEnded(_disconnectResponse.HasErrors);
            }
        });
    }

    /// <summary>
    /// Tries to login with the device ID, if it doesn't exist we will register the device ID and authenticate again.
    /// </summary>
    /// <param name="_OnAuthenticated">Callback.</param>
    /// <param name="fakeDeviceID">Fake device ID (used for forced account refresh).</param>
    public void AuthenticateWithDevice(OnAuthenticatedDelegated _OnAuthenticated, string fakeDeviceID = null)
    {
        // Offline, the callback receives the same all-false failure as any other failed login.
        if (!InternetAvailable)
        {
            if(_OnAuthenticated != null)
            {
                _OnAuthenticated.Invoke(false, false, false, null, false, false, false);
            }
            return;
        }

        string oldId = null;

        // A non-empty fakeDeviceID replaces both the id and the password. The password keeps the
        // id-plus-gamePWD form of UniquePwd. Reading UniqueIdentifier here may persist the
        // platform id as a side effect.
        string deviceID = string.IsNullOrEmpty(fakeDeviceID) ? UniqueIdentifier : fakeDeviceID;
        string password = string.IsNullOrEmpty(fakeDeviceID) ? UniquePwd : fakeDeviceID + GameFSM.Instance.gamePWD;
        if (GameFSM.userSaveGame != null && GameFSM.userSaveGame.GetUserInfo() != null)
        {
            oldId = GameFSM.userSaveGame.GetUserInfo().GetUserId(false);
        }

        // Three outcomes. Login succeeds. Login fails with DETAILS equal to UNRECOGNISED, which
        // registers the same id and password as a new account. Any other failure is reported as a
        // plain false.
        AuthenticateWithUsernamePassword(deviceID, password, (GameSparks.Api.Responses.ServerTimedAuthenticationResponse authenticationResponse) => {

            if(authenticationResponse.HasErrors)
            {
                bool userNotFound = false;
                // An error without a DETAILS entry is treated as an ordinary failure, not as an
                // unknown user, so no registration is attempted.
                if (authenticationResponse.Errors.ContainsKey("DETAILS")) {
                    userNotFound = authenticationResponse.Errors.GetString("DETAILS") == "UNRECOGNISED";
                }
                
                if(userNotFound)
                {
                    // Registration reuses the id and password just rejected, so the next device
                    // login with the same identity finds this account.
                    Register(deviceID, password, (GameSparks.Api.Responses.RegistrationResponse registrationResponse) => {

                        if(registrationResponse.HasErrors)
                        {
                            if(_OnAuthenticated != null) _OnAuthenticated(false, false, false, null, false, false, false);
                        }else{

                            // A freshly registered device counts as a user/password login, just
                            // like a successful authentication.
                            loginType = LoginTypeEnum.UserPass;

                            bool userSwitched = !string.IsNullOrEmpty(oldId) && oldId != registrationResponse.UserId;
                            bool forceDataCheck = false;
                            bool maintenanceCheck = false;
                            bool bannedCheck = false;

                            if(registrationResponse.ScriptData.ContainsKey(FORCE_DATA_CHECK_KEY))
                            {
                                forceDataCheck = registrationResponse.ScriptData.GetBoolean(FORCE_DATA_CHECK_KEY).Value;
                            }
                            if(registrationResponse.ScriptData.ContainsKey("maintenance"))
                            {
                                bool check = registrationResponse.ScriptData.GetBoolean("maintenance") ?? false;
                                maintenanceCheck = check;
                            }
                            if(registrationResponse.ScriptData.ContainsKey("banned"))
                            {
                                bool check = registrationResponse.ScriptData.GetBoolean("banned") ?? false;
                                bannedCheck = check;
                            }

                            onlineManagerImpl.ReadUpdateInfoFromGSData(registrationResponse.ScriptData);
                            GetLiveDataFromServer(registrationResponse.ScriptData);

                            // newUser is always true on this path, while the plain authentication
                            // path passes false. Both paths parse the script data identically
                            // before calling back.
                            if(_OnAuthenticated != null) _OnAuthenticated(true, userSwitched, true, registrationResponse.UserId, forceDataCheck, maintenanceCheck, bannedCheck);

                        }
                    });
                }else{
                    // Failures other than an unknown user are not retried.
                    if(_OnAuthenticated != null) _OnAuthenticated(false, false, false, null, false, false, false);
                }
            }else{
                loginType = LoginTypeEnum.UserPass;
                
                bool userSwitched = !string.IsNullOrEmpty(oldId) && oldId != authenticationResponse.UserId;
                bool forceDataCheck = false;
                bool maintenanceCheck = false;
                bool bannedCheck = false;

                if(authenticationResponse.ScriptData.ContainsKey(FORCE_DATA_CHECK_KEY))
                {
                    forceDataCheck = authenticationResponse.ScriptData.GetBoolean(FORCE_DATA_CHECK_KEY).Value;
                }
                if(authenticationResponse.ScriptData.ContainsKey("maintenance"))
                {
                    bool check = authenticationResponse.ScriptData.GetBoolean("maintenance") ?? false;
                    maintenanceCheck = check;
                }
                if(authenticationResponse.ScriptData.ContainsKey("banned"))
                {
                    bool check = authenticationResponse.ScriptData.GetBoolean("banned") ?? false;
                    bannedCheck = check;
                }

                onlineManagerImpl.ReadUpdateInfoFromGSData(authenticationResponse.ScriptData);
                GetLiveDataFromServer(authenticationResponse.ScriptData);

                // Same ordering as the Facebook path: update info and live data are stored first,
                // then the caller is told.
                if(_OnAuthenticated != null) _OnAuthenticated(true, userSwitched, false, authenticationResponse.UserId, forceDataCheck, maintenanceCheck, bannedCheck);
            }
        });
    }
        
    /// <summary>
    /// Authenticates by this specified username and password.
    /// </summary>
    /// <param name="user">User.</param>
    /// <param name="password">Password.</param>
    public void AuthenticateWithUsernamePassword(string user, string password, Action<GameSparks.Api.Responses.ServerTimedAuthenticationResponse> _OnAuthenticated)
    {
        // Offline, the caller receives the prebuilt authentication error response.
        if(!InternetAvailable)
        {
            if( _OnAuthenticated != null )
            {
                _OnAuthenticated(onlineManagerImpl.authenticateErrorResponse );
            }
            return;
        }

        // Wraps the manager's login so that a successful reply records UserPass as the login type
        // before the caller sees it.
        onlineManagerImpl.AuthenticateWithUsernamePassword(user, password, (ServerTimedAuthenticationResponse response)=>{
            if( response.HasErrors == false )
            {                
                loginType = LoginTypeEnum.UserPass;
            }
            if( _OnAuthenticated != null )
            {
                _OnAuthenticated(response);
            }
        });
    }

    public void Logout()
    {
        // Runs after the disconnect reply arrives, whatever its error flag. The login type is
        // reset and the game-side Facebook disconnect is invoked with false.
        Instance.SocialDisconnect((disconnectResponse) => {
            loginType = LoginTypeEnum.None;
            GameFSM.Instance.DisconnectFromFacebook(false);         
        });
    }

    public void Disconnect()
    {
        onlineManagerImpl.Disconnect();
    }

    const string MULTI_DEVICE_KEY = "multidevice";
    const string DEVICE_CHANGED_KEY = "deviceChanged";

    /// <summary>
    /// The callback receives multiDevice, deviceChanged and success, in that order.
    /// </summary>
    public void RegisterUserDevice(string deviceId, System.Action<bool, bool, bool>  callback)
    {
        new LogEventRequest_REGISTER_USER_DEVICE()
            .Set_deviceId(deviceId)
                .Send((LogEventResponse response) =>
        {
                bool multiDevice = false;
                bool deviceChanged = false;
                if (response.HasErrors == false)
                {                    
                    // Both flags stay false unless the response succeeds and carries both keys. A
                    // response with only one of the two keys yields false for both.
                    if (response.ScriptData.ContainsKey(MULTI_DEVICE_KEY) &&
                        response.ScriptData.ContainsKey(DEVICE_CHANGED_KEY))
                    {
                        multiDevice = response.ScriptData.GetBoolean(MULTI_DEVICE_KEY).Value;
                        deviceChanged = response.ScriptData.GetBoolean(DEVICE_CHANGED_KEY).Value;
                    }
                }
                if (callback != null)
                {
                    callback(multiDevice, deviceChanged, response.HasErrors == false);
                }
                });
    }

    const string FORCE_DATA_CHECK_KEY = "forceDataCheck";

    /// <summary>
    /// Copies server-provided live settings into GameFSM.liveData and gameData. Every key is
    /// optional and a missing key leaves the current value untouched, with one exception: a missing
    /// utcNow clears serverTimeSet.
    /// </summary>
    void GetLiveDataFromServer(GameSparks.Core.GSData scriptData)
    {
        if(scriptData != null)
        {
            if (scriptData.ContainsKey("seasonEnd"))
            {
                // Milliseconds since the Unix epoch, read as UTC. Zero, a negative value or a null
                // value leaves the season fields unchanged. Example: 86400000 becomes the epoch
                // plus one day and switches seasonsAutomated on.
                long seasonEnd = scriptData.GetLong("seasonEnd") ?? 0;
                if (seasonEnd > 0)
                {
                    GameFSM.liveData.seasonsAutomated = true;
                    GameFSM.liveData.seasonEnd = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(seasonEnd);                        
                }
            }
            if (scriptData.ContainsKey("seasonIndex"))
            {
                // A key present but holding no integer stores -1 rather than keeping the old
                // index. localization below behaves the same way.
                GameFSM.liveData.seasonIndex = scriptData.GetInt("seasonIndex") ?? -1;                    
            }
            if (scriptData.ContainsKey("quarantine"))
            {
                // quarantine falls back to false when the key exists without a boolean.
                GameFSM.liveData.quarantine = scriptData.GetBoolean("quarantine") ?? false;
            }
            
            if (scriptData.ContainsKey("localization"))
            {
                GameFSM.liveData.localizationVersion = scriptData.GetInt("localization") ?? -1;				
            }
            if (scriptData.ContainsKey("utcNow"))
            {
                // utcNow and lastSeen are converted through GameSparksManager.EpochToDateTime,
                // while seasonEnd is converted inline above. A key with no value converts 0.
                GameFSM.liveData.authenticateUTC = GameSparksManager.EpochToDateTime(scriptData.GetLong("utcNow") ?? 0);
                GameFSM.liveData.serverTimeSet = true;
                // timeAway needs both stamps, so lastSeen is ignored when utcNow is absent.
                // Example: if lastSeen converts to two hours before utcNow, timeAway is two hours,
                // and it goes to the multiplayer manager when one exists.
                if (scriptData.ContainsKey("lastSeen"))
                {
                    DateTime lastSeen = GameSparksManager.EpochToDateTime(scriptData.GetLong("lastSeen") ?? 0);
                    DateTime utcNow = GameSparksManager.EpochToDateTime(scriptData.GetLong("utcNow") ?? 0);
                    GameFSM.liveData.timeAway = utcNow - lastSeen;
                    if (MultiplayerManager.Instance != null)
                    {
                        MultiplayerManager.Instance.PlayerAuthenticated(GameFSM.liveData.timeAway);
                    }
                }
            }
            else
            {
                // Without utcNow, authenticateUTC and timeAway keep their previous values, but
                // serverTimeSet reports that no server time arrived with this login.
                GameFSM.liveData.serverTimeSet = false;
            }
            if (scriptData.ContainsKey("summerSkinEnabled"))
            {
                bool value = scriptData.GetBoolean("summerSkinEnabled") ?? false;
                GameFSM.liveData.summerSkinEnabled = value;
            }
            if (scriptData.ContainsKey("christmasSkinEnabled"))
            {
                bool value = scriptData.GetBoolean("christmasSkinEnabled") ?? false;
                GameFSM.liveData.christmasSkinEnabled = value;
            }
            if (scriptData.ContainsKey("xenaAvailable"))
            {
                // I assign xenaAvailable, with the name isXenaAvailable to set isAvailable if
                // we detect the user is a fake one.
                bool isXenaAvailable = scriptData.GetBoolean("xenaAvailable") ?? false;

                // Game data changes, and RequireSaveAfterInit is raised, only when the server
                // value differs from the stored one, so an unchanged flag does not force a save.
                if(isXenaAvailable != GameFSM.gameData.isXenaAvailable){
                    GameFSM.gameData.isXenaAvailable = isXenaAvailable;
                    GameFSM.RequireSaveAfterInit = true;
                }
            }

            if(scriptData.ContainsKey("securityOffer"))
            {
                // Same rule as xenaAvailable: a missing value counts as false, and only a change
                // marks the game data for saving.
                bool isSecurityActivate = scriptData.GetBoolean("securityOffer") ?? false;

                if(isSecurityActivate != GameFSM.gameData.isSecurityOfferActivate){
                    GameFSM.gameData.isSecurityOfferActivate = isSecurityActivate;
                    GameFSM.RequireSaveAfterInit = true;
                }
            }
        }
    }



    public void InitializePushNotifications(string token, Action<PushRegistrationResponse> _onComplete = null)
    {
        if (!InternetAvailable)
        {
            if (_onComplete != null)
            {
                // Offline, the caller receives the prebuilt push registration error response.
                _onComplete(onlineManagerImpl.pushRegistrationErrorResponse);
            }
            return;
        }
        onlineManagerImpl.InitializePushNotifications(token, _onComplete);
    }

    public void MatchmakingRetrievePlayerByDifficulty(string _eventId, int _matchmakingValue, int _playerFame, int _numResults, bool filterOnlinePlayers, bool _useShield, Action<List<LeaderboardPlayerInfo>> _onFinished)
    {
        if(!InternetAvailable)
        {
            if(_onFinished != null)
            {
                // Offline, the callback receives a null list rather than an empty one.
                _onFinished(null);
            }
            return;
        }
        onlineManagerImpl.MatchmakingRetrievePlayerByDifficulty(_eventId, _matchmakingValue, _playerFame, _numResults, filterOnlinePlayers, _useShield, _onFinished);
    }

    /// <summary>
    /// Deletes the entry from leaderboard.
    /// </summary>
    /// <param name="_targetPlayerId">Player unique identifier.</param>
    /// <param name="_onCompleted">On completed.</param>
    public void DeleteEntryFromLeaderboard(string _targetPlayerId, string _leaderboardId, Action<LogEventResponse> _onCompleted)
    {
        if (!InternetAvailable)
        {
            if (_onCompleted != null)
            {
                // Offline, the caller receives the shared prebuilt log-event error response, as
                // most LogEventResponse methods below do.
                _onCompleted(onlineManagerImpl.logEventErrorResponse);
            }
            return;
        }

        onlineManagerImpl.DeleteEntryFromLeaderboard(_targetPlayerId, _leaderboardId, _onCompleted);
    }





    // SHIELD
    public void  SubtractShield(string _targetPlayerId, float _hours, Action<LogEventResponse> _onComplete = null)
    {
        if (!InternetAvailable)
        {
            if (_onComplete != null)
            {
                _onComplete(onlineManagerImpl.logEventErrorResponse);
            }
            return;
        }

        onlineManagerImpl.SubtractShield(_targetPlayerId, _hours, _onComplete);
    }

    public void AddBriefShield(string _defenderId, Action<LogEventResponse> _onComplete = null)
    {
        if(!InternetAvailable)
        {
            if( _onComplete != null )
            {
                _onComplete(onlineManagerImpl.logEventErrorResponse );
            }
            return;
        }
        onlineManagerImpl.AddBriefShield(_defenderId, _onComplete);
    }

    public void UploadMatchResult(string ongoingMatchId, MatchResult _matchResult, ConversionMode _conversionMode, Action<LogEventResponse> _onComplete)
    {
        if (!InternetAvailable)
        {
            if( _onComplete != null )
            {
                _onComplete(onlineManagerImpl.logEventErrorResponse );
            }
            return;
        }

        // The upload is named from the summary's event id and the attacker and defender player
        // ids, for example MatchResult_ev1_pA_pB. The same string later recognises this upload's
        // completion message.
        MatchResultSummary matchResultSummary   = MatchResultSummary.CreateInstance(_matchResult);
        string filename                         = string.Format("MatchResult_{0}_{1}_{2}", matchResultSummary.eventId, matchResultSummary.attacker.playerId, matchResultSummary.defender.playerId);
        // The full match result is serialized with the requested conversion mode. Only the
        // summary, carrying the upload id, plus the result object are passed on afterwards.
        byte[] data                             = SaveGameManager.Instance.SaveFile<MatchResult>(_matchResult, _conversionMode);

        UploadFile(filename, data, (UploadCompleteMessage uploadCompleteResponse) => {
            if(uploadCompleteResponse.UploadData != null)
            {
                if(uploadCompleteResponse.UploadData.FileName != null)
                {
                    // Completion messages are matched by filename containment. A message for a
                    // different upload is ignored, and this callback keeps waiting for its own.
                    if(uploadCompleteResponse.UploadData.FileName.Contains(filename))
                    {
                        if (uploadCompleteResponse.HasErrors)
                        {
                            _onComplete(CreateCustomLogEventResponseError("[UploadMatchResult] Couldn't upload matchResultFile"));
                            return;
                        }
                        // The upload id is written into the summary before the summary is
                        // forwarded to the manager along with the full result.
                        matchResultSummary.uploadId = uploadCompleteResponse.UploadId;
                        onlineManagerImpl.UploadMatchResult(ongoingMatchId, matchResultSummary, _matchResult, _onComplete);
                    }
                }
            }
        });
    }


    public void CheckSeasonEnd(System.Action<bool> callback = null)
    {
        onlineManagerImpl.CheckSeasonEnd(callback);
    }

    public void RetrieveMatchResults(bool bWantToDeleteResults, Action<LogEventResponse, List<MatchResultSummary>> _onComplete)
    {
        if(!InternetAvailable)
        {
            if( _onComplete != null )
            {
                _onComplete(onlineManagerImpl.logEventErrorResponse, null );
            }
            return;
        }
        
        onlineManagerImpl.RetrieveMatchResults(bWantToDeleteResults, _onComplete);
    }
    /// <summary>
    /// Runs three requests in sequence: upload the serialized snapshot, register the ongoing match
    /// with that upload id, then send the combat simulator data under the new match id. A failing
    /// step ends the chain with a custom error naming that step. On success the caller receives the
    /// final step's response.
    /// </summary>
    public void SaveOngoingMatch(BaseMatch _baseMatch, MatchSnapshot _matchSnapshot, OngoingMatch _onGoingMatch, ConversionMode _conversionMode, Action<LogEventResponse> _onComplete)
    {
        if(!InternetAvailable)
        {
            if( _onComplete != null )
            {
                _onComplete(onlineManagerImpl.logEventErrorResponse );
            }
            return;
        }

        // Saves the file into upload
        string filename = string.Format("OngoingMatch_{0}_{1}_{2}", _baseMatch.GetName(), _matchSnapshot.playerInfo.id, _matchSnapshot.enemyInfo.id);
        // The snapshot, not the OngoingMatch, is the data that gets serialized and uploaded, named
        // after the match and both player ids.
        byte[] data = SaveGameManager.Instance.SaveFile<MatchSnapshot>(_matchSnapshot, _conversionMode);

        UploadFile(filename, data, (UploadCompleteMessage uploadCompleteResponse) => {

            if(uploadCompleteResponse.UploadData != null)
            {
                if(uploadCompleteResponse.UploadData.FileName != null)
                {
                    if(uploadCompleteResponse.UploadData.FileName.Contains(filename))
                    {
                        if (uploadCompleteResponse.HasErrors)
                        {
                            if(_onComplete != null)
                            {
                                _onComplete(CreateCustomLogEventResponseError("[SaveOngoingMatch] Couldn't upload matchSnapshot"));
                            }
                            return;
                        }

                        // Uses the snapshot's player and enemy ids together with the upload id
                        // from the completed upload.
                        onlineManagerImpl.SaveOngoingMatch(_matchSnapshot.playerInfo.id, _matchSnapshot.enemyInfo.id, uploadCompleteResponse.UploadId, (LogEventResponse saveMatchResponse)=>{

                            if (saveMatchResponse.HasErrors)
                            {
                                if(_onComplete != null)
                                {
                                    _onComplete(CreateCustomLogEventResponseError("[SaveOngoingMatch] Couldn't save ongoingMatch"));
                                }
                            }
                            else
                            {
                                // The new match id is read from ongoingMatch._id.$oid in the
                                // script data. It is stored on _onGoingMatch together with the
                                // snapshot upload id before the simulator update, which needs that
                                // id.
                                GSData scriptData = saveMatchResponse.ScriptData;
                                GSData jsonOngoingMatch = scriptData.GetGSData("ongoingMatch");
                                GSData objectID = jsonOngoingMatch.GetGSData("_id");                     
                                _onGoingMatch.id = objectID.GetString("$oid");
                                _onGoingMatch.matchSnapshotUploadId = uploadCompleteResponse.UploadId;

                                //! COMBAT SIMULATOR DATA
                                onlineManagerImpl.UpdateCombatSimulationData(_onGoingMatch.id, _onGoingMatch.combatSimulatorData, (LogEventResponse updateSimulationResponse)=>{
                                    // The success response passed to the caller is the simulator
                                    // update's reply, not the save-match reply.
                                    if (updateSimulationResponse.HasErrors)
                                    {
                                        if(_onComplete != null)
                                        {
                                            _onComplete(CreateCustomLogEventResponseError("[SaveOngoingMatch] Couldn't update simulation Data"));
                                        }
                                    }else{
                                        if(_onComplete != null)
                                        {
                                            _onComplete(updateSimulationResponse);
                                        }
                                    }
                                });
                            }
                        });
                    }
                }
            }
        });
    }

    public void UpdateCombatSimulationData(string _ongoingMatchId, CombatSimulator.CombatSimulatorData _combatSimulatorData, Action<LogEventResponse> _onComplete)
    {
        if(!InternetAvailable)
        {
            if( _onComplete != null )
            {
                _onComplete(onlineManagerImpl.logEventErrorResponse );
            }
            return;
        }

        if(_combatSimulatorData == null)
        {
            return;
        }

        onlineManagerImpl.UpdateCombatSimulationData(_ongoingMatchId, _combatSimulatorData, _onComplete);
    }

    /// <summary>
    /// Offline, the callback receives an empty list rather than null, unlike RetrieveMatchResults.
    /// </summary>
    public void RetrieveOngoingMatches(bool _bWantToDeleteResults, ConversionMode _conversionMode, Action<LogEventResponse, List<OngoingMatch> > _onComplete)
    {
        if(!InternetAvailable)
        {
            if( _onComplete != null )
            {
                _onComplete(onlineManagerImpl.logEventErrorResponse, new List<OngoingMatch>() );
            }
            return;
        }
        onlineManagerImpl.RetrieveOngoingMatches(_bWantToDeleteResults, _conversionMode, _onComplete);
    }

    public void AddOnlineMessageCallback(Action<OnlineMessage> callback)
    {
        onlineManagerImpl.AddOnlineMessageCallback(callback);
    }
    public void RemoveOnlineMessageCallback(Action<OnlineMessage> callback)
    {
        onlineManagerImpl.RemoveOnlineMessageCallback(callback);
    }

    // New important messages API (overloads of GetMessages)

    const int AROUND_DIFFICULTY_ITERATIONS = 4;
    /// <summary>
    /// Paged reads. The overloads without paging fetch 50 entries from offset 0. The fourth
    /// argument is the includeConsumed flag named in GetMessagesOfType, so online messages include
    /// consumed ones and orb donations exclude them. A null type string fetches every type.
    /// </summary>
    public void GetOnlineMessages(Action<List<OnlineMessage>, bool> callback = null)
    {
        onlineManagerImpl.GetImportantMessages<OnlineMessage>(50, 0, "OnlineMessage", true, callback);
    }
    public void GetOnlineMessages(int entryCount, int offset, Action<List<OnlineMessage>, bool> callback = null)
    {
        onlineManagerImpl.GetImportantMessages<OnlineMessage>(entryCount, offset, "OnlineMessage", true, callback);
    }
    public void GetOrbDonations(Action<List<OrbDonation>, bool> callback = null)
    {
        onlineManagerImpl.GetImportantMessages<OrbDonation>(50, 0, "OrbDonation", false, callback);
    }
    public void GetOrbDonations(int entryCount, int offset, Action<List<OrbDonation>, bool> callback = null)
    {
        onlineManagerImpl.GetImportantMessages<OrbDonation>(entryCount, offset, "OrbDonation", false, callback);
    }
    public void GetMessagesOfType(string typeStr, bool includeConsumed, Action<List<object>, bool> callback = null)
    {
        onlineManagerImpl.GetImportantMessages<object>(50, 0, typeStr, includeConsumed, callback);
    }
    public void GetMessages(Action<List<object>, bool> callback = null)
    {
        onlineManagerImpl.GetImportantMessages<object>(50, 0, null, true, callback);
    }
    public void GetMessages(int entryCount, int offset, Action<List<object>, bool> callback = null)
    {
        onlineManagerImpl.GetImportantMessages<object>(entryCount, offset, null, true, callback);
    }

    /// <summary>
    /// The read, consume and delete overloads all use one state call. Read writes 1 to the first
    /// state slot, consume writes 1 to the first two, delete writes 1 only to the third, and -1
    /// goes to slots an overload does not set. Id-based overloads send timestamp 0. Timestamp
    /// overloads send a null id plus a message type.
    /// </summary>
    public void MarkMessageAsRead(string messageId, Action<bool> callback = null)
    {
        onlineManagerImpl.SetImportantMessageState(messageId, 1, -1, -1, 0, null, callback);
    }
    public void MarkMessageAsRead(string messageId, bool state, Action<bool> callback = null)
    {
        // false sends 0 for the read slot instead of 1.
        onlineManagerImpl.SetImportantMessageState(messageId, state ? 1 : 0, -1, -1, 0, null, callback);
    }
    public void MarkMessageAsRead(long timestamp, string messageType, Action<bool> callback = null)
    {
        onlineManagerImpl.SetImportantMessageState(null, 1, -1, -1, timestamp, messageType, callback);
    }

    public void ConsumeMessage(string messageId, Action<bool> callback = null)
    {
        onlineManagerImpl.SetImportantMessageState(messageId, 1, 1, -1, 0, null, callback);
    }
    public void ConsumeMessage(string messageId, bool state, Action<bool> callback = null)
    {
        // true sends 1 for both read and consumed. false sends -1 for the read slot and 0 for the
        // consumed slot.
        onlineManagerImpl.SetImportantMessageState(messageId, state ? 1 : -1, state ? 1 : 0, -1, 0, null, callback);
    }
    public void ConsumeMessage(long timestamp, string messageType, Action<bool> callback = null)
    {
        onlineManagerImpl.SetImportantMessageState(null, 1, 1, -1, timestamp, messageType, callback);
    }

    public void DeleteMessage(string messageId, Action<bool> callback = null)
    {
        onlineManagerImpl.SetImportantMessageState(messageId, -1, -1, 1, 0, null, callback);
    }
    public void DeleteMessage(long timestamp, string messageType, Action<bool> callback = null)
    {
        onlineManagerImpl.SetImportantMessageState(null, -1, -1, 1, timestamp, messageType, callback);
    }

    const int CONSUMED_EXPIRY_DAYS    = 7;
    const int UNCONSUMED_EXPIRY_DAYS  = 62;
    /// <summary>
    /// Unconsumed messages use the 62-day limit and consumed ones the 7-day limit. The manager
    /// takes the unconsumed limit as its first argument.
    /// </summary>
    public void DeleteOldMessages(Action<bool> callback = null)
    {
        onlineManagerImpl.DeleteOldMessages(UNCONSUMED_EXPIRY_DAYS, CONSUMED_EXPIRY_DAYS, null, callback);
    }
    public void DeleteOldMessages(int expiryDays, int consumedDays, string typeFilter, Action<bool> callback = null)
    {
        onlineManagerImpl.DeleteOldMessages(expiryDays, consumedDays, typeFilter, callback);
    }

    public void SetPushSuscriptionState(string pushKey, bool subscribe, Action<bool> callback = null)
    {
        onlineManagerImpl.SetPushSuscriptionState(pushKey, subscribe, callback);
    }
    public void GetPushSubscriptionState(string pushKey, Action<bool, bool> callback = null)
    {
        onlineManagerImpl.GetPushSubscriptionState(pushKey, callback);
    }

    // This operation is not essential for multiplayer. We can skip it when it fails.
    public void UpdateLeaderboardScore(MultiplayerEvent multiplayerEvent, MultiplayerEvent.LeaderboardUptdateTrigger trigger)
    {
        if( !InternetAvailable )
        {
            return;
        }

        // Each score entry is checked against the trigger. Fame and power are read from the event
        // by the entry's leaderboard short code, and only entries marked local post them.
        for(int i = 0; i < multiplayerEvent.updateScoreInfo.Length; i++)
        {
            MultiplayerEvent.UpdateScoreInfo updateScoreInfo = multiplayerEvent.updateScoreInfo[i];

            if( !updateScoreInfo.HasToSendScores( trigger ) )
            {
                continue;
            }

            string leaderboardShortcode = updateScoreInfo.eventName;
            int fame    = multiplayerEvent.GetScore1(leaderboardShortcode, true);
            int power   = multiplayerEvent.GetScore2(leaderboardShortcode, true);

            if( updateScoreInfo.isLocal )
            {
                // Posted without a callback, so the outcome is not observed here.
                PostFameAndPower(fame, power);
            }
        }

        return;
    }

    public void PostFameAndPower(int fame, int power, Action<bool> callback = null)
    {
        // The country comes from the saved user info and is sent with both scores.
        string country  = GameFSM.userSaveGame.GetUserInfo().GetCountry();
        onlineManagerImpl.PostFameAndPower(fame, power, country, callback);
    }

    public void GetPositionInLeaderBoard(string _name, Action<int> _callback)
   	{
        // The short code is swapped for its quarantine key when required, before the offline
        // check. The request then asks for only two entries around the player.
        _name = GameSparksManager.GetQuarantineKeyIfRequired(_name);
        if( !InternetAvailable )
        {
            if( _callback != null )
            {
                _callback(-1 );
            }
            return;
        }

        // The leaderboard to query for the data
        new GameSparks.Api.Requests.AroundMeLeaderboardRequest()
            .SetLeaderboardShortCode( _name )
            .SetEntryCount(2) //To find the rank, we wont need more
                .Send((response) =>
        {
            if(!response.HasErrors)
            {

                // The rank comes from the first returned entry whose user id matches the saved
                // user id. Its Rank is cast to int.
                foreach(var entry in response.Data)
                {
                    if(entry.UserId == GameFSM.userSaveGame.GetUserInfo().GetUserId(false))
                    {
                        _callback((int)entry.Rank);
                        break;
                    }
                }

            }else{
                // -1 stands for a server error here, the same value the offline path returns.
                _callback(-1);
            }
        });
    }


    /// <summary>
    /// Wraps the manager's upload with a completion handler that filters messages by filename. On
    /// the first match the handler removes itself from UploadCompleteMessage.Listener and tells the
    /// caller about its own file once.
    /// </summary>
    public void UploadFile(string _filename, byte[] _bytes, System.Action<UploadCompleteMessage> _OnUploadCompleted, string playerID = null, bool _uploadUserInfo = false)
    {
        if(!InternetAvailable)
        {
            if(_OnUploadCompleted != null)
            {
                _OnUploadCompleted(onlineManagerImpl.uploadCompleteErrorMessage );
            }
            return;
        }

        // Declared before it is assigned, so the lambda can refer to itself when unsubscribing.
        Action<UploadCompleteMessage> actionUpLoadComplete = null;
        actionUpLoadComplete = (UploadCompleteMessage message) => {
            if(message.UploadData != null)
            {
                if (message.UploadData.FileName != null)
                {
                    // Containment, not equality, is tested, so a stored file name that extends the
                    // requested name still counts as a match.
                    if (message.UploadData.FileName.Contains(_filename))
                    {
                        UploadCompleteMessage.Listener -= actionUpLoadComplete;

                        if (_OnUploadCompleted != null)
                        {
                            _OnUploadCompleted(message);
                        }
                    }
                }
            }
        };
        
        // The wrapped handler, not the caller's, goes to the manager, so filtering happens on
        // every completion message it receives.
        onlineManagerImpl.UploadBinaryFileRequest(_filename, _bytes, actionUpLoadComplete, playerID, _uploadUserInfo);
    }

    public void DownloadFile<T>(string uploadId, Action<GetUploadedResponse, T> _OnComplete, ConversionMode _conversionMode = ConversionMode.None) where T: new()
    {
        if(!InternetAvailable)
        {
            if(_OnComplete != null)
            {
                _OnComplete(onlineManagerImpl.getUploadErrorResponse, default(T) );
            }
            return;
        }

        // The trailing true asks for the raw bytes, which the corruption check below needs.
        onlineManagerImpl.DownloadFileRequest(uploadId, (response, data) => {
            T result = default(T);

            // File corrupt detection
            if (!response.HasErrors && data != null )
            {
                bool corrupt = false;
                // The raw bytes are deserialized with a corrupt flag. A corrupt file is turned
                // into the Awake-built error response with a default result, so callers treat it
                // like a failed download.
                result = GFFSerializator<T>.TryToDeserialize(data, out corrupt, _conversionMode);
                
                if (corrupt)
                {
                    response = uploadedResponseError;
                    result = default(T);
                }                
            }

            // A response with errors, or with no data, passes through unchanged with default(T) as
            // the result.
            _OnComplete( response, result);
        // We need to access to raw data here to detect if the gamefile is corrupt
        }, true);
    }

    public void GetPlayerFilesId(string playerId, Action <string, string> _OnComplete)
    {
        if (!InternetAvailable)
        {
            if (_OnComplete != null)
            {
                // Offline, both file ids come back null.
                _OnComplete(null, null);
            }
            return;
        }
        
        onlineManagerImpl.GetPlayerFilesId(playerId, _OnComplete);
    }

    public void DeleteFile(string uploadId, Action<LogEventResponse> _onComplete)
    {
        if (!InternetAvailable)
        {
            if (_onComplete != null)
            {
                _onComplete(onlineManagerImpl.logEventErrorResponse );
            }
            return;
        }
        
        onlineManagerImpl.DeleteFile(uploadId, _onComplete);
    }

    public void PurgeSystemUploadedFiles()
    {
        string userId = null;

        // No internet check is made. Nothing is sent when the saved user id is empty, and the
        // server reply is ignored.
        userId = GameFSM.userSaveGame.user.GetUserId(false);

        if(!string.IsNullOrEmpty(userId))
        {
            new LogEventRequest_PURGE_SYSTEM_UPLOADED_FILES()
                .Set_playerID(userId)
                .Send((response) => {
                    // Do Nothing
                });
        }
    }

    public void UploadSaveGame(string _filename, byte[] _data, System.Action<UploadCompleteMessage> _OnUploadCompleted, string playerID = null, bool updateUserInfo = false)
    {
        if(!InternetAvailable)
        {
            if(_OnUploadCompleted != null)
            {
                _OnUploadCompleted(onlineManagerImpl.uploadCompleteErrorMessage );
            }
            return;
        }

        // Unlike UploadFile, the caller's handler goes straight to the manager, with no filename
        // filtering or self-removal.
        onlineManagerImpl.UploadBinaryFileRequest(_filename, _data, _OnUploadCompleted, playerID, updateUserInfo);
    }

    public void DownloadSaveGameByUploadId(string uploadId, System.Action<GetUploadedResponse, byte[]> _OnFinishedDownload)
    {
        if(!InternetAvailable)
        {
            if(_OnFinishedDownload != null)
            {
                _OnFinishedDownload(onlineManagerImpl.getUploadErrorResponse, null );
            }
            return;
        }
        
        // The raw bytes are returned as they are, with no corruption check, unlike DownloadFile.
        onlineManagerImpl.DownloadFileRequest(uploadId, _OnFinishedDownload, true);
    }

    public void DeleteOrphanFiles(Action<LogEventResponse> _completed)
    {
        if(!InternetAvailable)
        {
            if( _completed != null )
            {
                _completed(onlineManagerImpl.logEventErrorResponse );
            }
            return;
        }

        onlineManagerImpl.DeleteOrphanFiles(_completed);
    }

    public void ReplaceBatchUpload(string batchId, Action<LogEventResponse> _completed)
    {
        if(!InternetAvailable)
        {
            if( _completed != null )
            {
                _completed(onlineManagerImpl.logEventErrorResponse );
            }
            return;
        }
        
        onlineManagerImpl.ReplaceBatchUpload(batchId, _completed);
    }

    public string GetGSAuthenticatedID()
    {
        // Read directly from the GameSparks platform rather than from the saved user info, so it
        // reflects the current session.
        return GS.GSPlatform.UserId;
    }

    public void GetServerTime(Action<DateTime?> _onComplete)
    {
        if(!InternetAvailable)
        {
            if( _onComplete != null )
            {
                _onComplete(null );
            }
            return;
        }

        onlineManagerImpl.GetServerTime(_onComplete);
    }

    public static LogEventResponse CreateCustomLogEventResponseError(string _errorMessage)
    {
        // Builds a LogEventResponse whose data is {error: {message: text}}. This is the same
        // nested shape as the Awake download error, so the response carries an error entry that
        // callers can inspect like a server failure.
        Dictionary<string, object> errorMessage = new Dictionary<string, object>();
        errorMessage.Add("message", _errorMessage );
        GSData errorData = new GSData(errorMessage);
        Dictionary<string, object> completeSample = new Dictionary<string, object>();
        completeSample.Add("error", errorData);

        GSData errorAllData = new GSData(completeSample);

        return new LogEventResponse(errorAllData);
    }


    public void GetForceUpdate(Action<UpdateInfo, LogEventResponse> _OnComplete)
    {
        if(!InternetAvailable)
        {
            if(_OnComplete != null)
            {
                // Offline, the callback still receives the save game's cached updateInfo,
                // alongside the error response.
                _OnComplete(GameFSM.userSaveGame.updateInfo, onlineManagerImpl.logEventErrorResponse );
            }
            return;
        }

        onlineManagerImpl.GetForceUpdate(_OnComplete);
    }

    public void GetCollection<T>(string _collectionName, Action<LogEventResponse, T[]> _OnComplete) where T: CollectionEntry, new()
    {
        if(!InternetAvailable)
        {
            if(_OnComplete != null)
            {
                // Offline, collection reads return a null array or entry with the shared error
                // response.
                _OnComplete(onlineManagerImpl.logEventErrorResponse, null );
            }
            return;
        }

        onlineManagerImpl.GetCollection<T>(_collectionName, _OnComplete);
    }
    
    public void GetCollectionEntry<T>(string _collectionName, string _entryId, Action<LogEventResponse, T> _OnComplete) where T:CollectionEntry, new()
    {
        if(!InternetAvailable)
        {
            if(_OnComplete != null)
            {
                _OnComplete(onlineManagerImpl.logEventErrorResponse, null );
            }
            return;
        }

        onlineManagerImpl.GetCollectionEntry<T>(_collectionName, _entryId, _OnComplete);
    }

    public void GetCollectionEntryWithVersion<T>(string _collectionName, string _entryId, int version, Action<LogEventResponse, T> _OnComplete) where T : CollectionEntry, new()
    {
        if (!InternetAvailable)
        {
            if (_OnComplete != null)
            {
                _OnComplete(onlineManagerImpl.logEventErrorResponse, null);
            }
            return;
        }

        onlineManagerImpl.GetCollectionEntryWithVersion<T>(_collectionName, _entryId, version, _OnComplete);
    }

    public void GetMyCollectionEntry(string collectionName, Action<Dictionary<string, object>, bool> callback = null)
    {
        if(!InternetAvailable)
        {
            if(callback != null)
            {
                // Offline, the callback receives a null dictionary and false.
                callback(null, false);
            }
            return;
        }

        onlineManagerImpl.GetMyCollectionEntry(collectionName, callback);
    }

    public void GetMaintenanceMode(string _targetPlayerId, Action<bool, LogEventResponse> _OnComplete)
    {
        if(!InternetAvailable)
        {
            if(_OnComplete != null)
            {
                // Offline, the maintenance flag is reported as false along with the error
                // response.
                _OnComplete(false, onlineManagerImpl.logEventErrorResponse );
            }
            return;
        }

        onlineManagerImpl.GetMaintenanceMode(_targetPlayerId, _OnComplete);
    }

    public void SetMaintenanceMode(bool _maintenanceMode, bool _resetForceUpdate, string _userID, Action<LogEventResponse> _OnComplete)
    {
        if(!InternetAvailable)
        {
            if(_OnComplete != null)
            {
                _OnComplete(onlineManagerImpl.logEventErrorResponse);
            }
            return;
        }

        onlineManagerImpl.SetMaintenanceMode(_maintenanceMode, _resetForceUpdate, _userID, _OnComplete);
    }

    public void SetForceUpdate(string _gameVersion, bool _forceUpdate, Action<LogEventResponse> _OnComplete)
    {
        if(!InternetAvailable)
        {
            if(_OnComplete != null)
            {
                _OnComplete(onlineManagerImpl.logEventErrorResponse );
            }
            return;
        }

        onlineManagerImpl.SetForceUpdate(_gameVersion, _forceUpdate, _OnComplete);
    }

    public void RetrievePlayerUserName(string playerID, Action<string, LogEventResponse> _OnComplete)
    {
        if(!InternetAvailable)
        {
            if(_OnComplete != null)
            {
                // Offline, the name comes back as an empty string rather than null.
                _OnComplete(String.Empty, onlineManagerImpl.logEventErrorResponse );
            }
            return;
        }
        
        onlineManagerImpl.RetrievePlayerUserName(playerID, _OnComplete);
    }

    public void AuthenticateAsAdmin(string user, string password, Action<GameSparks.Api.Responses.ServerTimedAuthenticationResponse> _OnAuthenticated)
    {
        if(!InternetAvailable)
        {
            if( _OnAuthenticated != null )
            {
                _OnAuthenticated(onlineManagerImpl.authenticateErrorResponse );
            }
            return;
        }

        // An admin login that succeeds also records UserPass as the login type.
        onlineManagerImpl.AuthenticateAsAdmin(user, password, (ServerTimedAuthenticationResponse _response) => {
            if (_response.HasErrors == false)
            {
                loginType = LoginTypeEnum.UserPass;
            }
            if (_OnAuthenticated != null)
            {
                _OnAuthenticated(_response);
            }
            });        
    }

    public void AdminGetGameData(string playerID, Action<GameData, UserInfo, bool> callback)
    {
        // No internet check is made. The request looks up the player's data by id, downloads the
        // game data file named by gameDataUploadId, and returns that game data with a UserInfo
        // built from the same player data.
        new LogEventRequest_ADMIN_GET_GAME_DATA()
            .Set_playerID(playerID)
            .Send((response) =>
        {
            if (!response.HasErrors && response.ScriptData.ContainsKey("playerData"))
            {
                GSData playerData = response.ScriptData.GetGSData("playerData");

                // A missing playerData, a missing or empty upload id, or a failed download all end
                // with null, null and false.
                string uploadId = !(playerData.ContainsKey("gameDataUploadId")) ? null : playerData.GetString("gameDataUploadId");

                if (!string.IsNullOrEmpty(uploadId))
                {
                    DownloadFile<GameData>(uploadId, (response2, gameData) => {
                        if (!response2.HasErrors)
                        {
                            if (callback != null) callback(gameData, ConvertGSToUserInfo(playerData), true);
                        }
                        else
                        {
                            if (callback != null) callback(null, null, false);
                        }
                    });
                }
                else
                {
                    if (callback != null) callback(null, null, false);
                }
            }
            else
            {
                if (callback != null) callback(null, null, false);
            }
        });
    }

    private UserInfo ConvertGSToUserInfo(GSData player)
    {
        // Null input returns null. Every missing numeric field defaults to 0 and country to an
        // empty string.
        UserInfo userInfo = (player != null) ? new UserInfo() : null;

        if (player != null)
        {
            // Each stat is written through both its OLD override and its current override with the
            // same value.
            userInfo.OverridePlayerPowerOLD(player.GetInt("playerPower") ?? 0);
            userInfo.OverridePlayerPower(player.GetInt("playerPower") ?? 0);

            userInfo.OverrideXpOLD(player.GetInt("XP") ?? 0);
            userInfo.OverrideXp(player.GetInt("XP") ?? 0);

            userInfo.OverrideLevelOLD(player.GetInt("level") ?? 0);
            userInfo.OverrideLevel(player.GetInt("level") ?? 0);

            userInfo.OverrideFameOLD(player.GetInt("fame") ?? 0);
            userInfo.OverrideFame(player.GetInt("fame") ?? 0);

            userInfo.SetDeviceName(player.GetString("deviceName"));
            userInfo.SetUserName(player.GetString("customUserName"));
            userInfo.SetUserId(player.GetString("playerID"));
            userInfo.SetDivision(player.GetInt("division") ?? 0);
            userInfo.SetCountry(player.GetString("country") ?? string.Empty);

            userInfo.OverridePrestigeOLD(player.GetInt("prestige") ?? 0);

            userInfo.nationality = player.GetString("nationality");
            // The maintenance-related flags (force, maintenance, banned) fall back to false when
            // absent.
            userInfo.forceMaintenanceUpdate = player.GetBoolean("force") ?? false;
            userInfo.maintenance = player.GetBoolean("maintenance") ?? false;
            userInfo.banned = player.GetBoolean("banned") ?? false;
            userInfo.compatibilityVersion = player.GetInt("compatibilityVersion") ?? 0;
            userInfo.gameDataUploadId = player.GetString("gameDataUploadId") ?? string.Empty;
            userInfo.seasonIndex = player.GetInt("seasonIndex") ?? 0;
            userInfo.multiplayerAttackSeasonIndex = player.GetInt("multiplayerAttackSeasonIndex") ?? 0;
            // OnLoad runs after the scalar fields are set but before multiplayer events and write
            // times are filled in.
            userInfo.OnLoad();

            // Multiplayer events
            if (player.ContainsKey("multiplayerEvents"))
            {
                // Event values are expected to be JSON strings keyed by event name. An entry that
                // fails to cast or parse is skipped, and the rest still load.
                IDictionary<string, object> events = player.GetGSData("multiplayerEvents").BaseData;
                foreach (KeyValuePair<string, object> e in events)
                {
                    try
                    {
                        UserInfo.MultiplayerEvent mp = UserInfo.MultiplayerEvent.FromJSON((string)e.Value);
                        userInfo.multiplayerEvents.Add(e.Key, mp);
                    }
                    catch (Exception)
                    {
                        // Safe - this is typically a nonparsable event that came from the server corrupted
                    }
                }
            }

            // TIME
            long ms = player.GetLong("time") ?? 0;
            // time is milliseconds since the Unix epoch in UTC, and a missing value yields the
            // epoch itself. The same date is used for both the local and the online write time.
            double dResult = Convert.ToDouble(ms);
            DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(dResult);
            userInfo.SetLastTimeWriteLocalUtc(date);
            userInfo.SetLastTimeWriteOnlineUtc(date);
        }
        return userInfo;
    }

    /// <summary>
    /// Copy all files from target player to the local player. It removes previous uploads from the local player
    /// </summary>
	public void ReplaceFiles(string targetPlayerId, Action<LogEventResponse> _onComplete)
	{
		if (!InternetAvailable)
		{
			if (_onComplete != null)
			{
				_onComplete(onlineManagerImpl.logEventErrorResponse);
			}

			return;
		}

		onlineManagerImpl.ReplaceFiles(targetPlayerId, _onComplete);
	}

    public void GetLastSeen(string targetPlayerId, Action<DateTime , LogEventResponse > _onComplete)
    {
        if(!InternetAvailable)
        {
            if(_onComplete != null)
            {
                // Offline, DateTime.MinValue stands for no value. GetCreationDate below returns it
                // the same way.
                _onComplete(DateTime.MinValue, onlineManagerImpl.logEventErrorResponse );
            }
            return;
        }
        
        onlineManagerImpl.GetLastSeen(targetPlayerId, _onComplete);
    }

    /// <summary>
    /// Obtains UserInfo creation date in UTC
    /// </summary>
    /// <param name="_onComplete">On complete.</param>
    public void GetCreationDate(Action<DateTime , LogEventResponse > _onComplete)
    {
        if(!InternetAvailable)
        {
            if(_onComplete != null)
            {
                _onComplete(DateTime.MinValue, onlineManagerImpl.logEventErrorResponse );
            }
            return;
        }
        
        onlineManagerImpl.GetCreationDate(_onComplete);
    }

    public void ChangeUserName(string targetPlayerId, string customUserName, Action<bool> callback = null)
    {
        onlineManagerImpl.ChangeUserName(targetPlayerId, customUserName, callback);
    }

    public void BanUser(string _playerId, string _banReasonKey, string _banTypeKey, int _banMinutes, Action<LogEventResponse> _OnComplete)
    {
        if(!InternetAvailable)
        {
            if(_OnComplete != null)
            {
                _OnComplete(onlineManagerImpl.logEventErrorResponse);
            }
            return;
        }
        
        // Ban and unban share one manager call, which takes a true or false flag.
        onlineManagerImpl.SetUserBan(_playerId, _banReasonKey, _banTypeKey, true, _banMinutes, _OnComplete);
    }
    public void UnbanUser(string _playerId, Action<LogEventResponse> _OnComplete)
    {
        if(!InternetAvailable)
        {
            if(_OnComplete != null)
            {
                _OnComplete(onlineManagerImpl.logEventErrorResponse);
            }
            return;
        }
        
        // Unbanning sends false with empty reason and type keys and zero minutes.
        onlineManagerImpl.SetUserBan(_playerId, string.Empty, string.Empty, false, 0, _OnComplete);
    }

    public void GetUserBanInfo(string _playerId, Action<BanInfo> _OnComplete )
    {
        if(!InternetAvailable)
        {
            if(_OnComplete != null)
            {
                _OnComplete(null);
            }
            return;
        }

        onlineManagerImpl.GetUserBan(_playerId, _OnComplete);
    }

    public void DeleteFromCollection(string _collectionName, string _fieldName, string _fieldValue, string _magicWord, Action<LogEventResponse> _OnComplete)
    {
        if(!InternetAvailable)
        {
            if(_OnComplete != null)
            {
                _OnComplete(onlineManagerImpl.logEventErrorResponse);
            }
            return;
        }

        onlineManagerImpl.DeleteFromCollection(_collectionName, _fieldName, _fieldValue, _magicWord, _OnComplete);
    }

    public void DeviceLog(string message, System.Action<bool> callback = null)
    {
        // The overload without a level logs at FATAL.
        onlineManagerImpl.DeviceLog(message, LogLevel.FATAL, callback);
    }
    public void DeviceLog(string message, LogLevel level, System.Action<bool> callback = null)
    {
        onlineManagerImpl.DeviceLog(message, level, callback);
    }

    public void SetCollectionEntry<T>(string _collectionName, string _json, string _entryId, Action<LogEventResponse> _OnComplete) where T:CollectionEntry, new()
    {
        if(!InternetAvailable)
        {
            if(_OnComplete != null)
            {
                _OnComplete(onlineManagerImpl.logEventErrorResponse );
            }
            return;
        }

        onlineManagerImpl.SetCollectionEntry<T>(_collectionName, _json, _entryId, _OnComplete);
    }

    public BanInfo ParseBanInfo(GSData _gsData)
    {
        return onlineManagerImpl.ParseBanInfo(_gsData);
    }

    public void UnlinkAccount()
    {
        // Replaces the stored unique id with the platform id when one is available, after which
        // LinkedAccount reads false. Without an authenticated platform user nothing changes.
        string backupID = PrimalUniqueDeviceIdentifier;
        if( backupID != null )
        {
            GameFSM.gameData.SetNewUniqueDeviceId(PrimalUniqueDeviceIdentifier);
        }
    }

    public void SendOnlineMessage(OnlineMessage _message, Action<LogEventResponse> _onComplete)
    {
        if(!InternetAvailable)
        {
            if(_onComplete != null)
            {
                _onComplete(onlineManagerImpl.logEventErrorResponse);
            }
            return;
        }

        onlineManagerImpl.SendOnlineMessage(_message, _onComplete);
    }

    public void DismissMessage(OnlineMessage _message, Action<DismissMessageResponse> _onComplete)
    {
        if(!InternetAvailable)
        {
            if(_onComplete != null)
            {
                _onComplete(onlineManagerImpl.dismissMessageErrorResponse);
            }
            return;
        }
        
        onlineManagerImpl.DismissMessage(_message, _onComplete);
    }


    /*  RuleBookCategories*/
    public void GetActiveSinglePlayerAndSeasonEvents<T>(string _collectionName, string[] _completedEventsIds, Action<LogEventResponse, T[]> _onComplete) where T: CollectionEntry, new()
    {
        if(!InternetAvailable)
        {
            if(_onComplete != null)
            {
                _onComplete(onlineManagerImpl.logEventErrorResponse, null);
            }
            return;
        }
        onlineManagerImpl.GetActiveSinglePlayerAndSeasonEvents<T>(_collectionName, _completedEventsIds, _onComplete);
    }

    public void UploadUserInfo(UserInfo userInfo, Action<LogEventResponse> _OnRequestCompleted, string maintenancePlayerId = null)
    {
        if(!InternetAvailable)
        {
            if(_OnRequestCompleted != null)
            {
                _OnRequestCompleted(onlineManagerImpl.logEventErrorResponse);
            }
            return;
        }

        onlineManagerImpl.UploadUserInfo(userInfo, _OnRequestCompleted, maintenancePlayerId);
    }

    public void DownloadUserInfo(Action< UserInfo, bool > _OnRequestCompleted, string playerId = null)
    {
        if(!InternetAvailable)
        {
            if(_OnRequestCompleted != null)
            {
                // Offline, the callback receives a null UserInfo and false.
                _OnRequestCompleted(null, false );
            }
            return;
        }

        onlineManagerImpl.DownloadUserInfo(_OnRequestCompleted, playerId);
    }

    public void DeleteUserInfo(string targetPlayerId, Action<LogEventResponse> _OnRequestCompleted)
    {
        if(!InternetAvailable)
        {
            if(_OnRequestCompleted != null)
            {
                _OnRequestCompleted(onlineManagerImpl.logEventErrorResponse);
            }
            return;
        }
        
        onlineManagerImpl.DeleteUserInfo(targetPlayerId, _OnRequestCompleted);
    }

    public void GetPlayerCountry(Action<string, LogEventResponse> _onComplete)
    {
        if (!InternetAvailable)
        {
            if (_onComplete != null)
            {
                // Offline, the country is an empty string.
                _onComplete(string.Empty, onlineManagerImpl.logEventErrorResponse);
            }
            return;
        }

        onlineManagerImpl.GetPlayerCountry( _onComplete);
    }

    public void GetEventOffer(OnlineOfferDefinition.TierCategory _tier, Action<LogEventResponse, OnlineOfferDefinition> _onComplete)
    {
        if (!InternetAvailable)
        {
            if (_onComplete != null)
            {
                // Offline, the offer is null.
                _onComplete(onlineManagerImpl.logEventErrorResponse, null);
            }
            return;
        }
        
        onlineManagerImpl.GetActiveEventOffer(_tier,  _onComplete);
    }

    public void GetProperties<T>(string _propertyShortCode, Action<T, GetPropertyResponse > _onComplete) where T:new()
    {
        if (!InternetAvailable)
        {
            if (_onComplete != null)
            {
                // Offline, the properties come back as default(T) with the prebuilt property error
                // response.
                _onComplete(default(T), onlineManagerImpl.getPropertyErrorResponse );
            }
            return;
        }

        onlineManagerImpl.GetProperties<T>(_propertyShortCode, _onComplete);
    }

    public void OnConnectionLost()
    {
        // Raised through Awake's subscription to the connection checker. With no subscribers it
        // does nothing.
        if (OnInternetConnectionLost != null)
        {
            OnInternetConnectionLost();
        }
    }
    
    /// <summary>
    /// Handles internet check at game start
    /// </summary>
    public void OnConnectionFound()
    {
        if (OnInternetConnectionFound != null)
        {
            OnInternetConnectionFound();
        }
    }

    #region [CLAN_MANAGEMENT]

    /// <summary>
    /// Basic clan creation. Fills clan logo with random value
    /// </summary>
    /// <param name="teamName"></param>
    /// <param name="callback"></param>
    public void CreateClan(string teamName, string description, string bannerBase64, bool isOpen, int minFame, string language, Action<string, bool> callback = null)
    {
        // The clan methods forward directly to the manager without the InternetAvailable guard
        // used by the file and collection calls.
        onlineManagerImpl.CreateClan(teamName, description, bannerBase64, isOpen, minFame, language, callback);
    }

    /// <summary>
    /// Simple clan creation with default values and no custom banner
    /// </summary>
    /// <param name="teamName"></param>
    /// <param name="callback"></param>
    public void CreateClan(string teamName, Action<string, bool> callback = null)
    {
        // Defaults: null description, empty banner and language, open membership and minimum fame
        // 0.
        onlineManagerImpl.CreateClan(teamName, null, string.Empty, true, 0, string.Empty, callback);
    }

    /// <summary>
    /// Attemps to enter a clan with the specified id
    /// </summary>
    /// <param name="teamId"></param>
    /// <param name="callback"></param>
    public void JoinClan(string teamId, Action<bool, string> callback = null)
    {
        onlineManagerImpl.JoinClan(teamId, callback);
    }

    /// <summary>
    /// Leaves the clan with the specified id. The leader cannot leave without migrating first
    /// </summary>
    /// <param name="teamId"></param>
    /// <param name="callback"></param>
    public void LeaveClan(string teamId, Action<bool> callback = null)
    {
        onlineManagerImpl.LeaveClan(teamId, callback);
    }

    /// <summary>
    /// Kicks a player out of a clan
    /// </summary>
    /// <param name="teamId"></param>
    /// <param name="targetPlayerId"></param>
    /// <param name="callback"></param>
    public void KickPlayerFromClan(string teamId, string targetPlayerId, Action<bool> callback = null)
    {
        onlineManagerImpl.KickPlayerFromClan(teamId, targetPlayerId, callback);
    }

    /// <summary>
    /// Sets a new role for the desired player. Must have Master of Co-Master role to succeed
    /// </summary>
    /// <param name="teamId"></param>
    /// <param name="targetPlayerId"></param>
    /// <param name="roleEnum"></param>
    /// <param name="callback"></param>
    public void SetClanRole(string teamId, string targetPlayerId, ClanRole roleEnum, Action<bool> callback = null)
    {
        onlineManagerImpl.SetClanRole(teamId, targetPlayerId, roleEnum, callback);
    }

    /// <summary>
    /// Deletes the clan associated to the specified teamId. Only allowed as the clan Master
    /// </summary>
    /// <param name="teamId"></param>
    /// <param name="callback"></param>
    public void DropClan(string teamId, Action<bool> callback = null)
    {
        onlineManagerImpl.DropClan(teamId, callback);
    }

    /// <summary>
    /// Changes clan leader. Only the master allowed to do migrations.
    /// </summary>
    public void MigrateClanMaster(string teamId, string targetPlayerId, bool leaveClanOnSuccess, Action<bool> callback = null)
    {
        onlineManagerImpl.MigrateClanMaster(teamId, targetPlayerId, leaveClanOnSuccess, callback);
    }

    /// <summary>
    /// Modifies clan information and banner. Master and Co-Masters can do this.
    /// </summary>
    /// <param name="teamId"></param>
    /// <param name="teamName"></param>
    /// <param name="bannerInfo"></param>
    /// <param name="callback"></param>
    public void ModifyClanData(string teamId, string teamName, string description, string bannerBase64, bool isOpen, int minFame, string language, Action<bool> callback = null)
    {
        onlineManagerImpl.ModifyClanData(teamId, teamName, description, bannerBase64, isOpen, minFame, language, callback);
    }

    public void GetMyClan(Action<Clan, bool> callback = null)
    {
        // Passes 0 as lastEventSeen. Other short overloads below likewise fill omitted numbers
        // with 0 or fixed defaults.
        onlineManagerImpl.GetMyClan( 0, callback);
    }

    public void GetMyClan(long lastEventSeen, Action<Clan, bool> callback = null)
    {
        onlineManagerImpl.GetMyClan(lastEventSeen, callback);
    }

    /// <summary>
    /// Finds all clans with matching name (or all of them if filter is null or empty)
    /// </summary>
    /// <param name="nameFilter"></param>
    /// <param name="pageSize"></param>
    /// <param name="skip"></param>
    /// <param name="includePrivate"></param>
    /// <param name="callback"></param>
    public void FindClan(string nameFilter, int pageSize, int skip, bool includePrivate, Action<List<Clan>, bool> callback = null)
    {
        onlineManagerImpl.FindClans(nameFilter, pageSize, skip, includePrivate, callback);
    }

    public void FindClanById(string teamId, Action<List<Clan>, bool> callback = null)
    {
        onlineManagerImpl.FindClanById(teamId, callback);
    }

    /// <summary>
    /// Gets @pageSize position of the leaderboard in descending order. Fame is used to calculate the position
    /// </summary>
    /// <param name="pageSize"></param>
    /// <param name="callback"></param>
    public void GetClanLeaderboard(string teamId, int pageSize, Action<List<Clan>, int, bool> callback = null)
    {
        // A current clan flagged for quarantine reads a separate leaderboard. Without a current
        // clan the normal leaderboard is used.
        if (Clan.HasClan && Clan.Current.quarantine)
        {
            onlineManagerImpl.GetClanLeaderboardQuarantine(teamId, pageSize, callback);
        }
        else
        {
            onlineManagerImpl.GetClanLeaderboard(teamId, pageSize, callback);
        }
    }

    /// <summary>
    /// Sends a message to the logged in clan chat room
    /// </summary>
    /// <param name="teamId"></param>
    /// <param name="message"></param>
    /// <param name="callback"></param>
    public void SendClanChat(string teamId, string message, Action<bool> callback = null)
    {
        onlineManagerImpl.SendClanChat(teamId, message, callback);
    }
    /// <summary>
    /// Deletes a message of the clan chat messsage (Master or author allowed to do this)
    /// </summary>
    /// <param name="teamId"></param>
    /// <param name="messageId"></param>
    /// <param name="callback"></param>
    public void DeleteClanChat(string teamId, string messageId, Action<bool> callback = null)
    {
        onlineManagerImpl.DeleteClanChat(teamId, messageId, callback);
    }

    /// <summary>
    /// Gets the @pagesize latest messages posted in the chatroom
    /// </summary>
    /// <param name="teamId"></param>
    /// <param name="pageSize"></param>
    /// <param name="callback"></param>
    public void GetClanChat(string teamId, int pageSize, Action<List<ClanMessage>, bool> callback = null)
    {
        onlineManagerImpl.GetClanChat(teamId, pageSize, callback);
    }

    /// <summary>
    /// Attach callback to listen for new chat messages as they get posted
    /// </summary>
    /// <param name="callback"></param>
    public void AddClanChatCallback(Action<ClanMessage> callback)
    {
        onlineManagerImpl.AddClanChatCallback(callback);
    }

    /// <summary>
    /// Deattach a callback from the chat listeners
    /// </summary>
    /// <param name="callback"></param>
    public void RemoveClanChatCallback(Action<ClanMessage> callback)
    {
        onlineManagerImpl.RemoveClanChatCallback(callback);
    }

    public void AddUnseenClanChatCallback(Action callback)
    {
        onlineManagerImpl.AddUnseenClanChatCallback(callback);
    }

    public void RemoveUnseenClanChatCallback(Action callback)
    {
        onlineManagerImpl.RemoveUnseenClanChatCallback(callback);
    }    

    public void JoinRequestAccepted(string teamId, string targetPlayerId, string messageId, string additional, Action<bool, string> callback = null)
    {
        onlineManagerImpl.JoinRequestAccepted(teamId, targetPlayerId, messageId, additional, callback);
    }

    public void JoinRequestRejected(string teamId, string targetPlayerId, string messageId, string additional, Action<bool> callback = null)
    {
        onlineManagerImpl.JoinRequestRejected(teamId, targetPlayerId, messageId, additional, callback);
    }

    public void RequestOrbs(string teamId, string customMessage, int totalRequested, Action<bool, string> callback = null)
    {
        // Cooldown defaults to 0 minutes.
        onlineManagerImpl.RequestOrbs(teamId, customMessage, totalRequested, 0, callback);
    }

    public void RequestOrbs(string teamId, string customMessage, int totalRequested, int cooldownMins, Action<bool, string> callback = null)
    {
        onlineManagerImpl.RequestOrbs(teamId, customMessage, totalRequested, cooldownMins, callback);
    }

    public void GetMyOrbDonations(string teamId, string targetPlayerId, Action<int, bool> callback = null)
    {
        onlineManagerImpl.GetMyOrbDonations(teamId, targetPlayerId, callback);
    }

    public void DonateOrbs(string teamId, string targetPlayerId, string messageId, OrbManager.OrbColor orbColor, int orbsDonated, Action<int, bool> callback = null)
    {
        // maxDonations defaults to 0.
        onlineManagerImpl.DonateOrbs(teamId, targetPlayerId, messageId, orbColor, orbsDonated, 0, callback);
    }

    public void DonateOrbs(string teamId, string targetPlayerId, string messageId, OrbManager.OrbColor orbColor, int orbsDonated, int maxDonations, Action<int, bool> callback = null)
    {
        onlineManagerImpl.DonateOrbs(teamId, targetPlayerId, messageId, orbColor, orbsDonated, maxDonations, callback);
    }

    public void DeleteOrbRequest(string teamId, string messageId, Action<bool> callback = null)
    {
        onlineManagerImpl.DeleteOrbRequest(teamId, messageId, callback);
    }

    public void ResetMyOrbRequests(Action<bool> callback = null)
    {
        onlineManagerImpl.ResetMyOrbRequests(callback);
    }    

    public void AddRecievedOrbsCallback(Action<OrbDonation> callback)
    {
        onlineManagerImpl.AddRecievedOrbsCallback(callback);
    }

    public void RemoveRecievedOrbsCallback(Action<OrbDonation> callback)
    {
        onlineManagerImpl.RemoveRecievedOrbsCallback(callback);
    }

    public void UpdateChatLastSeenDate(Action<bool> callback = null)
    {
        onlineManagerImpl.UpdateChatLastSeenDate(callback);
    }
    #endregion

    #region [CLAN_WARS]

    /// <summary>
    /// Attempts to find an active clan war. There is no guarantee for success.
    /// </summary>
    /// <param name="teamId"></param>
    /// <param name="callback"></param>
    public void ClanWarsFindAMatch(string teamId, Action<bool, bool, bool> callback = null)
    {
        // maxPowerDelta defaults to 0.
        onlineManagerImpl.ClanWarsFindAMatch(teamId, 0, callback);
    }

    public void ClanWarsFindAMatch(string teamId, int maxPowerDelta, Action<bool, bool, bool> callback = null)
    {
        onlineManagerImpl.ClanWarsFindAMatch(teamId, maxPowerDelta, callback);
    }

    public void ClanWarsMatchmakeById(string teamId, string targetTeamId, Action<bool> callback = null)
    {
        onlineManagerImpl.ClanWarsMatchmakeById(teamId, targetTeamId, callback);
    }

    public void ClanWarsCancelMatchmaking(string teamId, Action<bool> callback = null)
    {
        onlineManagerImpl.ClanWarsCancelMatchmaking(teamId, callback);
    }
    public void ClanWarsGetDetails(string teamId, long lastEventSeen, Action<ClanWarDetails, bool, bool> callback = null)
    {
        onlineManagerImpl.ClanWarsGetDetails(teamId, lastEventSeen, callback);
    }

    public void ClanWarsGetArenaDetails(string teamId, int arenaIndex, long lastEventSeen, Action<ClanWarDetails.WarArenaData, bool> callback = null)
    {
        onlineManagerImpl.ClanWarsGetArenaDetails(teamId, arenaIndex, lastEventSeen, callback);
    }

    public void ClanWarsGetArenaDetails(string teamId, int arenaIndex, Action<ClanWarDetails.WarArenaData, bool> callback = null)
    {
        // lastEventSeen defaults to 0 here and in the participation overload below.
        onlineManagerImpl.ClanWarsGetArenaDetails(teamId, arenaIndex, 0, callback);
    }

    public void ClanWarsGetParticipationDetails(string teamId, long lastEventSeen, Action<List<ClanWarDetails.WarAttackerEntry>, long, bool> callback = null)
    {
        onlineManagerImpl.ClanWarsGetParticipationDetails(teamId, lastEventSeen, callback);
    }

    public void ClanWarsGetParticipationDetails(string teamId, Action<List<ClanWarDetails.WarAttackerEntry>, long, bool> callback = null)
    {
        onlineManagerImpl.ClanWarsGetParticipationDetails(teamId, 0, callback);
    }


    public void ClanWarsGetMatchHistory(string teamId, int entryCount, int offset, Action<List<ClanWarHistory>, bool> callback = null)
    {        
        onlineManagerImpl.ClanWarsGetMatchHistory(teamId, entryCount, offset, callback);
    }

    public void ClanWarsGetMatchHistory(string teamId, Action<List<ClanWarHistory>, bool> callback = null)
    {
        // Default page: 10 entries from offset 0.
        onlineManagerImpl.ClanWarsGetMatchHistory(teamId, 10, 0, callback);
    }

    public void ClanWarsAttackStarted(string teamId, int arenaIndex, Action<bool> callback = null)
    {
        onlineManagerImpl.ClanWarsAttackStarted(teamId, arenaIndex, callback);
    }

    public void ClanWarsPostAttackResult(string teamId, int points, int arenaIndex, Action<int, DateTime, bool, bool> callback = null)
    {
        // -1 is passed for all three reward values when none are given.
        onlineManagerImpl.ClanWarsPostAttackResult(teamId, points, arenaIndex, -1, -1, -1, callback);
    }

    public void ClanWarsPostAttackResult(string teamId, int points, int arenaIndex, int reward1, int reward2, int reward3, Action<int, DateTime, bool, bool> callback = null)
    {
        onlineManagerImpl.ClanWarsPostAttackResult(teamId, points, arenaIndex, reward1, reward2, reward3, callback);
    }

    public void ClanWarsSetupMatch(string teamId, int compatVersion, int tier, int deadZone, int clamp, List<ClanWarArenaConfig> arenas, Action<bool> callback = null)
    {
        onlineManagerImpl.ClanWarsSetupMatch(teamId, compatVersion, tier, deadZone, clamp, arenas, callback);
    }

    public void ClanWarsSetupMatch(string teamId, int compatVersion, int tier, List<ClanWarArenaConfig> arenas = null, Action<bool> callback = null)
    {
        // The short overload passes 10 for deadZone and 50 for clamp, and arenas may be null.
        onlineManagerImpl.ClanWarsSetupMatch(teamId, compatVersion, tier, 10, 50, arenas, callback);
    }

    public void ClanWarsFindEnemyPlayers(string teamId, int playerPower, int maxPowerDelta, Action<List<ClanWarDetails.WarPlayer>, bool> callback = null)
    {
        onlineManagerImpl.ClanWarsFindEnemyPlayers(teamId, playerPower, maxPowerDelta, callback);
    }

    /// <summary>
    /// Allows to find enemy players for a certain clan. Also includes data about the main attacker.
    /// </summary>
    /// <param name="teamId"></param>
    /// <param name="callback"></param>
    public void ClanWarsFindEnemyPlayers(string teamId, Action<List<ClanWarDetails.WarPlayer>, bool> callback = null)
    {
        // playerPower and maxPowerDelta both default to 0.
        onlineManagerImpl.ClanWarsFindEnemyPlayers(teamId, 0, 0, callback);
    }


    public void ClanWarsGiveOrder(string teamId, int orderType, int targetIndex, string extraData, Action<bool> callback = null)
    {
        onlineManagerImpl.ClanWarsGiveOrder(teamId, orderType, targetIndex, extraData, callback);
    }

    public void ClanWarsGiveOrder(string teamId, int targetIndex, Action<bool> callback = null)
    {
        // Defaults to order type 0 with no extra data.
        onlineManagerImpl.ClanWarsGiveOrder(teamId, 0, targetIndex, null, callback);
    }


    public void ClanWarsEndClanWar(string ownerTeamId, Action<bool> callback = null)
    {
        // force defaults to false. The Heartbeat overloads below do the same.
        onlineManagerImpl.ClanWarsEndClanWar(ownerTeamId, false, callback);
    }

    public void ClanWarsEndClanWar(string ownerTeamId, bool force, Action<bool> callback = null)
    {
        onlineManagerImpl.ClanWarsEndClanWar(ownerTeamId, force, callback);
    }

    public void ClanWarsHeartbeat(string ownerTeamId, Action<bool> callback = null)
    {
        onlineManagerImpl.ClanWarsHeartbeat(ownerTeamId, false, callback);
    }

    public void ClanWarsHeartbeat(string ownerTeamId, bool force, Action<bool> callback = null)
    {
        onlineManagerImpl.ClanWarsHeartbeat(ownerTeamId, force, callback);
    }

    public void ClanWarsSkipPreview(string teamId, Action<bool> callback = null)
    {
        onlineManagerImpl.ClanWarsSkipPreview(teamId, callback);
    }

    public void ClanWarsSkipWar(string teamId, Action<bool> callback = null)
    {
        onlineManagerImpl.ClanWarsSkipWar(teamId, callback);
    }

    public void ClanWarsRecieveOrderPush(bool subscribe, Action<bool> callback = null)
    {
        // Uses the generic push subscription call with the orderPush key. The read counterpart
        // below uses the same key.
        onlineManagerImpl.SetPushSuscriptionState("orderPush", subscribe, callback);
    }

    public void ClanWarsIsSubscribedToOrderPush(Action<bool, bool> callback = null)
    {
        onlineManagerImpl.GetPushSubscriptionState("orderPush", callback);
    }

    #endregion
	#region [QUARANTINE]

    public void DebugSetFameAndPower(int fame, int playerPower, Action<bool> callback = null)
    {
        onlineManagerImpl.DebugSetFameAndPower(fame, playerPower, callback);
    }

	#endregion
	#region [LEGACY_EVENT_OBSERVER]
	public void AddArenaStateChangeCallback(Action<int, int, float, float> callback)
	{
		// Pass-through registration. Removal has to be given the same delegate that was added.
		onlineManagerImpl.AddArenaStateChangeCallback(callback);
	}

	public void RemoveArenaStateChangeCallback(Action<int, int, float, float> callback)
	{
		onlineManagerImpl.RemoveArenaStateChangeCallback(callback);
	}

	public void AddClanWarConfigChangeCallback(Action callback)
	{
		onlineManagerImpl.AddClanWarConfigChangeCallback(callback);
	}

	public void RemoveClanWarConfigChangeCallback(Action callback)
	{
		onlineManagerImpl.RemoveClanWarConfigChangeCallback(callback);
	}

	public void AddClanWarOrderCallback(Action<ClanWarDetails.WarOrder> callback)
	{
		onlineManagerImpl.AddClanWarOrderCallback(callback);
	}

	public void RemoveClanWarOrderCallback(Action<ClanWarDetails.WarOrder> callback)
	{
		onlineManagerImpl.RemoveClanWarOrderCallback(callback);
	}
	#endregion
	#region [HISTORICAL_LEADERBOARD]

	public void GetLastLeaderboard(string shortCode, string countryCode = null, Action<List<string>, bool> callback = null)
	{
		onlineManagerImpl.GetLastLeaderboard(shortCode, countryCode, callback);
	}

	#endregion
	#region [INFO_RECOVERY]
	/// <summary>
	/// Stores a base64 string representing the game snapshot for later use
	/// </summary>
	/// <param name="base64"></param>
	/// <param name="callback"></param>
	public void SaveSnapshot(string base64, Action<bool> callback = null)
	{
		// Gathers the current values from saved user info and game data. The manager takes them in
		// the order cityLevel, fame, prestige, power, progress, level, which differs from
		// SendRecoverySnapshot's level-first order.
		UserInfo ui = GameFSM.userSaveGame.GetUserInfo();
		int cityLevel = GameFSM.gameData.GetHqLevel();
		int fame = ui.GetFame(false);
		int prestige = ui.GetPrestige(false);
		int power = ui.GetPlayerPower(false);
		int level = ui.GetLevel(false);
        int progress = GameFSM.gameData.GetProgressValue();

		onlineManagerImpl.SaveSnapshot(base64, cityLevel, fame, prestige, power, progress, level, callback);
	}

	///<summary>
	/// Stores the snapshot in the target player. This method is used as replacement for SaveSnapshot although
	/// is parametrizable due to tool reusage
	/// </summary>
	///<param name="base64"> Text representation of the data to be stored</param>
	///<param name="level"> </param>
	///<param name="fame"> </param>
	///<param name="prestige"> </param>
	///<param name="power"> </param>
	///<param name="progress"> </param>
	///<param name="cityLevel"> </param>
	///<param name="callback"></param>
	public void SendRecoverySnapshot(string targetPlayerId, string base64, int level, int fame, int prestige, int power, int progress, int cityLevel, long timestamp, Action<bool> callback = null)
	{
		// The caller supplies the target player, every value and a timestamp. Nothing is read from
		// local state.
		onlineManagerImpl.SendRecoverySnapshot(targetPlayerId, base64, level, fame, prestige, power, progress, cityLevel, timestamp, callback);
	}

	/// <summary>
	/// Returns a set of Go back in Time records of the player, up to a maximum of 10
	/// </summary>
	/// <param name="callback"></param>
	public void GetRecoveryData(string targetPlayerId, Action<List<OnlineMessageRecoveryData>, bool> callback = null)
	{
		// Fixed at 10 records from offset 0.
		onlineManagerImpl.GetRecoveryData(targetPlayerId, 10, 0, callback);
	}

	#endregion
	#region [PLAYER_LOCALIZATION]
	/// <summary>
	/// Set the data version (clan, localization)
	/// </summary>
	/// <param name="dataType"></param>
	/// <param name="version"></param>
	/// <param name="autoIncrement"></param>
	/// <param name="callback"></param>
	public void SetDataVersion(string dataType, int version, bool autoIncrement, Action<int, bool> callback = null)
	{
		onlineManagerImpl.SetDataVersion(dataType, version, autoIncrement, callback);
	}

	/// <summary>
	/// Set the data version (clan, localization)
	/// </summary>
	/// <param name="dataType"></param>
	/// <param name="autoIncrement"></param>
	/// <param name="callback"></param>
	public void SetDataVersion(string dataType, bool autoIncrement, Action<int, bool> callback = null)
	{
		// Version 0 is sent when only autoIncrement is given.
		onlineManagerImpl.SetDataVersion(dataType, 0, autoIncrement, callback);
	}    
	#endregion
	#region [REMOTE_TOOL]

	public void SendTestEvent(Action<bool> callback = null)
	{
		onlineManagerImpl.SendTestEvent(callback);
	}
	#endregion
    #region [LOCALIZATION_DELTA] 

	/// <summary>
	/// Writes the localization delta text into a file
	/// </summary>
	/// <param name="base64"></param>
	/// <param name="callback"></param>
	public void UploadLocalizationDelta(string base64, Action<bool> callback = null)
	{
		onlineManagerImpl.UploadLocalizationDelta(base64, callback);
	}

	/// <summary>
	/// Reads the last localization delta uploaded by our server
	/// </summary>
	/// <param name="callback"></param>
	public void DownloadLocalizationDelta(Action<string, bool> callback = null)
	{
		onlineManagerImpl.DownloadLocalizationDelta(callback);
	}
    #endregion

    #region [SUPERVISIOR]
    public void SendDebugLog(string message, System.Action<bool> callback = null)
{
	// Both short overloads end in the four-argument version, with null for the values they omit.
	SendDebugLog(message, null, null, callback);
}

public void SendDebugLog(string message, string type, System.Action<bool> callback = null)
{
	SendDebugLog(message, type, null, callback);
}

public void SendDebugLog(string message, string type, string clanId, System.Action<bool> callback = null)
{
	// Only a null clanId is replaced by the current clan's team id. An empty string is sent
	// unchanged.
	if (clanId == null && Clan.HasClan && Clan.Current != null)
	{
		clanId = Clan.Current.teamId;
	}

	onlineManagerImpl.SendDebugLog(message, type, clanId, callback);
}
#endregion

    #region [MULTIPLAYER_SEASONS] 
	public void FindShard(Action<bool> callback = null)
    {
		// The multiplayer season calls forward directly to the manager with no internet check.
		onlineManagerImpl.FindShard(callback);
    }

    public void GetShard(Action<List<ShardRowData>, ShardData, MultiplayerErrorType> callback = null)
    {
        onlineManagerImpl.GetShard(callback);
    }

    public void GetShardSeasonResult(Action<int, int, bool> callback = null)
    {
        onlineManagerImpl.GetShardSeasonResult(callback);
    }

    public void PostToShard(int pointsToAdd, int currentFame, Action<bool> callback = null)
    {
        onlineManagerImpl.PostToShard(pointsToAdd, currentFame, callback);
    }

    public void SetElo(int elo, Action<bool> callback = null)
    {
        onlineManagerImpl.SetElo(elo, callback);
    }

	public void EndShardNow(Action<bool> callback = null)
	{
		onlineManagerImpl.EndShardNow(callback);
	}
    #endregion
}
