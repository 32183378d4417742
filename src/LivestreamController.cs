/*
 * Drives the livestream and video menu screen: it fills the live, archive and VR tabs, plays the
 * chosen stream or video in an embedded web view, and runs the live chat beside it. InitMainData
 * switches tabs: it stops the web view, leaves any chat, hides every panel and then loads the data
 * for the chosen tab. Playing a live stream loads its URL and joins a chat room, and the loading
 * panel stays up until the room manager's ready event fires OnLiveChatReady. Joining a VR course
 * connects to a game room as a spectator, and the game-room ready event then loads the game scene.
 * The room manager's static events are subscribed in Start and OnEnable and unsubscribed in
 * OnDestroy and OnDisable.
 */
using static Networking.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vimeo;
using Vimeo.Player;
using Vuplex.WebView;
using Zenject;

public class LivestreamController : MonoBehaviour
{
  [Header("Main Sections")]
  [SerializeField]
  private GameObject MainMenu;
  [SerializeField]
  private GameObject WatchVideoScreen;
  [SerializeField]
  private GameObject LoadingPanel;
  [SerializeField]
  private RectTransform loadingPanelPlaceHolder;
  [Header("UI Components")]
  [SerializeField]
  private GameObject LiveLogo;
  [SerializeField]
  private Image ThumbnailImage;
  [SerializeField]
  private Text OverviewText;
  [SerializeField]
  protected UIScrollBase scrollVideo;
  [SerializeField]
  protected UIScrollBase scrollVideo2;
  [SerializeField]
  protected UIScrollBase scrollLive;
  [SerializeField]
  private CanvasWebViewPrefab canvasWebViewPrefab;
  [SerializeField]
  private GameObject NovideoPlaceholder;
  [Header("Direct Buttons UI")]
  [SerializeField]
  private Button BackToTop;
  [SerializeField]
  private Button btnBackToTop;
  [SerializeField]
  private Button WatchMainVideo;
  [SerializeField]
  private Button liveButton;
  [SerializeField]
  private Button ArchiveButton;
  [SerializeField]
  private Button VRButton;
  [Header("Chat UI")]
  [SerializeField]
  private Button BtnSendChat;
  [SerializeField]
  private InputField ChatContents;
  [SerializeField]
  private Button btnHideChat;
  [SerializeField]
  private Button btnShowChat;
  [SerializeField]
  private Button BtnStopWatching;
  [SerializeField]
  private Button btnCloseChat;
  [Header("Video UI Components")]
  [SerializeField]
  private RectTransform VideoBox;
  [SerializeField]
  private RectTransform ChatBox;
  [SerializeField]
  private GameObject VimeoScreen;
  [SerializeField]
  private GameObject VideoRenderer;
  [SerializeField]
  private Text VideoTitle;
  [SerializeField]
  private Text VideoDes;
  [Header("Main Navigation")]
  [SerializeField]
  private List<GameObject> listMain;
  [Header("Infor Player")]
  [SerializeField]
  private Text txtNickname;
  [SerializeField]
  private Image imgIcon;
  [SerializeField]
  private Text point;
  [SerializeField]
  private Image rankImage;
  [Header("VR")]
  [SerializeField]
  private GameObject prefabVRContent;
  [SerializeField]
  private Transform content;
  [SerializeField]
  private List<Course> listCourse;
  [SerializeField]
  private List<GameObject> listContent;
  [SerializeField]
  protected DownloadScreen downloadScreen;
  [Header("Livestream UI")]
  [SerializeField]
  private GameObject ListLivePlaceHolder;
  [SerializeField]
  private Image upcomingThumbnail;
  [SerializeField]
  private Text upcomingTitle;
  [SerializeField]
  private Text upcomingDate;
  [SerializeField]
  private Text upcomingTime;
  [SerializeField]
  private Image LiveThumbnail;
  [SerializeField]
  private Text LiveTitle;
  [SerializeField]
  private Text LiveDes;
  [SerializeField]
  private Button btnWatchLive;
  public DetailCategoryVimeo detailVimeo;
  [SerializeField]
  private Button moreEvent;
  [SerializeField]
  private Button moreDocument;
  [SerializeField]
  private ControllCateVimeo cateVimeo;
  [SerializeField]
  private TextAsset _fullScreenScript;
  /// <summary>
  /// Upcoming entry chosen by InitVideoData from UpcomingVideoList; it is the one with the earliest
  /// start time.
  /// </summary>
  private videoLive UpcomingVideo;
  /// <summary>
  /// Set when the live chat room reports ready, and cleared by BackToMainMenu after it leaves the
  /// chat.
  /// </summary>
  private bool isOnChat;
  /// <summary>
  /// Last server response of live videos; OnClickVideo indexes its data array when playing live.
  /// </summary>
  private liveData Videos;
  private Sprite sp;
  private bool isWatchLive;
  [SerializeField]
  private VimeoVideoController VimeoControl;
  private jp.co.galvivio.Application.RoomManagement.RoomManager _roomManager;
  /// <summary>
  /// Copies of the archive lists made in Start; InitVideoVimeoData points them at the runtime lists
  /// if they are empty.
  /// </summary>
  private List<VimeoVideo> _archiveVideos;
  private List<string> _archiveThumbnail;
  [Inject]
  private readonly RemoteResourceResolver remoteResourceResolver;
  /// <summary>
  /// Guards InitVideoVimeoData so the archive tab is built only once per controller.
  /// </summary>
  [SerializeField]
  private bool IsVideoVimeoDataLoaded;
  /// <summary>
  /// Videos whose notify time has passed but whose start time has not, rebuilt on every
  /// InitVideoData.
  /// </summary>
  private List<videoLive> UpcomingVideoList = new List<videoLive>();
  /// <summary>
  /// Videos currently on air (start before now, end after now); scrollLive item indexes map
  /// straight into this list.
  /// </summary>
  public List<videoLive> ListVideos = new List<videoLive>();
  /// <summary>
  /// Event and documentary videos are read by index alongside EventThumbnail and DocThumbnail, so
  /// each pair must stay the same length and order.
  /// </summary>
  private List<VimeoVideo> EventVideos = new List<VimeoVideo>();
  private List<VimeoVideo> DocumentaryVideos = new List<VimeoVideo>();
  private List<string> EventThumbnail = new List<string>();
  private List<string> DocThumbnail = new List<string>();
  /// <summary>
  /// Video and string pairs handed to the detail view as its VideoLink list; the detail scroll
  /// items index into these.
  /// </summary>
  public List<KeyValuePair<VimeoVideo, string>> dicEventVideos = new List<KeyValuePair<VimeoVideo, string>>();
  public List<KeyValuePair<VimeoVideo, string>> dicDocVideos = new List<KeyValuePair<VimeoVideo, string>>();
  /// <summary>
  /// Makes the page's first "fullScreenFirstChanged" message zoom the screen once; later ones are
  /// ignored.
  /// </summary>
  private bool isFirstFullScreen = true;

