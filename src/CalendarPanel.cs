/*
 * Each time the panel is enabled, fills year, month and day on every event in
 * RuntimeData.eventInfos that has a start date, then asks the attached Calendar to run its initial
 * update.
 */
using Networking;
using System.Collections.Generic;
using UnityEngine;

public class CalendarPanel : MonoBehaviour
{
    List<Course> events = new List<Course>();

    [SerializeField] CalendarSlideShow calendarSlideShow;

    private void OnEnable()
    {
        InitCalendar();
    }

    public void InitCalendar()
    {
        Debug.Log("Event Infos");

        events.Clear();

        if (RuntimeData.eventInfos.Length != 0)
        {
            foreach (var e in RuntimeData.eventInfos)
            {
                if (e.startDate != null)
                {
                    // Expects a yyyy-MM-dd prefix; its three dash-separated parts become year,
                    // month and day in that order.
                    var time = e.startDate.Substring(0, 10).Split('-');

                    e.year = int.Parse(time[0]);
                    e.month = int.Parse(time[1]);
                    e.day = int.Parse(time[2]);
                }
            }
        }

        GetComponent<Calendar>().InitialCalendarUpdate();
    }
}
