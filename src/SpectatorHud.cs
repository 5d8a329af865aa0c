/*
 * HUD shown while visiting another city. It has a back button that leaves the visited city and a
 * button that opens the fighters window when a gladiator residence above level 0 exists. Both
 * buttons hide whenever any window opens and come back when one closes. The static Instance points
 * at the HUD that woke most recently.
 */
using Reborn.TaskManaging;
using UnityEngine;

public class SpectatorHud : AbstractHud
{
    public RebornButton goBackButton;
    public RebornButton viewGladiatorsButton;

    public static SpectatorHud Instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    private void OnEnable()
    {
        goBackButton.OnClickEvent += OnGoBack;
        viewGladiatorsButton.OnClickEvent += ViewGladiatorsButton_OnClickEvent;
        // The window events are static, so they must be removed in OnDisable or the handlers keep
        // firing for a disabled HUD.
        GFFWindow.OnWindowsOpen += GFFWindow_OnWindowsOpen;
        GFFWindow.OnWindowsClose += GFFWindow_OnWindowsClose;
    }

    private void OnDisable()
    {
        goBackButton.OnClickEvent -= OnGoBack;
        viewGladiatorsButton.OnClickEvent -= ViewGladiatorsButton_OnClickEvent;
        GFFWindow.OnWindowsOpen -= GFFWindow_OnWindowsOpen;
        GFFWindow.OnWindowsClose -= GFFWindow_OnWindowsClose;
    }

    private void ViewGladiatorsButton_OnClickEvent(GameObject _source)
    {
        var building = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
        // With no residence, or one at level 0, the click does nothing.
        if (building != null && building.GetLevel() > 0)
        {
            CityHud.Instance.userFightersWindow.Open(building, null, "Spectator hud");
        }
    }

    private void OnGoBack(GameObject _source)
    {
        VisitCityManager.instance.LeaveCity();
    }

    private void GFFWindow_OnWindowsClose()
    {
        goBackButton.gameObject.SetActive(true);
        viewGladiatorsButton.gameObject.SetActive(true);
    }

    private void GFFWindow_OnWindowsOpen()
    {
        goBackButton.gameObject.SetActive(false);
        viewGladiatorsButton.gameObject.SetActive(false);
    }

}
