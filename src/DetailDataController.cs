using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The ride data screen. With its buttons shown it is the screen's menu; opened from the calendar
/// it shows the rides of calendarDate from the loaded history: count, distance, time and calories.
/// </summary>
public class DetailDataController : MonoBehaviour
{
    public DateTime calendarDate = DateTime.Today;

    [SerializeField] private GameObject buttons;
    [SerializeField] private GameObject dayPanel;
    [SerializeField] private Text txtDate;
    [SerializeField] private Text txtCount;
    [SerializeField] private Text txtDistance;
    [SerializeField] private Text txtTime;
    [SerializeField] private Text txtCalories;

    public void SetToButtons(bool showButtons)
    {
        buttons.SetActive(showButtons);
        dayPanel.SetActive(!showButtons);
        if (!showButtons)
            ShowDay();
    }

    private void ShowDay()
    {
        var rides = (RuntimeData.history ?? new ResultGame[0])
            .Where(r => !string.IsNullOrEmpty(r.createdAt) && WorldTimeAPI.Instance.ParseDateTime(r.createdAt).Date == calendarDate.Date)
            .ToList();
        txtDate.text = calendarDate.Year + "年" + calendarDate.Month + "月" + calendarDate.Day + "日";
        txtCount.text = rides.Count + "回";
        // mileages are metres and time milliseconds.
        txtDistance.text = (rides.Sum(r => r.mileages) / 1000f).ToString("N1") + "km";
        txtTime.text = MyUtils.ConvertSecoundToTime((int)(rides.Sum(r => r.time) / 1000), true);
        txtCalories.text = rides.Sum(r => r.calories).ToString("0") + "kcal";
    }
}
