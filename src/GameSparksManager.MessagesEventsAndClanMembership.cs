/*
 * Handles the GameSparks traffic for in-game messages, push flags, event and offer lookups, remote
 * properties and clan membership. Each public method fills in a request, sends it, and in the
 * response lambda turns HasErrors into a success flag and parses ScriptData into game types before
 * calling the caller's callback. Incoming script messages go through RecievedOnlineMessage to
 * whoever subscribed with AddOnlineMessageCallback. Several methods read or write state shared
 * with the rest of the class: onlineActivated, getPropertyErrorResponse, Clan.Current,
 * unseenChatCallback and the static UIClanChatButton.unseenMessages flag. Empty string arguments
 * are usually sent as the literal text "null" so the field is never left out.
 */
using System;
using System.Collections.Generic;

using System.Reflection;

using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.Core;

using UnityEngine;

public partial class GameSparksManager : MonoBehaviour
{
	#region Monobehaviour Methods
	/// <summary>
	/// Match-finished script messages go through the generic handler, so they reach the same
	/// subscribers as every other online message.
	/// </summary>
	public void RecievedMatchFinishedMessage(ScriptMessage_MATCH_FINISHED gsMessage)
	{
		RecievedOnlineMessage(gsMessage);
	}

	/// <summary>
	/// Reads data.extra from the message JSON, deserializes it as an OnlineMessage and passes it to
	/// onlineMessageCallback. A missing "data" or "extra", a deserialization exception or having no
	/// subscribers all drop the message without any signal.
	/// </summary>
	public void RecievedOnlineMessage(ScriptMessage gsMessage)
	{
		string jsonData = gsMessage.JSONString;
		// GSJson.From gives a plain dictionary, and wrapping it in GSData provides the typed
		// getters used below.
		GSData gsData = new GSData(GSJson.From(jsonData));
		GSData data = gsData.GetGSData("data");
		if (data != null)
		{
			string extra = data.GetString("extra");
			if (extra != null)
			{
				OnlineMessage message = null;
				// Deserialization exceptions are swallowed here, so message stays null and the
				// check below skips the callback.
				try
				{
					message = GFFSerializator<OnlineMessage>.Deserialize(extra);
				}
				catch (Exception)
				{
				}

				if (onlineMessageCallback != null && message != null)
				{
					// The id comes from the message envelope and overwrites any id that the
					// serialized payload carried.
					message.id = gsMessage.MessageId;
					onlineMessageCallback(message);
				}
			}
		}
	}
	#endregion

	#region Online Methods
	/// <summary>
	/// This is a multicast delegate, so a callback added twice runs twice per message, and each
	/// remove takes away one occurrence.
	/// </summary>
	public void AddOnlineMessageCallback(Action<OnlineMessage> callback)
	{
		onlineMessageCallback += callback;
	}

	public void RemoveOnlineMessageCallback(Action<OnlineMessage> callback)
	{
		onlineMessageCallback -= callback;
	}

