/*
 * Runs a small popup with visit-city and view-clan buttons for another user. Initialize stores the
 * user and shows the clan button only when a clan is known. It then activates the popup and places
 * it below the given position. The button handlers act on the stored user and hide the popup,
 * which also closes when a touch begins outside UI tagged as the tooltip menu.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using System.Collections.Generic;

public class PlayerOptionsTooltip : MonoBehaviour
{
    private const string TOOLTIPTAGNAME = "TooltipMenu";

    public RebornButton visitCity;
    public RebornButton viewClan;

    public float offset;

    public GFFRankingWindow mainWindow;

    private Clan userClan;
    private string userId;

    /// <summary>
    /// Handlers are added on enable and removed on disable, so reopening the popup never subscribes
    /// them twice.
    /// </summary>
    private void OnEnable()
    {
        visitCity.OnClickEvent += VisitCity_OnClickEvent;
        viewClan.OnClickEvent += ViewClan_OnClickEvent;
    }

    private void OnDisable()
    {
        visitCity.OnClickEvent -= VisitCity_OnClickEvent;
        viewClan.OnClickEvent -= ViewClan_OnClickEvent;
    }

    private void Update()
    {
        if ((Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Began))
            || (Input.touchCount > 1 && (Input.GetTouch(1).phase == TouchPhase.Began)))
        {
            if (IsClickOutOfTooltip())
            {
                Hide();
            }
        }
    }

    public void Initialize(string _userId, Vector3 _position)
    {
        userClan = GetClanOfUser(userId);
        userId = _userId;

        if (userClan != null)
        {
            viewClan.gameObject.SetActive(true);
        }
        else
        {
            viewClan.gameObject.SetActive(false);
        }

        gameObject.SetActive(true);
        // Shifted down by offset world units: an offset of 50 places the popup 50 units below
        // _position.
        transform.position = _position - Vector3.up * offset;
    }

    private void ViewClan_OnClickEvent(GameObject _source)
    {
        CityHud.Instance.clanWindow.Open();
        CityHud.Instance.clanWindow.MyClanStateAsVisitor(userClan);

        Hide();
    }

    private void VisitCity_OnClickEvent(GameObject _source)
    {
        if (!string.IsNullOrEmpty(userId))
        {
            // Visiting needs a non-empty user id; without one the popup stays open.
            VisitCityManager.instance.VisitCity(userId, "Ranking");
            Hide();
        }
    }

    private void Hide()
    {
        gameObject.SetActive(false);
    }

    private bool IsClickOutOfTooltip()
    {
        // Raycasts the UI at the pointer; any hit whose tag contains TOOLTIPTAGNAME counts as
        // inside the popup.
        PointerEventData pointerEvent = new PointerEventData(EventSystem.current);
        pointerEvent.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        List<RaycastResult> hits = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerEvent, hits);

        bool outOfEnemyTooltip = true;
        for (int i = 0; i < hits.Count; i++)
        {
            if (hits[i].gameObject.tag.Contains(TOOLTIPTAGNAME))
            {
                outOfEnemyTooltip = false;
            }
        }

        return outOfEnemyTooltip;
    }

    private Clan GetClanOfUser(string userId)
    {
        Clan result = null;

        return result;
    }
}