  public void SetCanvasWebViewVisible(bool visible)
  {
  }

  /// <summary>
  /// Wires every button and scroll callback, reads the user's profile into the header, and opens
  /// the live tab by invoking liveButton.
  /// </summary>
  private void Start()
  {
    this.BackToTop.onClick.AddListener(new UnityAction(this.BacktoTopScene));
    this.btnBackToTop.onClick.AddListener(new UnityAction(this.BacktoTopScene));
    // The room manager instance must be cached here because OnDestroy unsubscribes through it.
    jp.co.galvivio.Application.RoomManagement.RoomManager.OnLiveRoomReady += new Action(this.OnLiveChatReady);
    this._roomManager = SingletonMonoBehaviour<jp.co.galvivio.Application.RoomManagement.RoomManager>.Instance;
    this._roomManager.LiveRoom.OnReceivedChat += new System.Action<jp.co.galvivio.Application.RoomManagement.ChatMessage>(this.OnReceivedLiveChat);
    this.BtnSendChat.onClick.AddListener(new UnityAction(this.SendChatToServer));
    // Hiding chat narrows the video box to the middle 74 percent of the width (0.13 to 0.87) and
    // shows the button that brings chat back.
    this.btnCloseChat.onClick.AddListener(() =>
    {
      Debug.Log("Execute javascript: Request full screen : " + this._fullScreenScript.text);
      this.ChatBox.gameObject.SetActive(false);
      this.VideoBox.anchorMin = new Vector2(0.13f, 0.0f);
      this.VideoBox.anchorMax = new Vector2(0.87f, 1f);
      this.btnShowChat.gameObject.SetActive(true);
    });
    // Showing chat puts the video box in the left 76 percent and gives the right part to the chat
    // box.
    this.btnShowChat.onClick.AddListener(() =>
    {
      this.ChatBox.gameObject.SetActive(true);
      this.VideoBox.anchorMin = new Vector2(0.0f, 0.0f);
      this.VideoBox.anchorMax = new Vector2(0.76f, 1f);
      this.btnShowChat.gameObject.SetActive(false);
    });
    // The second hide button reuses the close button's handler so both give the same layout.
    this.btnHideChat.onClick.AddListener(() => this.btnCloseChat.onClick.Invoke());
    this.BtnStopWatching.onClick.AddListener(new UnityAction(this.BackToMainMenu));
    SoundManager.Instance.PlayBackgroundMusic(4);
    // The detail view gets a back reference plus the shared title and description labels, so
    // videos opened from it fill the same text fields.
    this.detailVimeo.live = this;
    this.detailVimeo.VideoTitle = this.VideoTitle;
    this.detailVimeo.VideoDes = this.VideoDes;
    // Each scroll list gets a create callback that fills an item from its index and a click
    // callback that receives the same index.
    this.scrollVideo.OnCreateOneItem = new System.Action<UIScrollItemBase>(this.CreateOneVimeoEventVideo);
    this.scrollVideo.OnClickOneItem = new System.Action<int>(this.ClickOneVimeoEventVideo);
    this.scrollVideo2.OnCreateOneItem = new System.Action<UIScrollItemBase>(this.CreateOneVimeoDocVideo);
    this.scrollVideo2.OnClickOneItem = new System.Action<int>(this.ClickOneVimeoDocVideo);
    this.scrollLive.OnCreateOneItem = new System.Action<UIScrollItemBase>(this.CreateOneVideo);
    this.scrollLive.OnClickOneItem = new System.Action<int>(this.ClickOneVideo);
    // Both tab buttons only close the detail view here, because ShowDetail returns early when its
    // first argument is false.
    this.liveButton.onClick.AddListener(() => this.ShowDetail(false, null, null, null));
    this.ArchiveButton.onClick.AddListener(() => this.ShowDetail(false, null, null, null));
    this.txtNickname.text = RuntimeData.user.info.nickname;
    this.remoteResourceResolver.AvatarIconProperty.Subscribe<Sprite>(icon =>
    {
      if (icon != null && this.imgIcon != null)
        this.imgIcon.sprite = icon;
    }, true);
    this.point.text = RuntimeData.user.info.point.ToString();
    // Invoking liveButton here runs its listeners in the same way a tap would.
    this.liveButton.onClick?.Invoke();
    this.LoadingPanel.GetComponent<RectTransform>().sizeDelta = this.loadingPanelPlaceHolder.sizeDelta;
    // Runs without being awaited; the web view message handler is attached only after the web view
    // finishes initializing.
    this.initWebViewListener().Forget();
    // The detail scroll is shared by both categories, so its callbacks are cleared and rebound
    // before each category is shown.
    this.moreEvent.onClick.AddListener(() =>
    {
      this.detailVimeo.uIScroll.OnCreateOneItem = null;
      this.detailVimeo.uIScroll.OnClickOneItem = null;
      this.detailVimeo.uIScroll.OnCreateOneItem = new System.Action<UIScrollItemBase>(this.CreateOneVimeoDetailEventVideo);
      this.detailVimeo.uIScroll.OnClickOneItem = new System.Action<int>(this.ClickOneVimeoEventVideo);
      this.ShowDetail(true, this.EventVideos, "レース動画", this.dicEventVideos);
    });
    this.moreDocument.onClick.AddListener(() =>
    {
      this.detailVimeo.uIScroll.OnCreateOneItem = null;
      this.detailVimeo.uIScroll.OnClickOneItem = null;
      this.detailVimeo.uIScroll.OnCreateOneItem = new System.Action<UIScrollItemBase>(this.CreateOneVimeoDetailDocVideo);
      this.detailVimeo.uIScroll.OnClickOneItem = new System.Action<int>(this.ClickOneVimeoDocVideo);
      this.ShowDetail(true, this.DocumentaryVideos, "ドキュメンタリー", this.dicDocVideos);
    });
    // The VR button stays visible only for users whose isTest flag equals 1.
    if (RuntimeData.user.info.isTest != 1)
      this.VRButton.gameObject.SetActive(false);
    // ConvertAll with an identity function copies the lists, so later changes to the runtime lists
    // do not alter these copies.
    this._archiveVideos = RuntimeData.ArchiveVideos.ConvertAll<VimeoVideo>(x => x);
    this._archiveThumbnail = RuntimeData.ArchiveThumbnail.ConvertAll<string>(x => x);
    // Requests the archive videos only when the top scene manager already reports them loaded.
    if (!SingletonMonoBehaviour<TopSceneManager>.Instance.IsVideoLoaded)
      return;
    SingletonMonoBehaviour<TopSceneManager>.Instance.GetVimeoVideos();
  }

