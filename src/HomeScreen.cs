/*
 * Drives the home screen: each time it is enabled it refetches the user, places, home images,
 * result history and registered events and races, then fills today's, total and per-course average
 * figures and three fill charts from the cached runtime data. Start builds the rider model once
 * from the equipped garage items and wires the store and garage new-item badges to their
 * repositories. All data is shared through RuntimeData, so GetTodayRecords depends on the user
 * info and history being loaded first. The rider is kept in a static field so other screens can
 * reach it.
 */
using System;
using System.Linq;
using jp.co.galvivio.Application.RoomManagement;
using static Networking.Api;
using UniRx.Async;
using Unity.VectorTile;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using DataOffLine;
using static Networking.Api.User;
using RBLib.Utils;
using WELVOVEX;
using DummyInitProject;

public class HomeScreen : MonoBehaviour
{
    [SerializeField]
    private RuntimeAnimatorController animator;
    [SerializeField]
    private Transform parentModel;
    [SerializeField]
    private Text textNickname;
    [SerializeField]
    private Button btnFreeRideMode;
    [SerializeField] 
    private Button btnRace;
    [SerializeField]
    private Button btnEvent;
    [SerializeField]
    private Button btnTraining;
    private CustomPlayer customPlayer;
    // The home model, for the screens that restyle it (PlayerInforSR).
    public static CustomPlayer cusPlayer;


    [SerializeField]
    private Text RaceCount;

    [SerializeField]
    private Text Kcal;

    [SerializeField]
    private Text TimeSpent;

    [SerializeField]
    private Text TotalRaceCount;

    [SerializeField]
    private Text TotalKcal;

    [SerializeField]
    private Text TotalTimeSpent;

    [SerializeField]
    private Text AveRaceCount;

    [SerializeField]
    private Text AveKcal;

    [SerializeField]
    private Text AveTimeSpent;

    /// <summary>
    /// Fill charts compare today's value with the per-course average, so each shows today's share
    /// of their sum.
    /// </summary>
    [SerializeField]
    private Image ChartRaceCount;

    [SerializeField]
    private Image ChartKcal;

    [SerializeField]
    private Image ChartTimeSpent;

    /// <summary>
    /// Shown or hidden by the repository subscriptions made in Start.
    /// </summary>
    [SerializeField]
    private GameObject newStoreItemBadge;
    [SerializeField]
    private GameObject newGarageItemBadge;

    [Inject]
    private readonly ConfigDataManager m_configDataManager;

    [Inject]
    private readonly StoreNewStatusRepository m_storeNewStatusRepository;

    [Inject]
    private readonly GarageNewStatusRepository m_garageNewStatusRepository;


    /// <summary>
    /// Runs on every enable, so returning to this screen refetches user info, places and the home
    /// images in this order before history; the stats are drawn once the history is in.
    /// </summary>
    private async void OnEnable()
    {
        // The mode is reset to no selection every time the screen is enabled.
        RoomManager.mode = RoomMode.Mode.NoSelect;
        await User.GetUserInfo();
        await Places.GetPlaces();
        await GetImage();
        // Not awaited, so the event and race requests below start while the history is still
        // loading; the stats are drawn when it finishes.
        GetHistory(RuntimeData.user.info.userId).Forget();
        // The fetched events are stored in RuntimeData and handed to the slideshow in one
        // expression; the search includes inactive objects.
        FindObjectOfType<EventSlideShow>(true).Init(RuntimeData.registeredEvents = await Networking.Api.Event.GetRegisteredEvents());
        RuntimeData.registeredRaces = await Networking.Api.Race.GetRegisteredRaces();
    }

    private void Start()
    {
        // The free-ride button is only switched on for accounts flagged as test; this code never
        // hides it for others.
        if (RuntimeData.user.info.isTest == 1)
        {
            btnFreeRideMode.gameObject.SetActive(true);
        }

        ShowPlayer();
        // Each repository checks its status before its property is subscribed to, and the badge
        // handlers then follow the property's value.
        m_storeNewStatusRepository.CheckStatus();
        m_storeNewStatusRepository.NewStoreItemReactiveProperty.Subscribe(UpdateStoreBadge, true);

        m_garageNewStatusRepository.CheckStatus();
        m_garageNewStatusRepository.NewGarageItemReactiveProperty.Subscribe(UpdatGarageBadge, true);
    }

