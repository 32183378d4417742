/*
 * Shows live ride stats. While enabled, it subscribes to the player stat change events and the
 * course-ready event, and it unsubscribes on disable. Each value goes to its gauge or text, and
 * Start seeds them from the current values. A speed change also starts or stops the bicycle sound
 * when the speed crosses zero, using preSpeed.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsComponent : MonoBehaviour {

	[SerializeField] private Text nameCourse;
	[SerializeField] private OilGaugeCustom speed;
	[SerializeField] private OilGaugeCustom cadence;
	[SerializeField] private WavecircleCustom calo;
	[SerializeField] private Text heart;
    
	/// <summary>
	/// The last speed shown, starting at 0; PlayBicycleRunSound compares against it.
	/// </summary>
	float preSpeed;

	void OnEnable()
	{
		GameController.playerStats.OnSpeedChange += OnSpeedChange;
		GameController.playerStats.OnCaloChange += OnCaloChange;
		GameController.playerStats.OnHeartRateChange += OnHeartRateChange;
		GameController.playerStats.OnCadenceChange += OnCadenceChange;
		CourseDataEncoder.OnCreateDataVideoSuccess += OnReady;
	}
	void OnDisable()
	{
		GameController.playerStats.OnSpeedChange -= OnSpeedChange;
		GameController.playerStats.OnCaloChange -= OnCaloChange;
		GameController.playerStats.OnHeartRateChange -= OnHeartRateChange;
		GameController.playerStats.OnCadenceChange -= OnCadenceChange;
		CourseDataEncoder.OnCreateDataVideoSuccess -= OnReady;
	}

	void OnReady() 
	{
		// The course name changes only when the encoder has a courseInfo.
		if (SingletonMonoBehaviour<CourseDataEncoder>.Instance.courseInfo != null)
		{
			nameCourse.text = SingletonMonoBehaviour<CourseDataEncoder>.Instance.courseInfo.Name;
		}
	}

	void OnSpeedChange(float s)
	{
		speed.UpdateData(s);
		// The sound check runs before preSpeed is updated, because it needs the old speed.
		PlayBicycleRunSound(s);
		preSpeed = s;
	}
	void OnCadenceChange(float c)
	{
		cadence.UpdateData(c);
	}

	void OnHeartRateChange(float hr)
	{
		heart.text = hr.ToString() ?? "";
	}
	void OnCaloChange(int c)
	{
		calo.UpdateData(c);
	}
	void Start()
	{
		OnSpeedChange(GameController.playerStats.Speed);
		OnCadenceChange(GameController.playerStats.Cadence);
		// Seeds the calorie gauge with the calories that Watt stands for, as the state update sends them.
		OnCaloChange((int)(GameController.playerStats.Watt * 0.8598452f));
		OnHeartRateChange(GameController.playerStats.HeartRate);
	}


	void PlayBicycleRunSound(float value)
	{
		// From 0 to 5 the sound plays; from 5 to 8 nothing changes; from 8 to 0 it stops.
		if (value > 0 && preSpeed <= 0)
		{
			SoundManager.Instance.PlayBicycleRunMusic(SoundManager.SoundType.BICYCLE_RUN);
		}
		else if (value <= 0 && preSpeed > 0)
		{
			SoundManager.Instance.StopBicycleRunMusic();
		}
	}
}