  /// <summary>
  /// Shows or hides the detail view; with st true and a video list it passes the list and pairs to
  /// the detail view, initializes it with the heading df, and hides every main panel.
  /// </summary>
  public void ShowDetail(
    bool st,
    List<VimeoVideo> video = null,
    string df = null,
    List<KeyValuePair<VimeoVideo, string>> list = null)
  {
    SoundManager.Instance.isStop = false;
    this.detailVimeo.gameObject.SetActive(st);
    // With st false, or with no list, only the detail view's visibility changes and the main
    // panels are left as they are.
    if (!st || video == null)
      return;
    this.detailVimeo.VideoLink = list;
    this.detailVimeo.EventVideos = video;
    this.detailVimeo.InitVimeo(video, df);
    foreach (GameObject gameObject in this.listMain)
      gameObject.SetActive(false);
  }

  /// <summary>
  /// Polls input every frame: Enter or keypad Enter sends the chat box text, and on Android the
  /// Escape key (the system back button) returns to the top scene.
  /// </summary>
  private void Update()
  {
    if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
      this.SendChatToServer();
    if (Application.platform != RuntimePlatform.Android || !Input.GetKeyUp(KeyCode.Escape))
      return;
    this.BacktoTopScene();
  }

  /// <summary>
  /// Fills a scroll item from the item's own index, reading thumbnail and name from the parallel
  /// event lists.
  /// </summary>
  protected virtual void CreateOneVimeoEventVideo(UIScrollItemBase item)
  {
    ItemListVimeo itemListVimeo = (ItemListVimeo) item;
    int myIndex = itemListVimeo.MyIndex;
    itemListVimeo.SetupVimeoItem(this.EventThumbnail[myIndex], this.EventVideos[myIndex].name);
  }

  /// <summary>
  /// Detail-view items take their name from dicEventVideos and get an empty thumbnail string.
  /// </summary>
  protected virtual void CreateOneVimeoDetailEventVideo(UIScrollItemBase item)
  {
    ItemListVimeo itemListVimeo = (ItemListVimeo) item;
    int myIndex = itemListVimeo.MyIndex;
    itemListVimeo.SetupVimeoItem("", this.dicEventVideos[myIndex].Key.name);
  }

  /// <summary>
  /// Non-premium users get the subscription popup; premium users get the menus hidden, title and
  /// description copied over, and the event video played by id.
  /// </summary>
  protected virtual void ClickOneVimeoEventVideo(int index)
  {
    if (!RuntimeData.isPremium)
    {
      this.UnlockVideoFeature();
    }
    else
    {
      this.HideAllMenu();
      // A missing value or the literal text "null" leaves the previous title or description in
      // place.
      if (!string.IsNullOrEmpty(this.EventVideos[index].name) && string.Compare(this.EventVideos[index].name, "null") != 0)
        this.VideoTitle.text = this.EventVideos[index].name;
      if (!string.IsNullOrEmpty(this.EventVideos[index].description) && string.Compare(this.EventVideos[index].description, "null") != 0)
        this.VideoDes.text = this.EventVideos[index].description;
      // With islive false the id goes into the player URL, so it must be a video id and not a list
      // index.
      this.OnClickVideo(this.EventVideos[index].id, false);
      SoundManager.Instance.StopBackgroundMusic();
    }
  }

  /// <summary>
  /// Plays a video by id from the category view and stops the background music.
  /// </summary>
  public void OnClickVimeoCate(int id)
  {
    this.OnClickVideo(id, false);
    SoundManager.Instance.StopBackgroundMusic();
  }

  protected virtual void CreateOneVimeoDocVideo(UIScrollItemBase item)
  {
    ItemListVimeo itemListVimeo = (ItemListVimeo) item;
    int myIndex = itemListVimeo.MyIndex;
    itemListVimeo.SetupVimeoItem(this.DocThumbnail[myIndex], this.DocumentaryVideos[myIndex].name);
  }

  protected virtual void CreateOneVimeoDetailDocVideo(UIScrollItemBase item)
  {
    ItemListVimeo itemListVimeo = (ItemListVimeo) item;
    int myIndex = itemListVimeo.MyIndex;
    itemListVimeo.SetupVimeoItem("", this.dicDocVideos[myIndex].Key.name);
  }

  /// <summary>
  /// Works like the event handler but reads the documentary list; for non-premium users it shows
  /// the popup whose purchase callback reopens the live tab.
  /// </summary>
  protected virtual void ClickOneVimeoDocVideo(int index)
  {
    if (!RuntimeData.isPremium)
    {
      this.UnlockLiveFeature();
    }
    else
    {
      this.HideAllMenu();
      if (!string.IsNullOrEmpty(this.DocumentaryVideos[index].name) && string.Compare(this.DocumentaryVideos[index].name, "null") != 0)
        this.VideoTitle.text = this.DocumentaryVideos[index].name;
      if (!string.IsNullOrEmpty(this.DocumentaryVideos[index].description) && string.Compare(this.DocumentaryVideos[index].description, "null") != 0)
        this.VideoDes.text = this.DocumentaryVideos[index].description;
      this.OnClickVideo(this.DocumentaryVideos[index].id, false);
      SoundManager.Instance.StopBackgroundMusic();
    }
  }

