/*
 * Sends clan war requests to GameSparks and turns each response's script data into war, arena,
 * attacker and history objects, which it hands to the caller's callback along with a success flag.
 * Each method builds a typed LogEventRequest, sets its fields, sends it, and parses the reply
 * inside the response lambda. Missing numeric fields fall back to defaults through ??, so partial
 * data still produces an object. Epoch values go through EpochToDateTime. Posting an attack result
 * first runs CheckSeasonEnd and sends its own request only from inside that callback. Match setup
 * works the other way round, packing arena configs into a GSData object keyed by arena index.
 */
using System;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System.Text;
using GameSparks.Core;
using System.Collections.Generic;
using UnityEngine;

public partial class GameSparksManager : MonoBehaviour {

  #region Clan Wars

  /// <summary>
  /// The callback gets the parsed war, a success flag (the negation of HasErrors) and an ending
  /// flag. The war is null when the response has errors or carries no script data. Extra data is
  /// parsed only when the server marks the war as detailed.
  /// </summary>
  public void ClanWarsGetDetails (string teamId, long lastEventSeen,
      System.Action<ClanWarDetails, bool, bool> callback) {
    var request = new LogEventRequest_CLAN_WARS_GET_DETAILS ();
    request.Set_teamId (teamId);
    request.Set_lastEventSeen (lastEventSeen);
    request.Send (response => {
      ClanWarDetails war = null;
      if (!response.HasErrors) {
        var sd = response.ScriptData;
        if (sd != null) {
          war = new ClanWarDetails ();
          war.yourScore = sd.GetIntSafe ("YourScore") ?? 0;
          war.enemyScore = sd.GetIntSafe ("EnemyScore") ?? 0;
          war.xp = sd.GetIntSafe ("XP") ?? 0;
          war.fame = sd.GetIntSafe ("Fame") ?? 0;
          war.reward1 = sd.GetIntSafe ("reward1") ?? 0;
          war.reward2 = sd.GetIntSafe ("reward2") ?? 0;
          war.reward3 = sd.GetIntSafe ("reward3") ?? 0;
          // TimeLeft is read as an int and passed to MSToTimeSpan. A missing value becomes 0
          // before the conversion.
          war.timeLeft = MSToTimeSpan (sd.GetIntSafe ("TimeLeft") ?? 0);
          war.lastHeartbeat = EpochToDateTime (sd.GetLongSafe ("LastHeartbeat") ?? 0);
          // GetBoolean returns a nullable value, so an absent IsDetailed counts as false and the
          // whole Details block below is skipped.
          war.isDetailed = (sd.GetBoolean ("IsDetailed") ?? false);
          war.isParticipant = (sd.GetBoolean ("IsParticipant") ?? false);

          if (war.isDetailed) {
            ClanWarDetails.ExtraData ed = new ClanWarDetails.ExtraData ();
            var details = sd.GetGSData ("Details");
            ed.ownerTeamId = details.GetString ("ownerTeamID");
            ed.warStartedAt = EpochToDateTime (details.GetLongSafe ("warStartedAt") ?? 0);
            ed.endDate = EpochToDateTime (details.GetLongSafe ("endDate") ?? 0);
            ed.lastEventEpoch = details.GetLongSafe ("lastEvent") ?? 0;
            // The war-wide dead zone (default 10) and clamp (default 50) also serve as fallbacks
            // for each arena's per-side values in the arena loop. That is why they must be parsed
            // before it.
            ed.deadZone = details.GetIntSafe ("deadZone") ?? 10;
            ed.clamp = details.GetIntSafe ("clamp") ?? 50;
            ed.compatVersion = details.GetIntSafe ("compatVersion") ?? 0;
            ed.tier = details.GetIntSafe ("tier") ?? 0;
            ed.yourXP = details.GetIntSafe ("yourXP") ?? 0;
            ed.yourFame = details.GetIntSafe ("yourFame") ?? 0;
            ed.maxXP = details.GetIntSafe ("maxXP") ?? 0;
            ed.maxFame = details.GetIntSafe ("maxFame") ?? 0;
            List<GSData> teams = details.GetGSDataList ("teams");
            List<GSData> arenas = details.GetGSDataList ("arenas");
            // Teams and arenas are filled only when both lists are present. If either one is
            // missing, neither list is populated.
            if (teams != null && arenas != null) {
              for (int i = 0; i < teams.Count; i++) {
                var t = teams [i];
                ClanWarDetails.WarTeamData team = new ClanWarDetails.WarTeamData ();
                team.teamId = t.GetString ("id");
                team.teamName = t.GetString ("teamName");
                team.bannerBase64 = t.GetString ("banner");
                team.warPoints = t.GetIntSafe ("warPoints") ?? 0;
                team.totalRank = t.GetIntSafe ("totalRank") ?? 0;
                team.totalPrestige = t.GetIntSafe ("totalPrestige") ?? 0;
                team.memberCount = t.GetIntSafe ("memberCount") ?? 0;
                team.xp = t.GetIntSafe ("xp") ?? 0;
                var orders = t.GetGSData ("orders");
                if (orders != null) {
                  // Orders come as an object keyed by arbitrary strings rather than a list; a value
                  // that is not an object is skipped. Order follows dictionary enumeration, not
                  // server order.
                  Dictionary<string, object> orderBasedata = (Dictionary<string,object>)orders.BaseData;
                  foreach (var orderKey in orderBasedata.Keys) {
                    GSData order = orders.GetGSData (orderKey);
                    if (order != null) {
                      ClanWarDetails.WarOrder orderData = new ClanWarDetails.WarOrder ();
                      orderData.playerId = order.GetString ("playerId");
                      orderData.orderType = order.GetIntSafe ("orderType") ?? 0;
                      orderData.targetIndex = order.GetIntSafe ("targetIndex") ?? 0;
                      orderData.extraData = order.GetString ("extraData");
                      orderData.time = EpochToDateTime (order.GetLongSafe ("time") ?? 0);
                      team.orders.Add (orderData);
                    }
                  }
                }
                // Teams are appended in server list order, so an index into ed.teams matches the
                // server's index.
                ed.teams.Add (team);
              }
              for (int i = 0; i < arenas.Count; i++) {
                var arena = arenas [i];
                ClanWarDetails.WarArenaData arenaData = new ClanWarDetails.WarArenaData ();
                arenaData.score = arena.GetIntSafe ("score") ?? 0;
                // Here a missing multiplier defaults to 1.0. ClanWarsGetArenaDetails instead
                // defaults the base multiplier to 0.0.
                arenaData.multiplier = arena.GetFloat ("multiplier") ?? 1.0f;
                arenaData.nextAttack = EpochToDateTime (arena.GetLongSafe ("nextAttack") ?? 0);
                arenaData.lastStateChange = EpochToDateTime (arena.GetLongSafe ("lastStateChange") ?? 0);
                arenaData.multiplier1 = arena.GetFloat ("multiplier1") ?? 1.0f;
                arenaData.multiplier2 = arena.GetFloat ("multiplier2") ?? 1.0f;
                // Per-side values fall back to the war-wide ones. For example, if an arena omits
                // clamp1 and Details sent clamp 40, clamp1 becomes 40. If Details also omitted
                // clamp, it becomes 50.
                arenaData.clamp1 = arena.GetIntSafe ("clamp1") ?? ed.clamp;
                arenaData.clamp2 = arena.GetIntSafe ("clamp2") ?? ed.clamp;
                arenaData.deadZone1 = arena.GetIntSafe ("deadZone1") ?? ed.deadZone;
                arenaData.deadZone2 = arena.GetIntSafe ("deadZone2") ?? ed.deadZone;
                arenaData.heat1 = arena.GetIntSafe ("heat1") ?? 0;
                arenaData.heat2 = arena.GetIntSafe ("heat2") ?? 0;
                ed.arenas.Add (arenaData);
              }
            }
            war.extraData = ed;
          }
        }
      }
      if (callback != null) {
        bool ending = false;
        // The ending flag is read only from a successful response that has script data containing
        // ENDING. In every other case it stays false.
        if (!response.HasErrors && response.ScriptData != null && response.ScriptData.ContainsKey ("ENDING")) {
          ending = response.ScriptData.GetBoolean ("ENDING") ?? false;
        }
        // The war can be null while the success flag is true, which happens when the response has
        // no errors but also no script data.
        callback (war, !response.HasErrors, ending);
      }
    });
  }

