/*
 * Sends clan war matchmaking events to the GameSparks backend and reports each outcome through an
 * optional callback once the asynchronous response arrives. Finding a match asks for one opponent
 * within a power delta and treats a ScriptData "Result" of "WAR" as a match. It also shows
 * localized errors for a too-small clan or an active war cooldown before the callback runs.
 * Matching two named clans and cancelling a search only report whether the request succeeded.
 */
using System;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

using UnityEngine;

public partial class GameSparksManager : MonoBehaviour {

	// Find a match
	public void ClanWarsFindAMatch( string teamId, int maxPowerDelta, Action<bool, bool, bool> callback) {
        // Matchmaking power is sent as 0 and exactly one opponent is requested; only maxPowerDelta
        // and the team id come from the caller.
        new LogEventRequest_CLAN_WARS_FIND_A_MATCH()
			.Set_matchmakingPower(0)
			.Set_maxPowerDelta(maxPowerDelta)
			.Set_numberToFind(1)
			.Set_teamId( teamId )
			.Send((response) => {

				bool hasMatch = false;

				if (!response.HasErrors) {
					// See if we have a match
					GSData scriptData = response.ScriptData;
					if (scriptData != null && scriptData.ContainsKey("Result") && scriptData.GetString("Result") == "WAR") {
						// we have a match to war

						hasMatch = true;
					}
			
					
				}
				else {
					if (response.Errors.ContainsKey("MIN_CLAN_SIZE")) {
						ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("ERROR_WAR_MIN_CLAN_SIZE"), true);
					}
					else {
						if (response.Errors.ContainsKey("WAR_COOLDOWN")) {
							// The cooldown is clamped to 0..int.MaxValue-1 so the cast to int
							// below cannot overflow; a missing value counts as 0.
							long cooldown = response.Errors.GetLong("WAR_COOLDOWN") ?? 0;
							if (cooldown < 0) {
								cooldown = 0;
							}
							if (cooldown > int.MaxValue - 1) {
								cooldown = int.MaxValue - 1;
							}

							TimeSpan span = MSToTimeSpan((int)cooldown);
							// Under an hour, minutes are rounded up, so a span of 30.5 minutes
							// shows 31. Otherwise hours are rounded to the nearest whole, so 140
							// minutes gives TotalHours 2.33 and shows 2. Because 59.2 minutes
							// rounds up to 60, it takes the hours branch and shows 1.
							int totalHours = Mathf.RoundToInt((float)span.TotalHours);
							int totalMinutes = Mathf.CeilToInt((float)span.TotalMinutes);

							string msg;
							if (totalMinutes < 60) {
								msg = RebornLocalization.Get("ERROR_WAR_COOLDOWN_MINS", new string[] { totalMinutes.ToString() });
							} else {
								msg = RebornLocalization.Get("ERROR_WAR_COOLDOWN", new string[] { totalHours.ToString() });
							}
							ErrorMessageManager.Instance.ShowError(msg, true);
						}
					}
				}

				if (callback != null) {
					// The raw errors JSON is searched as text, so a match anywhere in the error
					// payload sets this flag, not only an error key.
					bool alreadyInWar = response.HasErrors && response.Errors.JSON.Contains("ALREADY_IN_A_WAR");
					// Arguments are: a war match was found, the request had no errors, and the
					// clan is already in a war.
					callback.Invoke(hasMatch, !response.HasErrors, alreadyInWar);
				}
			});
		
    }

    // Matchmake two clans by their ids
    public void ClanWarsMatchmakeById(string teamId, string targetTeamId, Action<bool> callback) {
        // Pairs two specific clans directly by id instead of searching; the tier is always sent as
        // -1.
        new LogEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS()
            .Set_teamId1(teamId)
            .Set_teamId2(targetTeamId)
            .Set_tier(-1)
            .Send((response) => {

                if (response.HasErrors) {
                }

                if (callback != null) {
                    callback.Invoke(!response.HasErrors);
                }
            });

    }

	// Cancel Find A Match
	public void ClanWarsCancelMatchmaking( string teamId, Action<bool> callback) {
		new LogEventRequest_CLAN_WARS_CANCEL_MATCHMAKING()
			.Set_teamId( teamId )
			.Send((response) => {
				if (response.HasErrors) {
				}

				if (callback != null) {
					callback.Invoke(!response.HasErrors);
				}
			});
		
	}

}