  /// <summary>
  /// Live scroll items show the thumbnail and title of the matching entry in ListVideos.
  /// </summary>
  protected virtual void CreateOneVideo(UIScrollItemBase item)
  {
    ItemListVimeo itemListVimeo = (ItemListVimeo) item;
    int myIndex = itemListVimeo.MyIndex;
    itemListVimeo.SetupVimeoItem(this.ListVideos[myIndex].thumbnail, this.ListVideos[myIndex].title);
  }

  /// <summary>
  /// Plays the live entry at this index; the index refers to ListVideos, which OnClickVideoLive
  /// reads as well.
  /// </summary>
  protected virtual void ClickOneVideo(int index)
  {
    this.HideAllMenu();
    this.VideoTitle.text = this.ListVideos[index].title;
    this.VideoDes.text = this.ListVideos[index].overview;
    this.OnClickVideoLive(index, true).Forget();
    SoundManager.Instance.StopBackgroundMusic();
  }

  private void OnClickVimeo(int videoId)
  {
    this.LoadingPanel.SetActive(true);
    this.WatchVideoScreen.SetActive(true);
    this.VimeoScreen.SetActive(true);
    this.VimeoControl.LoadVideo("https://vimeo.com/" + videoId.ToString());
    this.VideoBox.pivot = new Vector2(0.5f, 0.5f);
    this.VideoBox.anchorMin = Vector2.zero;
    this.VideoBox.anchorMax = Vector2.one;
    this.ChatBox.gameObject.SetActive(false);
    ((object) this.VimeoControl.manager as VimeoPlayer).controller.videoPlayer.prepareCompleted += source =>
    {
      if (!this.LoadingPanel.activeSelf)
        return;
      this.LoadingPanel.SetActive(false);
    };
  }

  /// <summary>
  /// Blanks the page and removes the fullscreen listener script so it is not injected into later
  /// pages.
  /// </summary>
  protected virtual async UniTask StopWebview()
  {
    await this.canvasWebViewPrefab.WaitUntilInitialized();
    this.canvasWebViewPrefab.WebView.LoadUrl("about:blank");
    this.canvasWebViewPrefab.WebView.PageLoadScripts.Remove("document.addEventListener('fullscreenchange',()=>{\r\n        window.vuplex.postMessage('fullScreenChanged');\r\n        });");
  }

  /// <summary>
  /// Sets zoom-out mode first, then after the web view is ready listens for page messages that
  /// trigger the screen zoom.
  /// </summary>
  protected virtual async UniTask initWebViewListener()
  {
    this.GetComponent<UIZoomScreen>().isZoomOut = true;
    await this.canvasWebViewPrefab.WaitUntilInitialized();
    this.canvasWebViewPrefab.WebView.MessageEmitted += (sender, eventArgs) =>
    {
      if (eventArgs.Value == "fullScreenChanged")
      {
        this.GetComponent<UIZoomScreen>().ZoomScreen();
      }
      else
      {
        // Any message other than the two fullscreen ones is ignored, and the "first" message
        // counts only while isFirstFullScreen is still true.
        if (!(eventArgs.Value == "fullScreenFirstChanged") || !this.isFirstFullScreen)
          return;
        this.isFirstFullScreen = false;
        this.GetComponent<UIZoomScreen>().ZoomScreen();
      }
    };
  }

  /// <summary>
  /// Plays either a live entry (videoIndex indexes Videos.data) or an archive video (videoIndex is
  /// the video id) in the web view.
  /// </summary>
  protected virtual async UniTask OnClickVideo(int videoIndex, bool islive)
  {
    this.LoadingPanel.SetActive(true);
    this.WatchVideoScreen.SetActive(true);
    this.MainMenu.SetActive(false);
    this.VimeoScreen.SetActive(true);
    this.isWatchLive = islive;
    string validUrl = "about:blank";
    if (islive)
    {
      validUrl = this.Videos.data[videoIndex].url;
    }
    else
    {
      validUrl = $"https://player.vimeo.com/video/{videoIndex.ToString()}";
    }
    Uri result;
    if (!(!Uri.TryCreate(validUrl, UriKind.Absolute, out result) ? false : result.Scheme == Uri.UriSchemeHttp || result.Scheme == Uri.UriSchemeHttps))
      validUrl = "about:blank";
    await this.canvasWebViewPrefab.WaitUntilInitialized();
    // Added on every call and never checked for duplicates; StopWebview removes the same string.
    this.canvasWebViewPrefab.WebView.PageLoadScripts.Add("document.addEventListener('fullscreenchange',()=>{\r\n        window.vuplex.postMessage('fullScreenChanged');\r\n        });");
    this.canvasWebViewPrefab.WebView.LoadUrl(validUrl);
    // A live stream joins its chat room and leaves the loading panel for OnLiveChatReady to hide;
    // other videos fill the whole box and hide the panel at once.
    if (islive)
    {
      this.JoinChatRoom(this.Videos.data[videoIndex].id);
    }
    else
    {
      this.VideoBox.pivot = new Vector2(0.5f, 0.5f);
      this.VideoBox.anchorMin = Vector2.zero;
      this.VideoBox.anchorMax = Vector2.one;
      this.ChatBox.gameObject.SetActive(false);
      this.LoadingPanel.SetActive(false);
    }
  }

  /// <summary>
  /// Same flow as OnClickVideo, but a live index refers to ListVideos, the filtered on-air list,
  /// and not to the raw server array.
  /// </summary>
  protected virtual async UniTask OnClickVideoLive(int videoIndex, bool islive)
  {
    this.LoadingPanel.SetActive(true);
    this.WatchVideoScreen.SetActive(true);
    this.MainMenu.SetActive(false);
    this.VimeoScreen.SetActive(true);
    this.isWatchLive = islive;
    string validUrl = "about:blank";
    if (islive)
    {
      validUrl = this.ListVideos[videoIndex].url;
    }
    else
    {
      validUrl = $"https://player.vimeo.com/video/{videoIndex.ToString()}";
    }
    Debug.Log("Loading: " + validUrl);
    Uri result;
    if (!(!Uri.TryCreate(validUrl, UriKind.Absolute, out result) ? false : result.Scheme == Uri.UriSchemeHttp || result.Scheme == Uri.UriSchemeHttps))
      validUrl = "about:blank";
    await this.canvasWebViewPrefab.WaitUntilInitialized();
    // Added again on every call without a duplicate check; StopWebview removes this same string.
    this.canvasWebViewPrefab.WebView.PageLoadScripts.Add("document.addEventListener('fullscreenchange',()=>{\r\n        window.vuplex.postMessage('fullScreenChanged');\r\n        });");
    this.canvasWebViewPrefab.WebView.LoadUrl(validUrl);
    if (islive)
    {
      this.JoinChatRoom(this.ListVideos[videoIndex].id);
    }
    else
    {
      this.VideoBox.pivot = new Vector2(0.5f, 0.5f);
      this.VideoBox.anchorMin = Vector2.zero;
      this.VideoBox.anchorMax = Vector2.one;
      this.ChatBox.gameObject.SetActive(false);
      this.LoadingPanel.SetActive(false);
    }
  }