	/// <summary>
	/// Fetches entryCount stored messages of messageType, starting at offset. Each entry's
	/// "message" string is deserialized into T, and the entry's "id" is copied into T by
	/// reflection. On a request error the callback gets a null list and false. On success it gets a
	/// list, which may be empty, and true.
	/// </summary>
	public void GetImportantMessages<T>(int entryCount, int offset, string messageType, bool includeConsumed, Action<List<T>, bool> callback) where T : class, new()
	{
		// A null or empty type is sent as the string "null", so the request always carries a type
		// field.
		if (string.IsNullOrEmpty(messageType))
		{
			messageType = "null";
		}

		// includeConsumed is sent as 1 or 0, not as a bool.
		new LogEventRequest_GET_IMPORTANT_MESSAGES().Set_entryCount(entryCount)
													.Set_offset(offset)
													.Set_type(messageType)
													.Set_includeConsumed(includeConsumed ? 1 : 0)
													.Send((response) =>
													{
														List<T> messages = null;
														if (!response.HasErrors)
														{
															messages = new List<T>();
															GSData data = response.ScriptData;
															if (data != null)
															{
																List<GSData> receivedMessages = data.GetGSDataList("messages");
																if (receivedMessages != null)
																{
																	for (int i = 0; i < receivedMessages.Count; ++i)
																	{
																		GSData message = receivedMessages[i];
																		string actualMessage = message.GetString("message");
																		string actualMessageId = message.GetString("id");

																		// Because T is constrained to class, this starts as
																		// null, and it stays null if deserialization throws.
																		var deserializedMessage = default(T);
																		try
																		{
																			// An entry that fails to deserialize is logged and
																			// skipped, and the loop carries on with the
																			// remaining entries.
																			deserializedMessage = GFFSerializator<T>.Deserialize(actualMessage);
																		}
																		catch (Exception e)
																		{
																			Debug.LogWarning("Can't deserialize important message: " + actualMessageId + "\n" + e.ToString());
																		}

																		if (deserializedMessage != null)
																		{
																			// GetField only matches a public field named exactly
																			// "id", so a property called id is not found. The
																			// message is still added without its id in that
																			// case.
																			FieldInfo idField = deserializedMessage.GetType().GetField("id");
																			if (idField != null)
																			{
																				idField.SetValue(deserializedMessage, actualMessageId);
																			}
																			else
																			{
																				Debug.LogWarning("Received an important message that doesn't implement an 'id' field");
																			}

																			messages.Add(deserializedMessage);
																		}
																	}
																}
															}
														}

														// For example, if three entries arrive and one fails
														// to deserialize, the callback receives a two-item
														// list and true.
														if (callback != null)
														{
															callback(messages, !response.HasErrors);
														}
													});
	}

	//set the seen, consumed and deleted flags for the message with the specified id 
	public void SetImportantMessageState(string messageId, int seen, int consumed, int deleted, long timestamp, string messageType, Action<bool> callback)
	{
		// A null or empty id and a null or empty type are each replaced with "null". The seen,
		// consumed and deleted ints are passed through unchecked, and the callback reports only
		// !HasErrors.
		if (string.IsNullOrEmpty(messageId))
		{
			messageId = "null";
		}

		if (string.IsNullOrEmpty(messageType))
		{
			messageType = "null";
		}

		new LogEventRequest_SET_IMPORTANT_MESSAGE_STATE().Set_messageId(messageId)
														 .Set_seen(seen)
														 .Set_consumed(consumed)
														 .Set_deleted(deleted)
														 .Set_timestamp(timestamp)
														 .Set_type(messageType)
														 .Send((response) =>
														 {
															 if (response.HasErrors)
															 {

															 }

															 if (callback != null)
															 {
																 callback(!response.HasErrors);
															 }
														 });

	}

	//used to delete messages after a certain number of days
	public void DeleteOldMessages(int expiryDays, int consumedDays, string typeFilter, Action<bool> callback)
	{
		// Same "null" convention for the type filter. The day counts are forwarded as given and
		// are interpreted by the server event.
		if (string.IsNullOrEmpty(typeFilter))
		{
			typeFilter = "null";
		}

		new LogEventRequest_DELETE_OLD_MESSAGES().Set_expiryDays(expiryDays)
												 .Set_consumedDays(consumedDays)
												 .Set_typeFilter(typeFilter)
												 .Send((response) =>
												 {
													 if (response.HasErrors)
													 {

													 }

													 if (callback != null)
													 {
														 callback(!response.HasErrors);
													 }
												 });
	}

	/// <summary>
	/// subscribe is sent as 1 or 0 for the given push key, and the callback receives only whether
	/// the request succeeded.
	/// </summary>
	public void SetPushSuscriptionState(string pushKey, bool subscribe, Action<bool> callback)
	{
		new LogEventRequest_SET_PUSH_MESSAGE_FLAG().Set_key(pushKey)
												   .Set_state(subscribe ? 1 : 0)
												   .Send((response) =>
												   {
													   if (response.HasErrors)
													   {

													   }

													   if (callback != null)
													   {
														   callback(!response.HasErrors);
													   }
												   });
	}

