/*
 * Shows the join and demo buttons for the first registered event, or else the first race, that
 * starts within the next three minutes. If none does, the join button is hidden. The listeners on
 * both buttons are replaced so they point at the chosen item. Events set room mode 2 and races set
 * mode 3 before handing off to the notification detector. The check runs each time the object is
 * enabled and can be called again from outside.
 */
using System;
using System.Text.RegularExpressions;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using UnityEngine.UI;

public class JoinButtonCheck : MonoBehaviour
{
    [SerializeField] private NotificationDetection notiDetector;
    [SerializeField] private Button btnJoinEvent;
    [SerializeField] private Button btnDemo;

    private void OnEnable()
    {
        CheckEventSetJoinButton();
    }

    public void CheckEventSetJoinButton()
    {
        if (RuntimeData.registeredEvents != null)
        {
            foreach (var item in RuntimeData.registeredEvents)
            {
                // The start must fall after now and no later than now plus 3 minutes. Example: now
                // 10:00 UTC and start 10:02 give 10:03 ≥ 10:02 and 10:00 < 10:02, so it matches;
                // at 10:03 it no longer does.
                if (item.startDate != null && CompareDate(item.startDate, 3) >= 0
                        && CompareDate(item.startDate, 0) < 0)
                {
                    Debug.Log(item.name + ": " + item.startDate);
                    btnDemo.gameObject.SetActive(true);
                    btnJoinEvent.gameObject.SetActive(true);
                    btnDemo.onClick.RemoveAllListeners();
                    btnJoinEvent.onClick.RemoveAllListeners();
                    btnDemo.onClick.AddListener(() =>
                    {
                        RuntimeData.curentFocusCourse = item;
                        RoomManager.mode = 2;
                        notiDetector.OnJoinEventDemo();
                    });
                    btnJoinEvent.onClick.AddListener(() =>
                    {
                        RuntimeData.curentFocusCourse = item;
                        RoomManager.mode = 2;
                        notiDetector.OnJoinEventRoom();
                    });
                    // Joining needs at least one connected BLE device; the demo stays usable
                    // without one.
                    btnJoinEvent.interactable = BLEManager.Instance.connectedDevices.Count > 0;
                    // The first match wins, and events are checked before races.
                    return;
                }
            }
        }

        if (RuntimeData.registeredRaces != null)
        {
            foreach (var item in RuntimeData.registeredRaces)
            {
                if (item.startDate != null && CompareDate(item.startDate, 3) >= 0
                        && CompareDate(item.startDate, 0) < 0)
                {
                    Debug.Log(item.name + ": " + item.startDate);
                    btnDemo.gameObject.SetActive(true);
                    btnDemo.onClick.RemoveAllListeners();
                    btnJoinEvent.gameObject.SetActive(true);
                    btnJoinEvent.onClick.RemoveAllListeners();
                    btnDemo.onClick.AddListener(() =>
                    {
                        RuntimeData.curentFocusCourse = item;
                        RoomManager.mode = 3;
                        notiDetector.OnJoinRaceDemo();
                    });
                    btnJoinEvent.onClick.AddListener(() =>
                    {
                        RuntimeData.curentFocusCourse = item;
                        RoomManager.mode = 3;
                        notiDetector.OnJoinRaceRoom();
                    });
                    btnJoinEvent.interactable = BLEManager.Instance.connectedDevices.Count > 0;

                    return;
                }
            }
        }

        btnJoinEvent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns below zero, zero or above zero when the current time plus min minutes is earlier
    /// than, equal to or later than the start. The current time comes from WorldTimeAPI, converted
    /// to UTC; the start is compared exactly as parsed.
    /// </summary>
    private int CompareDate(string startDate, int min)
    {
        var currentDate = WorldTimeAPI.Instance.GetCurrentDateTime();
        var date = ParseDateTime(startDate);
        var compare = DateTime.Compare(currentDate.ToUniversalTime().AddMinutes(min), date);
        return compare;
    }

    /// <summary>
    /// Keeps only the leading YYYY-MM-DD and the first hh:mm:ss of the string and drops any
    /// fraction or zone suffix. "YYYY-MM-DDThh:mm:ss.fffZ" becomes "YYYY-MM-DD hh:mm:ss", parsed
    /// with the current culture.
    /// </summary>
    private DateTime ParseDateTime(string datetime)
    {
        var date = Regex.Match(datetime, @"^\d{4}-\d{2}-\d{2}");
        var time = Regex.Match(datetime, @"\d{2}:\d{2}:\d{2}").Value;
        var parseDateTime = DateTime.Parse(string.Format("{0} {1}", date, time));
        return parseDateTime;
    }
}
