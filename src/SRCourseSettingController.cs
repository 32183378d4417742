/*
 * Holds the share-ride settings form. The getters return raw field text, SetupDataSR fills the
 * fields from RuntimeData.currentFocusShareRide, and CleanField resets them. FieldCheck,
 * MinMaxCheck and StartTimeCheck each validate part of the form. MinMaxCheck and the participant
 * getters use int.Parse, which throws on empty text, so FieldCheck has to pass before they are
 * called.
 */
using System;
using static Networking.Api;
using RBLib;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SRCourseSettingController : MonoBehaviour
{
    [Header("ShareRideInfo")]
	[SerializeField]
	private InputField title;
	[SerializeField]
	private InputField description;
	[SerializeField]
	private InputField thumbnail;

	[SerializeField]
	private ShareRideDateManager startDate;
	[SerializeField]
	private InputField maxParticipant;
	[SerializeField]
	private InputField minParticipant;
	[SerializeField]
	private Dropdown voiceChat;

	[SerializeField]
	private Button btnBackToSelectCourse;

	/// <summary>
	/// Null by default; the ?. call makes the back button do nothing while it is unassigned.
	/// </summary>
	public UnityAction OnClickReSelectCourse = null;

	void Start()
    {
		description.characterLimit = 255;

		btnBackToSelectCourse.onClick.AddListener(() =>
		{
			OnClickReSelectCourse?.Invoke();
		});
	}

	public void ShowBackToSelectBtn()
    {
		btnBackToSelectCourse.SetActive(true);
    }

	public void HideBackToSelectBtn()
	{
		btnBackToSelectCourse.SetActive(false);
	}

	public string GetTitle()
    {
		return title.text;
    }

	public string GetDescription()
	{
		return description.text;
	}

	public string GetThumbnail()
	{
		return thumbnail.text;
	}

	public string GetStartDate()
	{
		return startDate.GetDate();
	}

	public int GetMaxParticipant()
	{
		return int.Parse(maxParticipant.text);
	}

	public int GetMinParticipant()
	{
		return int.Parse(minParticipant.text);
	}

	/// <summary>
	/// Index 0 means voice chat is on, as SetupDataSR writes it.
	/// </summary>
	public bool GetVoiceChatStt()
	{
		// Only index 1 means off; any other value, including 0, reads as on.
		if (voiceChat.value == 1)
		{
			return false;
		}
		return true;
	}

	public void SetTodayDate()
	{
		// DateTime.Now is already local, so ToLocalTime leaves the value unchanged.
		startDate.SetStartDate(DateTime.Now.ToLocalTime());
	}

	public void SetupDataSR()
    {
		var data = RuntimeData.currentFocusShareRide;
		title.text = data.title;
		description.text = data.description;

		// startAt is parsed with the current culture and converted to local time for display.
		startDate.SetStartDate(DateTime.Parse(data.startAt).ToLocalTime());
		maxParticipant.text = data.maxPlayer.ToString();
		minParticipant.text = data.minPlayer.ToString();
		thumbnail.text = data.thumbnailUrl;
		if (data.isActiveVoiceChat)
		{
			voiceChat.value = 0;
		}
		else
		{
			voiceChat.value = 1;
		}
	}

	public bool FieldCheck()
	{
		if (string.IsNullOrEmpty(title.text))
		{
			return false;
		}

		if (string.IsNullOrEmpty(description.text))
		{
			return false;
		}

		if (string.IsNullOrEmpty(maxParticipant.text))
		{
			return false;
		}

		if (string.IsNullOrEmpty(minParticipant.text))
		{
			return false;
		}

		if (string.IsNullOrEmpty(thumbnail.text))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Max must be 2 to 99 and min 1 to max. For example, max 10 with min 0 fails, max 1 fails, and
	/// max 5 with min 5 passes.
	/// </summary>
	public bool MinMaxCheck()
	{
		int maxP = int.Parse(maxParticipant.text);
		int minP = int.Parse(minParticipant.text);

		if (maxP < 2 || maxP > 99)
		{
			return false;
		}

		if (minP > maxP)
        {
			return false;
        }

		if (minP < 1 || minP > maxP)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Accepts a start time from now up to 30 days later.
	/// </summary>
	public bool StartTimeCheck()
	{
		// The picker's string is parsed back and turned into UTC to match UtcNow. A start 12 hours
		// ahead gives 0.5 days and passes; one minute in the past gives a negative value and
		// fails.
		DateTime setupTime = DateTime.Parse(GetStartDate()).ToUniversalTime();
		DateTime currentTime = DateTime.UtcNow;

		double val = setupTime.Subtract(currentTime).TotalDays;
		if (val >= 0 && val <= 30)
		{
			return true;
		}

		return false;
	}

	public void CleanField()
    {
		title.text = string.Empty;
		description.text = string.Empty;
		maxParticipant.text = string.Empty;
		minParticipant.text = string.Empty;
		thumbnail.text = string.Empty;
		// Index 0 is what GetVoiceChatStt reads as voice chat on.
		voiceChat.value = 0;
	}
}