	/// <summary>
	/// isSubscribed defaults to true, so a failed request or a missing isSubscribed field both
	/// report subscribed. The second argument tells the caller whether the server actually
	/// answered. For example, a request error yields (true, false).
	/// </summary>
	public void GetPushSubscriptionState(string pushKey, Action<bool, bool> callback)
	{
		new LogEventRequest_GET_PUSH_MESSAGE_FLAG().Set_key(pushKey)
											  .Send((response) =>
											  {
												  bool isSubscribed = true;
												  if (!response.HasErrors)
												  {
													  GSData data = response.ScriptData;
													  if (data != null)
													  {
														  bool? subscribed = data.GetBoolean("isSubscribed");
														  isSubscribed = !subscribed.HasValue || subscribed.Value;
													  }

												  }

												  if (callback != null)
												  {
													  callback(isSubscribed, !response.HasErrors);
												  }
											  });
	}

	/// <summary>
	/// Asks for the events of _collectionName, excluding the ids in _completedEventsIds. When
	/// onlineActivated is false or GS is unavailable, nothing is sent and _onComplete is never
	/// invoked, so callers must not wait on it in that case.
	/// </summary>
	public void GetActiveSinglePlayerAndSeasonEvents<T>(string _collectionName, string[] _completedEventsIds, Action<LogEventResponse, T[]> _onComplete) where T : CollectionEntry, new()
	{
		if (onlineActivated)
		{
			if (GS.Available)
			{
				// The id array is round-tripped through JSON to obtain a GSData object, which is
				// the type the request's arrayOfExceptions setter takes.
				string completedEventsJson = GSJson.To(_completedEventsIds);
				Dictionary<string, object> data = GSJson.From(completedEventsJson);
				GSData requestData = new GSData(data);

				new LogEventRequest_GET_SP_AND_SEASON_EVENTS().Set_collectionName(_collectionName).Set_arrayOfExceptions(requestData)
					.Send((_response) =>
					{
						// On error the callback gets the response and a null array. On success the
						// array comes from GetCollectionsEntriesFromResponse.
						T[] retrievedEvents = null;
						if (_response.HasErrors)
						{
							if (_onComplete != null)
							{
								_onComplete(_response, retrievedEvents);
							}
						}
						else
						{
							retrievedEvents = GetCollectionsEntriesFromResponse<T>(_response);

							if (_onComplete != null)
							{
								_onComplete(_response, retrievedEvents);
							}
						}
					});
			}
		}
	}

	/// <summary>
	/// Uses the same gating as above, and the callback is skipped entirely when offline. The tier
	/// enum is sent as its integer value.
	/// </summary>
	public void GetActiveEventOffer(OnlineOfferDefinition.TierCategory _tier, Action<LogEventResponse, OnlineOfferDefinition> _onComplete)
	{
		if (onlineActivated)
		{
			if (GS.Available)
			{
				new LogEventRequest_GET_EVENT_OFFER().Set_tier((int)_tier)
					.Send((_response) =>
					{
						OnlineOfferDefinition retrievedOffer = null;
						if (_response.HasErrors)
						{
							if (_onComplete != null)
							{
								_onComplete(_response, retrievedOffer);
							}
						}
						else
						{
							// On success ScriptData must contain "result", because ScriptData is
							// dereferenced here without a null check.
							retrievedOffer = GetCollectionsEntryFromResponse<OnlineOfferDefinition>(_response.ScriptData.GetGSData("result"));
							if (_onComplete != null)
							{
								_onComplete(_response, retrievedOffer);
							}
						}
					});
			}
		}
	}

	/// <summary>
	/// Loads a remote property by short code and deserializes its JSON into T. There are three
	/// failure outcomes. Offline or GS unavailable invokes the callback immediately and
	/// synchronously with default(T) and getPropertyErrorResponse. A request error passes
	/// default(T) with the real response. A null deserialization result passes null with
	/// getPropertyErrorResponse.
	/// </summary>
	public void GetProperties<T>(string _propertyShortCode, Action<T, GetPropertyResponse> _onComplete) where T : new()
	{
		T propertyObject = default(T);
		if (onlineActivated && GS.Available)
		{
			new GetPropertyRequest().SetPropertyShortCode(_propertyShortCode)
				.Send((GetPropertyResponse _response) =>
				{
					if (!_response.HasErrors)
					{
						propertyObject = GFFSerializator<T>.Deserialize(_response.Property.JSON);
						// This comparison can only be true for reference types. A value-type T
						// always takes the success branch.
						if (propertyObject == null)
						{
							if (_onComplete != null)
							{
								_onComplete(propertyObject, getPropertyErrorResponse);
							}
						}
						else
						{
							if (_onComplete != null)
							{
								_onComplete(propertyObject, _response);
							}
						}
					}
					else
					{
						if (_onComplete != null)
						{
							_onComplete(propertyObject, _response);
						}
					}
				});
		}
		else
		{
			if (_onComplete != null)
			{
				_onComplete(propertyObject, getPropertyErrorResponse);
			}
		}
	}

