/*
 * Immediate-mode test panel, also active in the editor, that draws one button per clan-war server
 * operation and sends each operation through GFFOnlineManager with fixed or typed arguments. Most
 * actions first pass CheckClan, which fills teamId from the current clan and blocks the call when
 * the player has none. GetDetails captures ownerTeamId from a detailed response, and SetupMatch,
 * End Clan War and Heartbeat then use it. Results are handled in callbacks; most of these only
 * check success.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ClanWarsDemo : DraggableGUI
{
    string teamId;
    /// <summary>
    /// Text-field backing strings; arenaStr, arenaStr2 and arenaStr3 feed Get Arena, Give Order and
    /// Post Attack, and pointsToAddStr feeds Post Attack.
    /// </summary>
    string ownerTeamId = string.Empty, arenaStr = "0", arenaStr2 = "0", arenaStr3 = "0", pointsToAddStr = "3";
    string targetTeamId = "GHAdminTEST";

    /// <summary>
    /// Buttons and fields are rebuilt every GUI pass, and a button call returns true only in the
    /// pass where it was clicked.
    /// </summary>
    protected override void DrawContent()
    {
        // Half and quarter column widths subtract a small margin so two halves, or a half plus two
        // quarters, fit on one row. Example: Width 400 gives halves of 198 and quarters of 97.
        GUILayoutOption[] half = new GUILayoutOption[] { GUILayout.Width(Width * 0.5f - 2f) };
        GUILayoutOption[] quarter = new GUILayoutOption[] { GUILayout.Width(Width * 0.25f - 3f) };

        if (GUILayout.Button("Find a Match"))
        {
            FindAMatch();
        }

        GUILayout.BeginHorizontal();
        // Disables the By TeamID button while the target field is empty; GUI.enabled is restored
        // right after so later controls stay usable.
        if (string.IsNullOrEmpty(targetTeamId))
        {
            GUI.enabled = false;
        }

        if (GUILayout.Button("By TeamID", half))
        {
            StartWarWith();
        }

        GUI.enabled = true;
        targetTeamId = GUILayout.TextField(targetTeamId, half);
        GUILayout.EndHorizontal();

        if (GUILayout.Button("Canel Matchmaking"))
        {
            CancelMatchmaking();
        }

        if (GUILayout.Button("Skip Preview"))
        {
            SkipPreview();
        }

        if (GUILayout.Button("Skip War"))
        {
            SkipWar();
        }

        if (GUILayout.Button("Setup Match"))
        {
            SetupMatch();
        }

        if (GUILayout.Button("Get Details"))
        {
            GetDetails();
        }

        if (GUILayout.Button("Get Pariticpation"))
        {
            GetParticipationDetails();
        }

        if (GUILayout.Button("Get History"))
        {
            GetMatchHistory();
        }

        if (GUILayout.Button("Find Enemy Players"))
        {
            FindEnemyPlayers();
        }

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Get Arena", half))
        {
            GetArenaDetails();
        }

        arenaStr = GUILayout.TextField(arenaStr, half);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Give Order", half))
        {
            GiveOrder();
        }

        arenaStr2 = GUILayout.TextField(arenaStr2, half);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Post Attack", half))
        {
            PostAttackResult();
        }

        arenaStr3 = GUILayout.TextField(arenaStr3, quarter);
        pointsToAddStr = GUILayout.TextField(pointsToAddStr, quarter);
        GUILayout.EndHorizontal();

        // Grays the End Clan War and Heartbeat buttons until GetDetails has supplied an owner id;
        // the clicks are still checked against ownerTeamId below.
        if (string.IsNullOrEmpty(ownerTeamId))
        {
            GUI.color = Color.gray;
        }

        if (GUILayout.Button("End Clan War"))
        {
            if (!string.IsNullOrEmpty(ownerTeamId))
            {
                EndClanWar();
            }
        }

        if (GUILayout.Button("Heartbeat"))
        {
            if (!string.IsNullOrEmpty(ownerTeamId))
            {
                Heartbeat();
            }
        }

        // Resets the tint so it does not carry over to the template buttons.
        GUI.color = Color.white;

        if (GUILayout.Button("Template 1"))
        {
            if (ClanWarsManager.Instance != null)
            {
                ClanWarsManager.Instance.GenerateTemplate(ClanTier.TIER1);
            }
        }

        if (GUILayout.Button("Template 2"))
        {
            if (ClanWarsManager.Instance != null)
            {
                ClanWarsManager.Instance.GenerateTemplate(ClanTier.TIER2);
            }
        }

        if (GUILayout.Button("Template 3"))
        {
            if (ClanWarsManager.Instance != null)
            {
                ClanWarsManager.Instance.GenerateTemplate(ClanTier.TIER3);
            }
        }
    }

    private void FindAMatch()
    {
        if (CheckClan())
        {
            // Fixed war power used for every matchmaking request from this panel.
            int warPowerToUse = 500;
            GFFOnlineManager.Instance.ClanWarsFindAMatch(teamId, warPowerToUse, (warStarted, success, isAWarStarted) =>
            {
                if (success)
                {
                }
            });
        }
    }

    private void CancelMatchmaking()
    {
        if (CheckClan())
        {
            GFFOnlineManager.Instance.ClanWarsCancelMatchmaking(teamId, (success) =>
            {
                if (success)
                {
                }
            });
        }
    }

    private void SetupMatch()
    {
        if (CheckClan())
        {
            // This local shadows the field. It defaults to the player's team and is replaced by
            // the owner id from GetDetails when one is known.
            string ownerTeamId = teamId;

            if (!string.IsNullOrEmpty(this.ownerTeamId))
            {
                ownerTeamId = this.ownerTeamId;
            }

            System.Collections.Generic.List<ClanWarArenaConfig> config = new System.Collections.Generic.List<ClanWarArenaConfig>();

            // Two arena configs built with constructor arguments 0 and 4. The second mirrors the
            // first with the 1 and 2 suffixes swapped: clamp and multiplier on the other side, and
            // the two dead zones exchanged.
            ClanWarArenaConfig config1 = new ClanWarArenaConfig(0);
            config1.clamp1 = 25;
            config1.multiplier1 = 1.5f;
            config1.deadZone1 = 15;
            config1.deadZone2 = 5;

            ClanWarArenaConfig config2 = new ClanWarArenaConfig(4);
            config2.clamp2 = 25;
            config2.multiplier2 = 1.5f;
            config2.deadZone2 = 15;
            config2.deadZone1 = 5;

            config.Add(config1);
            config.Add(config2);

            int tier = 1;
            int xpPerPair = 1;

            GFFOnlineManager.Instance.ClanWarsSetupMatch(ownerTeamId, tier, xpPerPair, config, (success) =>
            {
                if (success)
                {
                }
            });
        }
    }

    private void GetDetails()
    {
        if (CheckClan())
        {
            // Passes 0 as the last event value.
            long lastEvent = 0;

            GFFOnlineManager.Instance.ClanWarsGetDetails(teamId, lastEvent, (result, success, errorBecauseEnding) =>
            {
                if (success)
                {
                    if (result != null && result.isDetailed)
                    {
                        // Only a detailed response carries extraData, so the owner id is taken
                        // only in that case.
                        ownerTeamId = result.extraData.ownerTeamId;
                    }
                }
            });
        }
    }

    private void GetArenaDetails()
    {
        if (CheckClan())
        {
            int arena = 0;

            // A non-numeric arena field silently skips the request; GiveOrder and PostAttackResult
            // follow the same pattern.
            if (int.TryParse(arenaStr, out arena))
            {
                GFFOnlineManager.Instance.ClanWarsGetArenaDetails(teamId, arena, (result, success) =>
                {
                    if (success)
                    {
                    }
                });
            }
        }
    }

    private void GetParticipationDetails()
    {
        if (CheckClan())
        {
            GFFOnlineManager.Instance.ClanWarsGetParticipationDetails(teamId, (result, lastEvent, success) =>
            {
                if (success)
                {
                    // Builds a text summary of the entries and the last event epoch.
                    string details = "<color=green>[Participation Entries: " + result.Count + "]</color>";

                    for (int i = 0; i < result.Count; ++i)
                    {
                        details += "\n" + result[i].ToString();
                    }

                    details += "\nLast Event [Epoch]: " + lastEvent;
                }
            });
        }
    }

    private void GetMatchHistory()
    {
        if (CheckClan())
        {
            GFFOnlineManager.Instance.ClanWarsGetMatchHistory(teamId, (result, success) =>
            {
                if (success)
                {
                    string details = "<color=green>[History Entries: " + result.Count + "]</color>";

                    for (int i = 0; i < result.Count; ++i)
                    {
                        details += "\n" + result[i].ToString();
                    }
                }
            });
        }
    }

    private void PostAttackResult()
    {
        if (CheckClan())
        {
            int index = 0;
            int pointsToAdd = 0;

            // Both the arena index and the points must parse before the attack is posted.
            if (int.TryParse(arenaStr3, out index) && int.TryParse(pointsToAddStr, out pointsToAdd))
            {
                GFFOnlineManager.Instance.ClanWarsPostAttackResult(teamId, pointsToAdd, index, (score, nextAttack, wasClamped, success) =>
                {
                    if (success)
                    {
                        string details = string.Format("<color=green>Post Attack: Success!</color>\nScore: {0}, Next Attack: {1}, Was Clamped: {2}", score, nextAttack, wasClamped);
                    }
                });
            }
        }
    }

    private void FindEnemyPlayers()
    {
        if (CheckClan())
        {
            GFFOnlineManager.Instance.ClanWarsFindEnemyPlayers(teamId, (result, success) =>
            {
                if (success)
                {
                    string details = "<color=green>[Enemy Players: " + result.Count + "]</color>";

                    for (int i = 0; i < result.Count; ++i)
                    {
                        details += "\n" + result[i].ToString();
                    }
                }
            });
        }
    }

    private void GiveOrder()
    {
        if (CheckClan())
        {
            int arena = 0;

            if (int.TryParse(arenaStr2, out arena))
            {
                GFFOnlineManager.Instance.ClanWarsGiveOrder(teamId, arena, (success) =>
                {
                    if (success)
                    {
                    }
                });
            }
        }
    }

    /// <summary>
    /// Skips CheckClan and acts on ownerTeamId, so it relies on the caller's non-empty check in
    /// DrawContent.
    /// </summary>
    private void EndClanWar()
    {
        GFFOnlineManager.Instance.ClanWarsEndClanWar(ownerTeamId, true, (success) =>
        {
            if (success)
            {
            }
        });
    }

    /// <summary>
    /// Same precondition as EndClanWar: ownerTeamId must already be filled.
    /// </summary>
    private void Heartbeat()
    {
        GFFOnlineManager.Instance.ClanWarsHeartbeat(ownerTeamId, (success) =>
        {
            if (success)
            {
            }
        });
    }

    /// <summary>
    /// Matchmakes the player's team directly against the team id typed in the field.
    /// </summary>
    void StartWarWith()
    {
        if (CheckClan())
        {
            GFFOnlineManager.Instance.ClanWarsMatchmakeById(teamId, targetTeamId, (success) =>
            {
            });
        }
    }

    void SkipPreview()
    {
        if (CheckClan())
        {
            GFFOnlineManager.Instance.ClanWarsSkipPreview(teamId, (success) =>
            {
            });
        }
    }

    void SkipWar()
    {
        if (CheckClan())
        {
            GFFOnlineManager.Instance.ClanWarsSkipWar(teamId, (success) =>
            {
            });
        }
    }

    /// <summary>
    /// Refreshes teamId on every call, so a change of clan is picked up by the next action.
    /// </summary>
    private bool CheckClan()
    {
        if (Clan.HasClan)
        {
            teamId = Clan.Current.teamId;
            return true;
        }

        return false;
    }
}
