/*
 * Lists debug windows as buttons inside a DraggableGUI, and each click passes that entry's prefab
 * string to FindAndEnable. A null list draws no buttons, and the base content is always drawn
 * after them.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugWindowList : DraggableGUI
{
    [SerializeField]
    private DebugWindowEntry[] listOfWindows;

    protected override void DrawContent()
    {
        if (listOfWindows != null)
        {
            for (int i = 0; i < listOfWindows.Length; i++)
            {
                if (GUILayout.Button(listOfWindows[i].name))
                {
                    FindAndEnable(listOfWindows[i].prefab);
                }
            }
        }
        base.DrawContent();
    }
    [Serializable]
    public class DebugWindowEntry
    {
        public string name = "Player Debug";
        public string prefab = "PlayerDebug";
    }
}
