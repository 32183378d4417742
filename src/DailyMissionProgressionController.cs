/*
 * Shows the player's daily mission progress for one of three types (distance, time or calories),
 * chosen with three buttons. Each button sets the logos and tab marks and calls setupPanel with 0,
 * 1 or 2. setupPanel picks, from RuntimeData.dailyPlayerMissions, the open DAY-scope mission of
 * that type with the lowest target. showMissionInfo then writes the progress and target texts and
 * fills both progress images. When no open mission of the type remains, it shows 100% and the
 * target of a finished one instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DailyMissionProgressionController : MonoBehaviour
{
    [Header("Sprites")]
    [SerializeField] private Sprite spriteDistance;
    [SerializeField] private Sprite spriteTime;
    [SerializeField] private Sprite spriteKcal;
    [SerializeField] private Sprite spriteBiker;
    [Header("Redirect Buttons")]
    [SerializeField] private Button btnDistance, btnTime, btnKcal;
    [Header("Date Controller Buttons")]
    [SerializeField] private Button btnPrev;
    [SerializeField] private Button btnNext;
    [Header("UI Components")]
    [SerializeField] private GameObject TxtHolder;
    [SerializeField] private GameObject MissionInfo;
    [SerializeField] private Image MissionLogo;
    [SerializeField] private Text MissionContent;
    [SerializeField] private Text CurrentMission;
    [SerializeField] private Text NextMission;
    [SerializeField] private Text MissionDate;
    [SerializeField] private Image ProgressionFill;
    [SerializeField] private Image ProgressionSubFill;
    [SerializeField] private Image TitleLogo;
    [SerializeField] private GameObject markDis;
    [SerializeField] private GameObject markTime;
    [SerializeField] private GameObject markKcal;

    /// <summary>
    /// Index of the shown type, 0 distance, 1 time, 2 calories, set by the button handlers.
    /// </summary>
    private int currentPanel;
    private float saveMissionMiles, saveMissionKcal, saveMissionTime;

    // Start is called before the first frame update
    void Start()
    {
        btnDistance.onClick.AddListener(onBtnDistanceClick);
        btnTime.onClick.AddListener(onBtnTimeClick);
        btnKcal.onClick.AddListener(onBtnKcalClick);

        // Called with no missions, so the first frame shows the full-bar 100% state until a type
        // button is pressed.
        showMissionInfo(false);
        // Shows year.month.day. followed by the abbreviated weekday name in the current culture.
        MissionDate.text = string.Format("{0}.{1}.{2}.  {3}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Today.ToString("ddd"));
        currentPanel = 0;
    }
    public void onBtnDistanceClick()
    {
        MissionLogo.sprite = spriteBiker;
        MissionLogo.color = Color.white;
        TitleLogo.sprite = spriteDistance;
        setupPanel(0);
        currentPanel = 0;
        markDis.SetActive(true);
        markTime.SetActive(false);
        markKcal.SetActive(false);
    }

    void onBtnTimeClick()
    {
        MissionLogo.sprite = spriteBiker;
        MissionLogo.color = Color.white;
        TitleLogo.sprite = spriteTime;
        setupPanel(1);
        currentPanel = 1;
        markDis.SetActive(false);
        markTime.SetActive(true);
        markKcal.SetActive(false);
    }

    void onBtnKcalClick()
    {
        MissionLogo.sprite = spriteBiker;
        MissionLogo.color = Color.white;
        TitleLogo.sprite = spriteKcal;
        setupPanel(2);
        currentPanel = 2;
        markDis.SetActive(false);
        markTime.SetActive(false);
        markKcal.SetActive(true);
    }

    /// <summary>
    /// The three cases differ only in the type string and the unit passed on. A mission counts if
    /// its scope is DAY and its status is neither FINISHED nor COMPLETED. The list keeps at most
    /// one mission, the one with the smallest completeCondition, and on ties the earlier one stays.
    /// Example: open targets 5000, 3000, 8000 leave 3000.
    /// </summary>
    void setupPanel(int missionType)
    {
        List<MissionPlayer> missionList = new List<MissionPlayer>();
        switch (missionType)
        {
            case 0:
                foreach (var m in RuntimeData.dailyPlayerMissions)
                {
                    if (string.Compare(m.scope, "DAY") == 0 && m.status != MissionStatus.FINISHED && m.status != MissionStatus.COMPLETED && string.Compare(m.type, "MILEAGES") == 0)
                    {
                        // The first match is added and then compared against itself, which is not
                        // smaller, so it stays.
                        if (missionList.Count < 1)
                        {
                            missionList.Add(m);
                        }

                        if (m.completeCondition < missionList[0].completeCondition)
                        {
                            missionList.Remove(missionList[0]);
                            missionList.Add(m);
                        }
                    }
                }

                // An empty list passes null, which switches showMissionInfo to its no-open-mission
                // display.
                if (missionList.Count != 0)
                {
                    showMissionInfo(true, missionList.ToArray(), "km");
                }
                else
                {
                    showMissionInfo(false, null, "km");
                }

                break;
            case 1:
                foreach (var m in RuntimeData.dailyPlayerMissions)
                {
                    if (string.Compare(m.scope, "DAY") == 0 && m.status != MissionStatus.FINISHED && m.status != MissionStatus.COMPLETED && string.Compare(m.type, "TIME") == 0)
                    {
                        if (missionList.Count < 1)
                        {
                            missionList.Add(m);
                        }

                        if (m.completeCondition < missionList[0].completeCondition)
                        {
                            missionList.Remove(missionList[0]);
                            missionList.Add(m);
                        }
                    }
                }

                if (missionList.Count != 0)
                {
                    showMissionInfo(true, missionList.ToArray(), "min");
                }
                else
                {
                    showMissionInfo(false, null, "min");
                }

                break;
            case 2:
                foreach (var m in RuntimeData.dailyPlayerMissions)
                {
                    if (string.Compare(m.scope, "DAY") == 0 && m.status != MissionStatus.FINISHED && m.status != MissionStatus.COMPLETED && string.Compare(m.type, "CALORIES") == 0)
                    {
                        if (missionList.Count < 1)
                        {
                            missionList.Add(m);
                        }

                        if (m.completeCondition < missionList[0].completeCondition)
                        {
                            missionList.Remove(missionList[0]);
                            missionList.Add(m);
                        }
                    }
                }

                if (missionList.Count != 0)
                {
                    showMissionInfo(true, missionList.ToArray(), "kcal");
                }
                else
                {
                    showMissionInfo(false, null, "kcal");
                }

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// With isShow and a non-null array, missions[0] is displayed; with missions null, the done
    /// state is displayed. The unit picks both the conversion and the label: km, min or kcal.
    /// </summary>
    void showMissionInfo(bool isShow, MissionPlayer[] missions = null, string unit = null)
    {
        // Bars restart at 0 on every call, so nothing from the previously shown type remains.
        ProgressionFill.fillAmount = 0;
        ProgressionSubFill.fillAmount = 0;

        // With no open mission the bars are full and 100% is shown. The texts then show the target
        // of a FINISHED or COMPLETED mission whose type matches the unit.
        if (missions == null)
        {
            ProgressionFill.fillAmount = 1;
            ProgressionSubFill.fillAmount = 1;
            MissionContent.text = string.Format("達成率 <size=20>{0}</size><size=15>%</size>", 100);
            int c = 0;

            MissionPlayer m = null;
            if (RuntimeData.dailyPlayerMissions != null) 
            {
                c = RuntimeData.dailyPlayerMissions.Length;
            }

            // Scans from the end of the array backward and stops at the first finished mission
            // whose type matches unit; unfinished entries reset m to null.
            for (int i = c - 1; i >= 0; i--)
            {
                m = RuntimeData.dailyPlayerMissions[i];
                if (m.status == MissionStatus.FINISHED || m.status == MissionStatus.COMPLETED)
                {
                    if (string.Compare(unit, "km") == 0 && string.Compare(m.type, "MILEAGES") == 0)
                    {
                        // Distance values are divided by 1000 for km, e.g. 5000 shows as 5.
                        CurrentMission.text = string.Format("  距離  <size=40>{0}</size> {1}", m.completeCondition / 1000f, unit);
                        NextMission.text = string.Format("目標 <size=40><color=#85D937>{0}</color></size> {1}", m.completeCondition / 1000f, unit);
                        break;
                    }
                    else if (string.Compare(unit, "min") == 0 && string.Compare(m.type, "TIME") == 0)
                    {
                        // Time values are divided by 60000 for minutes, e.g. 1800000 shows as 30.
                        CurrentMission.text = string.Format("  時間  <size=40>{0}</size> 分", m.completeCondition / (1000f * 60f));
                        NextMission.text = string.Format("目標 <size=40><color=#85D937>{0}</color></size> 分", m.completeCondition / (1000f * 60f));
                        break;
                    }
                    else if (string.Compare(unit, "kcal") == 0 && string.Compare(m.type, "CALORIES") == 0)
                    {
                        CurrentMission.text = string.Format("  カロリー  <size=40>{0}</size> {1}", m.completeCondition, unit);
                        NextMission.text = string.Format("目標 <size=40><color=#85D937>{0}</color></size> {1}", m.completeCondition, unit);
                        break;
                    }
                }
                else
                {
                    m = null;
                }
            }

            // Without a match, both texts show 0 in the unit.
            if (m == null)
            {
                CurrentMission.text = string.Format("  距離  <size=40>{0}</size> {1}", 0, unit);
                NextMission.text = string.Format("目標 <size=40><color=#85D937>{0}</color></size> {1}", 0, unit);
            }
        }

        if (isShow)
        {
            if (string.Compare(unit, "km") == 0)
            {
                // Rounded to one decimal place, e.g. progress 2460 shows as 2.5 km.
                CurrentMission.text = string.Format("  距離  <size=40>{0}</size> {1}", RoundUp((missions[0].progress / 1000f), 1), unit);
                NextMission.text = string.Format("目標 <size=40><color=#85D937>{0}</color></size> {1}", RoundUp((missions[0].completeCondition / 1000f), 1), unit);
            }
            else if (string.Compare(unit, "min") == 0)
            {
                CurrentMission.text = string.Format("  時間  <size=40>{0}</size> 分", RoundUp((missions[0].progress / (1000f * 60f)), 1));
                NextMission.text = string.Format("目標 <size=40><color=#85D937>{0}</color></size> 分", RoundUp((missions[0].completeCondition / (1000f * 60f)), 1));
            }
            else if (string.Compare(unit, "kcal") == 0)
            {
                // Calories need no conversion and are rounded to whole numbers.
                CurrentMission.text = string.Format("  カロリー  <size=40>{0}</size> {1}", RoundUp(missions[0].progress, 0), unit);
                NextMission.text = string.Format("目標 <size=40><color=#85D937>{0}</color></size> {1}", RoundUp(missions[0].completeCondition, 0), unit);
            }

            // The ratio fills both bars, and times 100 cast to int gives the percentage: progress
            // 2500 of 5000 is 0.5 and shows 50%.
            float Progression = missions[0].progress / missions[0].completeCondition;
            float percent = Progression * 100;
            MissionContent.text = string.Format("達成率 <size=20>{0}</size><size=15>%</size>", (int)percent);
            ProgressionFill.fillAmount = Progression;
            ProgressionSubFill.fillAmount = Progression;
        }
    }

    /// <summary>
    /// Rounds to the nearest value at the given number of decimals, not upward, so 2.44 gives 2.4.
    /// </summary>
    float RoundUp(float f, int digits = 1)
    {
        return (float)Math.Round(f, digits);
    }
}
