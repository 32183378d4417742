/*
 * Shows the daily missions from RuntimeData in a scroll list, ordered with uncompleted missions
 * first, then completed ones, then any other status, and by priority within each group. Each
 * enable rebuilds the list, refreshes the point text and passes the listed mission ids to the
 * injected new-status repository. The claim-all button presses every row's visible, interactable
 * claim button and hides that row. The counter text and whether claim-all can be pressed both come
 * from UpdateMissionNumberText. One field tracks the selected row, so only one row shows as
 * selected.
 */
using System.Collections.Generic;
using RBLib.ExtensionMethods;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;

public class MissionScreen : MonoBehaviour
{
    [SerializeField] private UIScrollBase scrollDaily;
    /// <summary>
    /// Row selected last; OnClickItemDaily unselects it before selecting the next one.
    /// </summary>
    private UIScrollItemMission selectedMisionDaily;

    [SerializeField] private Text txtPoint;
    [SerializeField] private Button btnClaimAllReward;
    [SerializeField] private Text txtMissionNumber;

    [Inject] private readonly MissionNewStatusRepository m_missionNewStatusRepository;

    private void Start()
    {
        // Start runs once per component, so re-enabling the screen does not add a second listener.
        btnClaimAllReward.onClick.AddListener(() =>
        {
            ClaimAllReward();
        });
    }

    
    private void OnEnable()
    {
        InitDailyMissionTab();

        UpdatePoint();

        // Passes the ids of all daily missions in RuntimeData on every enable, not only those
        // added since the last one.
        var newMissionIds = RuntimeData.dailyPlayerMissions.Select(x => x.missionId).ToArray();
        m_missionNewStatusRepository.Set(newMissionIds);
    }
    private void InitDailyMissionTab()
    {
        // The counter is set before the empty check, so with no missions the text reads "0/0" and
        // claim-all is disabled.
        UpdateMissionNumberText(RuntimeData.dailyPlayerMissions);

        if (RuntimeData.dailyPlayerMissions.Length == 0)
            return;

        // These literal statuses give the first sort key, and any other status gets 2; e.g.
        // COMPLETED p2, UNCOMPLETED p5, FINISHED p1 sort as UNCOMPLETED, COMPLETED, FINISHED.
        List<MissionPlayer> missionList = new List<MissionPlayer>(RuntimeData.dailyPlayerMissions.OrderBy(x => (x.status == "UNCOMPLETED" ? 0 : x.status == "COMPLETED" ? 1 : 2)).ThenBy(x => x.priority));

        scrollDaily.OnClickOneItem = OnClickItemDaily;
        scrollDaily.OnCreateOneItem = CreateOneItemDaily;
        // Enumerable.Cast throws InvalidCastException if an element is not an ItemDataBase.
        scrollDaily.Initialize(missionList.Cast<ItemDataBase>().ToList());
    }
    private void ClaimAllReward()
    {
        // Checks activeSelf, so only the scroll object's own active flag matters, not its
        // parents'.
        if (scrollDaily.gameObject.activeSelf)
        {
            if (scrollDaily.ListItems.Count <= 0)
                return;

            foreach (var item in scrollDaily.ListItems)
            {
                var x = item as UIScrollItemMission;
                // A row qualifies only if its claim button exists, is interactable and is active;
                // Unity treats a destroyed button as false here.
                if (x.btnClaimPrize && x.btnClaimPrize.interactable && x.btnClaimPrize.gameObject.activeSelf)
                {
                    // Invoke runs the button's own click listeners, as a press would, and then the
                    // row is hidden.
                    x.btnClaimPrize.onClick.Invoke();
                    x.gameObject.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// Fills a created row with its MissionPlayer; a row that is not a UIScrollItemMission is only
    /// logged.
    /// </summary>
    private void CreateOneItemDaily(UIScrollItemBase item)
    {
        MissionPlayer miss = item.CurrentData as MissionPlayer;
        UIScrollItemMission itemMiss = item as UIScrollItemMission;
        if (itemMiss)
        {
            itemMiss.SetDataMissionDaily(miss);
        }
        Debug.Log(string.Format("Create One Item {0}", item));
    }
    /// <summary>
    /// Used both for row clicks and by TransitToMission; index is a position in ListItems.
    /// </summary>
    private void OnClickItemDaily(int index)
    {
        Debug.Log(string.Format("Click Item {0}", index));
        if (selectedMisionDaily != null)
        {
            selectedMisionDaily.UnSelect();
        }
        selectedMisionDaily = scrollDaily.ListItems[index] as UIScrollItemMission;
        selectedMisionDaily.Select();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Selects the row of a mission as a click on it would; an id that is not listed selects
    /// nothing.
    /// </summary>
    public void TransitToMission(int missionId)
    {
        // A linear scan where the first match wins, so duplicate ids select the earliest row.
        for (int i = 0; i < scrollDaily.ListItems.Count; i++)
        {
            if (scrollDaily.ListItems[i].CurrentData is MissionPlayer mission && mission.missionId == missionId)
            {
                OnClickItemDaily(i);
                return;
            }
        }
    }

    public void UpdatePoint()
    {
        // "N0" groups digits with the current culture and drops decimals, e.g. 12345 shows as
        // "12,345" under en-US.
        txtPoint.text = "ポイント: " + RuntimeData.user.info.point.ToString("N0");
    }

    /// <summary>
    /// True when every mission is COMPLETED or FINISHED; an empty array also gives true, since 0 -
    /// 0 == 0.
    /// </summary>
    public bool CheckMissionComplete(MissionPlayer[] missionPlayerList)
    {
        int countComplete = 0;
        foreach (var item in missionPlayerList)
        {
            if (string.Compare(item.status, MissionStatus.COMPLETED) == 0 || string.Compare(item.status, MissionStatus.FINISHED) == 0)
            {
                countComplete++;
            }
        }
        return missionPlayerList.Length - countComplete == 0;
    }
    
    /// <summary>
    /// The numerator counts COMPLETED and FINISHED, but claim-all is enabled only by COMPLETED;
    /// e.g. COMPLETED, FINISHED, UNCOMPLETED shows "2/3" with the button on, and all FINISHED
    /// leaves it off.
    /// </summary>
    public void UpdateMissionNumberText(MissionPlayer[] missionPlayerList)
    {
        int countCompleteTotal = 0;
        int countComplete = 0;
        foreach (var item in missionPlayerList)
        {
            if (string.Compare(item.status, MissionStatus.COMPLETED) == 0 || string.Compare(item.status, MissionStatus.FINISHED) == 0)
            {
                countCompleteTotal++;
            }
            if (string.Compare(item.status, MissionStatus.COMPLETED) == 0)
            {
                countComplete++;
            }
        }

        if (countComplete > 0)
        {
            btnClaimAllReward.interactable = true;
        }
        else
        {
            btnClaimAllReward.interactable = false;
        }

        txtMissionNumber.text = $"{countCompleteTotal}/{missionPlayerList.Length}";
    }
}