    public async UniTask GetImage()
    {
        await Networking.Api.ImageH.GetImageHomeList();
    }

    public void StatsUpdate(string raceCount, string kcal, string time)
    {
        // Callers pass already rounded numbers; only the unit suffix is added here, and the first
        // argument is shown as a distance in Km.
        RaceCount.text = raceCount + " Km";
        Kcal.text = kcal + " Kcal";
        TimeSpent.text = time + " Min";
    }

    public virtual async UniTask GetHistory(int userId)
    {
        // History is stored before GetTodayRecords runs because the averages divide by its count.
        RuntimeData.history = await Networking.Api.Courses.GetResultHistory(userId);
        Debug.Log(RuntimeData.history.Length);
        GetTodayRecords();
    }

    public void GetTodayRecords()
    {
        var time = RuntimeData.user.info.total.today.time;
        var calories = RuntimeData.user.info.total.today.calories;
        var mileages = RuntimeData.user.info.total.today.mileages;
        // Raw totals are divided by 1000 for the Km and Kcal labels and by 60 and 1000 for
        // minutes; for example 90000 time units become 1.5 Min and 12345 mileage becomes 12.35 Km.
        StatsUpdate(InFormat(mileages / 1000.0f).ToString(), InFormat(calories / 1000.0f).ToString(), (InFormat(time / 60.0f / 1000.0f)).ToString());
        var totalDistance = RuntimeData.user.info.totalDistance;
        var totalTime = RuntimeData.user.info.totalTime;
        var totalCalories = RuntimeData.user.info.totalCalories;
        TotalRaceCount.text = string.Format("{0} Km", InFormat(totalDistance / 1000.0f));
        TotalTimeSpent.text = string.Format("{0} Min", InFormat(totalTime / 60.0f / 1000.0f));
        TotalKcal.text = (InFormat(totalCalories / 1000.0f)).ToString("0.##") + " Kcal";
        var numCourse = RuntimeData.history.Count();
        float distancePerCourse = 0;
        float timePerCourse = 0;
        float kcalPerCourse = 0;
        // With no history the averages stay 0 instead of dividing by zero.
        if (numCourse != 0)
        {
            distancePerCourse = ((float)totalDistance) / (numCourse);
            timePerCourse = ((float)totalTime) / (numCourse);
            kcalPerCourse = ((float)totalCalories) / (numCourse);
        }
        AveRaceCount.text = string.Format("{0} Km", InFormat(distancePerCourse / 1000.0f));
        AveTimeSpent.text = string.Format("{0} Min", InFormat(timePerCourse / 60.0f / 1000.0f));
        AveKcal.text = string.Format("{0} Kcal", InFormat(kcalPerCourse / 1000.0f));
        // Fill is today over today plus average, with a divisor of 1 when both are 0: mileage 3000
        // and an average of 1000 give 0.75, and two zeros give 0.
        ChartRaceCount.fillAmount = ((float)mileages) / ((((float)distancePerCourse) + (float)mileages) == 0 ? 1 : ((float)distancePerCourse) + (float)mileages);
        ChartKcal.fillAmount = ((float)calories) / ((((float)kcalPerCourse) + (float)calories) == 0 ? 1 : ((float)kcalPerCourse) + (float)calories);
        ChartTimeSpent.fillAmount = ((float)time) / (((float)time) + ((float)timePerCourse) == 0 ? 1 : ((float)time) + ((float)timePerCourse));
        Debug.Log("IIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIII " + RuntimeData.imageHomes.Length);
    }

    /// <summary>
    /// Rounds to two decimals: 1234.567 becomes 123456.7, rounds to 123457, and returns 1234.57.
    /// </summary>
    private float InFormat(float value)
    {
        return Mathf.Round(value * 100) / 100;
    }

