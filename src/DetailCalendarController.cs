/*
 * Fills one calendar-day detail box, either with event info through Setup or with a no-event
 * message through SetupNoEvent. Both bind the detail button to open the check-data screen for that
 * day.
 */
using System;
using RBLib;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DetailCalendarController : MonoBehaviour
{
	[SerializeField] private Text txtDate;
	[SerializeField] private Text txtContent;
	[SerializeField] private Button btnDataDetail;
	[SerializeField] private Text txtNoContent;

	public void Setup(Course info)
	{
		txtContent.SetActive(true);
		txtNoContent.SetActive(false);

		txtDate.text = info.year.ToString() + "年" + info.month.ToString() + "月" + info.day.ToString() + "日";
		// Appends to the existing text, so several events on one day accumulate until ClearText
		// empties it. startDate is split at 'T' into its date part and the first five characters
		// of its time, e.g. 09:30 from 09:30:00.
		var content = txtContent.text;
		txtContent.text = content + "イベント名前: " + info.name + "\n   ○ 開催日時: " + info.startDate.Split('T')[0]+ "   " + info.startDate.Split('T')[1].Substring(0, 5) + "\n";

		var infoDate = new DateTime(info.year, info.month, info.day);
		btnDataDetail.onClick.RemoveAllListeners();
		btnDataDetail.onClick.AddListener(() =>
		{
			OpenDetailData(infoDate);
		});

		// The reservation line reads as reserved as soon as the event id is found in
		// RuntimeData.registeredEvents; otherwise the unreserved line is added after the loop.
		foreach (var item in RuntimeData.registeredEvents)
		{
			if (info.id == item.id)
			{
				txtContent.text += "   ○ 予約: 予約済み\n";
				return;
			}
		}

		txtContent.text += "   ○ 予約: 未予約\n";
	}

	public void SetupNoEvent(Vector3 info)
	{
		txtContent.SetActive(false);
		txtNoContent.SetActive(true);

		// The Vector3 carries the day in x, the month in y and the year in z.
		txtDate.text = info.z.ToString() + "年" + info.y.ToString() + "月" + info.x.ToString() + "日";
		txtNoContent.text = "イベントがありません";
		var UTCTime = new DateTime((int)info.z, (int)info.y, (int)info.x);

		btnDataDetail.onClick.RemoveAllListeners();
		btnDataDetail.onClick.AddListener(() =>
		{
			OpenDetailData(UTCTime);
		});
	}

	public void ClearText()
	{
		txtDate.text = "";
		txtContent.text = "";
	}

	private void OpenDetailData(DateTime date)
	{
		// The date is set on the DetailDataController before its screen is opened, so the screen
		// opens on that day.
		var checkDataController = SingletonMonoBehaviour<ScreenManager>.Instance.checkDataScreen.GetComponent<DetailDataController>();

		checkDataController.calendarDate = date;
		checkDataController.SetToButtons(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenCheckDataScreen(true);
	}
}
