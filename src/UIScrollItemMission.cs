/*
 * A daily mission row that shows progress, the mission name and reward points, and sets up the
 * claim button from the mission's status. Claiming calls the reward API; on success it refreshes
 * the user info and the shared mission list in RuntimeData, then updates the points on the parent
 * MissionScreen and on the TemplateScreen, and finally hides the row. hasPress keeps a second tap
 * from starting another claim while one is in progress.
 */
using DG.Tweening;
using static Networking.Api;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

public class UIScrollItemMission : UIScrollItemBase
{
    [SerializeField] private Text     nameMission;
    [SerializeField] private Slider   slide;
    [SerializeField] private Text     point;
    public                   Button   btnClaimPrize;
    private                  bool     hasPress = false;

    public void SetDataMissionDaily(MissionPlayer player)
    {
        // A zero target leaves the bar at 0 instead of dividing by zero.
        if (player.completeCondition != 0)
            slide.value = player.progress / player.completeCondition;
        else
            slide.value = 0;

        this.nameMission.text = player.content;
        // N0 adds group separators and no decimals; for example, 12000 shows as 12,000 in an
        // English culture.
        this.point.text = "ポイント " + player.reward.ToString("N0");
        
        //ミッションの状態によって報酬をもらうボタンを設定します UNCOMPLETED COMPLETED FINISHED 

        //UNCOMPLETED 報酬をもらうボタンを非表示にします
        if (string.Compare(player.status, MissionStatus.UNCOMPLETED) != 0)
        {
            //COMPLETED ボタンを設定できる状態とする
            if (player.status == MissionStatus.COMPLETED)
            {
                this.btnClaimPrize.gameObject.SetActive(true);
                this.btnClaimPrize.interactable = true;
                // Clearing the listeners first keeps repeated setups from stacking claim handlers.
                this.btnClaimPrize.onClick.RemoveAllListeners();
                this.btnClaimPrize.onClick.AddListener(() => ClaimRewardDaily(player.missionId).Forget());
            }
            //ボタンを設定できない状態
            else
            {
                // A status other than UNCOMPLETED or COMPLETED leaves the button in place but not
                // clickable; FINISHED is handled again below.
                this.btnClaimPrize.interactable = false;
            }
        }
        else
        { 
            this.btnClaimPrize.gameObject.SetActive(false);
        }

        //ステータスを終えたに変更（入力ができなくなって薄い色になります）
        if (string.Compare(player.status, MissionStatus.FINISHED) == 0)
        {
            // A FINISHED row is marked done, and then the whole row is hidden, so the button state
            // only matters if the row is shown again.
            this.btnClaimPrize.gameObject.SetActive(true);
            this.btnClaimPrize.GetComponentInChildren<Text>().text = "済み";
            this.btnClaimPrize.interactable = false;
            //済みの項目を非表示にします
            this.gameObject.SetActive(false);
        }
    }

    private async UniTask ClaimRewardDaily(int id)
    {

        // The flag is set before the first await, so a tap that arrives during the request returns
        // here.
        if (hasPress) return;
        hasPress = true;
        var isSuccess = (await Mission.PutEarnMissionReward(id)).Item1;
        if (isSuccess)
        {
            this.btnClaimPrize.gameObject.SetActive(false);
            hasPress = false;
            await User.GetUserInfo();
            await GetDailyMissions();
            // Runs only after both the user info and the mission list have been reloaded.
            this.GetComponentInParent<MissionScreen>().UpdatePoint();
            FindObjectOfType<TemplateScreen>().updateData();
            this.DeleteMission();

        }
        // Also reset when the claim fails, so the button can be tapped again.
        hasPress = false;
    }
    
    /// <summary>
    /// Reads the player's missions into RuntimeData.dailyPlayerMissions: UNCOMPLETED, then COMPLETED, then FINISHED.
    /// </summary>
    public static async UniTask GetDailyMissions()
    {
        // The three requests run one after another, not in parallel.
        var uncompleted = await Mission.GetDailyMissionPlayer(MissionStatus.UNCOMPLETED);
        var completed   = await Mission.GetDailyMissionPlayer(MissionStatus.COMPLETED);
        var finished    = await Mission.GetDailyMissionPlayer(MissionStatus.FINISHED);
        // For example, 2, 1 and 3 missions give a 6-slot array, with COMPLETED at index 2 and
        // FINISHED from index 3.
        RuntimeData.dailyPlayerMissions = new MissionPlayer[uncompleted.Length + completed.Length + finished.Length];
        uncompleted.CopyTo(RuntimeData.dailyPlayerMissions, 0);
        completed.CopyTo(RuntimeData.dailyPlayerMissions, uncompleted.Length);
        finished.CopyTo(RuntimeData.dailyPlayerMissions, uncompleted.Length + completed.Length);
    }

    private void DeleteMission()
    {
        // The row is hidden first; the button changes that follow only show if the row is made
        // active again.
        this.gameObject.SetActive(false);
            this.btnClaimPrize.gameObject.SetActive(true);
            this.btnClaimPrize.GetComponentInChildren<Text>(true).text = "済み";
            this.btnClaimPrize.interactable = false;
    }
}
