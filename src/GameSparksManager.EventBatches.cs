/*
 * Sends two GameSparks log-event requests and turns their script-data responses into typed results
 * for callbacks. LogEventBatchList fetches queued batch messages of one type and converts each
 * entry into an OnlineMessage, an OrbDonation or an admin-changes dictionary.
 * LogEventClanWarPostAttackResult posts an attack's points and rewards, then reports the new arena
 * score, the next attack time and whether the points were clamped. Both invoke the callback even
 * on error, passing default values and a false success flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using GameSparks.Core;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;

public partial class GameSparksManager : UnityEngine.MonoBehaviour {
	public delegate void LoggedIn ();

	// Returns the list of messages queued with the provided message type
	// Expected message parameters message type name and callback delegate
	public void LogEventBatchList<T> (string messageType, System.Action<List<T>, bool> callback) where T : class{
		new GameSparks.Api.Requests.LogEventRequest_SENT_BATCH_MESSAGES ().Set_type(messageType).Send ((LogEventResponse response) => {

			var messageList = new List<T> ();

			// Check if the response has any error
			if (!response.HasErrors) {
				var data = response.ScriptData;

				if (data != null) {
					var dataMessages = data.GetGSDataList ("result");

					if (dataMessages != null) {

						// Only the first recovery-data OnlineMessage in server order is kept
						// unconditionally; any later recovery message is kept only if it is
						// already consumed.
						bool foundFirstRecovery = false;

						for (var i = 0; i < dataMessages.Count; i++) {
							// Initialize from batch message data
							var message =  dataMessages [i];
							if (message != null) {
								var messageIdObj = message.GetGSData ("_id");
								var messageId = messageIdObj.GetString ("$oid");
								var messageTypeString = message.GetString ("type");
								// The nullable result is compared with true, so a missing flag
								// counts as false.
								var seen = message.GetBoolean ("seen") == true;
								var consumed = message.GetBoolean ("consumed") == true;

								var form = message.GetGSData ("form");

								var attributeData = form.GetString ("extra");

								// An exception while parsing one entry drops only that entry, and
								// the loop continues with the next.
								try{
									T typedMessage = null;


									if (messageTypeString == "OnlineMessage") {
										// Handle message recovery, and if this isn't the latest recovery, set the returned message to null and move on
										var onlineMessage = GFFSerializator<OnlineMessage>.Deserialize (attributeData, (TypeNameHandling?)null);
										onlineMessage.id = messageId;
										onlineMessage.actionPerformed = consumed;
										onlineMessage.seen = seen;
										typedMessage = onlineMessage as T;

										if (onlineMessage.messageType == OnlineMessageType.TYPE_RECOVERY_DATA) {
											if (foundFirstRecovery == false)
												foundFirstRecovery = true;
											else {
												if (onlineMessage.actionPerformed == false)
													typedMessage = null;
											}
										}
									} else if (messageTypeString == "OrbDonation") {
										var orbDonation = new OrbDonation ();

										// Missing amount or timestamp fields fall back to zero.
										orbDonation.amount = form.GetInt ("orbsDonated") ?? 0;
										orbDonation.timestamp = form.GetLong ("timestamp") ?? 0L;
										orbDonation.id = messageId;

										var orbColor = form.GetString ("orbColor");

										if (orbColor != null && string.IsNullOrEmpty (orbColor) == false){

											// Parse the orb color name and assign the enum color (uses the enum name match)
											orbColor = orbColor.ToUpper ();

											if (System.Enum.IsDefined (typeof(OrbManager.OrbColor), orbColor) == true) {
												orbDonation.orbColor = (OrbManager.OrbColor)System.Enum.Parse (typeof(OrbManager.OrbColor), orbColor);
											}
										}

										// Consumed donations and admin changes are left out, while
										// online messages are returned either way with
										// actionPerformed carrying the consumed flag.
										if (consumed == false)
											typedMessage = orbDonation as T;
									} else if (messageTypeString == "AdminChanges") {
										// -1 marks an absent field, so only present non-negative
										// values enter the dictionary; a form holding only gold 50
										// yields {id, gold: 50}.
										int gems = form.GetInt ("gems") ?? -1;
										int fame = form.GetInt ("fame") ?? -1;
										int wood = form.GetInt ("wood") ?? -1;
										int gold = form.GetInt ("gold") ?? -1;
										int stone = form.GetInt ("stone") ?? -1;
										int iron = form.GetInt ("iron") ?? -1;

										var adminChanges = new Dictionary<string, object> ();

										adminChanges.Add ("id", messageId);

										if(gems >= 0)
											adminChanges.Add ("gems", gems);

										if (fame >= 0)
											adminChanges.Add ("fame", fame);

										if (wood >= 0)
											adminChanges.Add ("wood", wood);

										if (gold >= 0)
											adminChanges.Add ("gold", gold);

										if (stone >= 0)
											adminChanges.Add ("stone", stone);

										if (iron >= 0)
											adminChanges.Add ("iron", iron);

										if (consumed == false)
											typedMessage = adminChanges as T;
									}

									if (typedMessage != null)
										messageList.Add (typedMessage);

								}catch(System.Exception){
								}
							}
						}
					}
				}
			}

			// Finally we range the provided message callback if we have one
			if (callback != null)
				callback (messageList, !response.HasErrors);
		});
	}

	// Posts clan wars result and queries the results on callback for whether it got a score clamped or not
	public void LogEventClanWarPostAttackResult (string teamId, int points, int arenaIndex, int reward1, int reward2, int reward3, System.Action<int, System.DateTime, bool, bool> callback)
	{
		new GameSparks.Api.Requests.LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT ()
			.Set_teamId (teamId)
			.Set_points (points)
			.Set_arenaIndex (arenaIndex)
			.Set_reward1 (reward1)
			.Set_reward2 (reward2)
			.Set_reward3 (reward3)
			.Send ((LogEventResponse response) => {

				// These defaults reach the callback when the request fails or has no script data:
				// score 0 and next attack set to the current UTC time.
				int newScore = 0;
				System.DateTime nextAttack = System.DateTime.UtcNow;
				bool wasClamped = false;

				if(!response.HasErrors) {
					var data = response.ScriptData;

					if (data != null) {
						// The score arrives as a float and is rounded, so 12.6 becomes 13.
						newScore = UnityEngine.Mathf.RoundToInt(data.GetFloat ("ArenaScore") ?? 0f);
						nextAttack = EpochToDateTime (data.GetLong ("NextAttack") ?? 0L);

						// Only the presence of the key matters, not its value.
						if (data.ContainsKey ("POINTS_CLAMPED"))
							wasClamped = true;
					}
				}

				if (callback != null)
					callback (newScore, nextAttack, wasClamped, !response.HasErrors);

			});
	}
}
