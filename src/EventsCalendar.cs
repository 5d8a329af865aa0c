/*
 * Shows a month calendar of single-player events, event offers and season events, and lists the
 * details of whichever day entry is pressed. Static events from the loader managers set one flag
 * each and call InitIfReady, which builds the grid for the current UTC month once all three flags
 * are set. GenerateMonth rebuilds the grid from the cached year and month; the dropdowns,
 * ChangeMonth and the arrow keys in Update all lead into it. Every spawned object goes into one of
 * two lists so that CleanMonth and CleanEventInfo can destroy it before the next rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventsCalendar : MonoBehaviour
{
	/// <summary>
	/// Option i is read as the year of the first option plus i, so the options must be consecutive
	/// years starting from the first one.
	/// </summary>
	public Dropdown YearDropDown;
	/// <summary>
	/// Its index is the month minus one, so it needs twelve options with January first.
	/// </summary>
	public Dropdown MonthDropDown;
	public Button ChangeDateButton;
	public EventCalendarDayComponent DayTemplate;
	public GameObject MonthContent;
	public EventCalendarEventComponent EventTemplate;
	public GameObject EventContent;
	public EventCalendarEventComponent OfferTemplate;
	public GameObject OfferContent;
	public EventCalendarEventComponent SeasonTemplate;
	public GameObject SeasonContent;
	public EventCalendarEventInfoComponent EventInfoTemplate;
	public GameObject EventInfoContent;

	public Color actualMonthColor;
	public Color prevMonthColor;
	public Color postMonthColor;

	/// <summary>
	/// The previous month shows this many plus one trailing days because its loop bounds are
	/// inclusive; the next month shows exactly this many leading days.
	/// </summary>
	public int numberOfPreviewAndPostDays = 5;

	/// <summary>
	/// Holds four objects per generated day (day, event, offer, season). It stays null until
	/// InitIfReady creates it.
	/// </summary>
	private List<GameObject> elements;
	private List<GameObject> eventInfoElements;

	/// <summary>
	/// The last month passed to GenerateMonth; the arrow keys step from this value.
	/// </summary>
	private int cachedYear;
	private int cachedMonth;

	/// <summary>
	/// Each flag is set by its loader callback, and InitIfReady waits for all three.
	/// </summary>
	private bool EventsLoaded = false;
	private bool OffersLoaded = false;
	private bool SeasonEventsLoaded = false;

	void Start()
	{
		// With a first option of "2020" and a current year of 2024, the index becomes 4.
		YearDropDown.value = DateTime.UtcNow.Year - int.Parse(YearDropDown.options[0].text);
		MonthDropDown.value = DateTime.UtcNow.Month - 1;

		// Kept hidden until InitIfReady has built the first month.
		ChangeDateButton.gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;

		SinglePlayerEventsManager.OnAllSinglePlayerEventRegister += SinglePlayerEventsManager_OnSinglePlayerEventRegister;
		ShopOffersManager.OnEventOfferLoaded += ShopOffersManager_OnEventOfferLoaded;

		EventCalendarEventComponent.OnEventOfferPressed += EventCalendarEventComponent_OnEventOfferPressed;
		EventCalendarEventComponent.OnEventPressed += EventCalendarEventComponent_OnEventPressed;
	}

	private void GameFSM_OnOnlineInitialized()
	{
	}

	private void OnDisable()
	{
		GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;

		SinglePlayerEventsManager.OnAllSinglePlayerEventRegister -= SinglePlayerEventsManager_OnSinglePlayerEventRegister;
		ShopOffersManager.OnEventOfferLoaded -= ShopOffersManager_OnEventOfferLoaded;

		EventCalendarEventComponent.OnEventOfferPressed -= EventCalendarEventComponent_OnEventOfferPressed;
		EventCalendarEventComponent.OnEventPressed -= EventCalendarEventComponent_OnEventPressed;
	}

    private void EventCalendarEventComponent_OnEventPressed(List<SerializableSinglePlayerEvent> obj)
    {
		GenerateEventInfo(obj);
    }

    private void EventCalendarEventComponent_OnEventOfferPressed(List<OnlineOfferDefinition> obj)
    {
		GenerateEventOfferInfo(obj);
    }

    private void ShopOffersManager_OnEventOfferLoaded()
    {
		OffersLoaded = true;
		InitIfReady();
    }

    private void SinglePlayerEventsManager_OnSinglePlayerEventRegister()
    {
		EventsLoaded = true;
		InitIfReady();
    }

    private void SeasonEventsManager_Instance_OnAllSeasonEventsDownloaded()
    {
		SeasonEventsLoaded = true;
		InitIfReady();
    }

	/// <summary>
	/// Every loader callback calls this method, so the last of the three to arrive triggers the
	/// build. A repeat callback after that rebuilds the grid with new lists.
	/// </summary>
	private void InitIfReady()
    {
		if(EventsLoaded && OffersLoaded && SeasonEventsLoaded)
        {
			YearDropDown.value = DateTime.UtcNow.Year - int.Parse(YearDropDown.options[0].text);
			MonthDropDown.value = DateTime.UtcNow.Month - 1;

			ChangeDateButton.gameObject.SetActive(true);

			// The lists must exist before GenerateMonth, because GenerateContent adds to elements.
			elements = new List<GameObject>();
			eventInfoElements = new List<GameObject>();
			GenerateMonth(DateTime.UtcNow.Year, DateTime.UtcNow.Month);
		}
	}

	public void GenerateMonth(int year, int month)
	{
		// The old grid is destroyed before the cached month changes, so two months never mix.
		CleanMonth();
		cachedYear = year;
		cachedMonth = month;

		int daysInActualMonth = DateTime.DaysInMonth(year, month);

		int prevMonthYear = year;
		int prevMonth = month;
		//Prev Month
		if (month == 1)
		{
			prevMonth = 12;
			prevMonthYear = year - 1;
		}
		else
		{
			prevMonth = month - 1;
		}

		int daysInPrevMonth = DateTime.DaysInMonth(prevMonthYear, prevMonth);

		int postMonthYear = year;
		int postMonth = month;

		//Post Month
		if (month == 12)
		{
			postMonth = 1;
			postMonthYear = year + 1;
		}
		else
		{
			postMonth = month + 1;
		}

		//PrevMonthDays
		for (int i = daysInPrevMonth - numberOfPreviewAndPostDays; i <= daysInPrevMonth; i++)
		{
			// Day zero is not a valid DateTime day. It only comes up when the count equals the
			// length of the previous month.
			if(i == 0)
            {
				continue;
            }

			DateTime day = new DateTime(prevMonthYear, prevMonth, i);
			GenerateContent(day, prevMonthColor);
		}

		//Actual month
		for (int j = 1; j <= daysInActualMonth; j++)
		{
			DateTime day = new DateTime(year, month, j);
			GenerateContent(day, actualMonthColor);
		}

		//Post month
		for (int k = 1; k <= numberOfPreviewAndPostDays; k++)
		{
			DateTime day = new DateTime(postMonthYear, postMonth, k);
			GenerateContent(day, postMonthColor);
		}
	}

	/// <summary>
	/// Builds one calendar day as four copies of the templates, each set up with the same date and
	/// placed under its own container. Each copy is activated explicitly so it shows even if its
	/// template is inactive.
	/// </summary>
	public void GenerateContent(DateTime _day, Color _color)
	{
		EventCalendarDayComponent dayGO = Instantiate(DayTemplate);
		dayGO.gameObject.SetActive(true);
		dayGO.ConfigureDay(_day);
		dayGO.SetColor(_color);
		dayGO.transform.SetParent(MonthContent.transform);

		EventCalendarEventComponent eventGO = Instantiate(EventTemplate);
		eventGO.gameObject.SetActive(true);
		eventGO.ConfigureSingleEventDay(_day);
		eventGO.transform.SetParent(EventContent.transform);

		EventCalendarEventComponent offerGO = Instantiate(OfferTemplate);
		offerGO.gameObject.SetActive(true);
		offerGO.ConfigureEventOfferDay(_day);
		offerGO.transform.SetParent(OfferContent.transform);

		EventCalendarEventComponent seasonGO = Instantiate(SeasonTemplate);
		seasonGO.gameObject.SetActive(true);
		seasonGO.ConfigureSeasonEventDay(_day);
		seasonGO.transform.SetParent(SeasonContent.transform);

		// Recording the copies lets CleanMonth destroy them on the next rebuild.
		elements.Add(dayGO.gameObject);
		elements.Add(eventGO.gameObject);
		elements.Add(offerGO.gameObject);
		elements.Add(seasonGO.gameObject);
	}

	public void ChangeMonth()
	{
		// The year comes from the selected option's text, and the month is the index plus one.
		string year = YearDropDown.options[YearDropDown.value].text;
		int month = MonthDropDown.value + 1;

		GenerateMonth(int.Parse(year), month);
	}

	public void CleanMonth()
	{
		// The null check covers calls made before InitIfReady has created the list.
		if (elements != null && elements.Count > 0)
		{
			foreach (var item in elements)
			{
				Destroy(item);
			}

			elements.Clear();
		}
	}

	public void CleanEventInfo()
    {
		if (eventInfoElements != null && eventInfoElements.Count > 0)
		{
			foreach (var item in eventInfoElements)
			{
				Destroy(item);
			}

			eventInfoElements.Clear();
		}
	}

	public void GenerateEventInfo(List<SerializableSinglePlayerEvent> events)
    {
		// Both info generators share eventInfoElements, so event info and offer info replace each
		// other.
		CleanEventInfo();

		foreach (var item in events)
		{
			EventCalendarEventInfoComponent eventInfoGO = Instantiate(EventInfoTemplate);
			eventInfoGO.gameObject.SetActive(true);
			eventInfoGO.ConfigureEventInfo(item);
			eventInfoGO.transform.SetParent(EventInfoContent.transform);

			eventInfoElements.Add(eventInfoGO.gameObject);
		}
	}

	public void GenerateEventOfferInfo(List<OnlineOfferDefinition> offers)
	{
		CleanEventInfo();

		foreach (var item in offers)
		{
			EventCalendarEventInfoComponent eventInfoGO = Instantiate(EventInfoTemplate);
			eventInfoGO.gameObject.SetActive(true);
			eventInfoGO.ConfigureEventOfferInfo(item);
			eventInfoGO.transform.SetParent(EventInfoContent.transform);

			eventInfoElements.Add(eventInfoGO.gameObject);
		}
	}

	/// <summary>
	/// Clears the calendar and then restarts initialisation. It differs from LoginLive only in the
	/// PreviewBuild value.
	/// </summary>
	public void LoginPreview()
	{
		CleanMonth();
		CleanEventInfo();

		GameSparksSettings.PreviewBuild = true;
		GFFOnlineManager.PerformingMaintenance = true;
		GameFSM.Instance.CompleteInitBoostrap();
	}

	public void LoginLive()
	{
		CleanMonth();
		CleanEventInfo();

		GameSparksSettings.PreviewBuild = false;
		GFFOnlineManager.PerformingMaintenance = true;
		GameFSM.Instance.CompleteInitBoostrap();
	}

	void Update()
    {
		// The arrow keys work only after events and offers have loaded.
		if (EventsLoaded && OffersLoaded)
		{
			//Month right cursor
			if (Input.GetKeyUp(KeyCode.RightArrow))
			{
				// For December 2024, the right arrow moves to January 2025. The dropdowns are
				// synced before the grid is rebuilt.
				if (cachedMonth == 12)
				{
					cachedYear++;
					cachedMonth = 1;
				}
				else
				{
					cachedMonth++;
				}

				YearDropDown.value = cachedYear - int.Parse(YearDropDown.options[0].text);
				MonthDropDown.value = cachedMonth - 1;

				GenerateMonth(cachedYear, cachedMonth);
			}


			//Month left cursor
			if (Input.GetKeyUp(KeyCode.LeftArrow))
			{
				if (cachedMonth == 1)
				{
					cachedYear--;
					cachedMonth = 12;
				}
				else
				{
					cachedMonth--;
				}

				YearDropDown.value = cachedYear - int.Parse(YearDropDown.options[0].text);
				MonthDropDown.value = cachedMonth - 1;
				GenerateMonth(cachedYear, cachedMonth);
			}
		}
	}
}
