/*
 * Debug panel, drawn inside a DraggableGUI, whose buttons call GFFOnlineManager shard operations.
 * Each result arrives through a callback: successful finds and gets update the displayed season,
 * and successful posts or shard endings refresh MultiplayerManager server data. Score and Elo are
 * typed as text and parsed only when their button is pressed, so non-numeric input sends nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using System.Linq;

public class ShardDebugTool : DraggableGUI
{
    string m_season;
    string m_scoreStr = "0";
    string m_eloStr = "0";
    
    protected override void DrawContent()
    {
        bool _guiEnabled = GUI.enabled;
        // Widths are fractions of the screen width, recomputed every frame so they follow
        // resolution changes.
        GUILayoutOption[] halfButtonOptions = new GUILayoutOption[] { GUILayout.Width(Screen.width * 0.15f) };
        GUILayoutOption[] fillButtonOptions = new GUILayoutOption[] { GUILayout.Width(Screen.width * 0.13f) };
        GUILayoutOption[] normalButtonOptions = new GUILayoutOption[] { GUILayout.Width(Screen.width * 0.30f) };
        // m_season stays null until a find or get succeeds.
        GUILayout.Label(m_season);

        if (GUILayout.Button("Find Shard", normalButtonOptions))
            FindShard();
        if (GUILayout.Button("Get Shard", normalButtonOptions))
            GetShard();
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Post", halfButtonOptions))
            PostToShard();
        m_scoreStr = GUILayout.TextField(m_scoreStr);
        GUILayout.EndHorizontal();
        if (GUILayout.Button("End Shard Now", normalButtonOptions))
            GetSeasonResult();
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Set Elo", halfButtonOptions))
            SetElo();
        m_eloStr = GUILayout.TextField(m_eloStr);
        GUILayout.EndHorizontal();
    }

	void FindShard()
    {
        // The season is only known after a second GetShard call that follows a successful find.
        GFFOnlineManager.Instance.FindShard((bool success) => {
            if(success)
            {
                GFFOnlineManager.Instance.GetShard((List<ShardRowData> rows, ShardData shardData, MultiplayerErrorType errorType) =>
                {
                    if(errorType == MultiplayerErrorType.None)
                    {
                        m_season = shardData.m_season;
                    }
                });
            }
        });
    }

    void GetShard()
    {
        GFFOnlineManager.Instance.GetShard((List<ShardRowData> rows, ShardData shardData, MultiplayerErrorType errorType) =>
        {
            if (errorType == MultiplayerErrorType.None)
            {
                m_season = shardData.m_season;
                StringBuilder allNames = new StringBuilder();
                // Joins rows with newlines between them and no trailing newline.
                for(int i=0; i < rows.Count; i++)
                {
                    allNames.Append(rows[i].ToString());
                    if (i < (rows.Count - 1))
                        allNames.Append("\n");
                }
            }
        });
    }

    void PostToShard()
    {
        int score = 0;
        // Fame is read even when the score text fails to parse.
        int fame = GameFSM.userSaveGame.GetUserInfo().GetFame(false);
        if (int.TryParse(m_scoreStr, out score))
        {
            GFFOnlineManager.Instance.PostToShard(score, fame, (bool success) => {
                if (success)
                {
                    // The refresh is skipped when no MultiplayerManager instance exists.
                    if (MultiplayerManager.Instance != null)
                        MultiplayerManager.Instance.RefreshServerData();
                }
            });
        }
    }

    void GetSeasonResult()
    {
        // The "End Shard Now" button calls this, which asks the server to end the shard rather
        // than fetch a result.
        GFFOnlineManager.Instance.EndShardNow((bool success) => {
            if (success)
            {
                if (MultiplayerManager.Instance != null)
                    MultiplayerManager.Instance.RefreshServerData();
            }
        });
    }

    void SetElo()
    {
        int score = 0;
        if (int.TryParse(m_eloStr, out score))
        {
            // The callback ignores whether the Elo change succeeded.
            GFFOnlineManager.Instance.SetElo(score, (bool success) => {
            });
        }
    }
}