  /// <summary>
  /// Fetches the live list, picks an upcoming video for the highlight card, builds the on-air list
  /// and fills the live scroll.
  /// </summary>
  protected async UniTask InitVideoData()
  {
    Debug.Log("Get live videos from server");
    List<ItemDataBase> itemDataBaseList;
    this.Videos = await Live.GetLiveVideos();
    // With no data the empty placeholder shows and the method returns with the upcoming and live
    // sections still hidden.
    this.NovideoPlaceholder.SetActive(this.Videos.data.Length == 0);
    this.ThumbnailImage.transform.parent.parent.gameObject.SetActive(this.Videos.data.Length != 0);
    this.OverviewText.transform.parent.parent.gameObject.SetActive(this.Videos.data.Length != 0);
    this.upcomingTime.transform.parent.gameObject.SetActive(false);
    this.LiveTitle.transform.parent.parent.parent.parent.gameObject.SetActive(false);
    if (this.Videos.data.Length == 0)
      return;
    this.UpcomingVideoList.Clear();
    for (int index = 0; index < this.Videos.data.Length; ++index)
    {
      // A video counts as upcoming when its notify time is before now and now is before its start
      // time.
      if (System.DateTime.Compare(WorldTimeAPI.Instance.ParseDateTime(this.Videos.data[index].notifyTime), WorldTimeAPI.Instance.GetCurrentDateTime()) < 0 && System.DateTime.Compare(WorldTimeAPI.Instance.GetCurrentDateTime(), WorldTimeAPI.Instance.ParseDateTime(this.Videos.data[index].startTime)) < 0)
        this.UpcomingVideoList.Add(this.Videos.data[index]);
    }
    if (this.UpcomingVideoList.Count != 0)
    {
      // Starts from the first upcoming entry and replaces it with any entry that starts earlier;
      // with starts at 10:00 and 09:00 and now 08:00, the 09:00 entry is chosen.
      this.UpcomingVideo = this.UpcomingVideoList[0];
      foreach (videoLive upcomingVideo in this.UpcomingVideoList)
      {
        if (System.DateTime.Compare(WorldTimeAPI.Instance.ParseDateTime(upcomingVideo.startTime), WorldTimeAPI.Instance.GetCurrentDateTime()) >= 0 && System.DateTime.Compare(System.DateTime.Parse(upcomingVideo.startTime), System.DateTime.Parse(this.UpcomingVideo.startTime)) < 0 && System.DateTime.Compare(WorldTimeAPI.Instance.ParseDateTime(upcomingVideo.notifyTime), WorldTimeAPI.Instance.GetCurrentDateTime()) < 0)
          this.UpcomingVideo = upcomingVideo;
      }
      this.SetupFocusVideo(this.UpcomingVideo.notifyImageUrl, this.UpcomingVideo.title, System.DateTime.Parse(this.UpcomingVideo.startTime));
      this.upcomingTime.transform.parent.gameObject.SetActive(true);
    }
    else
      this.upcomingTime.transform.parent.gameObject.SetActive(false);
    this.ListVideos.Clear();
    for (int index = 0; index < this.Videos.data.Length; ++index)
    {
      Debug.LogWarning(string.Format("Video: {0}, Status: {1}, con: {2} , test {3} {4} {5} ", this.Videos.data[index].title, this.Videos.data[index].status, string.Compare(this.Videos.data[index].status, VideoStatus.LIVE) == 0 ? true : false, WorldTimeAPI.Instance.GetCurrentDateTime(), this.Videos.data[index].startTime, this.Videos.data[index].endTime));
      Debug.LogWarning(string.Format("Test{0} {1}", this.Videos.data[index].id, System.DateTime.Parse(this.Videos.data[index].notifyTime)));
      // A video is on air when its start time is before now and now is before its end time.
      if (System.DateTime.Compare(WorldTimeAPI.Instance.ParseDateTime(this.Videos.data[index].startTime), WorldTimeAPI.Instance.GetCurrentDateTime()) < 0 && System.DateTime.Compare(WorldTimeAPI.Instance.GetCurrentDateTime(), WorldTimeAPI.Instance.ParseDateTime(this.Videos.data[index].endTime)) < 0)
        this.ListVideos.Add(this.Videos.data[index]);
    }
    foreach (videoLive listVideo in this.ListVideos)
      Debug.LogWarning("Video: " + listVideo.url);
    // The live placeholder shows only when nothing is on air, and the live card shows only when
    // something is.
    this.ListLivePlaceHolder.SetActive(this.ListVideos.Count == 0);
    this.LiveTitle.transform.parent.parent.parent.parent.gameObject.SetActive(this.ListVideos.Count != 0);
    if (this.ListVideos.Count == 0)
      return;
    // The live card always shows the first on-air entry, and its watch button plays index 0.
    this.LiveTitle.text = this.ListVideos[0].title;
    this.LiveDes.text = this.ListVideos[0].overview;
    this.LiveThumbnail.GetComponent<LoadOnlineImageToCanvas>().SetImage(this.ListVideos[0].thumbnail);
    // Old listeners are removed first, so repeated tab visits do not stack more handlers.
    this.btnWatchLive.onClick.RemoveAllListeners();
    this.btnWatchLive.onClick.AddListener(() =>
    {
      if (!RuntimeData.isPremium)
      {
        this.UnlockLiveFeature();
      }
      else
      {
        this.ClickOneVideo(0);
      }
    });
    // The scroll needs only a count, so one empty item is created for each on-air video and the
    // item's index does the rest.
    itemDataBaseList = new List<ItemDataBase>();
    foreach (videoLive listVideo in this.ListVideos)
      itemDataBaseList.Add(new ItemDataBase());
    this.scrollLive.Initialize(itemDataBaseList, null, 0.0f);
  }

