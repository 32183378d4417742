/*
 * Builds and refreshes a six-week, Sunday-first month grid of 42 day cells and sends each cell's
 * button to a detail panel. On its first run UpdateCalendar creates the Day wrappers from the
 * weeks transforms. Later runs only recolour, renumber and rewire those cells. It then highlights
 * today, adds listeners for matching RuntimeData.eventInfos entries, and adds or removes an event
 * marker child. Clicks call the DetailCalendarController found in Awake, so Awake must run before
 * any update.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Calendar : MonoBehaviour
{
    [SerializeField] private Color todayColor = new Color(41, 121, 183);
    [SerializeField] private Color dayColor = new Color(13, 41, 63);
    [SerializeField] private Color eventColor;
    [SerializeField] private Sprite todaySprite;
    [SerializeField] private Sprite daySprite;
    [SerializeField] private GameObject eventMaker;
    [SerializeField] private GameObject loadingPanel;
    /// <summary>
    /// Wraps one grid cell. dayNum is zero-based from the 1st of the month, so it is negative
    /// before the month and at least the month length after it; the label shows dayNum + 1.
    /// </summary>
    public class Day
    {
        public int dayNum;
        public Color dayColor;
        public GameObject obj;
        public Button btn;
        public bool isEvent;

        public Day(int dayNum, Color dayColor, GameObject obj)
        {
            this.dayNum = dayNum;
            this.obj = obj;
            this.btn = this.obj.GetComponentInChildren<Button>();
            // Colour is set before the number because UpdateDay reads dayColor to choose between a
            // numbered label and a blank cell.
            UpdateColor(dayColor);
            UpdateDay(dayNum);
        }
        public void UpdateColor(Color newColor)
        {
            this.obj.GetComponentInChildren<Image>().color = newColor;
            this.dayColor = newColor;
        }
        public void UpdateDay(int newDayNum)
        {
            this.dayNum = newDayNum;
            // Black marks a cell outside the shown month. For such cells, the cell's Text and the
            // Text under each direct child, event marker included, are blanked instead of
            // numbered.
            if (dayColor != Color.black)
            {
                this.obj.GetComponentInChildren<Text>().text = (this.dayNum + 1).ToString();
                foreach (Transform event_child in this.obj.transform)
                {
                    if (event_child.GetComponentInChildren<Text>())
                        event_child.GetComponentInChildren<Text>().text = (this.dayNum + 1).ToString();
                }
            }
            else
            {
                this.obj.GetComponentInChildren<Text>().text = "";      //Reset for repeated clicks
                foreach (Transform event_child in this.obj.transform)
                {
                    if (event_child.GetComponentInChildren<Text>())
                        event_child.GetComponentInChildren<Text>().text = "";
                }
            }       //Days outside this Month == Black
        }
    }
    private DetailCalendarController detailCalendarController;
    //number = week, Transform = contains all the day objects
    //Max weeks is 6, sunday first
    public Transform[] weeks = null;
    //List of 42 Day objects
    private List<Day> days = new List<Day>();
    /// <summary>
    /// Starts as the current moment, but UpdateCalendar resets it to the 1st of the shown month,
    /// and SwitchMonth steps from that.
    /// </summary>
    public DateTime currDate = DateTime.Now;
    public Text MonthAndYear;
    private void Awake()
    {
        detailCalendarController = FindObjectOfType<DetailCalendarController>();
    }

    private void Start()
    {
    }
    /// <summary>
    /// Start is empty, so the grid stays unbuilt until this is called.
    /// </summary>
    public void InitialCalendarUpdate()
    {
        UpdateCalendar(DateTime.Now.Year, DateTime.Now.Month);
    }
    //=================================================================================================
    //==================================================================================================
    //=============================================Event method calls===================================
    private void UpdateCalendar(int year, int month)
    {
        DateTime temp = new DateTime(year, month, 1);           //Set Date for current month
        currDate = temp;
        MonthAndYear.text = "<size=35>" + temp.Month + "</size>\n" + temp.Year;    //Update Header
        int startDay = GetMonthStartDay(year, month); //First weekday in month
        int totalDays = GetTotalNumberOfDays(year, month);      //Total days in a month
        Debug.Log(startDay);
        Course tempCourse = new Course();
        if (days.Count == 0)        //First creation or re-creation
        {
            //42 total days = 6 weeks
            for (int week = 0; week < 6; week++)    
            {
                for (int day = 0; day < 7; day++)
                {
                    Day newDay;
                    // Cells are counted row by row. With startDay 3 and 30 days, cells 0–2 get
                    // dayNum -3..-1 and are black. Cell 3 gets 0 and shows 1, cell 32 gets 29 and
                    // shows 30, and cells 33–41 are black.
                    int nthDay = week * 7 + day;
                    if (nthDay < startDay || nthDay - startDay >= totalDays)
                        newDay = new Day(nthDay - startDay, Color.black, weeks[week].GetChild(day).gameObject);    //Days outside the month are black
                    else
                        newDay = new Day(nthDay - startDay, dayColor, weeks[week].GetChild(day).gameObject);    //Days in the month use dayColor
                    days.Add(newDay);
                }
            }
            for (int i = 0; i < days.Count; i++)
                days[i].btn.onClick.AddListener(() => { });       //Blank listeners for each day
        }
        else        //Updating Existing Calendar
        {
            for (int nthDay = 0; nthDay < 42; nthDay++)     //42 total days
            {
                tempCourse = new Course();
                if (nthDay < startDay || nthDay - startDay >= totalDays)
                    days[nthDay].UpdateColor(Color.black);    //Days outside the month are black
                else
                    days[nthDay].UpdateColor(dayColor);    //Days in the month use dayColor
                // Clears what the last shown month left behind, the today sprite and the event
                // flag; the event pass below sets the flag again.
                days[nthDay].btn.image.sprite = daySprite;
                days[nthDay].isEvent = false;
                days[nthDay].UpdateDay(nthDay - startDay);
                days[nthDay].btn.onClick.RemoveAllListeners();      //Reset the blank listeners
                days[nthDay].btn.onClick.AddListener(() => { });
            }
        }
        if (System.DateTime.Now.Year == year)
        {
            if (System.DateTime.Now.Month == month)
            {
                // Today's cell uses the same offset, e.g. the 15th with startDay 3 is cell 17.
                // This runs only when the shown month is the current one.
                days[System.DateTime.Now.Day - 1 + startDay].UpdateColor(todayColor);
                days[System.DateTime.Now.Day - 1 + startDay].btn.image.sprite = todaySprite;
            }
        }

        if (RuntimeData.eventInfos.Length > 0)
        {
            foreach (Course info in RuntimeData.eventInfos)
            {
                if (info.year == year && info.month == month)
                {
                    int dayNum = info.day - 1 + startDay;
                    // ClearText is added once per cell, before the first event's listener. A day
                    // with several events therefore clears the panel once, then runs
                    // EventButtonClicked for each event in list order.
                    if (!days[dayNum].isEvent)
                        days[dayNum].btn.onClick.AddListener(detailCalendarController.ClearText);
                    days[dayNum].btn.onClick.AddListener(() =>
                    {
                        EventButtonClicked(info);
                    });
                    days[dayNum].isEvent = true;
                }
            }
        }
        
        foreach (Day day in days)            //Attach Event Maker to object
        {
            if (day.isEvent)
            {
                // A cell with fewer than two children gets one marker. The else branch removes
                // child 1, so repeated updates never stack markers.
                if (day.obj.transform.childCount < 2)
                    Instantiate(eventMaker, day.obj.transform);
            }
            else
            {
                if (day.obj.transform.childCount > 1)
                    Destroy(day.obj.transform.GetChild(1).gameObject);
                // Every non-event cell, including black ones outside the month, loses its blank
                // listener and gets one that opens the no-event view.
                day.btn.onClick.RemoveAllListeners();
                day.btn.onClick.AddListener(() =>
                {
                    // Packs day, month and year into a Vector3 as floats. foreach gives each pass
                    // its own day variable, so the listener reads its own cell's dayNum at click
                    // time, e.g. (5, month, year) for the cell labelled 5.
                    Vector3 tempChange = new Vector3(day.dayNum + 1, month, year);
                    NoEventButtonClicked(tempChange);
                });

            }
        }
        loadingPanel.SetActive(false);
    }

    private int GetMonthStartDay(int year, int month)
    {
        DateTime firstOfMonth = new DateTime(year, month, 1);
        // DayOfWeek counts from Sunday as 0, matching the column order, so the value is directly
        // the column of the 1st.
        int ret = (int)firstOfMonth.DayOfWeek;      //Sunday - Saturday == 0-6
        return ret;
    }

    private int GetTotalNumberOfDays(int year, int month)
    {
        return DateTime.DaysInMonth(year, month);
    }

    /// <summary>
    /// Any negative direction goes back one month; zero or positive goes forward.
    /// </summary>
    public void SwitchMonth(int direction)
    {
        if (direction < 0)
            currDate = currDate.AddMonths(-1);
        else
            currDate = currDate.AddMonths(1);
        UpdateCalendar(currDate.Year, currDate.Month);
    }
    //===================BUTTON FUNCTIONS========================
    public void EventButtonClicked(Course info)   //All needed info to pass on to next scene
    {
        Debug.Log(info.id);
        // Fills the detail panel from the course before starting its "In" animation.
        detailCalendarController.Setup(info);
        detailCalendarController.GetComponent<Animator>().ResetTrigger("In");
        detailCalendarController.GetComponent<Animator>().SetTrigger("In");
    }
    public void NoEventButtonClicked(Vector3 value)   //All needed info to pass on to next scene
    {
        // Same flow as EventButtonClicked, but the panel gets the packed day, month and year
        // instead of a course.
        detailCalendarController.SetupNoEvent(value);
        detailCalendarController.GetComponent<Animator>().ResetTrigger("In");
        detailCalendarController.GetComponent<Animator>().SetTrigger("In");
    }
}
