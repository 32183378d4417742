/*
 * Displays the rider's live stats. Speed and calories arrive through events on
 * GameController.playerStats, subscribed only while enabled, and update text and fill meters.
 * Power and slope are pushed in from outside through UpdatePower and UpdateAngle. Start paints
 * initial values from the current stats, and the latest speed and calories are cached for GetSpeed
 * and GetKcal. A speed crossing zero starts or stops the riding sound, and spectator mode hides
 * the calorie block and the switch and shortens the background.
 */
using MoreLinq;
using System;
using UnityEngine;
using UnityEngine.UI;
using jp.co.galvivio.Application.RoomManagement;

public class NewStatsComponent : MonoBehaviour
{
    [SerializeField] private GameObject Meter1, Meter2, ARCamera, Potision;
    [SerializeField] private Image CaloMeter, SpeedMeter;
    [SerializeField] private Text CaloText, SpeedText;
    [SerializeField] private GameObject KcalImage, AngleImage, BGImage, Switch;
    [SerializeField] private Sprite goUp, goDown, goStraight;
    [SerializeField] private Image angleIcon;
    [SerializeField] private Text Degree;
    [SerializeField] private Button btnSwitch1, btnSwitch2;
    [SerializeField] private Image PWProgression;
    [SerializeField] private Text PWValue, SlopePercent, PowerValue;
    [SerializeField] private Text SpeedValue;

    private ListPlayerPanel listPlayer;

    /// <summary>
    /// Last calorie value received by OnCaloChange.
    /// </summary>
    private float rKCal;
    /// <summary>
    /// Last speed; PlayBicycleRunSound compares against it to detect starts and stops.
    /// </summary>
    private float preSpeed;

    void Start()
    {
        listPlayer = FindObjectOfType<ListPlayerPanel>();

        OnSpeedChange(GameController.playerStats.Speed);
        // Initial calories are Watt times 0.8598452, truncated to int; a Watt of 100 gives 85.
        OnCaloChange((int)(GameController.playerStats.Watt * 0.8598452f));
        OnPowerChange(GameController.playerStats.power);

        btnSwitch1.onClick.AddListener(() => { OnBtnSwitchClicked(true); });
        btnSwitch2.onClick.AddListener(() => { OnBtnSwitchClicked(false); });

        AngleImage.SetActive(false);
        BGImage.GetComponent<RectTransform>().sizeDelta = new Vector2(380, 388);
        BGImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -194.5f);
    }

    private void OnEnable()
    {
        GameController.playerStats.OnSpeedChange += OnSpeedChange;
        GameController.playerStats.OnCaloChange += OnCaloChange;
        // Spectators get a background of height 295 instead of 388, with calories, angle and the
        // switch hidden.
        if (RoomManager.mode == (int)CourseMode.Spectator)
        {
            KcalImage.SetActive(false);
            BGImage.GetComponent<RectTransform>().sizeDelta = new Vector2(380, 295);
            BGImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -148f);
            AngleImage.SetActive(false);
            Switch.SetActive(false);
        }
        else
        {
            KcalImage.SetActive(true);
            AngleImage.SetActive(false);
            BGImage.GetComponent<RectTransform>().sizeDelta = new Vector2(380, 388);
            BGImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -194.5f);
        }


    }

    private void OnDisable()
    {
        GameController.playerStats.OnSpeedChange -= OnSpeedChange;
        GameController.playerStats.OnCaloChange -= OnCaloChange;
    }

    void OnBtnSwitchClicked(bool ChangeToMeter1)
    {
        // Passing true shows Meter2 and hides Meter1; the same flag goes to the player list's
        // OnOffPWR.
        Meter1.SetActive(!ChangeToMeter1);
        Meter2.SetActive(ChangeToMeter1);

        listPlayer.OnOffPWR(ChangeToMeter1);
    }

    public void OnStreetView()
    {
        Meter1.SetActive(false);
        ARCamera.SetActive(false);
        Potision.SetActive(false);
    }

    public void ExitStreetView()
    {
        Meter1.SetActive(true);
        ARCamera.SetActive(true);
        Potision.SetActive(true);
    }

    /// <summary>
    /// change angle
    /// </summary>
    /// <param name="angle"></param>
    public void UpdateAngle(float angle)
    {
        // The sign picks the icon, and both slope texts get the value with two decimals, so 3.456
        // shows as 3.46 °.
        if (angle == 0)
        {
            angleIcon.sprite = goStraight;
        }
        else if (angle > 0)
        {
            angleIcon.sprite = goUp;
        }
        else if (angle < 0)
        {
            angleIcon.sprite = goDown;
        }
        SlopePercent.text = Degree.text = angle.ToString("F2") + " °";

    }

    /// <summary>
    /// change power
    /// </summary>
    /// <param name="v"></param>
    public void UpdatePower(float v)
    {
        OnPowerChange(v);
    }

    private void OnSpeedChange(float s)
    {
        SpeedValue.text = s.ToString();
        // The meter is full at 80; a speed of 40 gives 0.5.
        SpeedMeter.fillAmount = (float)s / 80f;

        // Speeds strictly between 0 and 1 show one decimal with a dot forced as the separator;
        // other speeds are truncated, so 12.9 shows as 12.
        SpeedText.text = s < 1 && s > 0
        ? s.ToString("N1").Replace(',', '.')
        : ((int)s).ToString();

        // Runs before preSpeed is overwritten so that the new speed is compared with the previous
        // one.
        PlayBicycleRunSound(s);
        preSpeed = s;
    }

    public float GetSpeed()
    {
        return preSpeed;
    }

    private void PlayBicycleRunSound(float value)
    {
        // The sound starts only when speed goes from zero or below to positive and stops only on
        // the reverse, so repeated values do not restart it.
        if (value > 0 && preSpeed <= 0)
        {
            SoundManager.Instance.PlayBicycleRunMusic(SoundManager.SoundType.BICYCLE_RUN);
        }
        else if (value <= 0 && preSpeed > 0)
        {
            SoundManager.Instance.StopBicycleRunMusic();
        }
    }

    private void OnCaloChange(int c)
    {
        rKCal = c;
        // The calorie meter is full at 500; 250 gives 0.5.
        CaloMeter.fillAmount = c / 500f;
        CaloText.text = $"<size=30>{c}</size> Kcal";
    }

    public float GetKcal()
    {
        return rKCal;
    }

    private void OnPowerChange(float p)
    {
        PowerValue.text = p.ToString("F0");

        // The ratio comes from playerStats and the user's weight, not from p; p only decides the
        // zero case below.
        float PWR = GameController.playerStats.GetPWR(RuntimeData.user.info.weight);
        PWValue.text = PWR.ToString("F1");

        // Zero power empties the bar even when the computed ratio is not zero.
        if (p == 0)
        {
            PWProgression.fillAmount = 0;
            return;
        }
        // Fill is PWR / 50; for example a PWR of 4 gives 0.08.
        float r = PWR / 50f;
        PWProgression.fillAmount = r;
    }
}