  /// <summary>
  /// Runs without being awaited from InitMainData; it shows the loading panel and waits each Update
  /// until the top scene manager reports the videos loaded.
  /// </summary>
  private async void InitVideoVimeoData()
  {
    if (this.IsVideoVimeoDataLoaded)
      return;
    this.LoadingPanel.SetActive(true);
    await UniTask.WaitUntil(() => SingletonMonoBehaviour<TopSceneManager>.Instance.IsVideoLoaded, PlayerLoopTiming.Update, new System.Threading.CancellationToken());
    // When the copies from Start were empty, it falls back to the runtime lists themselves and not
    // to copies.
    if (this._archiveVideos == null || this._archiveVideos.Count == 0)
    {
      this._archiveVideos = RuntimeData.ArchiveVideos;
      this._archiveThumbnail = RuntimeData.ArchiveThumbnail;
    }
    this.GenData();
    this.IsVideoVimeoDataLoaded = true;
  }

  /// <summary>
  /// Clears the event and documentary lists, hands the archive videos and thumbnails to the
  /// category view to build, then hides the loading panel; with zero archive videos it returns
  /// before doing any of this.
  /// </summary>
  private void GenData()
  {
    Debug.Log(string.Format("GenData {0}", this._archiveVideos.Count));
    if (this._archiveVideos.Count == 0)
      return;
    this.EventVideos.Clear();
    this.DocumentaryVideos.Clear();
    this.EventThumbnail.Clear();
    this.DocThumbnail.Clear();
    this.cateVimeo.listVimeo = this._archiveVideos;
    this.cateVimeo.listThumbVimeo = this._archiveThumbnail;
    this.cateVimeo.GenVimeo();
    this.LoadingPanel.SetActive(false);
  }

  /// <summary>
  /// Rebuilds the VR course list: destroys old entries, fetches the courses, creates one element
  /// per course, then loads each course's details in order.
  /// </summary>
  protected async UniTask InitVideoVRData()
  {
    foreach (UnityEngine.Object @object in this.listContent)
      UnityEngine.Object.Destroy(@object);
    this.listContent.Clear();
    Debug.Log("Get live videos from server");
    Course[] courses = await Networking.Api.PlayMode.GetVRCourse();
    // A null response is treated as an empty course list.
    this.listCourse = courses != null ? new List<Course>(courses) : new List<Course>();
    foreach (Course i in this.listCourse)
    {
      this.listContent.Add(UnityEngine.Object.Instantiate<GameObject>(this.prefabVRContent, this.content.transform));
      VRContentElement vrc = this.listContent[this.listContent.Count - 1].GetComponent<VRContentElement>();
      // A course image URL of exactly "1" is replaced by a fixed default image URL.
      string url = i.imageUrl != "1" ? i.imageUrl : "https://images.unsplash.com/photo-1499233983070-99a5f004e720?ixlib=rb-4.0.3&ixid=MnwxMjA3fDB8MHxwaG90by1wYWdlfHx8fGVufDB8fHx8&auto=format&fit=crop&w=1470&q=80";
      this.StartLoadingPhoto(url, vrc);
      vrc.SetInfor(i.name + "\n" + i.overview);
      // Handlers capture vrc, so each button uses its own element's index and course.
      vrc.downloadSource.onClick.AddListener(() => this.ShowDownLoad(vrc.index));
      vrc.join.onClick.AddListener(() =>
      {
        RuntimeData.courseInfo = vrc.course;
        this.joinRoom();
      });
    }
    // The second pass runs only after every element exists; it sets the index used by the download
    // button and awaits each course's details one at a time.
    int num = 0;
    foreach (GameObject content1 in this.listContent)
    {
      VRContentElement component = content1.GetComponent<VRContentElement>();
      component.index = num;
      component.course = await this.LoadCourse(num);
      ++num;
    }
  }

  /// <summary>
  /// Shows a yes or no purchase popup; after buying the first subscription plan it invokes
  /// liveButton.
  /// </summary>
  private void UnlockLiveFeature()
  {
    UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", "サブスクリプション購入により、Live映像・全ての動画の閲覧および全てのコースのライドが可能となります。購入しますか？", () => SingletonMonoBehaviour<IAPManager>.Instance.BuySubscription(RuntimeData.subscriptionPlans[0], subscriptionId => this.liveButton.onClick?.Invoke())).SetTitle("課金　¥ 1,000円/月（サブスク）");
  }

  /// <summary>
  /// Same popup, but after a purchase it invokes ArchiveButton.
  /// </summary>
  private void UnlockVideoFeature()
  {
    UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", "サブスクリプション購入により、Live映像・全ての動画の閲覧および全てのコースのライドが可能となります。購入しますか？", () => SingletonMonoBehaviour<IAPManager>.Instance.BuySubscription(RuntimeData.subscriptionPlans[0], subscriptionId => this.ArchiveButton.onClick?.Invoke())).SetTitle("課金　¥ 1,000円/月（サブスク）");
  }

  /// <summary>
  /// Downloads the course map data, overwrites RuntimeData.courseInfo with it, adds the name,
  /// overview, id and stream video from the course list, and returns it.
  /// </summary>
  protected async UniTask<CourseInfo> LoadCourse(int index)
  {
    RuntimeData.courseInfo = await this.DownloadCourseInfoVR(this.listCourse[index].mapUrl);
    Debug.LogError(JsonUtility.ToJson(RuntimeData.courseInfo));
    RuntimeData.courseInfo.Name = this.listCourse[index].name;
    RuntimeData.courseInfo.Overview = this.listCourse[index].overview;
    RuntimeData.courseInfo.ID = this.listCourse[index].id.ToString();
    RuntimeData.courseInfo.StreamVideo = this.listCourse[index].streamVideo;
    return RuntimeData.courseInfo;
  }

