/*
 * Sends orb request and donation events to GameSparks and reports results through optional
 * callbacks. Requesting orbs passes a custom message, quantity and cooldown and returns any
 * REQUEST_PENDING error text. Reading and making donations both return the server's orbsDonated
 * count, or 0 when the request fails or has no ScriptData. Deleting an orb request only works in
 * debug builds or with the developer menu enabled, and the received-orbs callbacks are combined
 * and removed like other multicast delegates.
 */
using System;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

using UnityEngine;

public partial class GameSparksManager : MonoBehaviour {

	public void RequestOrbs(string teamId, string customMessage, int totalRequested, int cooldownMins, Action<bool, string> callback) {
		// An empty custom message is sent as the literal string "null".
		if (string.IsNullOrEmpty(customMessage)) {
			customMessage = "null";
		}
		new LogEventRequest_REQUEST_ORBS()
			.Set_teamId(teamId)
			.Set_customMessage(customMessage)
			.Set_totalRequested(totalRequested)
			.Set_cooldown(cooldownMins)
			.Send((response) => {
				string errorMessage = string.Empty;
				if (response.HasErrors) {
					// Only the REQUEST_PENDING error entry is passed back as text; other failures
					// still report false.
					errorMessage = response.Errors.GetString("REQUEST_PENDING");
				}
				if (callback != null) {
					callback.Invoke(!response.HasErrors, errorMessage);
				}
			});
	}


	public void GetMyOrbDonations(string teamId, string targetPlayerId, Action<int, bool> callback) {

		new LogEventRequest_GET_MY_ORB_DONATIONS()
			.Set_teamId(teamId)
			.Set_targetPlayerId(targetPlayerId)		
			.Send((response) => {

				int orbs = 0;
				if (!response.HasErrors) {
					var data = response.ScriptData;
					if(data != null) {
						// The count comes from the server's ScriptData, not from anything computed
						// on the client.
						orbs = data.GetInt("orbsDonated").Value;
					}
				}

				if (callback != null) {
					callback.Invoke(orbs, !response.HasErrors);
				}

			});
	}

	public void DonateOrbs(string teamId, string targetPlayerId, string messageId, OrbManager.OrbColor orbColor, int orbsDonated, int maxDonations, Action<int, bool> callback) {
		new LogEventRequest_DONATE_ORBS()
			.Set_teamId(teamId)
			.Set_targetPlayerId(targetPlayerId)	
			.Set_messageId(messageId)	
			.Set_orbColor(orbColor.ToString())	
			.Set_orbsDonated(orbsDonated)	
			.Set_maxDonations(maxDonations)	
			.Send((response) => {

				int orbs = 0;
				if (!response.HasErrors) {
					var data = response.ScriptData;
					if (data != null) {
						orbs = data.GetInt("orbsDonated").Value;
					}
				}

				if (callback != null) {
					callback.Invoke(orbs, !response.HasErrors);
				}

			});
	}


	public void DeleteOrbRequest(string teamId, string messageId, Action<bool> callback) {

		// Outside debug builds with the developer menu off, nothing is sent and the callback is
		// never invoked.
		if(Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled) {
			new LogEventRequest_DELETE_ORB_REQUEST()
				.Set_teamId(teamId)
				.Set_messageId(messageId)
				.Send((response) => {
					if (response.HasErrors) {
					}

					if (callback != null) {
						callback.Invoke(!response.HasErrors);
					}
				});

		}
	}

	public void ResetMyOrbRequests(Action<bool> callback) {
		// Sends a parameterless event; the callback only reports whether the server accepted it.
		new LogEventRequest_RESET_MY_ORB_REQUESTS()
			.Send((response) => {
				if (response.HasErrors) {
				}
				if (callback != null) {
					callback.Invoke(!response.HasErrors);
				}
			});
	}

	public void RecievedOrbsListener(ScriptMessage_ORBS_DONATED gsMessage) {
	}

	public void AddRecievedOrbsCallback(Action<OrbDonation> callback) {
		// Handlers combine with +=, so one added twice runs twice.
		recievedOrbsCallback += callback;
	}

	public void RemoveRecievedOrbsCallback(Action<OrbDonation> callback) {
		recievedOrbsCallback -= callback;
	}




}
