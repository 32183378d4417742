/*
 * Fills the player profile panel from a UserInfo: text fields, the 3D preview model, a rank badge
 * and three statistics tabs for distance, riding time and calories. Each tab shows values for the
 * total, today, week and month. SetInforPlayer wires the tab buttons, sets the model, selects the
 * distance tab and adds a back listener that restores the local user's model. OnDisable clears all
 * listeners. The rank badge loads in the background after everything else.
 */
using System;
using DG.Tweening;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class PlayerInforSR : MonoBehaviour
{
    [SerializeField]
    private Text txtName;

    [SerializeField] public Button btnBack;
    [SerializeField] private Button btnDistance;
    [SerializeField] private Button btnTime;
    [SerializeField] private Button btnCalo;
    [SerializeField] private GameObject toggleDistance;
    [SerializeField] private GameObject toggleTime;
    [SerializeField] private GameObject toggleCalo;
    [SerializeField] private Text textName;
    [SerializeField] private Text textWeight;
    [SerializeField] private Text textHeight;
    [SerializeField] private Text textDiscript;
    [SerializeField] private Text textTotalAll;
    [SerializeField] private Text textTotalToday;
    [SerializeField] private Text textTotalWeek;
    [SerializeField] private Text textTotalMonth;
    [SerializeField] private Image imgAvatar;
    [SerializeField] private Image spriteRank;
    /// <summary>
    /// Filled by Zenject injection; here it only maps rank ids to badge sprites.
    /// </summary>
    [Inject] private readonly UserRankLevelResolver userRankLevelResolver;

    /// <summary>
    /// Every tab handler reads totals from this, so SetInforPlayer must assign it before any tab
    /// can be clicked.
    /// </summary>
    public UserInfo playerInfo;

    void Start()
    {
    }

    private void OnDisable()
    {
        // Pairs with the AddListener calls in SetInforPlayer so that re-opening the panel does not
        // stack duplicate handlers.
        btnDistance.onClick.RemoveAllListeners();
        btnBack.onClick.RemoveAllListeners();
        btnTime.onClick.RemoveAllListeners();
        btnCalo.onClick.RemoveAllListeners();
    }

    public async void SetInforPlayer(UserInfo infor)
    {
        btnDistance.onClick.AddListener(OnClickDistance);
        btnTime.onClick.AddListener(OnClickTIme);
        btnCalo.onClick.AddListener(OnClickCalo);
        playerInfo = infor;
        textName.text = playerInfo.nickname;
        textWeight.text = playerInfo.weight.ToString() + "kg";
        textHeight.text = playerInfo.height.ToString() + "cm";
        textDiscript.text = playerInfo.introduction;

        // Forces the layout around the name to resize for the new text in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(textName.transform.parent.GetComponent<RectTransform>());
        await SetPlayer(playerInfo, false);
        HideAllToggle();
        // Distance is the default tab, and the call also fills the four totals.
        OnClickDistance();
        // The back button restores the local user's model after the 0.2 s delay that SetPlayer
        // applies when waiting is true.
        btnBack.onClick.AddListener(async () => { await SetPlayer(RuntimeData.user.info, true); });
        // Not awaited: the badge appears whenever the network call returns, after the rest of the
        // panel is set.
        GetPlayerRank(infor.userId).Forget();
    }

    private async UniTask GetPlayerRank(int userId)
    {
        // The component may be destroyed while the request runs, hence the check on spriteRank
        // after the await.
        PlayerRankLevel rankLevel = await Networking.Api.RankLevel.GetPlayerRankLevel(userId);
        if (spriteRank)
        {
            // A null result or rank id 0 hides the badge instead of showing a sprite.
            if (rankLevel == null || rankLevel.RankId == 0)
            {
                spriteRank.gameObject.SetActive(false);
            }
            else
            {
                spriteRank.sprite = userRankLevelResolver.GetRankSprite(rankLevel.RankId);
                spriteRank.gameObject.SetActive(true);
            }
        }
    }

    private async UniTask SetPlayer(UserInfo user, bool waiting)
    {
        Debug.Log($"ALOOOOOO");
        if (waiting)
            await UniTask.Delay(TimeSpan.FromSeconds(0.2), false, PlayerLoopTiming.Update);
        // When HomeScreen.cusPlayer is null, both setup calls are skipped and the model is left
        // unchanged.
        HomeScreen.cusPlayer?.SetupPlayer(ChangeAvatarVisual(user.garage.useAvatarId),
            ChangeBicycleVisual(user.garage.useBicycleId), true, user.gender != 1, false);
        HomeScreen.cusPlayer?.SetupPlayerWithHelmet(ChangeHelmetVisual(user.garage.useHelmetId));
    }

    private Material ChangeBicycleVisual(int index)
    {
        return AssetModels.Instance.GetCharacterAvatarAsset(index).BikeMaterial;
    }

    private Material ChangeAvatarVisual(int index)
    {
        return AssetModels.Instance.GetCharacterAvatarAsset(index).BodyMaterial;
    }

    private Material ChangeHelmetVisual(int index)
    {
        if (!HomeScreen.cusPlayer.isModelMale())
            return AssetModels.Instance.GetCharacterAvatarAsset(index).HelmetMaterial;
        return AssetModels.Instance.GetCharacterAvatarAsset(index).HelmetMaterial;
    }

    public void SetImageAvatar(Sprite image)
    {
        imgAvatar.sprite = image;
    }

    /// <summary>
    /// Resets all tabs to unselected; each tab handler calls this and then marks its own tab and
    /// disables its button.
    /// </summary>
    void HideAllToggle()
    {
        toggleDistance.SetActive(false);
        toggleTime.SetActive(false);
        toggleCalo.SetActive(false);

        btnDistance.interactable = true;
        btnTime.interactable = true;
        btnCalo.interactable = true;
    }

    void OnClickTIme()
    {
        txtName.text = "走行時間";
        HideAllToggle();
        toggleTime.SetActive(true);
        btnTime.interactable = false;
        //set text

        textTotalAll.text = playerInfo.total != null ? FloatToStringTime(playerInfo.total.total.time / 1000f) : "00:00";
        textTotalToday.text = playerInfo.total != null
            ? FloatToStringTime(playerInfo.total.today.time / 1000f)
            : "00:00";
        textTotalWeek.text = playerInfo.total != null
            ? FloatToStringTime(playerInfo.total.weekly.time / 1000f)
            : "00:00";
        textTotalMonth.text = playerInfo.total != null
            ? FloatToStringTime(playerInfo.total.monthly.time / 1000f)
            : "00:00";
    }

    void OnClickDistance()
    {
        txtName.text = "走行距離";
        HideAllToggle();
        toggleDistance.SetActive(true);
        btnDistance.interactable = false;
        //set text
        textTotalAll.text = GetValidDistance(playerInfo.total?.total.mileages ?? 0);
        textTotalToday.text = GetValidDistance(playerInfo.total?.today.mileages ?? 0);
        textTotalWeek.text = GetValidDistance(playerInfo.total?.weekly.mileages ?? 0);
        textTotalMonth.text = GetValidDistance(playerInfo.total?.monthly.mileages ?? 0);
    }

    /// <summary>
    /// Values under 100 stay in metres with one decimal, so 42.37 becomes "42.4m"; larger values go
    /// through MyUtils.GetValidDistance and are labelled km. The size tag shrinks the unit.
    /// </summary>
    public string GetValidDistance(double m)
    {
        if (playerInfo.total == null)
            return 0.ToString() + "<size=43>m</size>";
        double minDouble = 9.9999999E+06;
        if (m < 100)
            return m.ToString("N1") + "<size=43>m</size>";
        return MyUtils.GetValidDistance(m, minDouble).ToString("N1") + "<size=43>km</size>";
    }

    void OnClickCalo()
    {
        txtName.text = "消費カロリー";
        HideAllToggle();
        toggleCalo.SetActive(true);
        btnCalo.interactable = false;
        //set text
        textTotalAll.text =
            (playerInfo.total != null ? playerInfo.total.total.calories.ToString("N1") : "0") + "<size=43>kcal</size>";
        textTotalToday.text =
            (playerInfo.total != null ? playerInfo.total.today.calories.ToString("N1") : "0") + "<size=43>kcal</size>";
        textTotalWeek.text =
            (playerInfo.total != null ? playerInfo.total.weekly.calories.ToString("N1") : "0") + "<size=43>kcal</size>";
        textTotalMonth.text =
            (playerInfo.total != null ? playerInfo.total.monthly.calories.ToString("N1") : "0") + "<size=43>kcal</size>";
    }

    public string FloatToStringTime(float min)
    {
        // The cast truncates toward zero, dropping any fraction before formatting.
        return MyUtils.ConvertSecoundToTime((int)min, true);
    }
}
