/*
 * Fetches the free-ride course list, fills a scroll list with one item per course, and shows the
 * chosen course in two parallel sets of UI fields, a select view and a setting view. Start wires
 * the scroll callbacks and the two description popups. InitCoursesInfo then starts the fetch,
 * which ends in InitData building the list and loading the first course. LoadCourse downloads the
 * course's map JSON, copies list fields into the resulting CourseInfo, highlights the item and
 * hands the course to the map component that AppConfig.USE_MAP_BOX picks. Sorting reorders
 * freeRideInfos in place and rebuilds the scroll items, so every index used by CreateOneItem and
 * LoadCourse follows the sorted order.
 */
using System;
using System.Collections.Generic;
using static Networking.Api;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using UniRx.Async;

public class SRCourseSelectController : MonoBehaviour
{
	[SerializeField]
	protected UIScrollBase scroll;

    [Header("UI Course Select")]
	[SerializeField]
	private Text txtCourseTitle;
	[SerializeField]
	private Text txtCreator;
	[SerializeField]
	private Text txtCreateDate;
	[SerializeField]
	private Image courseThumbnail;
	[SerializeField]
	private Text txtCourseDuration;
	[SerializeField]
	private Text txtCourseLenght;
	[SerializeField]
	private Text txtAveGradient;
	[SerializeField]
	private Button btnShowPopupDescription;

	[Header("UI Course Setting")]
	[SerializeField]
	private Text txtCourseTitleInfo;
	[SerializeField]
	private Text txtCreatorInfo;
	[SerializeField]
	private Text txtCreateDateInfo;
	[SerializeField]
	private Image courseThumbnailInfo;
	[SerializeField]
	private Text txtCourseDurationInfo;
	[SerializeField]
	private Text txtCourseLenghtInfo;
	[SerializeField]
	private Text txtAveGradientInfo;
	[SerializeField]
	private Button btnShowPopupDescriptionInfo;

	[Header("Other Ref")]
    [SerializeField]
    protected OnlineMapsComponent map;
	[SerializeField]
	protected MapboxComponent mapbox;

	/// <summary>
	/// Null until GetFreeRideInfos finishes; InitData, LoadCourse, CreateOneItem and both sorts
	/// dereference it.
	/// </summary>
	private List<Course> freeRideInfos = null;
	/// <summary>
	/// The CourseInfo from the last LoadCourse that got past its index check; the popups and
	/// GetCourseId read it.
	/// </summary>
	private CourseInfo selectedCourse;
	/// <summary>
	/// The scroll item now highlighted; it is unselected before the next one is selected.
	/// </summary>
	private UIScrollItemBase selectedLogo;

	void Start()
	{
		// The scroll calls CreateOneItem to fill each item and OnClickItem with the tapped item's
		// index.
		scroll.OnCreateOneItem = CreateOneItem;
		scroll.OnClickOneItem = OnClickItem;

		btnShowPopupDescription.onClick.AddListener(() =>
		{
			// selectedCourse stays null until the first LoadCourse finishes, so a click before
			// then does nothing.
			if (selectedCourse == null || string.IsNullOrEmpty(selectedCourse.Overview))
			{
				return;
			}

			UIPopupManager.CreatePopup<UIPopupBase>(selectedCourse.Overview).SetTitle("概要");
		});

		btnShowPopupDescriptionInfo.onClick.AddListener(() =>
		{
			if (selectedCourse == null || string.IsNullOrEmpty(selectedCourse.Overview))
			{
				return;
			}

			UIPopupManager.CreatePopup<UIPopupBase>(selectedCourse.Overview).SetTitle("概要");
		});
	}

	/// <summary>
	/// Hides the host name and deadline lines in both views; ShowCreateInfo shows them again.
	/// </summary>
	public void HideCreateInfo()
    {
		txtCreator.gameObject.SetActive(false);
		txtCreateDate.gameObject.SetActive(false);

		txtCreatorInfo.gameObject.SetActive(false);
		txtCreateDateInfo.gameObject.SetActive(false);
	}

	public void ShowCreateInfo()
	{
		txtCreator.gameObject.SetActive(true);
		txtCreateDate.gameObject.SetActive(true);

		txtCreatorInfo.gameObject.SetActive(true);
		txtCreateDateInfo.gameObject.SetActive(true);
	}

	public void InitCoursesInfo()
    {
		// The deadline shown is the current local time.
		txtCreator.text = "ホスト名 : " + RuntimeData.user.info.nickname;
		txtCreateDate.text = "予約締め切り : " + DateTime.Now.ToString("MM月dd日 HH:mm");

		txtCreatorInfo.text = "ホスト名 : " + RuntimeData.user.info.nickname;
		txtCreateDateInfo.text = "予約締め切り : " + DateTime.Now.ToString("MM月dd日 HH:mm");
		// Forget starts the fetch without awaiting it, so this method returns before the list is
		// built.
		GetFreeRideInfos().Forget();
	}

