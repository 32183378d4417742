/*
 * Builds year, month and day dropdowns for a birth date, plus a nationality dropdown, and resizes
 * the day list to fit the chosen month and year. Index 0 of each date dropdown counts as not
 * chosen. Until all three are set, GetBirthDay returns null and CheckDate does nothing. Once a
 * full date is set, CheckDate tints all three dropdowns red if the date is later than now and
 * white otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Steppers;
using UnityEngine;
using UnityEngine.UI;

public class NewAccount2Screen : MonoBehaviour
{
    [SerializeField] private Dropdown dpYear;
    [SerializeField] private Dropdown dpMonth;
    [SerializeField] private Dropdown dpDay;

    [SerializeField] private Dropdown dpNationality;
    
    // Start is called before the first frame update
    void Start()
    {
        MyUtils.AddDataDropdown(dpYear, 1919, DateTime.Now.Year);
        MyUtils.AddDataDropdown(dpMonth, 1, 13, false);
        // This day list is used only until a month is picked, because OnMonthChange rebuilds it
        // for each month.
        MyUtils.AddDataDropdown(dpDay, 1, 29, false);

        dpMonth.onValueChanged.AddListener(OnMonthChange);
        dpDay.onValueChanged.AddListener(OnDayChange);
        dpYear.onValueChanged.AddListener(OnYearChange);

        dpYear.value = 0;
        dpMonth.value = 0;
        dpDay.value = 0;

        // With the month still at index 0, this call returns at once.
        OnMonthChange(dpMonth.value);       
    }

    /// <summary>
    /// The month index is used directly as the calendar month, so index 1 must be January.
    /// </summary>
    private void OnMonthChange(int month)
    {
        if(month == 0)
        {
            return;
        }
        else
        {
            int yearNew;
            // The year comes from the option text; if it does not parse, the day list is left as
            // it was.
            if (Int32.TryParse(dpYear.options[dpYear.value].text, out yearNew))
            {
                // E.g. February 2024 gives DaysInMonth 29, so days.Count is 29.
                List<int> days = Enumerable.Range(1, DateTime.DaysInMonth(yearNew, month)).ToList();
                
                // Rebuilding the day list keeps the chosen day, or the month's last day past it.
                MyUtils.AddDataDropdown(dpDay, 1, days.Count + 1, false);
                // Day indexes equal day numbers, so e.g. index 31 becomes 28 after switching to
                // February 2023.
                dpDay.value = Math.Min(dpDay.value, days.Count);
            }
        }
        CheckDate();
    }
    private void OnDayChange(int day)
    {
        CheckDate();
    }

    /// <summary>
    /// February's length depends on the year, so a year change reruns the month logic: 2024 gives
    /// 29 days and 2023 gives 28.
    /// </summary>
    private void OnYearChange(int year)
    {
        OnMonthChange(dpMonth.value);
    }
    public void CheckDate()
    {
        string birthDay = GetBirthDay();
        if (birthDay == null)
            return;
        DateTime birthDayDateTime = DateTime.Parse(birthDay);
        DateTime NowDate = DateTime.Now;

        // The birth date is taken at midnight, so a birth date of today is not later than now and
        // stays white.
        if (birthDayDateTime > NowDate)
        {
            dpMonth.targetGraphic.color = Color.red;
            dpDay.targetGraphic.color = Color.red;
            dpYear.targetGraphic.color = Color.red;
        } else
        {
            dpMonth.targetGraphic.color = Color.white;
            dpDay.targetGraphic.color = Color.white;
            dpYear.targetGraphic.color = Color.white; ;
        }
    }

    public int GetCountry()
    {
        return dpNationality.value;
    }
    /// <summary>
    /// A part at index 0, or one whose text fails to parse (TryParse then yields 0), makes the
    /// result null; e.g. "1990", "2", "5" give "1990-02-05".
    /// </summary>
    public string GetBirthDay()
    {
        int day = 1;
        if (dpDay.value != 0)
        {
            Int32.TryParse(dpDay.options[dpDay.value].text, out day);
        }
        else
        {
            day = 0;
        }
       

        int month = 1;
        if (dpMonth.value != 0)
        {
            Int32.TryParse(dpMonth.options[dpMonth.value].text, out month);
        }
        else
        {
            month = 0;
        }

        int year = 1900;
        if (dpYear.value != 0)
        {
            Int32.TryParse(dpYear.options[dpYear.value].text, out year);
        }
        else
        {
            year = 0;
        }

        
        if (day != 0 && month != 0 && year != 0)
            return new DateTime(year, month, day).ToString("yyyy-MM-dd");

        return null;
    }
}
