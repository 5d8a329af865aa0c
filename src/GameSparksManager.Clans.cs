/*
 * Handles clan requests to GameSparks and turns their responses into Clan, ClanMember and
 * ClanMessage objects for optional callbacks. Clan lookups and leaderboards merge platform team
 * fields from BaseData with a ScriptData "extraData" object keyed by team id, and they build a
 * clan only when its extra data is present. Chat covers sending, deleting and listing team
 * messages. Live chat and deletion messages from the server are routed to clanChatCallback, a
 * multicast delegate that the Add/Remove methods combine. Join request answers and the chat
 * last-seen update are plain events that report success.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

using UnityEngine;

public partial class GameSparksManager : MonoBehaviour {

    /// <summary>
    /// Builds a Clan for each returned team whose type is CLAN and whose id has an entry in
    /// extraData. Any other team is skipped, so a successful call can still return an empty list.
    /// </summary>
    public void FindClanById(string _teamId, Action<List<Clan>, bool> callback) {
        new GetTeamRequest()
            .SetTeamId(_teamId)
            .SetTeamType("CLAN")
            .Send(response => {
				List<Clan> responseData = new List<Clan>();
                if (!response.HasErrors) {
                    GSData baseData = response.BaseData;
                    GSData scriptData = response.ScriptData;

                    // Without ScriptData no clans are built, yet the callback still reports
                    // success because the response had no errors.
                    if (scriptData != null) {
                        GSData extraData = scriptData.GetGSData("extraData");

                        List<GSData> allTeams = baseData.GetGSDataList("teams");
                        if (allTeams != null) {
                            for (int i = 0; i < allTeams.Count; i++) {
                                GSData team = allTeams[i];
                                string teamType = team.GetString("teamType");

                                if (teamType == "CLAN") {
                                     string teamName = team.GetString("teamName");
                                     string teamId = team.GetString("teamId");
                                     GSData owner = team.GetGSData("owner");
                                     List<GSData> members = team.GetGSDataList("members");
                                     string ownerID = owner.GetString("id");
                                     string ownerName = owner.GetString("displayName");

                                    if (extraData != null && extraData.ContainsKey(teamId)) {
                                        GSData teamData = extraData.GetGSData(teamId);
                                        string description = teamData.GetString("description");
                                        string language = teamData.GetString("language");
                                        // A missing isOpen counts as an open clan; missing numeric
                                        // fields default to 0.
                                        bool isOpen = teamData.GetBoolean("isOpen") ?? true;
                                        string bannerIcon = teamData.GetString("banner");
                                        int minRank = teamData.GetInt("minRank") ?? 0;
                                        int totalRank = teamData.GetInt("totalRank") ?? 0;
                                        int totalPower = teamData.GetInt("totalPower") ?? 0;
                                        // Owner power, ranking and war cooldown start at 0 and the
                                        // war state is None here; this request does not fill them
                                        // from the response.
                                        int ownerPower = 0;
                                        int ranking = 0;
                                        ClanWarState warState = ClanWarState.None;
                                        int memberCount = teamData.GetInt("memberCount") ?? 0;
                                        int xp = teamData.GetInt("xp") ?? 0;
                                        int warCooldown = 0;
                                        int warWins = teamData.GetInt("warWins") ?? 0;
                                        int clanFame = teamData.GetInt("clanFame") ?? 0;

                                        List<GSData> roles = teamData.GetGSDataList("roles");

                                        Clan team_clan = new Clan(teamId, teamName, ownerID, ownerName, bannerIcon, description, language, minRank, isOpen, totalRank, totalPower, ranking, ownerPower, warState, xp, warCooldown, 0, 0, 0, 0, warWins, clanFame);
                                        team_clan.members = new List<ClanMember>();

                                        // Role assignments from extraData are consulted only when
                                        // the list exists and has at least one entry.
                                        bool isValidRoles = roles != null && roles.Count > 0;
                                        if (members != null) {
                                            for (int m = 0; m < members.Count; m++) {
                                                GSData member = members[m];
                                                string id = member.GetString("id");

                                                // Members without an id are dropped entirely, so the
                                                // member list can be shorter than the platform's
                                                // list.
                                                if (!string.IsNullOrEmpty(id)) {
                                                    ClanMember c = new ClanMember();
                                                    c.id = id;
                                                    c.name = member.GetString("displayName");
                                                    c.online = member.GetBoolean("online") ?? false;

                                                    GSData memberScriptData = member.GetGSData("scriptData");
                                                    if (memberScriptData != null) {
                                                        c.fame = memberScriptData.GetInt("fame") ?? 0;
                                                        c.level = memberScriptData.GetInt("level") ?? 0;
                                                        c.quarantine = memberScriptData.GetBoolean("quarantine") ?? false;
                                                        c.power = memberScriptData.GetInt("playerPower") ?? 0;
                                                        int lastSeasonIndex = memberScriptData.GetInt("seasonIndex") ?? -1;

                                                        // Quarantined members have their power capped, so
                                                        // 20000 becomes 15000 while 12000 is kept.
                                                        if (c.quarantine && c.power > 15000) {
                                                            c.power = 15000;
                                                        }

                                                        // A missing seasonIndex counts as -1, so whenever
                                                        // the live season index is 0 or more, such a
                                                        // member's fame becomes -1. With live season 5, a
                                                        // member last seen in season 4 also gets -1, while
                                                        // one in season 5 keeps the stored fame.
                                                        if (GameFSM.liveData.seasonIndex >= 0 && GameFSM.liveData.seasonIndex > lastSeasonIndex) {
                                                            c.fame = -1;
                                                        }
                                                    }

                                                    // The team owner is always ClanMaster, whatever the
                                                    // roles list says.
                                                    if (c.id == ownerID) {
                                                        c.role = ClanRole.ClanMaster;
                                                    }
                                                    else if (isValidRoles) {
                                                        // Only the first role entry matching this player is
                                                        // used; the loop stops there even if the role name
                                                        // is not a ClanRole value, which leaves the member's
                                                        // role unchanged.
                                                        for (int r = 0; r < roles.Count; r++) {
                                                            GSData data = roles[r];
                                                            if (data != null) {
                                                                string roleplayerid = data.GetString("playerID");
                                                                string roleName = data.GetString("role");
                                                                if (roleplayerid == c.id) {
                                                                    if (Enum.IsDefined(typeof(ClanRole), roleName)) {
                                                                        ClanRole myrole = ((ClanRole)Enum.Parse(typeof(ClanRole), roleName));
                                                                        // A ClanMaster role on anyone other than the owner
                                                                        // is downgraded to None, so only the owner can be
                                                                        // master.
                                                                        if (myrole == ClanRole.ClanMaster) {
                                                                            myrole = ClanRole.None;
                                                                        }
                                                                        c.role = myrole;
                                                                    }
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    team_clan.members.Add(c);
                                                }
                                            }
                                        }
                                        else {
                                            // When the platform returns no member list, empty
                                            // placeholder members are added so members.Count still
                                            // equals the stored memberCount.
                                            for (int m = 0; m < memberCount; m++) {
                                                team_clan.members.Add(new ClanMember());
                                            }
                                        }

                                        responseData.Add(team_clan);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (response.Errors.ContainsKey("team") && response.Errors.GetString("team") == "INVALID") {
                    if (callback != null) {
                        callback.Invoke(responseData, false);
                    }
                    return;
                }

                if (callback != null) {
                    callback.Invoke(responseData, !response.HasErrors);
                }
            } );
    }

	/// <summary>
	/// Requests one page of pageSize entries from the CLAN_RANKING leaderboard and sends the
	/// player's team id so the server can add extraData. The callback's ranking is -1 on failure.
	/// It is the entry's rank if the team appears in the page. Otherwise it comes from extraData's
	/// playerTeamRanking, defaulting to 0.
	/// </summary>
	public void GetClanLeaderboard(string teamId, int pageSize, Action<List<Clan>, int, bool> callback) {
        new LeaderboardDataRequest_CLAN_RANKING()
            .SetEntryCount(pageSize)
            .SetScriptData(new GSRequestData().Add("teamId", teamId))
			.Send(response => {
				List<Clan> responseData = new List<Clan>();
				int ranking = -1;
				bool success = false;
				bool playerTeamFound = false;

				success = !response.HasErrors;
				if (success) {

					GSData extraData = response.ScriptData.GetGSData("extraData");

					// positioned clan teams retrieved from GS calculations
					List<GSData> teams = response.BaseData.GetGSDataList("data");
					// The entry count is read once into i before the loop starts.
					for (int i = teams.Count, j = 0; j < i; j++) {
						GSData team = teams[j];
						string teamIdFound = team.GetString("teamId");
						string teamName = team.GetString("teamName");
						int teamRank = team.GetInt("rank") ?? 0;
						int totalFame = team.GetInt("LAST-totalFame") ?? 0;
						int xp = team.GetInt("LAST-xp") ?? 0;

						int totalPower = 0;
						string bannerIcon = string.Empty;
						int memberCount = 1;
						bool isValidClan = false;
						if (extraData != null) {
							// scriptData with data not retrieved from GS calculations, we retrieved it with a different call to get all the teamData					
							GSData teamData = extraData.GetGSData(teamIdFound);
							// A leaderboard entry becomes a clan only if its extraData holds
							// totalPower, banner and memberCount, and the member count is above 0.
							// Other entries still count toward finding the player's rank.
							if (teamData != null && teamData.ContainsKey("totalPower") && teamData.ContainsKey("banner") && teamData.ContainsKey("memberCount")) {
								totalPower = teamData.GetInt("totalPower") ?? 0;
								bannerIcon = teamData.GetString("banner");
								memberCount = teamData.GetInt("memberCount") ?? 0;
								if (memberCount > 0) {
									isValidClan = true;
								}
							}
						}

						// The player's team is matched by id on every entry, whether or not that
						// entry passes the validity check above.
						if (teamIdFound == teamId) {
							// found in clan ranking
							ranking = teamRank;
							playerTeamFound = true;
						}

						if (isValidClan) {
							// valid clan, eg member count > 0
							Clan newClanTeam = new Clan(teamIdFound, teamName, null, null, bannerIcon, null, null, 0, true, totalFame, totalPower, teamRank, 0, ClanWarState.None, xp, 0);
							// Placeholder members make members.Count match memberCount, e.g. 12
							// empty ClanMember objects for memberCount 12.
							for (int m = 0; m < memberCount; m++) {
								newClanTeam.members.Add(new ClanMember());
							} // for each in list
							responseData.Add(newClanTeam);
						} // a valid clan anyway
					} // for each in list

					// If extraData is absent and the team is not on the page, the ranking stays -1
					// and Clan.Current is not appended.
					if (!playerTeamFound && extraData != null) {
						// team not found in ranking calculations, so show as ranking 0 meaning not ranking up 
						ranking = extraData.GetInt("playerTeamRanking") ?? 0;
						if (Clan.Current != null) {
							// The player's current clan is appended after the ranked clans, so it
							// appears last in the list.
							responseData.Add(Clan.Current);
						}
					}
				}


				if (callback != null) {
					callback.Invoke(responseData, ranking, success);
				}

			});
	}

	/// <summary>
	/// Same flow as GetClanLeaderboard but against the CLAN_RANKING_QUARANTINE leaderboard; the
	/// parsing is duplicated line for line, so a change to one needs the same change in the other.
	/// </summary>
	public void GetClanLeaderboardQuarantine(string teamId, int pageSize, Action<List<Clan>, int, bool> callback) {
        new LeaderboardDataRequest_CLAN_RANKING_QUARANTINE()
            .SetEntryCount(pageSize)
			.SetScriptData(new GSRequestData().Add("teamId", teamId))
			.Send(response => {
				List<Clan> responseData = new List<Clan>();
				int ranking = -1;
				bool success = false;
				bool playerTeamFound = false;

				success = !response.HasErrors;
				if (success) {

					GSData extraData = response.ScriptData.GetGSData("extraData");

					// positioned clan teams retrieved from GS calculations
					List<GSData> teams = response.BaseData.GetGSDataList("data");
					for (int i = teams.Count, j = 0; j < i; j++) {
						GSData team = teams[j];
						string teamIdFound = team.GetString("teamId");
						string teamName = team.GetString("teamName");
						int teamRank = team.GetInt("rank") ?? 0;
						int totalFame = team.GetInt("LAST-totalFame") ?? 0;
						int xp = team.GetInt("LAST-xp") ?? 0;

						int totalPower = 0;
						string bannerIcon = string.Empty;
						int memberCount = 1;
						bool isValidClan = false;
						if (extraData != null) {
							// scriptData with data not retrieved from GS calculations, we retrieved it with a different call to get all the teamData					
							GSData teamData = extraData.GetGSData(teamIdFound);
							// Same validity rule: totalPower, banner and memberCount must all be
							// present, and memberCount must be positive.
							if (teamData != null && teamData.ContainsKey("totalPower") && teamData.ContainsKey("banner") && teamData.ContainsKey("memberCount")) {
								totalPower = teamData.GetInt("totalPower") ?? 0;
								bannerIcon = teamData.GetString("banner");
								memberCount = teamData.GetInt("memberCount") ?? 0;
								if (memberCount > 0) {
									isValidClan = true;
								}
							}
						}

						if (teamIdFound == teamId) {
							// found in clan ranking
							ranking = teamRank;
							playerTeamFound = true;
						}

						if (isValidClan) {
							// valid clan, eg member count > 0
							Clan newClanTeam = new Clan(teamIdFound, teamName, null, null, bannerIcon, null, null, 0, true, totalFame, totalPower, teamRank, 0, ClanWarState.None, xp, 0);
							for (int m = 0; m < memberCount; m++) {
								newClanTeam.members.Add(new ClanMember());
							} // for each in list
							responseData.Add(newClanTeam);
						} // a valid clan anyway
					} // for each in list

					// When the team is missing from the page, the fallback ranking and the
					// appended Clan.Current work as in the regular leaderboard.
					if (!playerTeamFound && extraData != null) {
						// team not found in ranking calculations, so show as ranking 0 meaning not ranking up 
						ranking = extraData.GetInt("playerTeamRanking") ?? 0;
						if (Clan.Current != null) {
							responseData.Add(Clan.Current);
						}
					}
				}


				if (callback != null) {
					callback.Invoke(responseData, ranking, success);
				}

			});
	}




	/// <summary>
	/// Posts a message to the CLAN team chat; other members receive it through the platform's team
	/// chat message, which TeamChatListener handles.
	/// </summary>
	public void SendClanChat(string teamId, string message, Action<bool> callback) {
        new SendTeamChatMessageRequest()
            .SetTeamId(teamId)
            .SetTeamType("CLAN")
            .SetMessage(message)
            .Send((response) => {
                if (response.HasErrors) {
                }

				if (callback != null) {
					callback.Invoke(!response.HasErrors );
				}
			});
	}

	/// <summary>
	/// Deletion goes through a custom event carrying the message id, not a built-in chat request.
	/// </summary>
	public void DeleteClanChat(string teamId, string messageId, Action<bool> callback) {

        new LogEventRequest_CLAN_CHAT_DELETE_MESSAGE()
			.Set_teamId( teamId )
			.Set_messageId( messageId )
			.Send((response) => {
				if (response.HasErrors) {
				}

                if (callback != null) {
					callback.Invoke(!response.HasErrors);
				}
			});
	}



	/// <summary>
	/// The server returns the newest messages first, and the loop reverses them, so the resulting
	/// list runs from oldest to newest.
	/// </summary>
	public void GetClanChat(string teamId, int pageSize, Action<List<ClanMessage>, bool> callback) {
        new ListTeamChatRequest()
            .SetTeamId(teamId)
            .SetTeamType("CLAN")
            .SetEntryCount(pageSize)
            .Send((response) => {
			
				// Messages are listed from most recent first

				List<ClanMessage> responseData = new List<ClanMessage>();

                if (!response.HasErrors) {
                    List<GSData> messages = response.BaseData.GetGSDataList("messages");
                    if (messages != null) {
                        int count = messages.Count;
                        if (count > 0) {

                            // iterate backwards so most recent are added at the end of the chat (bottom)
                            for (int i = count - 1; i >= 0; i--) {

                                GSData message = messages[i];
                                string who = message.GetString("who");
                                string chatMessage = message.GetString("message");
                                string fromId = message.GetString("fromId");
                                string chatMessageId = message.GetString("id");

                                // The timestamp is milliseconds since the Unix epoch, converted to
                                // a UTC DateTime; a value of 90000 is 90 seconds after the epoch.
                                long when = message.GetLong("when").Value;
                                DateTime date = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                                date = date.AddMilliseconds(when);

                                responseData.Add(new ClanMessage(who, chatMessage, fromId, chatMessageId, date));

                            }

                        }
                    }
                }

                if (callback != null) {
					callback.Invoke(responseData, !response.HasErrors);
				}
			});
	}

	/// <summary>
	/// Only CLAN team chat is forwarded; messages for other team types are ignored. The message is
	/// built without a timestamp.
	/// </summary>
	public void TeamChatListener(TeamChatMessage gsMessage) {
		string teamType = gsMessage.TeamType;
		switch (teamType) {
			case "CLAN":
				if (clanChatCallback != null) {
					clanChatCallback.Invoke(new ClanMessage(gsMessage.Who, gsMessage.Message, gsMessage.FromId, gsMessage.ChatMessageId));
				}
				break;
		}
	}

	public void ChatDeletedListener(ScriptMessage_CHAT_DELETED gsMessage) {
		if (clanChatCallback != null) {
			// A deletion is sent as a chat message whose text is a system prefix followed by the
			// deleted message id, with no sender, so it travels through the same clanChatCallback
			// as new messages.
			string message = "#SYSTEM#CHAT_DELETED#" + gsMessage.Data.GetString("messageId");
			clanChatCallback.Invoke(new ClanMessage(null, message, null, null));
		}
	}

	public void AddClanChatCallback(Action<ClanMessage> callback) {
		// Combining with += means adding the same handler twice makes it run twice per message.
		clanChatCallback += callback;
	}

	public void RemoveClanChatCallback(Action<ClanMessage> callback) {
		// Removing a handler that was never added leaves the delegate unchanged.
		clanChatCallback -= callback;
	}

	public void AddUnseenClanChatCallback(Action callback) {
		unseenChatCallback += callback;
	}

	public void RemoveUnseenClanChatCallback(Action callback) {
		unseenChatCallback -= callback;
	}

	public void JoinRequestAccepted(string teamId, string targetPlayerId, string messageId, string additional, Action<bool, string> callback) {
		LogEventRequest_JOIN_REQUEST_ACCEPTED request = new LogEventRequest_JOIN_REQUEST_ACCEPTED();
		request.Set_teamId(teamId);
		request.Set_targetPlayerId(targetPlayerId);
		request.Set_messageId(messageId);
		// An empty or null extra value is sent as the literal string "null".
		if (string.IsNullOrEmpty(additional)) {
			additional = "null";
		}
		request.Set_additional(additional);
		request.Send((response) => {
			string errorMessage = string.Empty;
			if (response.HasErrors) {
				// On failure the whole errors object is returned as raw JSON text for the caller
				// to inspect.
				errorMessage = response.Errors.JSON;
			}

			if (callback != null) {
				callback.Invoke(!response.HasErrors, errorMessage);
			}
		});
	}

	public void JoinRequestRejected(string teamId, string targetPlayerId, string messageId, string additional, Action<bool> callback) {
		LogEventRequest_JOIN_REQUEST_REJECTED request = new LogEventRequest_JOIN_REQUEST_REJECTED();
		request.Set_teamId(teamId);
		request.Set_targetPlayerId(targetPlayerId);
		request.Set_messageId(messageId);
		// Empty extra data is replaced with the literal string "null", as in JoinRequestAccepted.
		if (string.IsNullOrEmpty(additional)) {
			additional = "null";
		}
		request.Set_additional(additional);
		request.Send((response) => {
			if (response.HasErrors) {
			}

			if (callback != null) {
				callback.Invoke(!response.HasErrors);
			}
		});
	}

	/// <summary>
	/// Sends a parameterless event; the server works out which player and team to update.
	/// </summary>
	public void UpdateChatLastSeenDate(Action<bool> callback) {
		new LogEventRequest_CLAN_CHAT_UPDATE_LAST_SEEN()
			.Send((response) => {
				if (response.HasErrors) {
				}

				if (callback != null) {
					callback.Invoke(!response.HasErrors);
				}
			});
	}
}