  /// <summary>
  /// Fetches the URL as text and parses it as CourseData; if parsing gives null, null is returned.
  /// </summary>
  protected async UniTask<CourseInfo> DownloadCourseInfoVR(string url)
  {
    CourseData courseData = JsonUtility.FromJson<CourseData>(await ObservableUnityWebRequest.GetAsObservable(url, null, null));
    return courseData == null ? null : courseData.CourseInfo;
  }

  /// <summary>
  /// The same index selects the element in listContent and the course in listCourse, because both
  /// lists are built in the same order.
  /// </summary>
  private void ShowDownLoad(int index)
  {
    this.downloadScreen.gameObject.SetActive(true);
    CourseInfo courseInfo = this.listContent[index].GetComponent<VRContentElement>().course;
    courseInfo.listResolution = Enumerable.ToList<Resolution>(this.listCourse[index].resolutions);
    this.downloadScreen.SetupScreen(courseInfo, null);
    this.downloadScreen.gameObject.SetActive(true);
  }

  public void StartLoadingPhoto(string url, VRContentElement sp)
  {
    this.StartCoroutine(this.LoadPhoto(url, sp));
  }

  /// <summary>
  /// Downloads a texture; on a connection or protocol error it only logs, otherwise it turns the
  /// texture into a sprite for the element.
  /// </summary>
  private IEnumerator LoadPhoto(string url, VRContentElement vrc)
  {
    UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
    yield return request.SendWebRequest();
    if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
    {
      Debug.LogError(request.error);
    }
    else
    {
      Texture2D texture = ((DownloadHandlerTexture) request.downloadHandler).texture;
      Debug.Log(texture == null);
      Sprite sprite = this.SpriteFromTexture2D(texture);
      vrc.SetImage(sprite);
    }
  }

  /// <summary>
  /// A null texture gives a null sprite; otherwise the sprite covers the whole texture with a
  /// centered pivot at 100 pixels per unit.
  /// </summary>
  private Sprite SpriteFromTexture2D(Texture2D texture)
  {
    return texture == null ? null : Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
  }

  /// <summary>
  /// The thumbnail is loaded only when a URL is given; the date and time are zero-padded, so month
  /// 3, day 5, hour 9 and minute 7 show as "03", "05" and "09:07 start".
  /// </summary>
  private void SetupFocusVideo(string thumbnailURL, string title, System.DateTime startDate)
  {
    if (!string.IsNullOrEmpty(thumbnailURL))
      this.upcomingThumbnail.GetComponent<LoadOnlineImageToCanvas>().SetImage(thumbnailURL);
    this.upcomingTitle.text = title;
    this.upcomingDate.text = string.Format("{0}.{1}.{2}", startDate.Year, startDate.Month.ToString("00"), startDate.Day.ToString("00"));
    this.upcomingTime.text = startDate.Hour.ToString("00") + ":" + startDate.Minute.ToString("00") + " start";
  }

  /// <summary>
  /// Text that is empty or only whitespace is not sent; after sending, the field is cleared and
  /// focused again for the next message.
  /// </summary>
  private void SendChatToServer()
  {
    if (string.IsNullOrWhiteSpace(this.ChatContents.text))
      return;
    SingletonMonoBehaviour<jp.co.galvivio.Application.RoomManagement.RoomManager>.Instance.LiveRoom.Send("sendChat", new
    {
      content = this.ChatContents.text
    });
    this.ChatContents.text = string.Empty;
    this.ChatContents.Select();
    this.ChatContents.ActivateInputField();
  }

  /// <summary>
  /// Resets the music to track 0 and the stop flag before loading the top scene.
  /// </summary>
  private void BacktoTopScene()
  {
    SoundManager.Instance.PlayBackgroundMusic(0);
    SoundManager.Instance.isStop = false;
    SceneManager.LoadScene("TopScene");
  }

  /// <summary>
  /// Leaves the live chat and clears its messages if a room was joined, then restarts track 4 when
  /// no music clip is set.
  /// </summary>
  private void BackToMainMenu()
  {
    if (this.isOnChat)
    {
      jp.co.galvivio.Application.RoomManagement.RoomManager.LeaveChat();
      this.isOnChat = false;
      UnityEngine.Object.FindObjectOfType<LivechatManager>().ClearChat();
    }
    if (SoundManager.Instance.MusicSource.clip == null)
      SoundManager.Instance.PlayBackgroundMusic(4);
    // When SoundManager reports isDefault the stop flag is left unchanged.
    if (SoundManager.Instance.isDefault)
      return;
    SoundManager.Instance.isStop = false;
  }

  /// <summary>
  /// Joins the live chat room with the user's name, ids and the stream id; the room manager's ready
  /// event then calls OnLiveChatReady.
  /// </summary>
  private void JoinChatRoom(int liveId)
  {
    Dictionary<string, object> roomArgs = new Dictionary<string, object>();
    roomArgs.Add("name", RuntimeData.user.info.nickname);
    roomArgs.Add("userId", RuntimeData.user.info.userId);
    roomArgs.Add("iconId", RuntimeData.user.info.iconId);
    roomArgs.Add("liveId", liveId);
    jp.co.galvivio.Application.RoomManagement.RoomManager.QuickConnect("LIVE_CHAT_ROOM", roomArgs, jp.co.galvivio.Application.RoomManagement.Room.LIVE_ROOM);
  }

  /// <summary>
  /// Marks chat as joined, narrows the video box so the chat box fits on the right, and hides the
  /// loading panel left up by the stream start.
  /// </summary>
  private void OnLiveChatReady()
  {
    Debug.Log("Chat Room Joined");
    this.isOnChat = true;
    this.VideoBox.pivot = new Vector2(0.5f, 0.5f);
    this.VideoBox.anchorMin = Vector2.zero;
    this.VideoBox.anchorMax = new Vector2(0.7460001f, 1f);
    this.ChatBox.gameObject.SetActive(true);
    this.LoadingPanel.SetActive(false);
  }

  /// <summary>
  /// Hands every received message to the LivechatManager found in the scene.
  /// </summary>
  private void OnReceivedLiveChat(jp.co.galvivio.Application.RoomManagement.ChatMessage chatMessage)
  {
    UnityEngine.Object.FindObjectOfType<LivechatManager>().SendLiveChat(chatMessage);
  }