	async UniTask GetFreeRideInfos()
	{
		// A null result becomes an empty list, so InitData's loop and Count check still work.
		var mode = await PlayMode.GetFreeRideMode();
		if (mode != null)
		{
			freeRideInfos = new List<Course>(mode);
		}
		else
		{
			freeRideInfos = new List<Course>();
		}

		// Cleared before the rebuild so ListItems lines up with freeRideInfos again, since
		// LoadCourse indexes both with the same number.
		scroll.ListItems.Clear();
		InitData();
    }

    /// <summary>
    /// Needs freeRideInfos to be set; LoadCourse(0) is skipped on an empty list, because index 0
    /// does not exist.
    /// </summary>
    public void InitData()
    {
		if (!AppConfig.USE_MAP_BOX)
		{
			map.SetMapListener();
		}

		// One placeholder ItemDataBase per course; each item's contents come later from
		// CreateOneItem through its MyIndex.
		List<ItemDataBase> rideInfos = new List<ItemDataBase>();
		foreach (var item in freeRideInfos)
		{
			rideInfos.Add(new ItemDataBase());
		}
		scroll.Initialize(rideInfos);
		if (freeRideInfos.Count > 0)
			LoadCourse(0).Forget();
    }

	/// <summary>
	/// Counts items from dataList, while CreateOneItem and LoadCourse still read freeRideInfos; the
	/// sorts pass that same list.
	/// </summary>
	public void InitDataCourse(List<Course> dataList)
	{
		if (!AppConfig.USE_MAP_BOX)
		{
			map.SetMapListener();
		}

		List<ItemDataBase> rideInfos = new List<ItemDataBase>();
		foreach (var item in dataList)
		{
			rideInfos.Add(new ItemDataBase());
		}
		scroll.Initialize(rideInfos);
		LoadCourse(0).Forget();
	}

	/// <summary>
	/// Fills the setting view from RuntimeData: the name from courseInfo, and duration, distance
	/// and slope from currentFocusShareRide.course. Unlike LoadCourse, it appends the units.
	/// </summary>
	public void SetCurrentCourseData()
    {
		var dataInfo = RuntimeData.courseInfo;
		var data = RuntimeData.currentFocusShareRide.course;
		txtCourseTitleInfo.text = dataInfo.Name;
		txtCourseDurationInfo.text = MyUtils.ConvertSecoundToTime(data.videoTime);

		string s = "";
		float val = data.totalDistance / 1000;
		s = val.ToString("N2");
		txtCourseLenghtInfo.text = s == ""? "0 km" : s + " km";

		s = data.slopeAverage.ToString();
		// Only positive slopes get a sign prefix: a slope of 3 shows as "+3 °", -2 as "-2 °" and 0
		// as "0 °".
		if (data.slopeAverage > 0)
		{
			s = "+" + s;
		}
		txtAveGradientInfo.text = s == "" ? "0 °" : s + " °";
	}