  /// <summary>
  /// Fetches a single arena. The callback receives null with a true success flag when the server
  /// reports the arena as up to date, or when there is no result object.
  /// </summary>
  public void ClanWarsGetArenaDetails (string teamId, int arenaIndex, long lastEventSeen, System.Action<ClanWarDetails.WarArenaData, bool> callback) {
    var request = new LogEventRequest_CLAN_WARS_GET_ARENA_DETAILS ();
    request.Set_teamId (teamId);
    request.Set_arenaIndex (arenaIndex);
    request.Set_lastEventSeen (lastEventSeen);
    request.Send (response => {
      ClanWarDetails.WarArenaData detailedArena = null;
      if (!response.HasErrors) {
        var sd = response.ScriptData;
        if (sd != null) {
          // When upToDate is true nothing is parsed, so detailedArena stays null.
          if (!(sd.GetBoolean ("upToDate") ?? false)) {
            sd = sd.GetGSData ("result");
            if (sd != null) {
              detailedArena = new ClanWarDetails.WarArenaData ();
              // This method uses GetInt, GetLong and GetFloat rather than the Safe variants. Its
              // fallbacks are fixed constants (clamp 50, dead zone 10, fame 65), not the war-wide
              // values used in ClanWarsGetDetails.
              detailedArena.score = sd.GetInt ("score") ?? 0;
              detailedArena.multiplier = sd.GetFloat ("multiplier") ?? 0.0f;
              detailedArena.nextAttack = EpochToDateTime (sd.GetLong ("nextAttack") ?? 0);
              detailedArena.lastStateChange = EpochToDateTime (sd.GetLong ("lastStateChange") ?? 0);
              detailedArena.multiplier1 = sd.GetFloat ("multiplier1") ?? 1.0f;
              detailedArena.multiplier2 = sd.GetFloat ("multiplier2") ?? 1.0f;
              detailedArena.clamp1 = sd.GetInt ("clamp1") ?? 50;
              detailedArena.clamp2 = sd.GetInt ("clamp2") ?? 50;
              detailedArena.deadZone1 = sd.GetInt ("deadZone1") ?? 10;
              detailedArena.deadZone2 = sd.GetInt ("deadZone2") ?? 10;
              detailedArena.fame = sd.GetInt ("fame") ?? 65;
              detailedArena.fame1 = sd.GetInt ("fame1") ?? 65;
              detailedArena.fame2 = sd.GetInt ("fame2") ?? 65;
              // The arena's own lastEvent is kept so it can be sent back as lastEventSeen on the
              // next call.
              detailedArena.lastEventSeen = sd.GetLong ("lastEvent") ?? 0;
              // Heat is read as a float here, while ClanWarsGetDetails reads it with GetIntSafe.
              detailedArena.heat1 = sd.GetFloat ("heat1") ?? 0;
              detailedArena.heat2 = sd.GetFloat ("heat2") ?? 0;
              var attackers = sd.GetGSDataList ("attackers");
              if (attackers != null && attackers.Count > 0) {
                for (int i = 0; i < attackers.Count; i++) {
                  var attacker = attackers [i];
                  ClanWarDetails.WarAttackerEntry entry = new ClanWarDetails.WarAttackerEntry ();
                  entry.id = attacker.GetString ("id");
                  entry.name = attacker.GetString ("name");
                  entry.score = attacker.GetInt ("score") ?? 0;
                  entry.attackCount = attacker.GetInt ("attackCount") ?? 0;
                  entry.state = attacker.GetInt ("state") ?? 0;
                  entry.isYourTeam = attacker.GetBoolean ("isYourTeam") ?? false;
                  // Only entries whose state is 1 or higher are kept. A missing state defaults to
                  // 0, so such an entry is dropped.
                  if (entry.state >= 1) {
                    detailedArena.attackers.Add (entry);
                  }
                }
              }
            }
          }
        }
      }
      if (callback != null) {
        callback (detailedArena, !response.HasErrors);
      }
    });
  }