  /// <summary>
  /// Removing a new delegate works because delegates compare equal when target and method match.
  /// </summary>
  private void OnDestroy()
  {
    jp.co.galvivio.Application.RoomManagement.RoomManager.OnLiveRoomReady -= new Action(this.OnLiveChatReady);
    this._roomManager.LiveRoom.OnReceivedChat -= new System.Action<jp.co.galvivio.Application.RoomManagement.ChatMessage>(this.OnReceivedLiveChat);
  }

  /// <summary>
  /// Switches to tab index (0 live, 1 archive, 2 VR); any other index just shows that panel, and an
  /// index outside listMain throws.
  /// </summary>
  public void InitMainData(int index)
  {
    this.StopWebview().Forget();
    this.BackToMainMenu();
    this.LoadingPanel.SetActive(false);
    UnityEngine.Object.FindObjectOfType<ExpandButton>(true).ResetValue();
    this.HideAllMenu();
    this.listMain[index].SetActive(true);
    switch (index)
    {
      case 0:
        this.InitVideoData().Forget();
        break;
      case 1:
        this.InitVideoVimeoData();
        break;
      case 2:
        this.InitVideoVRData().Forget();
        break;
    }
  }

  public void HideAllMenu()
  {
    for (int index = 0; index < this.listMain.Count; ++index)
      this.listMain[index].SetActive(false);
    this.detailVimeo.gameObject.SetActive(false);
  }

  /// <summary>
  /// Disconnects any room and clears player data each time this component is enabled, then listens
  /// for the game room being ready.
  /// </summary>
  private void OnEnable()
  {
    this.Disconnect();
    jp.co.galvivio.Application.RoomManagement.RoomManager.OnGameRoomReady += new Action(this.OnGameRoomReady);
  }

  private void OnDisable()
  {
    jp.co.galvivio.Application.RoomManagement.RoomManager.OnGameRoomReady -= new Action(this.OnGameRoomReady);
  }

  private void OnGameRoomReady()
  {
    Debug.Log("CONNECT SERVER SUCCESS!");
    this.StartCoroutine(this.JoinGame());
  }

  /// <summary>
  /// Waits one second, copies the user's garage choices into PlayerManager and PlayerPrefs, tells
  /// the game room it is ready, then loads the game scene.
  /// </summary>
  private IEnumerator JoinGame()
  {
    yield return new WaitForSeconds(1f);
    SingletonMonoBehaviour<PlayerManager>.Instance.IndexAvatarLocal = RuntimeData.user.info.garage.useAvatarId;
    SingletonMonoBehaviour<PlayerManager>.Instance.IndexBicycleLocal = RuntimeData.user.info.garage.useBicycleId;
    SingletonMonoBehaviour<PlayerManager>.Instance.BicycleColorLocal = RuntimeData.user.info.garage.bicycleFrameColor;
    SingletonMonoBehaviour<PlayerManager>.Instance.BikerGender = RuntimeData.user.info.gender;
    PlayerPrefs.SetInt("SELECTED_AVATAR", RuntimeData.user.info.garage.useAvatarId);
    PlayerPrefs.SetInt("SELECTED_BICYCLE", RuntimeData.user.info.garage.useBicycleId);
    PlayerPrefs.SetString("BICYCLE_COLOR", RuntimeData.user.info.garage.bicycleFrameColor);
    PlayerPrefs.Save();
    SingletonMonoBehaviour<jp.co.galvivio.Application.RoomManagement.RoomManager>.Instance.GameRoom.Send(jp.co.galvivio.Application.RoomManagement.RoomConfig.SyncMessage.READY.ToString());
    SceneManager.LoadScene("GameScene");
  }

  private void Disconnect()
  {
    jp.co.galvivio.Application.RoomManagement.RoomManager.Disconnect();
    PlayerManager instance = SingletonMonoBehaviour<PlayerManager>.Instance;
    // The Unity object conversion to bool is false when the instance is null or destroyed, so
    // ClearData is then skipped.
    if (!(bool)instance)
      return;
    instance.ClearData();
  }

  /// <summary>
  /// Starts the 360 image downloads without awaiting them, saves the course as JSON, and joins the
  /// room "VR_" plus the course id as a spectator; OnGameRoomReady continues from there.
  /// </summary>
  private void joinRoom()
  {
    this.Download360Image().Forget();
    string filePathAndName = string.Format(StringManager.VIDEO_DATA_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID);
    FileUtils.WriteFileByPath(filePathAndName, JsonUtility.ToJson(RuntimeData.courseInfo));
    string roomId = "VR_" + RuntimeData.courseInfo.ID;
    Debug.Log(RuntimeData.user.info.nickname);
    Debug.Log(RuntimeData.user.info.userId);
    RuntimeData.user.type = 1;
    Dictionary<string, object> roomArgs = new Dictionary<string, object>();
    roomArgs.Add("name", RuntimeData.user.info.nickname);
    roomArgs.Add("userId", RuntimeData.user.info.userId);
    roomArgs.Add("clientType", "SPECTATOR");
    jp.co.galvivio.Application.RoomManagement.RoomManager.mode = (int)jp.co.galvivio.Application.RoomManagement.CourseMode.Spectator;
    jp.co.galvivio.Application.RoomManagement.RoomManager.QuickConnect(roomId, roomArgs, jp.co.galvivio.Application.RoomManagement.Room.GAME_ROOM);
    this.LoadingPanel.SetActive(true);
    SA_Extensions_RectTransform.Reset(this.LoadingPanel.GetComponent<RectTransform>());
  }

  /// <summary>
  /// Downloads each point image of the current course one after another into a path built from the
  /// course id and the image's file name, logging whether each save succeeded.
  /// </summary>
  private async UniTask Download360Image()
  {
    foreach (Place point in RuntimeData.courseInfo.PointList)
    {
      string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(point.ImageUrl);
      string filePathAndName = string.Format(StringManager.IMAGE_360_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID, fileNameWithoutExtension);
      Debug.Log("Download360Image: " + filePathAndName);
      bool saved = await FileUtils.DownloadAndSaveFile(filePathAndName, point.ImageUrl);
      Debug.Log("Download360Image: " + saved.ToString());
    }
  }

  private IEnumerator LoadImageURL(string URL)
  {
    byte[] data = File.ReadAllBytes(URL);
    Texture2D tex = new Texture2D(8, 8);
    ImageConversion.LoadImage(tex, data);
    this.imgIcon.sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
    yield return null;
  }
}
