/*
 * Lists every save-game stat as a green "key: value" label, and only once game data exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class TempSaveGameStatsOnGUI : MonoBehaviour
{
    void OnGUI()
    {
        if(GameFSM.gameData == null)
        {
            return;
        }
        // The group sits at a fixed pixel position and size, so it does not scale with the screen.
        GUI.BeginGroup(new Rect(0, 300, 1000, 600));
        GUI.color = Color.green;

        GUIStyle _guiStyle = new GUIStyle("label");
        _guiStyle.fontSize = 14;
        foreach (KeyValuePair<string, int> _stat in GameFSM.gameData.saveGameStats)
        {
            GUILayout.Label(string.Format("{0}: {1}", _stat.Key, _stat.Value), _guiStyle);
        }

        GUI.EndGroup();

    }
}