  /// <summary>
  /// The callback gets the participant list, the last event epoch and a success flag.
  /// </summary>
  public void ClanWarsGetParticipationDetails (string teamId, long lastEventSeen, System.Action<List<ClanWarDetails.WarAttackerEntry>, long, bool> callback) {
    var request = new LogEventRequest_CLAN_WARS_GET_PARTICIPATION_DETAILS ();
    request.Set_teamId (teamId);
    request.Set_lastEventSeen (lastEventSeen);
    request.Send (response => {
      List<ClanWarDetails.WarAttackerEntry> participants = new List<ClanWarDetails.WarAttackerEntry>();
      long lastEventEpoch = 0;
      if (!response.HasErrors) {
        var sd = response.ScriptData;
        if (sd != null) {
          var attackers = sd.GetGSDataList ("attackers");
          // lastEvent is read whether or not any attackers come back, so the caller still receives
          // the newest event marker.
          lastEventEpoch = (sd.GetLong ("lastEvent") ?? 0);

          if (attackers != null && attackers.Count > 0) {
            for (int i = 0; i < attackers.Count; i++) {
              var attacker = attackers [i];
              ClanWarDetails.WarAttackerEntry entry = new ClanWarDetails.WarAttackerEntry ();
              entry.name = attacker.GetString ("name");
              entry.id = attacker.GetString ("id");
              entry.score = attacker.GetInt ("score") ?? 0;
              entry.attackCount = attacker.GetInt ("attackCount") ?? 0;
              // Every participant is given state 1. This matches the filter in
              // ClanWarsGetArenaDetails, which keeps only entries with state 1 or higher.
              entry.state = 1;
              participants.Add (entry);
            }
          } else {
            // An empty or missing attackers list yields null. An error or missing script data
            // instead leaves the empty list, so callers can see null, an empty list, or a filled
            // list.
            participants = null;
          }
        }
      }
      if (callback != null) {
        callback (participants, lastEventEpoch, !response.HasErrors);
      }
    });
  }

