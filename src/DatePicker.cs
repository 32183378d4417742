/*
 * A stepper input made of a text field and up/down buttons that edit CurrentValue. In plain mode
 * the value is an integer held within MinValue..MaxValue unless isLimitless is set. In time mode
 * it is minutes since midnight, shown as HH:mm and stepped by 30. Awake sets the starting value
 * and hooks the buttons and field events. Typed integers are read on every keystroke, while typed
 * times are read only when editing ends. Bounded stepping wraps from one end of the range to the
 * other.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Globalization;

public class DatePicker : MonoBehaviour
{
    /// <summary>
    /// In time mode this counts minutes since midnight, e.g. 570 shows as "09:30".
    /// </summary>
    [HideInInspector] public int CurrentValue = 0;
    public int MinValue = 0;
    public int MaxValue = 0;
    [SerializeField] private bool initMinValue = false;

    public Button btnUp;
    public Button btnDown;

    [SerializeField] private InputField txtCurrentValue = null;

    [SerializeField] private bool isTimePicker;

    [SerializeField] private bool isLimitless;

    void Awake()
    {
        if (isTimePicker)
        {
            CurrentValue = initMinValue ? MinValue : MaxValue;
            txtCurrentValue.text = TimeFormat(CurrentValue);
        }
        else
        {
            CurrentValue = initMinValue ? MinValue : MaxValue;
            txtCurrentValue.text = CurrentValue.ToString();
        }

        btnUp.onClick.AddListener(OnButtonUpClicked);
        btnDown.onClick.AddListener(OnButtonDownClicked);
        txtCurrentValue.onValueChanged.AddListener(ValidateData);
        // Both handlers are attached in every mode; each returns at once when the picker is in the
        // other mode.
        txtCurrentValue.onEndEdit.AddListener(TimeValidate);
    }

    public void TimeValidate(string data)
    {
        if (!isTimePicker) return;

        DateTime time;
        // The regex is not anchored, so it only needs two digits, a colon and two digits somewhere
        // in the text. TryParseExact then needs the whole string to be exactly HH:mm, so "9:30"
        // fails here.
        if (Regex.Match(data, @"\d{2}:\d{2}", RegexOptions.IgnoreCase).Success
            && DateTime.TryParseExact(data, "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
        {
            // "07:45" gives 7*60+45 = 465. No Min/Max clamp is applied on this path.
            CurrentValue = time.Hour * 60 + time.Minute;
            txtCurrentValue.text = TimeFormat(CurrentValue);
        }
        else
        {
            UIPopupManager.CreatePopup<UIPopupBase>("時刻の形式は HH:mm です");

            int curTime = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
            // Falls back to the current time plus 30 minutes, wrapped past midnight: at 23:50,
            // 1430+30 = 1460, and 1460 % 1440 = 20, which shows as "00:20".
            curTime = (curTime + 30) % (24 * 60);
            CurrentValue = curTime;
            txtCurrentValue.text = TimeFormat(CurrentValue);
        }
    }

    void ValidateData(string data)
    {
        if (isTimePicker) return;
        int parsed;
        // Text that is not a number, such as an empty field, leaves CurrentValue unchanged.
        if (!Int32.TryParse(data, out parsed)) return;
        CurrentValue = parsed;
        if (isLimitless) return;
        // Above the maximum, both value and text are reset. Below the minimum only the value is
        // raised, so the field still shows the typed number; with MinValue 10, typing "1" on the
        // way to "15" is not overwritten.
        if (CurrentValue > MaxValue)
        {
            CurrentValue = MaxValue;
            txtCurrentValue.text = CurrentValue.ToString();
        }
        else if (CurrentValue < MinValue)
        {
            CurrentValue = MinValue;
        }
    }

    private void OnButtonUpClicked()
    {
        if (isTimePicker)
        {
            // Once the value has reached MaxValue, the next press wraps to MinValue.
            if (CurrentValue >= MaxValue)
            {
                CurrentValue = MinValue;
            }
            else
            {
                CurrentValue += 30;
            }
            txtCurrentValue.text = TimeFormat(CurrentValue);

            return;
        }

        if (isLimitless)
        {
            CurrentValue += 1;
        }
        else if (CurrentValue >= MaxValue)
        {
            CurrentValue = MinValue;
        }
        else
        {
            CurrentValue += 1;
        }
        txtCurrentValue.text = CurrentValue.ToString();
    }

    private void OnButtonDownClicked()
    {
        if (isTimePicker)
        {
            if (CurrentValue <= MinValue)
            {
                CurrentValue = MaxValue;
            }
            else
            {
                // Clamping lands exactly on MinValue before the next press wraps to MaxValue: with
                // MinValue 0, the value 20 goes to 0 and then to MaxValue.
                CurrentValue = Math.Max(CurrentValue - 30, MinValue);
            }
            txtCurrentValue.text = TimeFormat(CurrentValue);

            return;
        }

        if (isLimitless)
        {
            CurrentValue -= 1;
        }
        else if (CurrentValue <= MinValue)
        {
            CurrentValue = MaxValue;
        }
        else
        {
            CurrentValue -= 1;
        }
        txtCurrentValue.text = CurrentValue.ToString();
    }

    public void UpdateValue(int value)
    {
        // Time mode always clamps to the range, whatever isLimitless says.
        if (isTimePicker)
        {
            CurrentValue = value;
            if (CurrentValue > MaxValue)
            {
                CurrentValue = MaxValue;
            }
            else if (CurrentValue < MinValue)
            {
                CurrentValue = MinValue;
            }
            txtCurrentValue.text = TimeFormat(CurrentValue);

            return;
        }

        CurrentValue = value;

        if (!isLimitless)
        {
            if (CurrentValue > MaxValue)
            {
                CurrentValue = MaxValue;
            }
            else if (CurrentValue < MinValue)
            {
                CurrentValue = MinValue;
            }
        }
        txtCurrentValue.text = CurrentValue.ToString();
    }

    public void SetButton(bool value)
    {
        btnUp.gameObject.SetActive(value);
        btnDown.gameObject.SetActive(value);
    }

    string TimeFormat(int value)
    {
        // Pads each part to two digits: 65 gives "01:05" and 600 gives "10:00". Hours are not
        // wrapped, so 1440 shows as "24:00".
        int hours = value / 60;
        int minutes = value % 60;

        if (hours > 9)
        {
            if (minutes > 9)
                return string.Format("{0}:{1}", hours, minutes);
            else
                return string.Format("{0}:0{1}", hours, minutes);
        }
        else
        {
            if (minutes > 9)
                return string.Format("0{0}:{1}", hours, minutes);
            else
                return string.Format("0{0}:0{1}", hours, minutes);
        }
    }
}
