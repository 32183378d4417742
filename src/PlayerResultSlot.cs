/*
 * Drives one row of the race results list. The row shows rank, name, time and an avatar icon for
 * its bikePlayer, and counts elapsed time while that player is running. OnEnable seeds timeCount
 * from the game clock, and SetupSlot fills in the texts and starts the icon download. Each frame,
 * every active slot re-sorts GameController's shared newListPlayer by timeCount, then moves its
 * own row and sets its rank label from that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class PlayerResultSlot : MonoBehaviour
{
    [SerializeField]
    Text txtRank;
    [SerializeField]
    Image avatar;
    [SerializeField]
    Text txtName;

    [SerializeField]
    Text txtTime;

    [SerializeField]
    public BikePlayer bikePlayer;

    /// <summary>
    /// Seconds shown for this row and the key used for ranking. It starts from the game clock and
    /// is replaced by finishTime if the player had already finished when SetupSlot ran.
    /// </summary>
    public float timeCount;
    private void OnEnable()
    {
        timeCount = GameController.Instance.timeCount;
    }
    public void SetupSlot(int rank, string iconUrl, string name, string time)
    {
        txtRank.text = rank.ToString();
        txtName.text = name;
        txtTime.text = time;
        // A finished player's own time overrides the time string that was passed in.
        if (bikePlayer.isFinish)
        {
            timeCount = bikePlayer.finishTime;
            txtTime.text = MyUtils.ConvertSecoundToTime(bikePlayer.finishTime, true); 
        }
        // For a null or empty URL the download is skipped and the Image keeps its current sprite.
        if (iconUrl != null && iconUrl != "")
        {
            // A row whose name matches the local user's nickname uses that user's own icon URL
            // instead.
            if (name == RuntimeData.user.info.nickname)
            {
                iconUrl = RuntimeData.user.info.iconUrl;
            }
            DownloadImageManager.Instance.LoadImage(iconUrl, (Sprite imgSprite, object[] Params) =>
            {
                // The row's Image may already be gone by the time the download callback runs.
                if (avatar != null && imgSprite != null)
                {
                    avatar.sprite = imgSprite;
                }
            }, ImageAction.CROP, 64, 64, CacheType.Temp);
        }
    }
    private void Update()
    {
        if (bikePlayer != null )
        {
            if (bikePlayer.IsRunning)
            {
                Debug.Log(bikePlayer.name+ " is running " + timeCount.ToString());
                timeCount +=Time.deltaTime;
                // timeCount is cut to whole seconds only for display, while the float keeps
                // accumulating.
                txtTime.text = MyUtils.ConvertSecoundToTime((int)timeCount, true);
            }

        }
        // Runs even when bikePlayer is null or idle, so this row's rank stays in step with the
        // times of other rows.
        ResetRank();
    }
    void ResetRank()
    {
        // Ascending order puts the smallest timeCount first. For example, times 40, 35 and 52 give
        // ranks 2, 1 and 3.
        SortTimeSlot sortScore = new SortTimeSlot();
        sortScore.up = true;
        GameController.Instance.newListPlayer.Sort(sortScore);
        for (int i = 0; i < GameController.Instance.newListPlayer.Count; i++)
        {
            if (   GameController.Instance.newListPlayer[i].bikePlayer==this.bikePlayer)
            {
                // Sibling order under the parent follows list order, which moves the row to its
                // ranked place.
                this.transform.SetSiblingIndex(i);
                SetRankText(i + 1);
            }
        }
    }
    void SetRankText(int rank)
    {
        string sRank = "";
        // Every rank above 3 gets the suffix th, so rank 4 shows as 4th.
        if (rank == 1)
        {
            sRank = "1st";
        }
        else if (rank == 2)
        {
            sRank = "2nd";
        }
        else if (rank == 3)
        {
            sRank = "3rd";
        }
        else
        {
            sRank = ( rank.ToString()+"th");
        }
        txtRank.text = sRank;
    }
    public class SortTimeSlot : IComparer<PlayerResultSlot>
    {

        public bool up = true;
        public int Compare(PlayerResultSlot x, PlayerResultSlot y)
        {
            // A null on either side is treated as equal rather than throwing.
            if (x == null || y == null)
            {
                return 0;
            }
            if (!up)
            {
                return y.timeCount.CompareTo(x.timeCount);
            }
            else
            {
                return x.timeCount.CompareTo(y.timeCount);
            }
        }
    }
}