  /// <summary>
  /// Returns one page of past wars, sized by entryCount and starting at offset. The compact flag is
  /// always sent as 1.
  /// </summary>
  public void ClanWarsGetMatchHistory (string teamId, int entryCount, int offset, System.Action<List<ClanWarHistory>, bool> callback) {
    var request = new LogEventRequest_CLAN_WARS_GET_MATCH_HISTORY ();
    request.Set_teamId (teamId);
    request.Set_entryCount (entryCount);
    request.Set_offset (offset);
    request.Set_compact (1);
    request.Send (response => {
      // The list starts empty, so a failed request delivers an empty list together with false.
      List<ClanWarHistory> history = new List<ClanWarHistory>();
      if (!response.HasErrors) {
        var sd = response.ScriptData;
        if (sd != null) {
          var hst = sd.GetGSDataList ("ClanWarHistory");
          if (hst != null) {
            for (int i = 0; i < hst.Count; i++) {
              var wh = hst [i];
              ClanWarHistory cwh = new ClanWarHistory ();
              cwh.fame = wh.GetInt ("fame") ?? 0;
              cwh.xp = wh.GetInt ("xp") ?? 0;
              cwh.maxFame = wh.GetInt ("maxFame") ?? 0;
              cwh.maxXP = wh.GetInt ("maxXP") ?? 0;
              cwh.time = EpochToDateTime (wh.GetLong ("time") ?? 0);
              cwh.startDate = EpochToDateTime (wh.GetLong ("startDate") ?? 0);
              List<GSData> teams = wh.GetGSDataList ("teams");
              List<GSData> attackers = wh.GetGSDataList ("attackers");
              // History teams are built without orders, unlike the teams parsed in
              // ClanWarsGetDetails.
              if (teams != null) {
                for (int t = 0; t < teams.Count; t++) {
                  var team = teams [t];
                  ClanWarDetails.WarTeamData teamData = new ClanWarDetails.WarTeamData ();
                  teamData.teamId = team.GetString ("id");
                  teamData.teamName = team.GetString ("teamName");
                  teamData.bannerBase64 = team.GetString ("banner");
                  teamData.warPoints = team.GetInt ("warPoints") ?? 0;
                  teamData.totalRank = team.GetInt ("totalRank") ?? 0;
                  teamData.totalPrestige = team.GetInt ("totalPrestige") ?? 0;
                  teamData.memberCount = team.GetInt ("memberCount") ?? 0;
                  teamData.xp = team.GetInt ("xp") ?? 0;
                  cwh.teams.Add (teamData);
                }
              }
              if (attackers != null && attackers.Count > 0) {
                for (int a = 0; a < attackers.Count; a++) {
                  var attacker = attackers [a];
                  ClanWarDetails.WarAttackerEntry entry = new ClanWarDetails.WarAttackerEntry ();
                  entry.name = attacker.GetString ("name");
                  entry.id = attacker.GetString ("id");
                  entry.score = attacker.GetInt ("score") ?? 0;
                  entry.attackCount = attacker.GetInt ("attackCount") ?? 0;
                  entry.state = 1;
                  cwh.attackers.Add (entry);
                }
              }
              // Each history entry is added even when its teams or attackers lists are absent, in
              // which case those lists stay unfilled.
              history.Add (cwh);
            }
          }
        }
      }
      if (callback != null) {
        callback (history, !response.HasErrors);
      }
    });
  }

