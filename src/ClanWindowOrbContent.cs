/*
 * Drives the clan window's orb panel: one bonus bar per orb type, a storehouse bar and a button
 * that asks the clan for orbs. Initialize reads the clan building and rebuilds every bar. It runs
 * again after a bonus is activated, and at the end of the frame after orbs are received. The ask
 * button stays disabled until the clan chat is known, either copied from the HUD chat or fetched
 * from the server, after which Update runs CheckAskButton once. After a successful request, the
 * player's earlier unfinished requests found in that chat history are deleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;

public class ClanWindowOrbContent : ClanWindowBaseContent
{
	public ClansWindowOrbContentGeneralBarAndResources storehouseBar;
	public RebornButton askClanButton;

	public List<ClanWindowOrbContentOrbsBonusBar> bonusBars = new List<ClanWindowOrbContentOrbsBonusBar>();
	private ClanBuilding building;
	private int maxRequestOrbs;

	/// <summary>
	/// Set while the ask button waits for chat history. CheckAskButton clears it, so the check
	/// happens only once per wait.
	/// </summary>
	private bool checkClanHistoryForTheAskButton;
	private bool hasChat;

	private List<ClanMessage> chatHistory = new List<ClanMessage>();

	/// <summary>
	/// Polls each frame until a chat fetch started by GetClanChat has succeeded.
	/// </summary>
	public void Update()
	{
		if (checkClanHistoryForTheAskButton && hasChat)
		{
			CheckAskButton();
		}
	}

	public override void Initialize (ClanWindow _mainWindow)
	{
		base.Initialize (_mainWindow);
		building = CityManager.Instance.FindBuilding (UniqueBuildingTypes.CLAN) as ClanBuilding;
		maxRequestOrbs = building.GetCalculatedMaxRequestOrbs ();
		// Each bar gets a fractional level for its slider, the whole level it may activate, and
		// the usable orb count.
		for (int i = 0; i < bonusBars.Count; i++)
		{
			float _levelsDone = GetLevelCanBeCompletedWithOrbs(bonusBars [i].orbsType);
			int _realLevelsDone = (int)_levelsDone;
			bonusBars [i].Initialize (_levelsDone, _realLevelsDone, GetQuantityToUseOfTypeOrbs(bonusBars[i].orbsType), this);
			// Initialize runs repeatedly, so the handler is removed before it is added to keep one
			// subscription per bar.
			bonusBars [i].OnClickActivate -= OnClickActivateBonus;
			bonusBars [i].OnClickActivate += OnClickActivateBonus;
		}

		storehouseBar.Initialize ();

		GetClanChat ();
		GFFOnlineManager.Instance.AddRecievedOrbsCallback (OnOrbsReceived);
	}

	public void OnDestroy()
	{
		for (int i = 0; i < bonusBars.Count; i++)
		{
			bonusBars [i].OnClickActivate -= OnClickActivateBonus;
		}

		askClanButton.OnClickEvent -= OnAskClanButtonClicked;

		// The manager may already be gone during teardown, so the guard prevents a null access.
		if (GFFOnlineManager.Instance != null)
		{
			GFFOnlineManager.Instance.RemoveRecievedOrbsCallback (OnOrbsReceived);
		}
	}

	/// <summary>
	/// Returns the orbs held of this type, capped at the building's maximum offer.
	/// </summary>
	public int GetQuantityToUseOfTypeOrbs(ResourceTypes _orbsType)
	{
		int quantity = GFFResourcesManager.Instance.GetResource (_orbsType, true);
		if (quantity > building.GetMaxOfferAllowed ())
		{
			quantity = building.GetMaxOfferAllowed ();
		}
		return quantity;
	}

	public void OnClickActivateBonus(ResourceTypes _type, int _level)
	{
		// The building receives a zero-based level, so bar level 1 registers as 0.
		building.RegisterDonation (_type, _level - 1);
		int cost = 0;
		// The loop leaves cost equal to orbsActivationCostByLevel[_level - 1]. If _level is 0,
		// cost stays 0.
		for (int i = 0; i < _level; i++)
		{
			cost = building.orbsActivationCostByLevel [i];
		}
		GFFResourcesCollection resource = new GFFResourcesCollection(_type, cost);
		GFFResourcesManager.Instance.TrySubstract(resource);
		SaveGameManager.Instance.SaveGame ();
		EventTracker.Instance.ActivateClanBonus (resource.quantity, resource.type);
		// Rebuilding shows the reduced orb counts and the newly active bonus.
		Initialize (mainWindow);
	}

	/// <summary>
	/// Computes the free capacity: the building capacity minus all four orb types held, capped at
	/// maxRequestOrbs. For example, a capacity of 100, 90 held and a cap of 20 gives 10. The result
	/// can be zero or negative when storage is full.
	/// </summary>
	public int GetQuantityToAskToClan()
	{
		int maxRequestedOrbs = 0;
		int maxOrbsPerMember = building.GetMaxCapacity ();
		int quantityLike = GFFResourcesManager.Instance.GetResource (ResourceTypes.CLAN_BLUE_ORB, true);
		int quantityFun = GFFResourcesManager.Instance.GetResource (ResourceTypes.CLAN_GREEN_ORB, true);
		int quantitySpeed = GFFResourcesManager.Instance.GetResource (ResourceTypes.CLAN_PINK_ORB, true);
		int quantityTech = GFFResourcesManager.Instance.GetResource (ResourceTypes.CLAN_ORANGE_ORB, true);

		int endQuantityOrbs = quantityLike + quantitySpeed + quantityFun + quantityTech;

		if ((maxOrbsPerMember - endQuantityOrbs) < maxRequestOrbs)
		{
			maxRequestedOrbs = maxOrbsPerMember - endQuantityOrbs;
		} else
		{
			maxRequestedOrbs = maxRequestOrbs;
		}
		return maxRequestedOrbs;

	}

	/// <summary>
	/// Converts usable orbs into a level between 0 and 5 from the cumulative cost table. With costs
	/// {10,20,40,80,160} and 30 orbs, the first cost above 30 is at index 2, InverseLerp(20,40,30)
	/// is 0.5, and the result is 2.5.
	/// </summary>
	public float GetLevelCanBeCompletedWithOrbs(ResourceTypes _type)
	{
		float floatLevelCanBeCompleted = 0f;

		int levelReached = 0;
		int currentQuantity = GetQuantityToUseOfTypeOrbs (_type);
		int maxCost = building.orbsActivationCostByLevel [(building.orbsActivationCostByLevel.Length - 1)];
		int minCost = building.orbsActivationCostByLevel [0];
		if (currentQuantity >= maxCost)
		{
			return 5;
		}
		// At or below the first cost the value is a fraction of level 1, so exactly the first cost
		// gives 1.
		if (currentQuantity <= minCost)
		{
			return currentQuantity / (float) minCost;
		}
		for (int i = 0; i < building.orbsActivationCostByLevel.Length; i++)
		{
			if (currentQuantity < building.orbsActivationCostByLevel [i])
			{
				levelReached = i;
				break;
			}
		}

		int maxQuantityBefore = building.orbsActivationCostByLevel [levelReached];
		currentQuantity = GetQuantityToUseOfTypeOrbs (_type);
		int minQuantityBefore = 0;

		minQuantityBefore = building.orbsActivationCostByLevel [levelReached - 1];

        float percentageLeft = Mathf.InverseLerp(minQuantityBefore, maxQuantityBefore, currentQuantity);

		floatLevelCanBeCompleted = (levelReached) + percentageLeft;

		return floatLevelCanBeCompleted;
	}

	/// <summary>
	/// The button is disabled only when orbs could be requested but there is no current clan. When
	/// storage is full it stays clickable so a click can show the storage-full error.
	/// </summary>
	private void CheckAskButton()
	{
		checkClanHistoryForTheAskButton = false;

		if (GetQuantityToAskToClan () > 0 && Clan.Current != null)
		{
			askClanButton.interactable = true;
			askClanButton.OnClickEvent -= OnAskClanButtonClicked;
			askClanButton.OnClickEvent += OnAskClanButtonClicked;
		} else if (GetQuantityToAskToClan () <= 0)
		{
			askClanButton.interactable = true;
			askClanButton.OnClickEvent -= OnAskClanButtonClicked;
			askClanButton.OnClickEvent += OnAskClanButtonClicked;
		} else
		{
			askClanButton.interactable = false;
		}
	}

	private void GetClanChat()
	{
		// When neither the HUD chat nor an earlier fetch has history, the last 100 messages are
		// fetched and the button stays disabled until Update sees hasChat. Without a clan, no
		// fetch starts.
		if (!CityHud.Instance.uiClanChat.HasHistory && !hasChat)
		{
			checkClanHistoryForTheAskButton = true;
			askClanButton.interactable = false;

			if (Clan.HasClan)
			{
				GFFOnlineManager.Instance.GetClanChat(Clan.Current.teamId, 100, (chatHistory, getClanSucces) =>
					{
						if (getClanSucces)
						{
							this.chatHistory = chatHistory;
							hasChat = true;
						}
					});
			}
		} else
		{
			// Otherwise the HUD chat messages are appended to the local history and the button is
			// checked at once.
			List<ClanMessage> currentChat = CityHud.Instance.uiClanChat.ScrollerMessages;
			for (int i = 0; i < currentChat.Count; i++)
			{
				chatHistory.Add (currentChat [i]);
			}

			CheckAskButton ();
		}
	}

	private void OnOrbsReceived(OrbDonation donation)
	{
		// The rebuild is deferred to the end of the frame instead of running inside the callback.
		StartCoroutine(InitializeAtTheEndOfTheFrame());
	}

	private IEnumerator InitializeAtTheEndOfTheFrame()
	{
		yield return new WaitForEndOfFrame();
		Initialize (mainWindow);
	}

	private void OnAskClanButtonClicked(GameObject _source)
	{
		if (GetQuantityToAskToClan () > 0)
		{
			CityHud.Instance.orbsRequestWindow.Open (OnMessageToRequestOrbsCallback);
		} else
		{
			ErrorMessageManager.Instance.ShowError (RebornLocalization.Get ("ERROR_ORB_STORAGE_FULL"), true);
		}
	}

	private void OnMessageToRequestOrbsCallback(bool _succes, string _message)
	{
		if (_succes)
		{
			SendClanOrbRequest (_message);
		}
	}

	private void SendClanOrbRequest (string _message)
	{
		// The quantity and the active-request flags are set before the server replies.
		int quantity = GetQuantityToAskToClan ();
		GameFSM.gameData.isOrbsRequestActive = true;
		GameFSM.gameData.orbsRequestDate = TimeManager.Instance.GetServerTime();
		int cooldownMins = 660;
		// The base cooldown is 660 minutes, scaled by 1 - bonus. A 0.25 bonus gives 495 minutes.
		// If the perk callback does not run, the 660-minute base is sent.
		PerksManager.instance.PerkAction(PerkType.DONATION_ORBS_TIME, (perk, perkData) => {
			float referenceTimeInMins = 660f;
			float factor = 1f - perkData.bonusValue;
			float timeInMins = referenceTimeInMins * factor;
			cooldownMins = Mathf.RoundToInt(timeInMins);
		}, () => {});
		GFFOnlineManager.Instance.RequestOrbs (Clan.Current.teamId, _message, quantity, cooldownMins, OnReceiveOrbsResponse);

	}

	/// <summary>
	/// Deletes each of the player's own orb requests that is still within 11 hours (11/24 of a day)
	/// of its time and not fully donated, so the new request replaces them.
	/// </summary>
	private void DeletePreviousRequestIfIsNecessary()
	{
		for (int i = 0; i < chatHistory.Count; i++)
		{
			if (chatHistory [i].Type == ClanMessage.MessageType.OrbRequest && chatHistory [i].PlayerId == Clan.CurrentMember.id)
			{
				OrbRequest request = chatHistory [i].ExtraData as OrbRequest;
				DateTime timeCurrentPromise = request.time.AddDays (11f / 24f);
				if (request.totalDonated < request.totalRequested && timeCurrentPromise > TimeManager.Instance.GetServerTime())
				{
					GFFOnlineManager.Instance.DeleteClanChat (Clan.Current.teamId, chatHistory [i].MessageId, (succes)=> 
						{ if(!succes)
							{
								ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("GENERAL_CONNECTION_ERROR"), true);
							}});
				}
			}
		}
	}

	public bool CheckIfThereIsABonusActivate()
	{
		bool isAbonusActive = false;

		for (int i = 0; i < bonusBars.Count; i++)
		{

			if (bonusBars [i].isABonusActive)
			{
				isAbonusActive = true;
				break;
			}
		}
		return isAbonusActive;
	}
	public void OnReceiveOrbsResponse(bool _succes, string _error)
	{
		if (!_succes)
		{
			float cooldown = 0;
			// On failure the error text is read as a cooldown in minutes. Fractions are truncated,
			// so "12.7" gives 12, and a failed parse or a non-positive value shows as 1.
			float.TryParse (_error, NumberStyles.Any, CultureInfo.InvariantCulture, out cooldown);
			int cooldownMins = (int) cooldown;
			if (cooldownMins <= 0)
			{
				cooldownMins = 1;
			}
			ErrorMessageManager.Instance.ShowError (RebornLocalization.Get ("CLAN_REQUEST_ORBS_ERROR", new string [1] { cooldownMins.ToString () }), true);
		} else
		{
			DeletePreviousRequestIfIsNecessary ();
		}
	}
}
