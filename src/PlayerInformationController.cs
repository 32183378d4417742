/*
 * Drives a player profile panel for the local user or for another user. SetupData fills the header
 * labels, icon and friend-request button, then starts SetupHistory to rebuild the race history
 * list from the API. The three stat buttons switch the visible sprite and mark and rewrite the
 * Total, Monthly, Weekly and Today labels in distance, time or calorie units. Showing another user
 * swaps the shared player model to their avatar and bike, and OnDisable switches it back to the
 * local user's garage choice. Today's figures are copied in OnEnable, while the other periods are
 * read from RuntimeData on each refresh.
 */
using System;
using System.Collections;
using System.Globalization;
using UniRx;
using UniRx.Async;
using jp.co.galvivio.Application.RoomManagement;
using Networking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class PlayerInformationController : MonoBehaviour
{
  [SerializeField] private Text txtNickname;
  [SerializeField] private Image imgIcon;

  [SerializeField] private Text txtDistanceValue;
  [SerializeField] private Text txtCaloriesValue;

  [SerializeField] private Text txtIntroduction;
  [SerializeField] private Text txtPoint;

  [SerializeField] private Text txtInfor;
  [SerializeField] private Text txtTotal;
  [SerializeField] private Text txtMonthly;
  [SerializeField] private Text txtWeekly;

  /// <summary>
  /// Prefab instantiated once per listed race result under historyContentTransform, and it must
  /// carry a HistorySlot component.
  /// </summary>
  [SerializeField] private GameObject historySlot;
  [SerializeField] private Transform historyContentTransform;
  /// <summary>
  /// Hidden once the history request returns, whether or not it had entries.
  /// </summary>
  [SerializeField] private GameObject loadingImage;

  [SerializeField] private Button btnFriend;
  [SerializeField] private Button btnCheckDatadetail;
  [SerializeField] private Button btnSendFriendReq;

  [SerializeField] private Button btnEdit;

  [SerializeField] private Button btnDistance;
  [SerializeField] private Button btnTime;
  [SerializeField] private Button btnKcal;
  /// <summary>
  /// Shown for two seconds after a friend request succeeds.
  /// </summary>
  [SerializeField] private GameObject Noti;

  [SerializeField] private GameObject pointBox;

  [SerializeField] private GameObject ArchiveInfo;
  [SerializeField] private Text txtLevel;

  [Header("Sprites")] [SerializeField] private Image spriteDistance;
  [SerializeField] private Image spriteTime;
  [SerializeField] private Image spriteKcal;

  /// <summary>
  /// Only one mark is active at a time, matching the selected stat button.
  /// </summary>
  [SerializeField] private GameObject markDis;
  [SerializeField] private GameObject markTime;
  [SerializeField] private GameObject markKcal;

  [SerializeField] private Text txtName;
  [SerializeField] private Image Logo;

  [SerializeField] private Text Total;
  [SerializeField] private Text Monthly;
  [SerializeField] private Text Weekly;
  [SerializeField] private Text Today;
  /// <summary>
  /// Snapshot of today's totals taken in OnEnable, so the Today label shows these values rather
  /// than live RuntimeData.
  /// </summary>
  private float todayTime;
  private float todayKcal;
  private float todayDistance;
  [Inject] readonly UserRankResolver rankingPointResolver;
  [Inject] readonly RemoteResourceResolver remoteResourceResolver;

  /// <summary>
  /// Count of entries returned by the last history request, including ones that get no slot.
  /// </summary>
  int resultCount;

  /// <summary>
  /// Unity calls Start after the first OnEnable, so the today snapshot is already set when the
  /// default distance view is drawn.
  /// </summary>
  void Start()
  {
    btnDistance.onClick.AddListener(onBtnDistanceClick);
    btnTime.onClick.AddListener(onBtnTimeClick);
    btnKcal.onClick.AddListener(onBtnKcalClick);

    // For the local user, txtLevel follows the resolver's rank level. For another user, SetupData
    // writes it directly.
    rankingPointResolver.RankLevelReactiveProperty.Subscribe(UpdateLevel);
    SetInforRaceDistance();
  }

  private void OnEnable()
  {
    remoteResourceResolver.AvatarIconProperty.Subscribe((icon) =>
    {
      if (icon != null && imgIcon != null)
        imgIcon.sprite = icon;
    });

    todayTime = RuntimeData.user.info.total.today.time;
    todayKcal = RuntimeData.user.info.total.today.calories;
    todayDistance = RuntimeData.user.info.total.today.mileages;
  }

  /// <summary>
  /// Each stat button sets the heading text, shows only its own sprite and mark, then redraws the
  /// four period labels.
  /// </summary>
  private void onBtnDistanceClick()
  {
    txtName.text = "走行距離";
    spriteDistance.gameObject.SetActive(true);
    spriteTime.gameObject.SetActive(false);
    spriteKcal.gameObject.SetActive(false);
    Logo.color = Color.white;

    markDis.SetActive(true);
    markTime.SetActive(false);
    markKcal.SetActive(false);

    SetInforRaceDistance();
  }

  private void onBtnTimeClick()
  {
    txtName.text = "走行時間";

    spriteDistance.gameObject.SetActive(false);
    spriteTime.gameObject.SetActive(true);
    spriteKcal.gameObject.SetActive(false);
    Logo.color = Color.white;

    markDis.SetActive(false);
    markTime.SetActive(true);
    markKcal.SetActive(false);

    SetInforRaceTime();
  }

  private void onBtnKcalClick()
  {
    txtName.text = "消費カロリー";

    spriteDistance.gameObject.SetActive(false);
    spriteTime.gameObject.SetActive(false);
    spriteKcal.gameObject.SetActive(true);
    Logo.color = Color.white;

    markDis.SetActive(false);
    markTime.SetActive(false);
    markKcal.SetActive(true);

    SetInforRaceKcal();
  }

  private void SetInforRaceDistance()
  {
    // Distances are divided by 1000 and formatted N1 in the current culture, so 12345 shows as
    // 12.3 with a smaller km suffix from the rich-text size tag.
    Total.text = (RuntimeData.user.info.total.total.mileages / 1000f).ToString("N1") + " <size=17>km</size>";
    Monthly.text = (RuntimeData.user.info.total.monthly.mileages / 1000f).ToString("N1") + " <size=17>km</size>";
    Weekly.text = (RuntimeData.user.info.total.weekly.mileages / 1000f).ToString("N1") + " <size=17>km</size>";
    Today.text = (todayDistance / 1000f).ToString("N1") + " <size=17>km</size>";
  }

  private void SetInforRaceTime()
  {
    // Time in milliseconds is divided by 60000 and passed as minutes, e.g. 5400000 gives 90, shown as "01:30".
    Total.text = FloatToStringTime(RuntimeData.user.info.total.total.time / 60000f);
    Monthly.text = FloatToStringTime(RuntimeData.user.info.total.monthly.time / 60000f);
    Weekly.text = FloatToStringTime(RuntimeData.user.info.total.weekly.time / 60000f);
    Today.text = FloatToStringTime(todayTime / 60000f);
  }

  private void SetInforRaceKcal()
  {
    // Calories are shown unscaled with one decimal, so 250.46 shows as 250.5.
    Total.text = RuntimeData.user.info.total.total.calories.ToString("N1") + " <size=17>kcal</size>";
    Monthly.text = RuntimeData.user.info.total.monthly.calories.ToString("N1") + " <size=17>kcal</size>";
    Weekly.text = RuntimeData.user.info.total.weekly.calories.ToString("N1") + " <size=17>kcal</size>";
    Today.text = todayKcal.ToString("N1") + " <size=17>kcal</size>";
  }

  /// <summary>
  /// Turns on best fit, copies Total's best-fit size onto all three labels so they match, then
  /// turns best fit off, which leaves that size as a fixed font size.
  /// </summary>
  private void FitSize()
  {
    Total.resizeTextForBestFit = true;
    Monthly.resizeTextForBestFit = true;
    Weekly.resizeTextForBestFit = true;

    int minSize = Mathf.Min(Total.cachedTextGenerator.fontSizeUsedForBestFit,
      Monthly.cachedTextGenerator.fontSizeUsedForBestFit,
      Weekly.cachedTextGenerator.fontSizeUsedForBestFit);

    Total.fontSize = Total.cachedTextGenerator.fontSizeUsedForBestFit;
    Monthly.fontSize = Total.cachedTextGenerator.fontSizeUsedForBestFit;
    Weekly.fontSize = Total.cachedTextGenerator.fontSizeUsedForBestFit;

    Total.resizeTextForBestFit = false;
    Monthly.resizeTextForBestFit = false;
    Weekly.resizeTextForBestFit = false;
  }

  /// <summary>
  /// Whole minutes are kept by truncation and split into hours and remaining minutes, each padded
  /// to two digits. For example, 135.9 gives 2 and 15, shown as 02:15, and hours above 99 print
  /// with three digits.
  /// </summary>
  public string FloatToStringTime(float min)
  {
    int hours = (int)min / 60;
    int minutes = (int)min - (hours * 60);

    return string.Format("{0:00}:{1:00}", hours, minutes);
  }

  void UpdateLevel(int rank)
  {
    txtLevel.text = rank.ToString();
  }

  /// <summary>
  /// The optional parameters describe the other user and are read only when isLocal is false.
  /// </summary>
  public void SetupData(bool isLocal,
    string otherNickname = null, int otherIconId = 0, float otherTotalCalories = 0, float otherTotalDistance = 0,
    string otherIntroduction = null, int otherUserId = 0, int otherPoint = 0, int otherPointRank = 0,
    int otherAvatarId = 0, int otherBicycleId = 0, string otherColor = null, int otherGender = 0)
  {

    pointBox.SetActive(isLocal);
    btnEdit.gameObject.SetActive(isLocal);

    // Clearing listeners first keeps repeated SetupData calls from stacking friend-request
    // handlers.
    btnSendFriendReq.onClick.RemoveAllListeners();

    if (isLocal)
    {

      btnSendFriendReq.gameObject.SetActive(false);

      txtPoint.text = RuntimeData.user.info.point.ToString("N0");
      txtNickname.text = RuntimeData.user.info.nickname;

      // Local totals are divided by 1000 and printed with two decimals in the invariant culture,
      // so 123456 gives 123.46.
      txtCaloriesValue.text = (RuntimeData.user.info.totalCalories / 1000f).ToString("F2", CultureInfo.InvariantCulture).Replace(',', '.') + "<size=25> kcal</size>";
      txtDistanceValue.text = (RuntimeData.user.info.totalDistance / 1000f).ToString("F2", CultureInfo.InvariantCulture).Replace(',', '.') +
                              "<size=25> km</size>";

      txtIntroduction.text = RuntimeData.user.info.introduction;
      // Format 0.## drops trailing zeros, so 170.0 prints as 170 and 65.25 stays 65.25.
      txtInfor.text = "身長 : " + RuntimeData.user.info.height.ToString("0.##") + " cm" + "\n" + "体重 : " +
                      RuntimeData.user.info.weight.ToString("0.##") + " kg";

      // Forget discards the task, so SetupData returns before the history list is rebuilt.
      SetupHistory(RuntimeData.user.info.userId).Forget();
    }
    else
    {
      // The request button is offered only when the viewed user is neither the local user nor
      // anyone in RuntimeData.friends.
      bool isCheck = true;

      if (otherUserId == RuntimeData.user.info.userId)
      {
        isCheck = false;
      }

      foreach (var f in RuntimeData.friends)
      {
        if (otherUserId != f.userId) continue;
        isCheck = false;
        break;
      }

      if (isCheck)
      {
        // The handler captures otherUserId and shows Noti only when the API call returns true.
        btnSendFriendReq.onClick.AddListener(async () =>
        {
          if (await Api.User.SendFriendReqeust(new SendFriendRequest.PostObject()
          {
            ReceivedId = otherUserId,
            Title = "string",
            content = "string"
          }))
          {
            await StartCoroutine(ShowNoti());
          }
        });
        btnSendFriendReq.gameObject.SetActive(true);
      }
      else
      {
        btnSendFriendReq.gameObject.SetActive(false);
      }

      txtPoint.text = otherPoint.ToString("N0");
      txtNickname.text = otherNickname;
      // otherIconId indexes UserIconList directly, so it must be within that list's range.
      imgIcon.sprite = AssetModels.Instance.UserIconList[otherIconId];
      // Another user's calories are printed unscaled with the current culture's default format,
      // and any comma becomes a dot.
      txtCaloriesValue.text = otherTotalCalories.ToString().Replace(',', '.') + "<size=25> k cal</size>";
      txtDistanceValue.text = (otherTotalDistance / 1000f).ToString("F2", CultureInfo.InvariantCulture).Replace(',', '.') + "<size=25> km</size>";
      txtIntroduction.text = otherIntroduction;

      // This replaces the shared player model's avatar, bike and color, and OnDisable restores the
      // local user's.
      ChangeModel(false, otherAvatarId, otherBicycleId, otherColor, otherGender);
      SetupHistory(otherUserId).Forget();

      // Another user's level comes from their point rank through the resolver.
      var rank = rankingPointResolver.GetRank(otherPointRank);
      txtLevel.text = rank.ToString();
    }
  }

  /// <summary>
  /// Both branches reduce to an avatar id, a bicycle id, a color string and a gender flag. isMen is
  /// false only for gender 1, so the default 0 counts as men.
  /// </summary>
  void ChangeModel(bool isLocal, int otherAvatarId = 0, int otherBicycleId = 0, string otherColor = null,
    int otherGender = 0)
  {
    int avatarId;
    int bicycleId;
    string color;
    var isMen = false;

    if (isLocal)
    {
      avatarId = RuntimeData.user.info.garage.useAvatarId;
      bicycleId = RuntimeData.user.info.garage.useBicycleId;
      color = RuntimeData.user.info.garage.bicycleFrameColor;
      isMen = RuntimeData.user.info.gender != 1;
    }
    else
    {
      avatarId = otherAvatarId;
      bicycleId = otherBicycleId;
      color = otherColor;
      isMen = otherGender != 1;
    }

    // The body material comes from the asset for avatarId, and the bike material from the asset
    // looked up with bicycleId.
    var bodyMaterial = AssetModels.Instance.GetCharacterAvatarAsset(avatarId).BodyMaterial;
    var bikeMaterial = AssetModels.Instance.GetCharacterAvatarAsset(bicycleId).BikeMaterial;

    CustomPlayer player;
    // In NEARBY room mode the model is searched in the scene, including inactive objects.
    // Otherwise the GameController's showroom model is used.
    if(RoomManager.mode == Define.ROOMTYPE.NEARBY)
      player = FindObjectOfType<CustomPlayer>(true);
    else
      player = GameController.Instance.GetShowroomModel();
      
    player.SetupPlayer(bodyMaterial, bikeMaterial, true, isMen);
    // Unless color equals one of the two literal strings, it is parsed as an invariant-culture hue
    // with full saturation and value, so "0.5" gives cyan. A null or non-numeric color makes
    // float.Parse throw.
    if (String.Compare(color, "string") != 0 && String.Compare(color, "a") != 0)
    {
      var colorbike = Color.HSVToRGB(float.Parse(color, CultureInfo.InvariantCulture), 1f, 1f);
      player.ChangeBikeColor(colorbike);
    }
  }

  IEnumerator ShowNoti()
  {
    Noti.SetActive(true);
    yield return new WaitForSeconds(2f);
    Noti.SetActive(false);
  }

  protected virtual async UniTask SetupHistory(int userId)
  {
    // Unity's Destroy takes effect at the end of the frame, so the children stay in place while
    // this loop walks them.
    foreach (Transform child in historyContentTransform)
    {
      Destroy(child.gameObject);
    }

    // The full array is stored in RuntimeData.history and counted before any filtering.
    var arr = await Api.Courses.GetResultHistory(userId);
    resultCount = arr.Length;
    RuntimeData.history = arr;

    // With no results, the loading image is hidden and no slots are created.
    if (resultCount <= 0)
    {
      loadingImage.SetActive(false);
      return;
    }


    foreach (var game in arr)
    {
      // Only results whose course type is 2 get a slot. The others are skipped but still count in
      // resultCount.
      if (game.course.type != 2) continue;
      var slot = Instantiate(historySlot, historyContentTransform).GetComponent<HistorySlot>();
      var parseDateTime = WorldTimeAPI.Instance.ParseDateTime(game.createdAt);
      // Date parts are not zero-padded, so month 4 and day 7 print as 4/7 after the year.
      var date = $"{parseDateTime.Year}/{parseDateTime.Month}/{parseDateTime.Day}";
      // game.time is cast to int and integer-divided by 1000 before conversion, so 95999 becomes
      // 95.
      slot.SetupSlot(game.ranking, game.course.name, date,
        MyUtils.ConvertSecoundToTime((int)game.time / 1000, true));
    }

    loadingImage.SetActive(false);
  }

  /// <summary>
  /// Restores the shared model to the local user's garage choice whenever the panel is disabled.
  /// </summary>
  void OnDisable()
  {
    ChangeModel(true);
  }
}