  /// <summary>
  /// Only reports whether the attack-start event was accepted, through the negation of HasErrors.
  /// </summary>
  public void ClanWarsAttackStarted (string teamId, int arenaIndex, System.Action<bool> callback) {
    LogEventRequest_CLAN_WARS_ATTACK_STARTED request = new LogEventRequest_CLAN_WARS_ATTACK_STARTED ();
    request.Set_teamId (teamId);
    request.Set_arenaIndex (arenaIndex);
    request.Send (response => {
      if (callback != null) {
        callback (!response.HasErrors);
      }
    });
  }

  /// <summary>
  /// The season check runs first, and the attack request is sent only inside its callback. The
  /// isEnding value it yields is passed through unchanged to every callback outcome.
  /// </summary>
  public void ClanWarsPostAttackResult (string teamId, int points, int arenaIndex, int reward1, int reward2, int reward3, System.Action<int, DateTime, bool, bool> callback) {
    CheckSeasonEnd (isEnding => {
      var request = new LogEventRequest_CLAN_WARS_PERFORM_ATTACK ();
      request.Set_teamId (teamId);
      request.Set_points (points);
      request.Set_arenaIndex (arenaIndex);
      request.Set_reward1 (reward1);
      request.Set_reward2 (reward2);
      request.Set_reward3 (reward3);
      request.Send (response => {
        if (response.HasErrors) {
          // Server errors are logged as JSON before the failure callback is invoked.
          Debug.Log (response.Errors.JSON.ToString ());
          if (callback != null) {
            // On failure the score is 0, the next attack time is DateTime.Now, and the success
            // flag is false.
            callback (0, DateTime.Now, isEnding, false);
          }
        } else {
          if (callback != null) {
            var sd = response.ScriptData;
            if (sd != null) {
              var nextAttack = sd.GetLong ("nextAttack") ?? 0;
              var score = sd.GetInt ("score") ?? 0;
              callback (score, EpochToDateTime (nextAttack), isEnding, true);
            } else {
              // A response with no errors but no script data is also reported as a failure, with
              // the same zero score and current time.
              callback (0, DateTime.Now, isEnding, false);
            }
          }
        }
      });
    });
  }

  /// <summary>
  /// The clamp argument is sent to the server as maxScorePerArena.
  /// </summary>
  public void ClanWarsSetupMatch (string teamId, int compatVersion, int tier, int deadZone, int clamp, List<ClanWarArenaConfig> arenas, System.Action<bool> callback) {
    Dictionary<string, object> arenasByIndex = new Dictionary<string, object> ();
    if (arenas != null) {
      for (int i = 0; i < arenas.Count; i++) {
        var gsData = new GSData (arenas [i].ConvertToDictionary ());
        string arenaIndex = arenas [i].arenaIndex.ToString ();
        // A negative arenaIndex is replaced by the config's position in the list. For example,
        // indexes -1, 3, -1 at positions 0, 1, 2 produce the keys "0", "3" and "2".
        if (arenas [i].arenaIndex < 0) {
          arenaIndex = i.ToString ();
        }
        // When two configs share a key, the first one wins and later ones are silently dropped.
        // For example, two arenas both with index 1 keep only the first. A substituted position
        // can also collide with an explicit index.
        if (!arenasByIndex.ContainsKey (arenaIndex)) {
          arenasByIndex.Add (arenaIndex, gsData);
        }
      }
    }
    // The arenas are sent as an object keyed by string index rather than as a list. When arenas is
    // null the object is empty.
    GSData data = new GSData (arenasByIndex);
    var request = new LogEventRequest_CLAN_WARS_SETUP_ARENAS ();
    request.Set_teamId (teamId);
    request.Set_compatVersion (compatVersion);
    request.Set_tier (tier);
    request.Set_deadZone (deadZone);
    request.Set_maxScorePerArena (clamp);
    request.Set_arenas (data);
    request.Send (response => {
      if (callback != null) {
        callback (!response.HasErrors);
      }
    });
  }
  #endregion
}
