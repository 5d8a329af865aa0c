/*
 * Drives an admin scene that logs into the online backend, in preview or live mode, with admin
 * credentials, then opens either a recovery screen or tools for sending messages and shop offers
 * to players. Awake hides every panel and send button but the messages-or-recovery choice and
 * wires the click and input handlers, and OnDestroy removes the same ones. A login button sets
 * previewMode, calls LoginPreview or LoginLive, and on success opens the messages window or the
 * recovery window according to recoveryMode. The dropdown, the offer id field and the player id
 * field share the messageActivate and offerActivate flags, which decide which send buttons are
 * visible. Each send path builds an OnlineMessage, either from the selected asset through
 * CreateSelectedMessage or from GetOffer followed by CreateGiftMessage, and passes it to
 * SendOnlineMessage, which reports the server reply in the response window.
 */
using static ChestReward;
using GameSparks.Api.Responses;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class OnlineMessagesAdminMenu : MonoBehaviour
{
	public const string MESSAGES_PATH = "Assets/Data/GFF ScriptableObjects/OnlineMessages/Messages/";
	/// <summary>
	/// Collection that GetOffer reads; the part of the offer id before the first underscore is the
	/// entry key.
	/// </summary>
	public const string SHOP_OFFERS_COLLECTION_NAME = "shopOffers";

	/// <summary>
	/// Item paths that GetOffer adds as a guaranteed statue, chosen by the statue name in an unlock
	/// offer id.
	/// </summary>
	private const string SSFEMALE_STATUE_PATH = "Statues/Fighter_Statue_SS_Female";
	private const string DUMB_STATUE_PATH = "Statues/Fighter_Statue_TH_Dumb";
	private const string HULKA_STATUE_PATH = "Statues/Fighter_Statue_TH_Female";

	public RebornButton loginPreview;
	public RebornButton loginLive;
	public RebornButton sendMessage;
	public RebornButton sendMessageToMyself;
	public RebornButton sendOffer;
	public RebornButton sendOfferTomyself;
	public RebornButton deleteMessage;
	public RebornButton newMessage;
	public RebornButton recoverySystemBtn;
	public RebornButton messagesBtn;

	/// <summary>
	/// Dropdown option i + 1 shows messages[i].name, because GetAllMessages puts a placeholder at
	/// option 0.
	/// </summary>
	public List<OnlineMessagesSO> messages;

	public Dropdown allMessages;
	/// <summary>
	/// Index into messages, set to the dropdown value minus one; choosing the placeholder keeps the
	/// last value.
	/// </summary>
	int selectedMessage;

	public InputField messageOfferId;
	public InputField playerIds;

	public GameObject initialScreen;
	public GameObject messagesScreen;
	public GameObject messagesOrRecoveryScreen;
	public GameObject recoveryScreen;
	public GameObject recoveryScreenIxnetor;

	public OnlineMessagesAdminMenuMessageInfo templateToShowSelectedMessage;

	public GameObject connectingWindow;
	public GameObject error;

	public OffersConfiguratorGamesparksToggle gameSparksToggle;
	public QualitySettingsConfigurator quality;
	public CSVCompressedDownloader compressedCSVDownloader;
	public OfferConfiguratorResponseWindow responseWindow;
	public OnlineMessageSceneNewMessageWindow createMessageWindow;

	/// <summary>
	/// Decides which of the two recovery screens InitializeRecoveryModeWindow shows.
	/// </summary>
	public bool useRecoveryIxnetor;

	// Offer message default data
	public bool offerMessagePush;
	public bool offerMessageShow;
	public string offerMessageTitleKey;
	public string offerMessageSourceKey;
	public string offerMessageKey;

	/// <summary>
	/// Picks myIDPreview or myIDLive as the target of the send-to-myself buttons; set by the login
	/// handlers and CallLogin.
	/// </summary>
	private bool previewMode;
	/// <summary>
	/// These flags record whether an offer id or a dropdown message is active, so
	/// OnPlayerdIdsValueChange knows which pair of send buttons to swap.
	/// </summary>
	private bool offerActivate;
	private bool messageActivate;

	/// <summary>
	/// Set by the messages or recovery choice; after a successful login it picks which window
	/// opens.
	/// </summary>
	private bool recoveryMode;

	/// <summary>
	/// The first menu to wake claims the instance, and OnDestroy clears it only for that menu, so a
	/// duplicate being destroyed does not null it.
	/// </summary>
	private static OnlineMessagesAdminMenu m_instance;

	/// <summary>
	/// The operator's own player id in each environment, used as the target when sending to
	/// oneself.
	/// </summary>
	[SerializeField]
	private string myIDLive;

	[SerializeField]
	private string myIDPreview;
	/// <summary>
	/// Credentials passed to AuthenticateAsAdmin by both login methods.
	/// </summary>
	[SerializeField]
	private string user;
	[SerializeField]
	private string pass;

	public static OnlineMessagesAdminMenu Instance { get { return m_instance; } }

	/// <summary>
	/// The handlers added here must match those removed in OnDestroy, or a destroyed menu would go
	/// on receiving button and field events; the toggle starts in its off state, which the login
	/// handlers treat as preview.
	/// </summary>
	public void Awake() 
	{
		messagesOrRecoveryScreen.SetActive(true);
		recoveryScreen.SetActive(false);
		recoveryScreenIxnetor.SetActive(false);
		initialScreen.SetActive(false);
		connectingWindow.SetActive(false);
		messagesScreen.SetActive(false);
		sendOffer.gameObject.SetActive(false);
		sendOfferTomyself.gameObject.SetActive(false);
		sendMessage.gameObject.SetActive(false);
		sendMessageToMyself.gameObject.SetActive(false);
		deleteMessage.gameObject.SetActive(false);
		playerIds.transform.parent.gameObject.SetActive(false);
		createMessageWindow.gameObject.SetActive(false);

		gameSparksToggle.Initialize(false);

		recoverySystemBtn.OnClickEvent += OnClickRecoveryBtnClicked;
		messagesBtn.OnClickEvent += OnMessagesBtnClicked;

		loginPreview.OnClickEvent += OnClickLoginPreview;
		loginLive.OnClickEvent += OnClickLoginLive;
		sendMessage.OnClickEvent += OnClickSendMessage;
		sendMessageToMyself.OnClickEvent += OnClickSendMessageToMyself;
		sendOffer.OnClickEvent += OnClickSendOffer;
		sendOfferTomyself.OnClickEvent += OnClickSednOfferToMyself;
		newMessage.OnClickEvent += OnNewMessageClicked;
		gameSparksToggle.btn.OnClickEvent += OnToggleClicked;
		deleteMessage.OnClickEvent += OnDeleteMessageClicked;

		allMessages.onValueChanged.AddListener(OnMessageValueChanged);
		messageOfferId.onValueChanged.AddListener(OnMessageOfferIdValueChange);
		playerIds.onValueChanged.AddListener(OnPlayerdIdsValueChange);

		quality.SetQuality(QualitySettingsConfigurator.QualitySelector.Quality5, 1f);

		if (m_instance == null)
		{
			m_instance = this;
		}
	}

	public void OnDestroy()
	{
		if(m_instance == this)
		{
			m_instance = null;
		}

		recoverySystemBtn.OnClickEvent -= OnClickRecoveryBtnClicked;
		messagesBtn.OnClickEvent -= OnMessagesBtnClicked;

		loginPreview.OnClickEvent -= OnClickLoginPreview;
		loginLive.OnClickEvent -= OnClickLoginLive;
		sendMessage.OnClickEvent -= OnClickSendMessage;
		sendMessageToMyself.OnClickEvent -= OnClickSendMessageToMyself;
		sendOffer.OnClickEvent -= OnClickSendOffer;
		sendOfferTomyself.OnClickEvent -= OnClickSednOfferToMyself;
		newMessage.OnClickEvent -= OnNewMessageClicked;
		gameSparksToggle.btn.OnClickEvent -= OnToggleClicked;
		deleteMessage.OnClickEvent -= OnDeleteMessageClicked;

		allMessages.onValueChanged.RemoveListener(OnMessageValueChanged);
		messageOfferId.onValueChanged.RemoveListener(OnMessageOfferIdValueChange);
		playerIds.onValueChanged.RemoveListener(OnPlayerdIdsValueChange);
	}

	/// <summary>
	/// Disconnects first so that Init reconnects with PreviewBuild already false; the connecting
	/// window stays up until authentication answers or Init fails.
	/// </summary>
	public void LoginLive(Action<ServerTimedAuthenticationResponse> _callback)
	{
		connectingWindow.SetActive(true);
		error.SetActive(false);
		GFFOnlineManager.Instance.Disconnect();
		GameSparksSettings.PreviewBuild = false;
		GFFOnlineManager.PerformingMaintenance = true;
		// When Init fails the connecting window is hidden and the callback gets the online
		// manager's authentication error, which the login buttons show.
		GFFOnlineManager.Instance.Init((bool _succes) => {

			if (_succes)
			{
				GFFOnlineManager.Instance.AuthenticateAsAdmin(user, pass, (ServerTimedAuthenticationResponse obj) =>
				{
					connectingWindow.SetActive(false);
					if (_callback != null) _callback(obj);
				});
			}
			else
			{
				connectingWindow.SetActive(false);
				if (_callback != null) _callback(GFFOnlineManager.Instance.GetComponent<GameSparksManager>().authenticateErrorResponse);
			}
		});
	}

	/// <summary>
	/// Same sequence as LoginLive, but Init runs with PreviewBuild true, so the admin login goes to
	/// the preview environment.
	/// </summary>
	public void LoginPreview(Action<ServerTimedAuthenticationResponse> _callback) 
	{
		connectingWindow.SetActive(true);
		error.SetActive(false);

		GFFOnlineManager.Instance.Disconnect();
		GameSparksSettings.PreviewBuild = true;
		GFFOnlineManager.PerformingMaintenance = true;
		GFFOnlineManager.Instance.Init((bool _succes) => {

			if (_succes)
			{
				GFFOnlineManager.Instance.AuthenticateAsAdmin(user, pass, (ServerTimedAuthenticationResponse obj) =>
				{
					connectingWindow.SetActive(false);
					if (_callback != null) _callback(obj);
				});
			}
			else
			{
				connectingWindow.SetActive(false);
				if (_callback != null) _callback(GFFOnlineManager.Instance.GetComponent<GameSparksManager>().authenticateErrorResponse);
			}
		});		 
	}

	/// <summary>
	/// Unlike InitializeMessagesWindow it also hides the player id field and skips the language
	/// reload.
	/// </summary>
	public void InitializeMessagesScreen()
	{
		initialScreen.SetActive(false);
		messagesScreen.SetActive(true);
		playerIds.transform.parent.gameObject.SetActive(false);
		GetAllMessages();
	}

	/// <summary>
	/// Loads localization for the lower-cased system language, for example SystemLanguage.English
	/// gives "english", before the messages screen is shown.
	/// </summary>
	void InitializeMessagesWindow() {
		LocalizationManager.getInstance().LoadLanguageV2(Application.systemLanguage.ToString().ToLower());		
		initialScreen.SetActive(false);
		messagesScreen.SetActive(true);

		GetAllMessages();
	}

	void InitializeRecoveryModeWindow() {
		if (useRecoveryIxnetor) {
			recoveryScreenIxnetor.SetActive(true);
		} else {
			recoveryScreen.SetActive(true);
		}
	}

	/// <summary>
	/// Rebuilds the dropdown from scratch; with two messages the options are the placeholder,
	/// messages[0].name and messages[1].name, so option 2 maps to index 1.
	/// </summary>
	public void GetAllMessages()
	{
		allMessages.ClearOptions();

		List<String> listString = new List<string>();
		listString.Add("Select a Message");

		for (int i = 0; i < messages.Count; i++)
		{			
			listString.Add(messages[i].name);
		}
		allMessages.AddOptions (listString);
	}

	/// <summary>
	/// The connecting window blocks the screen until the server replies, and the response window
	/// then shows success or error.
	/// </summary>
	private void SendOnlineMessage(OnlineMessage _message)
	{
		connectingWindow.SetActive(true);
		GFFOnlineManager.Instance.SendOnlineMessage(_message, (LogEventResponse _response) =>
		{
			connectingWindow.SetActive(false);
			responseWindow.Open (_response, false);
			                                                   //Open response window with error/success message
		});
	}

	/// <summary>
	/// Copies the selected asset into a one-off unscheduled message; _playersIds is stored
	/// unchanged as the target string. It relies on selectedMessage, which only the dropdown
	/// handler sets.
	/// </summary>
	private OnlineMessage CreateSelectedMessage(String _playersIds)
	{
		OnlineMessage message = new OnlineMessage();
		OnlineMessagesSO selectedMessage = messages[this.selectedMessage];

		message.isScheduled = false;
		message.hasToPushNotifications = selectedMessage.hasToPushNotifications;
		message.hasToShowAutomatically = selectedMessage.hasToShowAuto;
		message.titleKey = selectedMessage.titleKey;
		message.descriptionKey = selectedMessage.messageKey;
		message.body = selectedMessage.GenerateJson();
		message.targetPlayerIds = _playersIds;
		message.source = selectedMessage.sourceKey;
		message.messageType = selectedMessage.messageType;
		message.messageTarget = selectedMessage.messageTarget;

		// The cast requires every TYPE_GIFT asset in messages to be an OnlineGiftMessageSO.
		if (message.messageType == OnlineMessageType.TYPE_GIFT)
		{
			// Get the chestModelPath if it is a chest
			OnlineGiftMessageSO gift = (OnlineGiftMessageSO)selectedMessage;
			message.chestModelPath = gift.chestModelPath;
		}

		// Expiry uses server time, while the delivery date uses the local UTC clock.
		message.dateOfExpiry = TimeManager.Instance.GetServerTime().AddDays(7); // Current server date + 7 days
		message.deliveryDate = DateTime.UtcNow; // Default value

		return message;
	}

	/// <summary>
	/// Parses the id on underscores: "X" sends offer1 of entry X, "X_2" sends offer2, and
	/// "X_TH_DUMB" sends offer1 plus a guaranteed statue at DUMB_STATUE_PATH; four or more tokens
	/// fall through to the single-offer case. The callback receives the offer and true on success.
	/// It receives false after an unknown index or statue, which only logs, and after a server
	/// error, which also opens the response window.
	/// </summary>
	private void GetOffer(String _id, Action<ChestReward.ChestRewardInfo, bool> _callback)
	{
		// Can be a three offer, a single offer or a statue unlock offer
		bool isThreeOffers = false;
		bool isUnlock = false;

		// Check _id to see what offer will be created
		String[] tokens = _id.Split(new char[] { '_' });
		String id = tokens[0];
		int offerIndex = 0;
		String statueName = String.Empty;

		if (tokens.Length == 2)
		{
			// Three offers
			isThreeOffers = true;

			// A non-numeric index leaves offerIndex at 0, which lands in the default case below
			// and fails the offer.
			Boolean result = Int32.TryParse(tokens[1], out offerIndex);
		}
		else if (tokens.Length == 3)
		{
			// Unlock statue offer
			isUnlock = true;
			// Joins the last two tokens again so they match the statue names switched on below.
			statueName = tokens[1] + "_" + tokens[2];
		}
		// else single offer

		ChestReward.ChestRewardInfo offer = new ChestReward.ChestRewardInfo();
		bool succes = false;

		// The reply arrives asynchronously, so the offer and success flag are only settled inside
		// this callback.
		GFFOnlineManager.Instance.GetCollectionEntry<GameOfferContent>(SHOP_OFFERS_COLLECTION_NAME, id, (LogEventResponse _response, GameOfferContent _colecction) => {

		
			if (!_response.HasErrors) {
				// Response OK
				if (isThreeOffers)
				{
					// Send three different offers
					switch (offerIndex)
					{
						case 1:
						{
							offer = _colecction.offer1;
							break;
						}
						case 2:
						{
							offer = _colecction.offer2;
							break;
						}
						case 3:
						{
							offer = _colecction.offer3;
							break;
						}
						default:
						{
							Debug.LogError("Unknown offer index in id: " + _id);
							if (_callback != null) _callback(offer, false);
							return;
						}
					}
				}
				else
				{
					// Send only one offer
					if (isUnlock)
					{
						// Statue unlock, can be modified
						offer = _colecction.offer1;

						// One statue at rarity R4 is added to offer1's guaranteed statues.
						ItemOrLootTable statue = new ItemOrLootTable();
						statue.quantityOrRolls = 1;
						statue.rarity = Rarity.R4;

						switch (statueName)
						{
							case "SS_FEMALE":
							{
								statue.itemOrPath = SSFEMALE_STATUE_PATH;
								break;
							}
							case "TH_DUMB":
							{
								statue.itemOrPath = DUMB_STATUE_PATH;
								break;
							}
							case "TH_FEMALE":
							{
								statue.itemOrPath = HULKA_STATUE_PATH;
								break;
							}
							default:
							{
								Debug.LogError("Unknown statue in offer id: " + _id);
								if (_callback != null) _callback(offer, false);
								return;
							}
						}

						offer.guaranteeStatues.Add(statue);
					}
					else
					{
						offer = _colecction.offer1;
					}
				}
				succes = true;
			}
			else
			{
				succes = false;
				                                        //Error window with error message
				responseWindow.Open(_response, false);
			}

			if (_callback != null) _callback(offer, succes);
		});
	}

	/// <summary>
	/// Wraps a shop offer in a new gift asset that has an empty gifts array, the offer as its chest
	/// reward and the inspector defaults, then builds the body with GenerateJson. Target ids are
	/// left for the caller to set.
	/// </summary>
	private OnlineMessage CreateGiftMessage(ChestReward.ChestRewardInfo _offer)
	{
		OnlineMessage message = new OnlineMessage();
		OnlineGiftMessageSO selectedMessage = new OnlineGiftMessageSO();
		selectedMessage.gifts = new OnlineGiftMessageSO.OnlineGiftMessageBase[0];
		selectedMessage.chestReward = _offer;

		selectedMessage.titleKey = offerMessageTitleKey;
		selectedMessage.sourceKey = offerMessageSourceKey;
		selectedMessage.hasToPushNotifications = offerMessagePush;
		selectedMessage.hasToShowAuto = offerMessageShow;
		selectedMessage.messageKey = offerMessageKey;
		selectedMessage.messageType = OnlineMessageType.TYPE_GIFT;
		selectedMessage.messageTarget = OnlineMessageTarget.TARGET_INDIVIDUAL;
		selectedMessage.chestModelPath = "Gift_Chest";

		message.isScheduled = false;
		message.hasToPushNotifications = selectedMessage.hasToPushNotifications;
		message.hasToShowAutomatically = selectedMessage.hasToShowAuto;
		message.titleKey = selectedMessage.titleKey;
		message.descriptionKey = selectedMessage.messageKey;
		message.body = selectedMessage.GenerateJson();
		message.source = selectedMessage.sourceKey;
		message.messageType = selectedMessage.messageType;
		message.messageTarget = selectedMessage.messageTarget;
		message.chestModelPath = selectedMessage.chestModelPath;
		message.dateOfExpiry = TimeManager.Instance.GetServerTime().AddDays(7); // Current server date + 7 days
		message.deliveryDate = DateTime.UtcNow; // Default value

		return message;
	}

	#region BUTTONS
	/// <summary>
	/// Both choice buttons open the same login screen; only recoveryMode differs, and it is read
	/// after login.
	/// </summary>
	private void OnMessagesBtnClicked(GameObject _source) {
		messagesOrRecoveryScreen.SetActive(false);
		recoveryMode = false;
		initialScreen.SetActive(true);
	}

	private void OnClickRecoveryBtnClicked(GameObject _source) {
		messagesOrRecoveryScreen.SetActive(false);
		recoveryMode = true;
		initialScreen.SetActive(true);
	}

	private void OnClickSendMessage(GameObject _source)
	{
		SendOnlineMessage(CreateSelectedMessage(playerIds.text));
	}

	/// <summary>
	/// Sends the selected message to the operator's own id for the environment of the last login.
	/// </summary>
	private void OnClickSendMessageToMyself(GameObject _source)
	{
		// Get his own ID and create message with his ID as target
		String id = String.Empty;
		if (previewMode)
		{
			id = myIDPreview;
		}
		else
		{
			id = myIDLive;
		}

		SendOnlineMessage(CreateSelectedMessage(id));
	}

	/// <summary>
	/// The message is only sent when GetOffer succeeds; the player ids are read when the reply
	/// arrives, not when the button is clicked.
	/// </summary>
	private void OnClickSendOffer(GameObject _source)
	{
		GetOffer(messageOfferId.text, (ChestReward.ChestRewardInfo offerContent, bool succes) => {
			if (succes)
			{
				OnlineMessage message = CreateGiftMessage(offerContent);
				message.targetPlayerIds = playerIds.text;
				SendOnlineMessage(message);
			}
		});
	}

	private void OnClickSednOfferToMyself(GameObject _source)
	{
		GetOffer(messageOfferId.text, (ChestReward.ChestRewardInfo offerContent, bool succes) => {
			if (succes)
			{
				OnlineMessage message = CreateGiftMessage(offerContent);

				String id = String.Empty;
				if (previewMode)
				{
					id = myIDPreview;
				}
				else
				{
					id = myIDLive;
				}

				message.targetPlayerIds = id;
				SendOnlineMessage(message);
			}
		});
	}

	/// <summary>
	/// Resets the toggle to its off state to match preview; a failed login shows the error JSON in
	/// the error text.
	/// </summary>
	private void OnClickLoginPreview(GameObject _source)
	{
		gameSparksToggle.Initialize(false);
		previewMode = true;

		LoginPreview(obj => {
			if (!obj.HasErrors) {
				if (!recoveryMode) {
					InitializeMessagesWindow();
				} else {
					InitializeRecoveryModeWindow();
				}
			}
			else {
				error.SetActive(true);
				error.GetComponent<Text>().text = obj.Errors.JSON;
			}
		});
	}

	private void OnClickLoginLive(GameObject _source)
	{
		previewMode = false;
		gameSparksToggle.Initialize(true);

		LoginLive(obj => {
			if (!obj.HasErrors) {
				if (!recoveryMode) {
					InitializeMessagesWindow();
				} else {
					InitializeRecoveryModeWindow();
				}
			}
			else {
				error.SetActive(true);
				error.GetComponent<Text>().text = obj.Errors.JSON;
			}
		});
	}

	/// <summary>
	/// Flips the toggle first, then logs in again to the environment its new state selects: on
	/// means live, off means preview.
	/// </summary>
	private void OnToggleClicked(GameObject _source)
	{
		gameSparksToggle.ToggleOption(!gameSparksToggle.isOn, false);

		if (gameSparksToggle.isOn)
		{
			OnClickLoginLive(_source);
		}
		else
		{
			OnClickLoginPreview(_source);
		}
	}

	private void OnNewMessageClicked(GameObject _source)
	{
		createMessageWindow.Open(this);
	}

	private void OnDeleteMessageClicked(GameObject _source)
	{

	}
	#endregion

	#region INPUTFIELDS & DROPDOWNMENU

	/// <summary>
	/// Option 0 is the placeholder and only hides the delete button. A real choice clears the offer
	/// id, which turns offer mode off if the field held text, and clears the player ids. Broadcast
	/// messages get the send button without the id field, and individual ones get the id field and
	/// the send-to-myself button. Group and custom targets leave both send buttons hidden.
	/// </summary>
	private void OnMessageValueChanged(int arg0)
	{
		if (arg0 > 0)
		{
			// Selected a message from list
			selectedMessage = arg0 - 1;
			messageActivate = true;
			deleteMessage.gameObject.SetActive(true);
			messageOfferId.text = String.Empty; // Reset offer value
			playerIds.text = String.Empty;

			OnlineMessagesSO message = messages[selectedMessage];

			// Update target code
			sendMessageToMyself.gameObject.SetActive(false);
			sendMessage.gameObject.SetActive(false);
			if (message.messageTarget == OnlineMessageTarget.TARGET_BROADCAST)
			{
				playerIds.transform.parent.gameObject.SetActive(false);
				sendMessage.gameObject.SetActive(true);
			}
			else if (message.messageTarget == OnlineMessageTarget.TARGET_INDIVIDUAL)
			{
				playerIds.transform.parent.gameObject.SetActive(true);
				sendMessageToMyself.gameObject.SetActive(true);
			}


			templateToShowSelectedMessage.Initialize(message);
		}
		else
		{
			deleteMessage.gameObject.SetActive(false);
		}		
	}

	/// <summary>
	/// Any text switches to offer mode: message buttons hide, the dropdown returns to its
	/// placeholder and player ids are cleared, so only send-to-myself shows until ids are typed. An
	/// empty field leaves offer mode.
	/// </summary>
	private void OnMessageOfferIdValueChange(String _s)
	{
		if (!String.IsNullOrEmpty(_s))
		{
		    offerActivate = true;
			sendOfferTomyself.gameObject.SetActive(true);
			sendMessage.gameObject.SetActive(false);
			sendMessageToMyself.gameObject.SetActive(false);
			deleteMessage.gameObject.SetActive(false);
			// When the value actually changes, this runs OnMessageValueChanged with 0, which hides
			// the delete button.
			allMessages.value = 0; // Reset to default value (0 is SelectMessage)
            messageActivate = false;
			playerIds.text = String.Empty; // Reset TargetId value
			playerIds.transform.parent.gameObject.SetActive(true);
			templateToShowSelectedMessage.gameObject.SetActive(false);
		}
		else
		{
			offerActivate = false;
			sendOffer.gameObject.SetActive(false);
			sendOfferTomyself.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Typed ids replace the send-to-myself button with the send-to-list button for whichever mode
	/// is active, and clearing the field swaps them back.
	/// </summary>
	private void OnPlayerdIdsValueChange(String _s)
	{
		if (!String.IsNullOrEmpty(_s))
		{
			if (messageActivate)
			{
				sendMessage.gameObject.SetActive(true);
				sendMessageToMyself.gameObject.SetActive(false);
			}

			if (offerActivate)
			{
				sendOffer.gameObject.SetActive(true);
				sendOfferTomyself.gameObject.SetActive(false);
			}

		}
		else
		{
			if (messageActivate)
			{
				sendMessage.gameObject.SetActive(false);
				sendMessageToMyself.gameObject.SetActive(true);
			}

			if (offerActivate)
			{
				sendOffer.gameObject.SetActive(false);
				sendOfferTomyself.gameObject.SetActive(true);
			}
		}
	}
	#endregion

	/// <summary>
	/// Returns to the messages or recovery choice without logging out.
	/// </summary>
	public void OnBackButtonClicked()
	{
		messagesScreen.SetActive(false);
		recoveryScreenIxnetor.SetActive(false);
		recoveryScreen.SetActive(false);
		messagesOrRecoveryScreen.SetActive(true);
	}

	/// <summary>
	/// Logs in without opening any window; the callback gets true when the response has no errors.
	/// After an Init failure it gets the stored error response's result.
	/// </summary>
	public void CallLogin(bool isPreview, Action<bool> callback) {
		previewMode = isPreview;

		if (isPreview) {
			LoginPreview (response => {
				if(callback != null) callback(!response.HasErrors);
			});
		} else {
			LoginLive (response => {
				if(callback != null) callback(!response.HasErrors);
			});
		}
	}
}
