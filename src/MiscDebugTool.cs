/*
 * Adds a thumbnail cache section to the draggable debug window. One button marks every fighter
 * thumbnail as outdated and resets its slot index. An On/Off pair switches the cache system, and
 * only the button that would change the current state is clickable.
 */
using GeneralFunctionsFirebase;
using UnityEngine;

public class MiscDebugTool : DraggableGUI
{
    const string REASON = "MAINTENANCE";
    // - Init -
    protected override void Init()
    {
        base.Init();
    }

    // - OnUpdate -
    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    // - DrawContent -
    protected override void DrawContent()
    {
        GUILayoutOption[] buttonSize = new GUILayoutOption[]
        {
            GUILayout.Width(Screen.width * 0.15f),
        };

        GUILayout.Label("Thumbnails Cache");
        if (GUILayout.Button("Clean TH Cache", buttonSize))
        {
            OutdateAllFighterThumbnails();
        }

        GUILayout.BeginHorizontal();
        // GUI.enabled is set per button from the current cache state, then reset to true so the
        // controls drawn later by the base class are not greyed out.
        GUI.enabled = !ThumbnailManager.Instance.CacheSystem.CacheSystemEnabled;
        if (GUILayout.Button("On", buttonSize))
        {
            ThumbnailManager.Instance.CacheSystem.CacheSystemEnabled = true;
        }
        GUI.enabled = ThumbnailManager.Instance.CacheSystem.CacheSystemEnabled;
        if (GUILayout.Button("Off", buttonSize))
        {
            ThumbnailManager.Instance.CacheSystem.CacheSystemEnabled = false;
        }
        GUI.enabled = true;
        GUILayout.EndHorizontal();

        base.DrawContent();
    }

    void OutdateAllFighterThumbnails()
    {
        UserLocalData userSave = GameFSM.userSaveGame;
        foreach (FighterData fighter in GameFSM.gameData.fighters)
        {
            userSave.OutdateFighterThumbnail(fighter);
            // Runs after OutdateFighterThumbnail for the same fighter, so the slot index reset is
            // the last write to that fighter's cache entry.
            userSave.fighterThumbnailsCache[fighter.id].slotIndex = -1;
        }
    }
}