	protected virtual async UniTask LoadCourse(int index)
	{
		string s;

		// The Course object is captured before the await, so the index can be found again
		// afterwards.
		var course = freeRideInfos[index];
		var obj = await DownloadCourseInfo(course.mapUrl);
		// During the download a sort can reorder the list or a new fetch can replace it, so the
		// index is looked up again by reference. A result of -1 means the course is no longer
		// listed, and the download is dropped.
		index = freeRideInfos.IndexOf(course);
		if (index < 0)
		{
			return;
		}
		// Assigned only after the index check, so until then the popups and GetCourseId keep the
		// previous course.
		selectedCourse = obj;

		Debug.LogError("mapurl: " + freeRideInfos[index].mapUrl);
		Debug.LogError(JsonUtility.ToJson(selectedCourse));

		// Name, Overview, ID and StreamVideo come from the list entry and overwrite what the
		// downloaded JSON held.
		selectedCourse.Name = freeRideInfos[index].name;
		txtCourseTitle.text = selectedCourse.Name;
		txtCourseTitleInfo.text = selectedCourse.Name;

		selectedCourse.Overview = freeRideInfos[index].overview;

		selectedCourse.ID = freeRideInfos[index].id.ToString();

		selectedCourse.StreamVideo = freeRideInfos[index].streamVideo;

		txtCourseDuration.text = MyUtils.ConvertSecoundToTime(freeRideInfos[index].videoTime);
		txtCourseDurationInfo.text = MyUtils.ConvertSecoundToTime(freeRideInfos[index].videoTime);

		s = "";
		float val = freeRideInfos[index].totalDistance / 1000;
		s = val.ToString("N2");
		// Here the text is the number alone; SetCurrentCourseData adds " km".
		txtCourseLenght.text = s == "" ? "0" : s;
		txtCourseLenghtInfo.text = s == "" ? "0" : s;

		s = freeRideInfos[index].slopeAverage.ToString();
		if (freeRideInfos[index].slopeAverage > 0)
		{
			s = "+" + s;
		}
		txtAveGradient.text = s == ""? "0" : s;
		txtAveGradientInfo.text = s == ""? "0" : s;

		selectedCourse.StreamVideo = freeRideInfos[index].streamVideo;

		Debug.Log(selectedCourse.PlaceList.Count);

		if (!string.IsNullOrEmpty(freeRideInfos[index].imageUrl))
		{
			Debug.Log("Get image here");
			// The thumbnail arrives later through the callback, cropped to 580x370 with a
			// temporary cache. A null sprite clears both images, so a failed load leaves no stale
			// picture.
			SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(freeRideInfos[index].imageUrl,
				(imgSprite, param) =>
				{
					if (imgSprite != null)
					{
						courseThumbnail.sprite = imgSprite;
						courseThumbnailInfo.sprite = imgSprite;
					}
					else
					{
						courseThumbnail.sprite = null;
						courseThumbnailInfo.sprite = null;
					}
				}, ImageAction.CROP, 580, 370, CacheType.Temp);
		}

		// Null resolutions become an empty list, so the map code always gets a list.
		selectedCourse.listResolution = freeRideInfos[index].resolutions != null ? freeRideInfos[index].resolutions.ToList() : new List<Resolution>();

		if (selectedLogo != null)
		{
			selectedLogo.UnSelect();
		}
		// This relies on ListItems being in the same order as freeRideInfos, which the sort
		// rebuild keeps.
		selectedLogo = scroll.ListItems[index];
		selectedLogo.Select();

		if (AppConfig.USE_MAP_BOX)
		{
			mapbox.OnCreateDataMap(selectedCourse);
		}
		else
		{
			map.OnCreateDataVideoSuccess(selectedCourse);
		}
	}

	/// <summary>
	/// The comparison order lives in SortName; up is passed through as is.
	/// </summary>
	public void SortShareRideName(bool up = false)
	{
		SortName sortN = new SortName();
		sortN.up = up;
		// This is another reference to freeRideInfos, not a copy, so Sort reorders the field
		// itself.
		List<Course> freeRideInfosSorted = freeRideInfos;
		freeRideInfosSorted.Sort(sortN);

		SetDataAfterSortCourse(freeRideInfosSorted);
	}

	public void SortShareRideTime(bool up = false)
	{
		SortTime sortN = new SortTime();
		sortN.up = up;
		List<Course> freeRideInfosSorted = freeRideInfos;
		freeRideInfosSorted.Sort(sortN);

		SetDataAfterSortCourse(freeRideInfosSorted);
	}

	private void SetDataAfterSortCourse(List<Course> listSort)
    {
		// The old item objects are destroyed before InitDataCourse creates new ones in the sorted
		// order.
		foreach (var item in scroll.ListItems)
        {
			Destroy(item.gameObject);
        }
		scroll.ListItems.Clear();

		InitDataCourse(listSort);
	}
	/// <summary>
	/// Sends a GET to the URL, deserializes the body with the Json.NET copy in Mapbox into
	/// CourseData, and returns its CourseInfo, or null when deserialization gives null.
	/// </summary>
	protected async UniTask<CourseInfo> DownloadCourseInfo(string url)
	{
		var webRequest = await ObservableUnityWebRequest.GetAsObservable(url).GetAwaiter();
		CourseData courseData = Mapbox.Json.JsonConvert.DeserializeObject<CourseData>(webRequest);
		return courseData != null ? courseData.CourseInfo : null;
	}

	void OnClickItem(int index)
	{
		LoadCourse(index).Forget();
	}

	void CreateOneItem(UIScrollItemBase item)
	{
		UIItemListCourse itemCourse = item as UIItemListCourse;
		// MyIndex picks the course in freeRideInfos, so the item text follows the current sort.
		int index = itemCourse.MyIndex;
		itemCourse.SetText(freeRideInfos[index].name);
		itemCourse.HideTag();
		itemCourse.Time.text = MyUtils.ConvertSecoundToTime(freeRideInfos[index].videoTime);
	}

	public int GetCourseId()
	{
		// ID was set from the course id in LoadCourse; int.Parse throws on text that is not a
		// number.
		return int.Parse(selectedCourse.ID);
	}
}
