/*
 * Lets the user pick one video resolution of a course and download it to local storage, with a
 * progress view and a success or failure status. SetupScreen must run first: it fills
 * subListResolution, which both the scroll items (by their index) and DownloadFileAsync read from.
 * Toggling an item enables the download button. DownloadFile then starts DownloadFileAsync with a
 * cancellation token, which the loading view's back button cancels through CancelDownloadFile. The
 * download goes to a platform-dependent working path, and on success the "downloading" file is
 * moved to the video path named after the course ID.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UniRx.Async;
using jp.co.galvivio.Application.RoomManagement;
using static Networking.Api;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

#endregion

public class DownloadScreen : MonoBehaviour
{
  /// <summary>
  /// Public field: DownloadFile sets it true, and ShowDownloadResult or CancelDownloadFile sets it
  /// false.
  /// </summary>
  public bool isDownloading;
  [SerializeField] private Text textName;
  [SerializeField] private Text textContent;
  [SerializeField] private Button btnDownload;
  [SerializeField] private UIScrollBase scroll;
  [SerializeField] private LoadingDataView view;
  private CourseInfo courseInfo;
  private UIScrollItemBase selectedLogo;
  /// <summary>
  /// Index into subListResolution of the chosen item. UnSelectClick sets it to -1 for no selection,
  /// and DownloadFile returns early on a negative value.
  /// </summary>
  private int selectedIndex = 0;
  private Sprite spriteMap;

  private string savePath;

  const string MOBILE_DOWNLOAD_FILE_PATH =  "Courses/Videos/downloading.mp4";
  
  /// <summary>
  /// The video path pattern filled with the persistent data folder and the name "downloading" in
  /// place of a course ID. It is the file moved to savePath on success and deleted after a cancel
  /// or an error.
  /// </summary>
  private string dowloadfilePath =>
    string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, "downloading");

  /// <summary>
  /// DownloadFile creates it on demand and CancelDownloadFile cancels it and drops it, so a
  /// download started after a cancel gets a fresh, uncancelled source.
  /// </summary>
  private CancellationTokenSource cancellationTokenSource;

  List<VideoInfo> listVideo = new List<VideoInfo>();

  List<Resolution> listResolution = new List<Resolution>();
  List<Resolution> subListResolution = new List<Resolution>();

  private OverlayPanel _overlayPanel;

  private void Awake()
  {
    if (_overlayPanel == null)
      _overlayPanel = FindObjectOfType<OverlayPanel>(true);
  }

  private void Start()
  {
    view.btnBack.onClick.AddListener(() =>
    {
      CancelDownloadFile();
    });
  }

  private void OnEnable()
  {
    btnDownload.interactable = true;
    scroll.OnCreateOneItem = CreateOneItem;
    scroll.OnClickOneItem = OnClickItem;
    scroll.OnUnSelectItem = UnSelectClick;

    if (_overlayPanel)
      _overlayPanel.gameObject.SetActive(true);

    // The button is disabled on enable and again whenever the loading view reports a successful
    // download; an item toggle re-enables it through SetDownloadButtonStatus.
    DisableDownloadButton();
    view.OnSuccessDownloaded += DisableDownloadButton;
  }

  private void OnDisable()
  {
    if (_overlayPanel)
      _overlayPanel.gameObject.SetActive(false);

    // Pairs with the subscription in OnEnable, so repeated enable and disable cycles don't stack
    // handlers.
    view.OnSuccessDownloaded -= DisableDownloadButton;
  }


  public void SetupScreen(CourseInfo course, Texture2D texture = null)
  {
    if (course == null) return;
    courseInfo = course;

    subListResolution.Clear();
    listVideo = course.VideoList;
    var listData = new List<ItemDataBase>();

    // When the course lists resolutions, only entries with a URL are offered. Otherwise one entry
    // is built per video from its URL, its size cast to int and its quality. Example: three
    // resolutions, one with a null url, give two rows.
    if (course.listResolution != null)
    {
      listResolution = course.listResolution;
      foreach (var item in listResolution)
        if (item.url != null)
          subListResolution.Add(item);
    }
    else
    {
      foreach (var item in listVideo)
      {
        var res = new Resolution();
        res.url = item.URL;
        res.size = (int) item.Size;
        res.quality = (item.Quality).ToString();
        subListResolution.Add(res);
      }
    }

    // One empty data object per resolution: the scroll only needs the count, and CreateOneItem
    // looks up the real values by index.
    foreach (var video in subListResolution) listData.Add(new ItemDataBase());

    scroll.Initialize(listData);
    foreach (var item in scroll.ListItems)
    {
      var tempItem = (UIItemDownload) item;
      tempItem.OnToggleValueChanged += SetDownloadButtonStatus;
    }

    LoadCourseOverview(course);
  }

  private void CreateOneItem(UIScrollItemBase item)
  {
    var tempItem = (UIItemDownload) item;
    var index = tempItem.MyIndex;
    var resolution = subListResolution[index];
    tempItem.SetText(resolution.url, resolution.quality, resolution.size);


    tempItem.SetIcon(spriteMap);
  }

  private void OnClickItem(int index)
  {
    // Keeps a single highlighted item: the previous one is unselected before the clicked one is
    // selected.
    if (selectedLogo != null) selectedLogo.UnSelect();

    selectedLogo = scroll.ListItems[index];
    selectedLogo.Select();

    selectedIndex = index;
  }

  private void UnSelectClick(int i)
  {
    if (selectedLogo != null) selectedLogo.UnSelect();

    selectedLogo = null;
    selectedIndex = -1;
  }

  private void LoadCourseOverview(CourseInfo courseInfo)
  {
    // Mode 2 takes the title from the focused course in RuntimeData; mode 3 and every other mode
    // use the passed course info's name.
    if (RoomManager.mode == 2)
      textName.text = RuntimeData.curentFocusCourse.name;
    else if (RoomManager.mode == 3)
      textName.text = courseInfo.Name;
    else
      textName.text = courseInfo.Name;

    textContent.text = courseInfo.Overview;
  }

  public void DownloadFile()
  {
    if (selectedIndex < 0) return;

    isDownloading = true;
    btnDownload.interactable = false;
    view.gameObject.SetActive(true);

    if (cancellationTokenSource == null) cancellationTokenSource = new CancellationTokenSource();

    DownloadFileAsync(cancellationTokenSource.Token).Forget();
  }

  public async UniTask DownloadFileAsync(CancellationToken token = default)
  {
    savePath = string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, courseInfo.ID);
    var url = subListResolution[selectedIndex].url;
    try
    {
      // Any earlier video for this course is removed before the new download starts.
      if (File.Exists(savePath))
      {
        File.Delete(savePath);
      }

      string dowloadPath = String.Empty;
      // Android and iOS download to a fixed relative path; other platforms use the "downloading"
      // file in the persistent data folder.
      if (RuntimeData.RuntimePlatform == Platforms.Android  || RuntimeData.RuntimePlatform == Platforms.iOS)
      {
        dowloadPath = MOBILE_DOWNLOAD_FILE_PATH;
      }
      else
      {
        dowloadPath = dowloadfilePath;
      }
      // The progress callback forwards each reported fraction to the loading view, and the token
      // is passed on so CancelDownloadFile can stop the transfer.
      var isSucess = await FileUtils.DownloadAndSaveFileMediator(dowloadPath,
        url, view.gameObject, new Progress<float>(v =>
        {
          view.UpdateProcess(v);
        }), token);

      ShowDownloadResult(isSucess);
    }
    catch (OperationCanceledException e)
    {
      // A cancel shows no popup and only removes the working file; CancelDownloadFile has already
      // cleared isDownloading and hidden the view.
      Debug.LogError("Cancel request");
      File.Delete(dowloadfilePath);
    }
    catch (Exception e)
    {
      // Any other failure is logged and shown in a popup with the exception message, and the
      // working file is removed.
      Debug.LogError(e);
      UIPopupManager.CreatePopup<UIPopupBase>(e.Message, () => { })
        .SetTitle(StringManager.DOWNLOAD_FAIL);

      File.Delete(dowloadfilePath);
    }

    // Reached after success, failure and cancel alike, so the button can start another attempt.
    btnDownload.interactable = true;
  }

  private void ShowDownloadResult(bool success)
  {
    if (success)
    {
      Debug.Log("path is " + savePath);

      view.ChangeStatus(StringManager.DOWNLOAD_SUCCESS, true);
      // The finished working file is renamed to the per-course savePath, which DownloadFileAsync
      // emptied before the download began.
      var downloadingFile = new FileInfo(dowloadfilePath);
      downloadingFile.MoveTo(savePath);
    }
    else
    {
      view.ChangeStatus(StringManager.DOWNLOAD_FAIL, true);
      UIPopupManager.CreatePopup<UIPopupBase>(StringManager.DOWNLOAD_FAIL, () => { })
        .SetTitle(StringManager.DOWNLOAD_FAIL);
    }

    isDownloading = false;
  }

  public void CancelDownloadFile()
  {
    Debug.Log("CancelDownloadFile");
    isDownloading = false;
    cancellationTokenSource?.Cancel();
    cancellationTokenSource = null;
    view.gameObject.SetActive(false);
    // When EventMapScreen.ShowDownloadScreen created this screen, it sits under that screen's
    // canvas, so this sets that canvas back to the -1 order it receives in Start.
    SetCanvasOrder(-1);
  }

  private void SetCanvasOrder(int order)
  {
    GetComponentInParent<Canvas>().sortingOrder = order;
  }

  private void DisableDownloadButton()
  {
    btnDownload.interactable = false;
  }

  private void SetDownloadButtonStatus(bool value)
  {
    btnDownload.interactable = value;
  }
}
