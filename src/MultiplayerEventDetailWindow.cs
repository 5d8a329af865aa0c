/*
 * Detail window for a multiplayer event, assembled from modules. The event's runtime type name
 * selects a layout entry; each module prefab in it is instantiated under the anchor with the same
 * index and initialized with the event, leagueEvent and this window. Close tells each module to
 * close, then destroys them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class MultiplayerEventDetailWindow : GFFWindow {


    [Serializable]
    public class MultiplayerEventsLayouts
    {
        public string multiplayerEvent;
        public Transform[] anchors;
        public MultiplayerEventDetailWindowModuleBase[] multiplayerLayoutModule;
    }

    public CustomLocalization eventTitle;
    public MultiplayerEventsLayouts[] layouts;
    public List<GameObject> garbage = new List<GameObject>();
    public LeagueEvent leagueEvent;
    public MultiplayerEvent multiplayerEvent;

    /// <summary>
    /// Reopens with whatever event the field already holds; base.Open runs twice on this path.
    /// </summary>
    public override void Open()
    {
        base.Open();
        Open(multiplayerEvent);
    }

    public void Open(MultiplayerEvent _event)
    {
        base.Open();

        multiplayerEvent = _event;
        eventTitle.SetKey(multiplayerEvent.eventNameKey);

        CreateWindowForAnEvent(multiplayerEvent);

        EventTracker.Instance.UIInteraction("OpenWindow","Multiplayer","EventDetailWindow");
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        for (int i = 0; i < garbage.Count; i++) {
            garbage[i].GetComponent<MultiplayerEventDetailWindowModuleBase>().Close();
        }
        CleanWindow();
    }

    public void CreateWindowForAnEvent (MultiplayerEvent _event)
    {
        // The key is the full type name from GetType().ToString(), which includes any namespace; a
        // type with no matching layout leaves the window empty.
        MultiplayerEventsLayouts multiplayerLayoutInfo = SearchEvent(_event.GetType().ToString());
        if (multiplayerLayoutInfo != null) {
            for (int i = 0; i < multiplayerLayoutInfo.multiplayerLayoutModule.Length; i++) {
                MultiplayerEventDetailWindowModuleBase multiplayerDetailModule = Instantiate(multiplayerLayoutInfo.multiplayerLayoutModule[i]);
                // Anchors are paired with modules by index, so each layout needs at least as many
                // anchors as modules.
                multiplayerDetailModule.transform.SetParent(multiplayerLayoutInfo.anchors[i]);
                multiplayerDetailModule.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                multiplayerDetailModule.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                // Passes the field, which Open sets just before this call, rather than the
                // parameter.
                multiplayerDetailModule.Initialize(multiplayerEvent, leagueEvent,this);
                garbage.Add(multiplayerDetailModule.gameObject);
            }
        }
    }

    public MultiplayerEventsLayouts SearchEvent (string _eventName)
    {

        for (int i = 0; i < layouts.Length; i++) {
            if (layouts[i].multiplayerEvent == _eventName) {
                return layouts[i];
            }
        }
        return null;
    }

    public void CleanWindow()
    {
        for (int i = 0; i < garbage.Count; i++) {
            // DestroyImmediate removes the modules at once, before a reopen in the same frame
            // builds new ones.
            DestroyImmediate(garbage[i]);
        }
        garbage.Clear();
    }
}
