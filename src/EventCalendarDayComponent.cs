/*
 * Fills one calendar day cell with its day number, weekday and month, and sets its color.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventCalendarDayComponent : MonoBehaviour
{
    public Text Day;
    public Text WeekDay;
    public Text MonthText;
    public Image dayImage;

    public void ConfigureDay(System.DateTime _day)
    {
        this.Day.text = _day.Day.ToString();
        // DayOfWeek.ToString() gives the enum name, such as "Monday". The month is shown as a
        // number, such as "3" rather than a name.
        this.WeekDay.text = _day.DayOfWeek.ToString();
        this.MonthText.text = _day.Month.ToString();
    }

    public void SetColor(Color _color)
    {
        this.dayImage.color = _color;
    }

}