    private void OnDestroy()
    {
        // Both injected repositories are disposed together with the screen.
        m_storeNewStatusRepository.Dispose();
        m_garageNewStatusRepository.Dispose();
    }

    public void UpdateAvatarGender()
    {
        // Only works after ShowPlayer has assigned customPlayer; null is passed for both
        // materials.
        customPlayer.SetupPlayer(null, null, isRegister: false);
    }
    public void ShowPlayer()
    {
        textNickname.text = RuntimeData.user.info.nickname;

        // A fresh model is instantiated under parentModel on each call.
        GameObject player = Instantiate(AssetModels.Instance.BlankPlayerModel, parentModel);

        MasterStoreShirt masterStoreShirt = m_configDataManager.GetMasterStoreShirt(RuntimeData.user.info.garage.useAvatarId);
        MasterStoreBicycle masterStoreBicycle = m_configDataManager.GetMasterBicycleStore(RuntimeData.user.info.garage.useBicycleId);
        MasterStoreHelmet masterStoreHelmet = m_configDataManager.GetMasterStoreHelmet(RuntimeData.user.info.garage.useHelmetId);

        // An equipped id that the master data doesn't mark valid falls back to 1.
        int avatarId = masterStoreShirt.IsValid ? masterStoreShirt.Id : 1;
        int bicycleId = masterStoreBicycle.IsValid ? masterStoreBicycle.Id : 1;
        int helmetId = masterStoreHelmet.IsValid ? masterStoreHelmet.Id : 1;

        Debug.LogError("useAvatarId" + avatarId);
        Debug.LogError("useBicycleId" + bicycleId);
        Debug.LogError("useHelmetId" + helmetId);

        // Each material comes from the avatar asset of the matching id: body from the shirt id,
        // bike from the bicycle id, helmet from the helmet id.
        Material shirtMaterial = AssetModels.Instance.GetCharacterAvatarAsset(avatarId).BodyMaterial;
        Material bikeMaterial = AssetModels.Instance.GetCharacterAvatarAsset(bicycleId).BikeMaterial;
        Material helmetMaterial = AssetModels.Instance.GetCharacterAvatarAsset(helmetId).HelmetMaterial;

        customPlayer = player.GetComponent<CustomPlayer>();
        cusPlayer = customPlayer;
        customPlayer.SetupPlayer(shirtMaterial, bikeMaterial, isRegister: false);
        customPlayer.SetupPlayerWithHelmet(helmetMaterial);
        customPlayer.SetAlpha(CustomPlayer.RendererMode.Normal, 1f);

        string bicycleColorString = RuntimeData.user.info.garage.bicycleFrameColor;
        // A frame colour other than the literal values "string" and "a" is read as a hue with the
        // invariant culture and applied at full saturation and value, so "0.5" gives cyan.
        if (string.Compare(RuntimeData.user.info.garage.bicycleFrameColor, "string") != 0 && string.Compare(RuntimeData.user.info.garage.bicycleFrameColor, "a") != 0)
        {
            Color bicycleColor = Color.HSVToRGB(float.Parse(bicycleColorString, System.Globalization.CultureInfo.InvariantCulture), 1, 1);
            customPlayer.ChangeBikeColor(bicycleColor);
        }

        player.transform.localScale = Vector3.one * .6f;
        player.transform.localPosition = new Vector3(-0.09243247f, 0.575f, -0.02894764f);
        player.transform.eulerAngles = new Vector3(0, -45.0f, 0);
        player.GetComponentInChildren<Animator>().runtimeAnimatorController = animator;
        // Every transform in the model, the root included, is moved to layer 7.
        foreach (var bike in player.GetComponentsInChildren<Transform>())
        {
            bike.gameObject.layer = 7;
        }
    }

    private void UpdateStoreBadge(bool isNew)
    {
        newStoreItemBadge.SetActive(isNew);
    }

    private void UpdatGarageBadge(bool isNew)
    {
        newGarageItemBadge.SetActive(isNew);
    }
}