	/// <summary>
	/// Creates a team of type CLAN. The name goes in the request itself, and the remaining clan
	/// settings travel as script data for the server script. The callback gets the new team id and
	/// true, or null and false. The TOO_MANY_CLANS_CREATED popup, when shown, appears before the
	/// callback runs.
	/// </summary>
	public void CreateClan(string teamName, string description, string bannerBase64, bool isOpen, int minFame, string language, Action<string, bool> callback)
	{
		new CreateTeamRequest()
			.SetTeamType("CLAN")
			.SetTeamName(teamName)
			.SetScriptData(new GSRequestData()
				.Add("description", description)
				.Add("banner", bannerBase64)
				.Add("isOpen", isOpen)
				.Add("minFame", minFame)
				.Add("language", language))
				.Send((response) =>
				{
					string teamId = null;
					if (!response.HasErrors)
					{
						teamId = response.TeamId;
					}
					else
					{
						if (response.Errors.ContainsKey("TOO_MANY_CLANS_CREATED"))
						{
							if (ErrorMessageManager.Instance != null)
							{
								ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("TOO_MANY_CLANS_CREATED"), true);
							}
						}
					}

					if (callback != null)
					{
						callback(teamId, !response.HasErrors);
					}
				});
	}

	/// <summary>
	/// ok starts true and becomes false only when the errors lack PERMISSION_REQUIRED. A join
	/// attempt on a clan that needs approval therefore reports ok=true with a non-empty errors
	/// string, and callers tell the two apart through that string.
	/// </summary>
	public void JoinClan(string teamId, Action<bool, string> _callback)
	{
		new JoinTeamRequest()
			.SetTeamId(teamId)
			.SetTeamType("CLAN")
			.Send((response) =>
			{
				bool ok = true;
				string errors = string.Empty;
				if (response.HasErrors)
				{
					if (!response.Errors.ContainsKey("PERMISSION_REQUIRED"))
					{
						ok = false;
					}

					// At most one popup is shown, checked in this order: TOO_MANY_REQUESTS, then
					// RECENTLY_KICKED, then QUARANTINE. QUARANTINE is shown with the STORE_ERROR
					// text.
					if (ErrorMessageManager.Instance != null)
					{
						if (response.Errors.ContainsKey("TOO_MANY_REQUESTS"))
						{
							ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("TOO_MANY_REQUESTS"), true);
						}
						else if (response.Errors.ContainsKey("RECENTLY_KICKED"))
						{
							ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("RECENTLY_KICKED"), true);
						}
						else if (response.Errors.ContainsKey("QUARANTINE"))
						{
							ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("STORE_ERROR"), true);
						}
					}

					// errors stays empty on success and holds the raw error JSON otherwise.
					errors = response.Errors.JSON;
				}

				if (_callback != null)
				{
					_callback(ok, errors);
				}
			});
	}

	/// <summary>
	/// The team id is sent both as the request field and in script data, so the server script can
	/// read it as well.
	/// </summary>
	public void LeaveClan(string teamId, Action<bool> callback)
	{
		new LeaveTeamRequest()
			.SetTeamId(teamId)
			.SetTeamType("CLAN")
			.SetScriptData(new GSRequestData().Add("teamId", teamId))
			.Send((response) =>
            {
                if (response.HasErrors)
                {

                }

                if (callback != null)
                {
                    callback(!response.HasErrors);
                }
            });
	}

	/// <summary>
	/// Removal is done by a server event. The callback receives only the success flag.
	/// </summary>
	public void KickPlayerFromClan(string teamId, string targetPlayerId, Action<bool> callback)
	{
		new LogEventRequest_KICK_FROM_CLAN().Set_teamID(teamId)
											.Set_targetPlayerID(targetPlayerId)
											.Send((response) =>
											{
												if (response.HasErrors)
												{

												}

												if (callback != null)
												{
													callback(!response.HasErrors);
												}
											});
	}

	/// <summary>
	/// The role is sent as the enum member's name, and GetMyClan parses it back with Enum.Parse.
	/// Renaming a ClanRole member therefore changes the stored value and breaks that parsing.
	/// </summary>
	public void SetClanRole(string teamId, string targetPlayerId, ClanRole roleEnum, Action<bool> callback)
	{
		new LogEventRequest_SET_CLAN_ROLE().Set_teamId(teamId)
										   .Set_targetPlayerId(targetPlayerId)
										   .Set_role(roleEnum.ToString())
										   .Send((response) =>
										   {
											   if (response.HasErrors)
											   {

											   }

											   if (callback != null)
											   {
												   callback(!response.HasErrors);
											   }
										   });
	}

    /// <summary>
    /// Only CLAN_WAR_ACTIVE produces a popup. Any other error reaches the caller only as false.
    /// </summary>
    public void DropClan(string teamId, Action<bool> callback)
    {
        new DropTeamRequest()
            .SetTeamId(teamId)
            .SetTeamType("CLAN")
            .Send((response) =>
            {
                if (response.HasErrors)
                {
                    if (response.Errors.ContainsKey("CLAN_WAR_ACTIVE"))
                    {
                        ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("ERROR_CANT_DROP_CLAN"), true);
                    }
                }

                if (callback != null)
                {
                    callback(!response.HasErrors);
                }
            });
    }

    /// <summary>
    /// leaveClanOnSuccess is sent as 1 or 0, and the server event performs the leave itself.
    /// </summary>
    public void MigrateClanMaster(string teamId, string targetPlayerId, bool leaveClanOnSuccess, Action<bool> callback)
	{
		new LogEventRequest_MIGRATE_CLAN_MASTER().Set_teamID(teamId)
												 .Set_targetPlayerID(targetPlayerId)
												 .Set_leaveClanOnSuccess(leaveClanOnSuccess ? 1 : 0)
												 .Send((response) =>
												 {
													 if (response.HasErrors)
													 {

													 }

													 if (callback != null)
													 {
														 callback(!response.HasErrors);
													 }
												 });
	}

	/// <summary>
	/// Every field is sent on each call, so callers must pass the current values for settings they
	/// are not changing. isOpen is sent as 1 or 0.
	/// </summary>
	public void ModifyClanData(string teamId, string teamName, string description, string bannerBase64, bool isOpen, int minFame, string language, Action<bool> callback)
	{
		new LogEventRequest_MODIFY_CLAN_DATA().Set_teamID(teamId)
											  .Set_teamName(teamName)
											  .Set_teamDescription(description)
											  .Set_banner(bannerBase64)
											  .Set_isOpen(isOpen ? 1 : 0)
											  .Set_minFame(minFame)
											  .Set_languageCode(language)
											  .Send((response) =>
											  {
												  if (response.HasErrors)
												  {

												  }

												  if (callback != null)
												  {
													  callback(!response.HasErrors);
												  }
											  });
	}

	/// <summary>
	/// Sends lastEventSeen. If the server answers upToDate, Clan.Current is returned without
	/// parsing anything. Otherwise a Clan is built from the CLAN entry in "teams" plus the
	/// clan-wide "extra" block. A failed request gives (null, false). A successful reply with no
	/// CLAN team, or without teams or extra, gives (null, true).
	/// </summary>
	public void GetMyClan(long lastEventSeen, Action<Clan, bool> callback)
	{
		new LogEventRequest_GET_MY_TEAM().Set_lastEventSeen(lastEventSeen)
										 .Send((response) =>
										 {
											 Clan team = null;
											 bool success;

											 if (!response.HasErrors)
											 {
												 success = true;

												 // On success ScriptData is used without a null
												 // check.
												 GSData data = response.ScriptData;

												 GSData extraData = data.GetGSData("extra");
												 List<GSData> teams = data.GetGSDataList("teams");

												 bool upToDate = data.GetBoolean("upToDate") ?? false;
												 if (upToDate)
												 {
													 team = Clan.Current;
												 }
												 else
												 {
													 if (teams != null && extraData != null)
													 {
														 // extraData is shared by all teams. If more than one
														 // CLAN team arrives, each one rebuilds team and the
														 // last one is returned.
														 for (int i = 0; i < teams.Count; ++i)
														 {
															 GSData teamData = teams[i];
															 string teamType = teamData.GetString("teamType");
															 if (teamType == "CLAN")
															 {
																 string banner = extraData.GetString("banner");
																 string teamDescription = extraData.GetString("description");
																 string languageCode = extraData.GetString("language");
																 // minRank, isOpen, totalRank and totalPower must be
																 // present, because .Value throws
																 // InvalidOperationException inside the callback
																 // otherwise. The fields read with ?? default to 0 or
																 // false instead.
																 int minFame = extraData.GetInt("minRank").Value;
																 bool isOpen = extraData.GetBoolean("isOpen").Value;
																 int totalRank = extraData.GetInt("totalRank").Value;
																 int totalPower = extraData.GetInt("totalPower").Value;
																 int totalPrestige = extraData.GetInt("totalPrestige") ?? 0;
																 ClanWarState warState = (ClanWarState)(extraData.GetInt("clanWarState") ?? 0);
																 int teamXP = extraData.GetInt("xp") ?? 0;
																 int level = extraData.GetInt("level") ?? 0;
																 float activity = extraData.GetFloat("activity") ?? 0;
																 float longitude = extraData.GetFloat("longitude") ?? 0;
																 int matchmakingPower = extraData.GetInt("matchmakingPower") ?? 0;
																 int weightedPower = extraData.GetInt("weightedPower") ?? 0;
																 bool hasUnseenMessages = extraData.GetBoolean("hasUnseenMessages") ?? false;
																 int warWins = extraData.GetInt("warWins") ?? 0;
																 bool teamQuarantined = extraData.GetBoolean("quarantine") ?? false;
																 int clanFame = extraData.GetInt("clanFame") ?? 0;

																 long lastEvent = extraData.GetLong("lastEvent") ?? 0;
																 // A missing nextWar becomes EpochToDateTime(0).
																 DateTime nextWar = EpochToDateTime(extraData.GetLong("nextWar") ?? 0);

																 List<GSData> rolesData = extraData.GetGSDataList("roles");
																 List<GSData> membersData = teamData.GetGSDataList("members");

																 GSData ownerData = teamData.GetGSData("owner");
																 string ownerId = ownerData.GetString("id");
																 string ownerName = ownerData.GetString("displayName");

																 string teamName = teamData.GetString("teamName");
																 string teamId = teamData.GetString("teamId");
																 // time must also be present. Differences against it
																 // give each member's days since last activity.
																 double serverTime = extraData.GetDouble("time").Value;
																 // These player lists are parallel to the members
																 // array and are indexed by member position.
																 List<int> levelList = extraData.GetIntList("playerLevel");
																 List<int> fameList = extraData.GetIntList("playerFame");
																 List<int> powerList = extraData.GetIntList("playerPower");
																 List<int> iconList = extraData.GetIntList("playerIcon");

																 List<double> activityList = extraData.GetDoubleList("playerActivity");
																 team = new Clan(teamId, teamName, ownerId, ownerName, banner, teamDescription, languageCode, minFame, isOpen, totalRank, totalPower, 0,
																	 totalPrestige, warState, teamXP, level, activity, longitude, matchmakingPower, weightedPower, warWins, clanFame);

																 team.lastEvent = lastEvent;
																 team.nextWar = nextWar;
																 team.quarantine = teamQuarantined;

																 int membersCount = membersData.Count;
																 // Members are added only when levelList is at least
																 // as long as members. The fame, power, icon and
																 // activity lists are not length-checked and are
																 // indexed at the same positions.
																 if (levelList.Count >= membersCount)
																 {
																	 for (int memberIndex = 0; memberIndex < membersCount; ++memberIndex)
																	 {
																		 string rPlayerId = membersData[memberIndex].GetString("id");
																		 string rPlayerName = membersData[memberIndex].GetString("displayName");
																		 bool online = membersData[memberIndex].GetBoolean("online").Value;
																		 bool memberQuarantined = membersData[memberIndex].GetBoolean("quarantine") ?? false;

																		 ClanRole memberRole = ClanRole.None;
																		 // The owner always becomes ClanMaster. For anyone
																		 // else, a role string that is not a defined ClanRole
																		 // name leaves the member at None.
																		 if (rPlayerId == ownerId)
																		 {
																			 memberRole = ClanRole.ClanMaster;
																		 }
																		 else
																		 {
																			 if (rolesData != null && rolesData.Count > 0)
																			 {
																				 int rolesCount = rolesData.Count;

																				 for (int rolesIndex = 0; rolesIndex < rolesCount; ++rolesIndex)
																				 {
																					 GSData rolesDataSingleton = rolesData[rolesIndex];

																					 if (rPlayerId == rolesDataSingleton.GetString("playerID"))
																					 {
																						 string roleString = rolesDataSingleton.GetString("role");
																						 if (Enum.IsDefined(typeof(ClanRole), roleString))
																						 {
																							 memberRole = (ClanRole)Enum.Parse(typeof(ClanRole), roleString);
																							 if (memberRole == ClanRole.ClanMaster)//player is not really clanMaster. Only one can be!
																							 {
																								 memberRole = ClanRole.None;
																							 }
																						 }
																					 }
																				 }
																			 }
																		 }

																		 // Members with an empty id are skipped. memberIndex
																		 // still advances, so the parallel lists stay aligned
																		 // with members.
																		 if (!string.IsNullOrEmpty(rPlayerId))
																		 {
																			 // The result is in days. For example, a gap of 1.5 ×
																			 // MS_PER_DAY between serverTime and the member's
																			 // activity value gives 1.5.
																			 float lastLogin = (float)((serverTime - activityList[memberIndex]) / MS_PER_DAY);
																			 ClanMember member = new ClanMember(rPlayerId, rPlayerName, online, memberRole, fameList[memberIndex], levelList[memberIndex], powerList[memberIndex], iconList[memberIndex], lastLogin, memberQuarantined);
																			 team.members.Add(member);
																		 }
																	 }
																 }

																 // The unseen-chat callback fires on every full parse
																 // that reports unseen messages, not only on a
																 // change.
																 if (hasUnseenMessages && unseenChatCallback != null)
																 {
																	 unseenChatCallback();
																 }

																 // This static flag is updated only on full parses.
																 // An upToDate reply leaves it unchanged.
																 UIClanChatButton.unseenMessages = hasUnseenMessages;
															 }
														 }
													 }
												 }
											 }
											 else
											 {
												 success = false;
											 }

											 if (callback != null)
											 {
												 callback(team, success);
											 }
										 });
	}

	/// <summary>
	/// Returns one page of clans, pageSize entries from skip, optionally filtered by name. Each
	/// Clan carries summary data and placeholder members, and closed clans are marked when a recent
	/// join request of ours exists.
	/// </summary>
	public void FindClans(string nameFilter, int pageSize, int skip, bool includePrivate, Action<List<Clan>, bool> callback)
	{
		LogEventRequest_GET_CLAN_LIST clanListRequest = new LogEventRequest_GET_CLAN_LIST();
		clanListRequest.Set_entryCount(pageSize);
		clanListRequest.Set_offset(skip);
		if (!string.IsNullOrEmpty(nameFilter))
		{
			clanListRequest.Set_nameFilter(nameFilter);
		}
		else
		{
			// An empty filter is sent as "null", matching the other requests here.
			clanListRequest.Set_nameFilter("null");
		}

		clanListRequest.Send((response =>
										   {
											   var _listOfTeams = new List<Clan>();

											   if (!response.HasErrors)
											   {
												   GSData response_BaseData = response.BaseData;

												   GSData response_ScriptData = response.ScriptData;
												   if (response_ScriptData != null)
												   {
													   GSData extraData = response_ScriptData.GetGSData("extraData");
													   List<GSData> joinRequestsList = response_ScriptData.GetGSDataList("joinRequests");
													   List<GSData> response_ScriptData_teams = response_ScriptData.GetGSDataList("teams");
													   if (response_ScriptData_teams != null)
													   {
														   List<string> teamIdsWithCurrentRequest = new List<string>();
														   bool hasCurrentRequests = false;
														   if (joinRequestsList != null && joinRequestsList.Count > 0)
														   {
															   for (int i = 0; i < joinRequestsList.Count; i++)
															   {
																   GSData request = joinRequestsList[i];

																   string requestId = request.GetString("teamID");
																   // The cast throws if a request lacks "time". The
																   // value is milliseconds since the Unix epoch.
																   long dateMs = (long)request.GetLong("time");
																   double dateLong = Convert.ToDouble(dateMs);
																   // Converts those milliseconds to a UTC DateTime, so
																   // a value of 0 maps to the epoch itself.
																   DateTime requestTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(dateLong);

																   float daysFrom = (float)(DateTime.UtcNow - requestTime).TotalDays;
																   // A request counts as still pending while its age in
																   // days is below JOIN_REQUEST_COOLDOWN_DAYS. For
																   // example, a 0.5-day-old request counts when that
																   // constant is 1.
																   if (daysFrom < JOIN_REQUEST_COOLDOWN_DAYS)//our reqests are only 1 day
																   {
																	   teamIdsWithCurrentRequest.Add(requestId);
																	   hasCurrentRequests = true;
																   }
															   }
														   }

														   for (int i = 0; i < response_ScriptData_teams.Count; i++)
														   {
															   GSData response_ScriptData_team = response_ScriptData_teams[i];

															   string teamType = response_ScriptData_team.GetString("teamType");
															   GSData ownerData = response_ScriptData_team.GetGSData("owner");

															   // Teams of another type, or teams without an owner
															   // block, are left out of the page.
															   if (teamType == "CLAN" && ownerData != null)
															   {
																   string teamName = response_ScriptData_team.GetString("teamName");
																   string teamId = response_ScriptData_team.GetString("teamId");

																   string ownerId = ownerData.GetString("id");
																   string ownerName = ownerData.GetString("displayName");

																   // Teams that have no entry keyed by their id in
																   // extraData are also left out.
																   if (extraData.ContainsKey(teamId))
																   {
																	   GSData response_ScriptData_team_extraData = extraData.GetGSData(teamId);

																	   string description = response_ScriptData_team_extraData.GetString("description");
																	   string languageCode = response_ScriptData_team_extraData.GetString("language");
																	   bool isOpen = response_ScriptData_team_extraData.GetBoolean("isOpen").Value;
																	   string banner = response_ScriptData_team_extraData.GetString("banner");
																	   int minFame = response_ScriptData_team_extraData.GetInt("minRank") ?? 0;
																	   int totalPower = response_ScriptData_team_extraData.GetInt("totalPower") ?? 0;
																	   int totalRank = response_ScriptData_team_extraData.GetInt("totalRank") ?? 0;
																	   int memberCount = response_ScriptData_team_extraData.GetInt("memberCount") ?? 0;
																	   int teamXP = response_ScriptData_team_extraData.GetInt("xp") ?? 0;

																	   // List results only fill summary fields. War, level,
																	   // activity and power details are zeroed and need
																	   // GetMyClan-style data.
																	   Clan team = new Clan(teamId, teamName, ownerId, ownerName, banner, description, languageCode, minFame, isOpen,
																		   totalRank, totalPower, 0, 0, ClanWarState.None, teamXP, 0, 0, 0, 0, 0, 0, 0);

																	   team.members = new List<ClanMember>();
																	   // A pending request is flagged only on closed clans,
																	   // since open clans are joined directly.
																	   if (hasCurrentRequests && !team.isOpen && teamIdsWithCurrentRequest.Contains(teamId))
																	   {
																		   team.joinRequestPending = true;
																	   }
																	   // memberCount blank ClanMember objects are added so
																	   // that members.Count reflects the clan size. They
																	   // carry no player data.
																	   for (int memberIndex = 0; memberIndex < memberCount; memberIndex++)
																	   {
																		   ClanMember currentMemberCheck = new ClanMember();
																		   team.members.Add(currentMemberCheck);
																	   }
																	   _listOfTeams.Add(team);
																   }
															   }
														   }
													   }
												   }
											   }

											   // On error this passes an empty list, not null,
											   // together with false. GetImportantMessages passes
											   // null instead.
											   if (callback != null)
											   {
												   callback(_listOfTeams, !response.HasErrors);
											   }
										   }));
	}
	#endregion
}
