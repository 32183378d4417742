/*
 * Runs one race scene. It picks the course video, either a local file or a stream, and waits for
 * the room to start the race or for a countdown to reach zero. It then runs a race clock that
 * ticks once per second and shows the result screen when the room reports the finish. Game-room
 * callbacks are subscribed in Start and removed in OnDestroy, while the video-data and voice-room
 * events follow OnEnable and OnDisable. The spectator camera works by reparenting the shared
 * viewForPlayer object onto whichever rider is watched. Item messages arrive as JSON and drive
 * skill objects that are cached per item type.
 */
using WELVOVEX;
using jp.co.galvivio.Application.RoomManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Zenject;

public class GameController : SingletonMonoBehaviour<GameController>
{
	/// <summary>
	/// Lanes per road. IsFullLane and SetRoadLane flatten a (road, lane) pair into ArrayRoadLane
	/// index road*3+lane, so road 2, lane 1 maps to slot 7.
	/// </summary>
	public const int TOTAL_ROAD_LANE = 3;
	public Action<bool, string> OnSelectPlayer;
	public GameObject[] TeamAvatars;
	/// <summary>
	/// Holds 100 flags. With three lanes per road, valid indexes reach road 33, lane 0 (slot 99),
	/// and any higher pair throws IndexOutOfRangeException.
	/// </summary>
	public bool[] ArrayRoadLane = new bool[100];

	[SerializeField]
	private Canvas canvasMain;
	[SerializeField]
	private NewStatsComponent newStatsComponent;
	[SerializeField]
	private Canvas canvasResult;
	[SerializeField]
	private Canvas canvasResultShareRide;
   
	[SerializeField]
	private Canvas canvasLoading;
   
	[SerializeField]
	private GraphComponent graphSpeed;
	[SerializeField]
	private GraphComponent graphCalo;
	[SerializeField]
	private GraphComponent graphCadence;
	[SerializeField]
	private Text textCountStart;
	[SerializeField]
	private Text textCountTime;
	[SerializeField]
	private Text textCurrentRank;
	[SerializeField]
	private Button btnBackMainPlayer;
	[SerializeField]
	private GameObject groupControllerDemo;
	[SerializeField]
	private GameObject viewForPlayer;
	[SerializeField]
	private ProcessVideo processVideo;
	[SerializeField]
	private GameObject LiveChat;
	[SerializeField]
	private GameObject InfoCanvas;
	[SerializeField]
	private GameObject MapHolder;
	[SerializeField]
	private GameObject PlayerListHolder;
	[SerializeField]
	private GameObject Meter;
	[SerializeField]
	private Text CountDownTimerUI;
	[SerializeField]
	private Text RaceTitle;
	[SerializeField]
	private Text Overview;
	public Text PlayerJoin;
	[SerializeField]
	private GameObject Minimap;
	[SerializeField]
	private Menu gameMenu;
	[SerializeField]
	private ListPlayerPanel listPlayerPanel;
	[SerializeField]
	private RuntimeAnimatorController animator;
	[SerializeField]
	private Transform parentModel;
	[SerializeField]
	private PostProcessVolume postProcessVolume;
	[SerializeField]
	private ChooseItemScreen chooseItemScreen;
	[SerializeField]
	private CountDownUIControl countDownUI;

	[SerializeField]
	public List<PlayerResultSlot> newListPlayer = new();
	public List<Player> players = new();
	public List<bool> _overtakingLane = new() { false, false, true };

	[HideInInspector]
	public GameObject currentView;
	private List<Likechat> ChatStorage;
	private Vector3 originViewPos;
	private PlayerController viewPlayer;
	private CustomPlayer customPlayer;
	private Canvas canvasVideo;
	private CoroutineUtils coroutineUtilsCountTime;
	private bool FirstTime = false;

	public int timeCount;
	private int currentPlayerRank;
	private BikePlayer[] bikePlayers;
	private GameObject Spectator;
	private bool isRacing;
	private CustomPlayer ShowRoomModel;
	/// <summary>
	/// Caches one skill object per item type. OnUseItem fills it lazily the first time a type
	/// arrives, and SyncItem empties it for passengers.
	/// </summary>
	private IDictionary<MasterItemType, IItemSkill> dicItemSkill = new Dictionary<MasterItemType, IItemSkill>();

	[Inject]
	private readonly ItemSkillResolver itemSkillResolver;
	[Inject]
	private readonly ConfigDataManager configDataManager;
	[Inject]
	private readonly DiContainer _container;
	private WELVOVEXVoiceCallController _voiceCallController;
	[SerializeField] private WELVOVEXVoiceCallController _voiceCallPrefab;
	private bool IsVoiceChatConnected;

    public Transform ViewForPlayer { get => viewForPlayer.transform; }
	private Camera mainCamera { get => Camera.main; }
	public bool IsRacing { get => isRacing; }
	/// <summary>
	/// True only in mode 3, when the focused course has item == 1 and the user is not a Passenger.
	/// A null course gives null == 1, which is false.
	/// </summary>
	public bool IsUseItem => (RoomManager.mode == 3 && RuntimeData.curentFocusCourse?.item == 1 && RuntimeData.user.type != MasterUserType.Passenger);

	public int TimeCount { get { return timeCount; } }
	/// <summary>
	/// Static, so every instance shares it. SpeedUp and SpeedDown keep Speed in the range 0 to 80,
	/// and OnDestroy replaces it with a fresh object.
	/// </summary>
	public static PlayerStats playerStats = new PlayerStats();

	/// <summary>
	/// Has no bounds check; an out-of-range road or lane throws instead of returning false.
	/// </summary>
	public bool IsFullLane(int indexRoad, int indexLane)
	{
		return ArrayRoadLane[indexRoad*TOTAL_ROAD_LANE + indexLane];
	}

	public GameObject InstantiatePrefab(GameObject prefab)
	{
		return _container.InstantiatePrefab(prefab);
	}

	/// <summary>
	/// Write-only. It switches the post-process volume on or off.
	/// </summary>
	public bool IsBlockView { set => postProcessVolume.enabled = value; }

	public void SetRoadLane(int indexRoad, int indexLane, bool isFull)
	{
		ArrayRoadLane[indexRoad * TOTAL_ROAD_LANE + indexLane] = isFull;
	}

	/// <summary>
	/// Chooses the live-chat and info panels from RoomManager.mode. It takes the video canvas from
	/// the main camera's children, including inactive ones, which CreateInfo needs later. It also
	/// replaces the inspector value of countDownUI with the component found above textCountStart.
	/// </summary>
	private void OnEnable()
	{
		LiveChat.SetActive((RoomManager.mode == 2 || RoomManager.mode == 3));
		// The info canvas shows only in modes 2 or 3 when the user's type is 0.
		InfoCanvas.SetActive((RoomManager.mode == 2 || RoomManager.mode == 3) && RuntimeData.user.type == 0);
		canvasVideo = mainCamera.GetComponentInChildren<Canvas>(true);
		// When the course video data is ready, OnReady starts player creation.
		CourseDataEncoder.OnCreateDataVideoSuccess += OnReady;
		countDownUI = textCountStart.GetComponentInParent<CountDownUIControl>();
		RoomManager.OnVoiceRoomReady += OnVoiceChatRoomReady;
	}

	private void OnDisable()
	{
		CourseDataEncoder.OnCreateDataVideoSuccess -= OnReady;
		RoomManager.OnVoiceRoomReady -= OnVoiceChatRoomReady;
	}

	/// <summary>
	/// Builds the voice session options from the current user and share-ride. The room key is the
	/// room name with a "VOICE_" prefix, so share-ride id 12 connects as "VOICE_Room-12".
	/// </summary>
	private void JoinVoieChatRoom()
	{
		var voiceRoomSessionOption = new Dictionary<string, object>();
		voiceRoomSessionOption.Add("userId", RuntimeData.user.info.userId);
		voiceRoomSessionOption.Add("name", RuntimeData.user.info.nickname);
		var roomName = $"Room-{RuntimeData.currentFocusShareRide.id}";
		voiceRoomSessionOption.Add("roomName", roomName);
		voiceRoomSessionOption.Add("userToken", RuntimeData.user.AccessToken);
		RoomManager.QuickConnect("VOICE_"+roomName, voiceRoomSessionOption, Room.VOICE_ROOM);
	}

	/// <summary>
	/// Runs each time the voice room reports ready. Each run instantiates a new call controller
	/// from the prefab and attaches it to RoomManager's voice room.
	/// </summary>
	private void OnVoiceChatRoomReady()
	{
		Debug.Log("VOICE CHAT CONNECT SUCCESS!");
		_voiceCallController = Instantiate(_voiceCallPrefab);
		RoomManager.Instance.VoiceRoom.Attach(_voiceCallController);
	}

	private void OnGameRoomReady()
	{
		Debug.Log("CONNECT SERVER SUCCESS!");
	}

	/// <summary>
	/// Defers player creation through a coroutine, so PlayerManager builds all players one second
	/// after the video data is ready.
	/// </summary>
	private void OnReady()
	{
		Debug.Log("CREAT MAP VIDEO DONE!");
		StartCoroutine(CreatAllPlayer());
	}
	/// <summary>
	/// Item selection opens only when the race has not started yet, checked before PrepareStart
	/// (which sets isRacing at once in modes 2 and 3).
	/// </summary>
	private void OnVideoLoaded()
	{
		Debug.Log("OnVideoLoaded");
		if (!isRacing)
			OpenSelectItemView();
		PrepareStart();
	}

	private IEnumerator CreatAllPlayer()
	{
		yield return new WaitForSeconds(1.0f);
		PlayerManager.Instance.CreateAllPlayer(processVideo);
	}

	public void setSpectator(GameObject specSoul)
	{
		this.Spectator = specSoul;
	}
	/// <summary>
	/// The loading canvas stays visible from here until PrepareStart hides it.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		canvasLoading?.gameObject.SetActive(true);
	}

	/// <summary>
	/// Async start-up sequence. It resets the clock, hooks the game-room events, joins voice chat
	/// when the share-ride asks for it, and waits for courseInfo. It then sets up local or streamed
	/// video and waits for preparation before it wires OnVideoLoaded. Because of that order, only
	/// load-success events raised after preparation reach OnVideoLoaded.
	/// </summary>
	private async void Start()
	{
		timeCount = 0;
		ShowTextCountTime(timeCount);
		OnOffGame(true);
		// Demo bike controls appear only for test users while BLEManager runs in demo mode.
		groupControllerDemo.SetActive(RuntimeData.user.info.isTest == 1 && SingletonMonoBehaviour<BLEManager>.Instance.IsDemo);
		RoomManager.Instance.GameRoom.OnStartRacing += OnStartRacing;
		RoomManager.Instance.GameRoom.OnRankingChange += UpdateRank;
		RoomManager.Instance.GameRoom.OnPublisherFinishGame += ShowFinishGame;
		RoomManager.Instance.GameRoom.onChatReceived += showLiveChat;
		RoomManager.Instance.GameRoom.onCutInReceived += showCutIn;
		RoomManager.Instance.GameRoom.OnPublisherUseItem += OnUseItem;
		RoomManager.Instance.GameRoom.OnWaitingTime += OnWaitingTime;

		// Voice chat is used only in mode 6, and only when the focused share-ride has it turned
		// on.
		if (RoomManager.mode == 6 && RuntimeData.currentFocusShareRide.isActiveVoiceChat)
			JoinVoieChatRoom();

        SoundManager.Instance.StopBackgroundMusic();

        // UniTask.WaitUntil checks the condition each frame and resumes once courseInfo has been
        // assigned.
        await UniTask.WaitUntil(() => RuntimeData.courseInfo != null);
        string video_url = string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID);
		Debug.Log("VIDEO URL: " + video_url);

        bool video_exist = File.Exists(string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID));
        // If no downloaded file exists for this course ID, the video streams from
        // courseInfo.StreamVideo instead.
        if (!video_exist)
		{
			Debug.LogError("No video with path " + string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID) + " exist");
			processVideo.SetupVideo(RuntimeData.courseInfo.StreamVideo, streamFromUrl: true);
		}
		else
			processVideo.SetupVideo(video_url, streamFromUrl: false);

        await UniTask.WaitUntil(() => processVideo.IsPrepared);

        processVideo.OnLoadVideoSuccess += OnVideoLoaded;

		btnBackMainPlayer.onClick.AddListener(() =>
        {
            BackMainPlayer();
        });
        btnBackMainPlayer.gameObject.SetActive(false);

        textCurrentRank.transform.parent.gameObject.SetActive(false);
        SoundManager.Instance.PlayBackgroundMusic();

        // Modes 2 and 3 split by user type. A user whose type is not 1 gets the course title,
        // overview, player count and a moved layout with live chat hidden. A type-1 user gets no
        // menu button and no clock, a centred minimap, and all item skills loaded.
        if (RoomManager.mode == 2 || RoomManager.mode == 3)
        {

            if (RuntimeData.user.type != 1)
            {
                RaceTitle.text = RuntimeData.curentFocusCourse.name;
                Overview.text = RuntimeData.curentFocusCourse.overview;
                // The player count is read once here and shown in size-30 rich text before the
                // label text.
                PlayerJoin.text = string.Format("<size=30>{0}</size> 入", listPlayerPanel.playerItems.Count);



                // Fixed anchored offsets, in canvas units, that move the map, player list and
                // meter into this layout.
                MapHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 206f);
                PlayerListHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(606f, 0f);
                Meter.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 350f);
                LiveChat.SetActive(false);
            }
            else
            {
                gameMenu.HideMenuBtn();
                textCountTime.transform.parent.gameObject.SetActive(false);

                minimapSetOrigin();

                chooseItemScreen.ItemSkillController.LoadAll();
            }
        }

        // Each ghost entry takes the BikePlayer at the same index. bikePlayers is filled only in
        // OnStartRacing, so this waits for it; it needs to be as long as ghostRankingList.
        if (RuntimeData.ghostRankingList.Count > 0)
            await UniTask.WaitUntil(() => bikePlayers != null);
        for (int i = 0; i < RuntimeData.ghostRankingList.Count; i ++)
        {
            RuntimeData.ghostRankingList[i].bikePlayer = GetBikePlayer(i);
        }
    }

    /// <summary>
    /// Passing true to FindObjectsOfType includes inactive markers, so markers hidden earlier can
    /// be shown again.
    /// </summary>
    public void DisplayPosPlayer(bool isShow)
    {
        var objs = FindObjectsOfType<PosPlayerOnMapComponent>(true);
        if (objs == null)
            return;

        foreach (var obj in objs)
        {
            var go = obj.gameObject;
            Debug.Log(obj.name);
            go.SetActive(isShow);
        }
    }

    private void showLiveChat(Likechat newchat)
    {
        // Wraps the announcer name in a grey rich-text tag, so "Ann" and "hi" become
        // "<color=#444>Ann:</color> hi". The chat manager is looked up again for every message.
        var message = "<color=#444>" + newchat.announcerName + ":</color> " + newchat.messageText;
        FindObjectOfType<LivechatManager>().SendMessageToChat(message);
    }

    private void showCutIn(CutIn newMess)
	{
		FindObjectOfType<CutInManager>().ShowCutIn(newMess.image, newMess.msg);
	}

	/// <summary>
	/// In spectator mode the rank panel stays hidden whatever isShow says.
	/// </summary>
	public void ShowRank(bool isShow)
	{
		if (RoomManager.mode != (int)CourseMode.Spectator)
		{
			textCurrentRank.transform.parent.gameObject.SetActive(isShow);
		}
		else
		{
			textCurrentRank.transform.parent.gameObject.SetActive(false);
		}
	}

	private void OnOffGame(bool isWait)
	{
	}

	/// <summary>
	/// Spawns an info label under the video canvas that follows the given rider. canvasVideo is set
	/// in OnEnable, so this must run after that.
	/// </summary>
	public InfomationComponent CreateInfo(Transform biker)
	{
		InfomationComponent infomationComponent = Instantiate(AssetModels.Instance.InfoPrefab, canvasVideo.transform);
		infomationComponent.Target = biker;
		infomationComponent.CanvasVideo = canvasVideo;
		return infomationComponent;
	}

	/// <summary>
	/// For a type-1 user with no rider selected, each frame re-centres the minimap and hides
	/// distant riders.
	/// </summary>
	private void Update()
	{
		if (RuntimeData.user.type == 1&& currentView == null)
		{
			minimapSetOrigin();
			HidePlayerInSpectator();
		}
	}

	private void HidePlayerInSpectator()
	{
		if (bikePlayers == null)
			return;

		foreach (var bikePlayer in bikePlayers)
		{
			// A rider's model shows only while its CurrentLength is 15 or less.
			bikePlayer.ShowModel(bikePlayer.CurrentLength <= 15f);
		}
	}


	/// <summary>
	/// Goes up one step and is clamped at 80, so a speed of 80 becomes 81 and then returns to 80.
	/// </summary>
	public void SpeedUp()
	{
		playerStats.Speed++;
		if (playerStats.Speed > 80)
		{
			playerStats.Speed = 80;
		}
	}

	/// <summary>
	/// Goes down one step and is clamped at 0, so it never goes negative.
	/// </summary>
	public void SpeedDown()
	{
		playerStats.Speed--;
		if (playerStats.Speed < 0)
		{
			playerStats.Speed = 0;
		}
	}
	/// <summary>
	/// Forwards the start state to PlayerManager when one exists, then caches every BikePlayer in
	/// the scene. Start's ghost assignment waits for this cache.
	/// </summary>
	private void OnStartRacing(GameRoomState state)
	{
		if (PlayerManager.Instance)
		{
			PlayerManager.Instance.OnStartRacing(state);
		}

		bikePlayers = FindObjectsOfType<BikePlayer>();
	}

	/// <summary>
	/// Throws if called before OnStartRacing has filled bikePlayers, or if the index is outside the
	/// cached array.
	/// </summary>
	public BikePlayer GetBikePlayer(int index)
	{
		return bikePlayers[index];
	}
	/// <summary>
	/// Receives the remaining time in milliseconds and formats it as 00:MM:SS, adding a leading
	/// zero below 10. For example, 125000 gives minutes 2 and (125000 % 60000) / 1000 = 5, shown as
	/// 00:02:05. Once the time reaches zero, FirstTime latches and later calls are ignored.
	/// </summary>
	private void OnWaitingTime(float waitingTime)
    {
		if (FirstTime)
			return;

		int miliSeconds = (int)(waitingTime % 60000 / 1000);
		int minutes = (int)(waitingTime / 60000);
        if (minutes > 9)
        {
			if (miliSeconds > 9)
            {
				CountDownTimerUI.text = string.Format("イベント開始まで　あと 00:{0}:{1}", minutes, miliSeconds);
            }
            else
            {
				CountDownTimerUI.text = string.Format("イベント開始まで　あと 00:{0}:0{1}", minutes, miliSeconds);

			}
		}  
		else
        {
			if (miliSeconds > 9)
			{
				CountDownTimerUI.text = string.Format("イベント開始まで　あと 00:0{0}:{1}", minutes, miliSeconds);
			}
			else
			{
				CountDownTimerUI.text = string.Format("イベント開始まで　あと 00:0{0}:0{1}", minutes, miliSeconds);
			}
		}

		 

		// At zero it shows the intro content and live chat (except in mode 6). It also shows the
		// map markers, hides the menu, closes item selection and starts a 5-second countdown.
		if (waitingTime<=0)
        {
			FirstTime = true;

			InfoCanvas.GetComponent<IntroCavasManager>().DisplayIntroContent();
            if (RoomManager.mode != 6)
            {
				LiveChat.SetActive(true);
			}

			DisplayPosPlayer(true);
			gameMenu.HideMenuBtn();
			chooseItemScreen.OnClose();

			float totalTime = 5;
			int delayTotal = 5;
			countDownUI.Show(true);


			// Each tick shows totalTime minus tick, so tick 2 shows "3". When the countdown ends,
			// racing starts: the clock loop begins, BLEManager starts, and START is sent to the
			// game room.
			CoroutineUtils.CreateCoroutineByTotalTime(totalTime, delayTotal, () =>
			{

				textCountStart.gameObject.SetActive(false);
				textCountStart.transform.parent.gameObject.SetActive(false);
				isRacing = true;
				countDownUI.canAnim = false;
				StartLoop();

				SingletonMonoBehaviour<BLEManager>.Instance.StartInBikeDoor();

				RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.START.ToString(), true);

			}, (tick) =>
			{
				textCountStart.text = ((totalTime) - tick) + "";
				countDownUI.SetImageCount(totalTime - tick);
				countDownUI.canAnim = true;

			});
		}
       
     
	}

	/// <summary>
	/// On the first call, players is filled from the player panel; in mode 4 ghost racing only the
	/// local player is kept. On later calls, each saved entry is swapped for the panel entry with
	/// the same sessionId, so ranks stay current. Riders missing from the panel keep their old
	/// object, and new panel riders are not added. Both result screens are refreshed afterwards.
	/// </summary>
	public void SavePlayerItems()
	{
		if (players.Count <= 0)
		{
			foreach (var item in listPlayerPanel.playerItems)
			{
				if (!(RoomManager.mode == 4 && SingletonMonoBehaviour<PlayerManager>.Instance.IsGhostRacingMode) || item.player.isLocalPlayer)
				{
					players.Add(item.player);
				}
			}
		}
		else
		{
			for (int i = 0; i < players.Count; i++)
			{
				for (int j = 0; j < listPlayerPanel.playerItems.Count; j++)
				{
					if (players[i].sessionId == listPlayerPanel.playerItems[j].player.sessionId)
					{
						players[i] = listPlayerPanel.playerItems[j].player;
					}
				}
			}
		}

		foreach (var player in players)
		{
			Debug.Log("SAVE " + player.name + "/" + player.rank);
		}

		canvasResult.GetComponent<ResultScreen>().UpdateEventResult();
		canvasResultShareRide.GetComponent<ResultScreen>().UpdateEventResult();
	}

	/// <summary>
	/// Does nothing once isRacing is set, so repeat calls are harmless. Outside modes 2 and 3 it
	/// runs a 5-second countdown (zero for spectators) before racing starts. In modes 2 and 3
	/// racing is flagged at once, without starting the clock loop; there the clock starts at the
	/// end of OnWaitingTime's countdown.
	/// </summary>
	public void PrepareStart()
	{
		if (isRacing)
			return;

		if (RoomManager.mode != 2 && RoomManager.mode != 3)
		{

			timeCount = 0;
			ShowTextCountTime(timeCount);

			float totalTime = 5;
			int delayTotal = 5;

			// A spectator has no countdown, so the completion callback fires with zero total and
			// zero delay.
			if (RoomManager.mode == (int)CourseMode.Spectator)
			{
				delayTotal = 0;
				totalTime = 0;
			}
			textCountStart.gameObject.SetActive(false);
			textCountStart.transform.parent.gameObject.SetActive(true);
			if (RoomManager.mode != (int)CourseMode.Spectator)
			{
				StartRace();
			}

			canvasLoading?.gameObject.SetActive(false);
			// BLE data is reset before the countdown, so readings taken during the wait start from
			// a clean state.
			SingletonMonoBehaviour<BLEManager>.Instance.ResetData();

			CoroutineUtils.CreateCoroutineByTotalTime(totalTime, delayTotal, () =>
			{

				textCountStart.gameObject.SetActive(false);
				textCountStart.transform.parent.gameObject.SetActive(false);
				isRacing = true;
				countDownUI.canAnim = false;
				StartLoop();

				SingletonMonoBehaviour<BLEManager>.Instance.StartInBikeDoor();

					RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.START.ToString(), true);

			}, (tick) =>
			{
				textCountStart.text = ((totalTime) - tick) + "";
				countDownUI.SetImageCount(totalTime - tick);
				countDownUI.canAnim = true;

			});
		}
		else
		{
			// In modes 2 and 3 isRacing is set here; OnVideoLoaded has opened item selection before.
			timeCount = 0;
			isRacing = true;
			ShowTextCountTime(timeCount);
			if (RoomManager.mode != (int)CourseMode.Spectator)
			{
				StartRace();
			}
			else
			{
				textCurrentRank.transform.parent.gameObject.SetActive(false);
			}

			canvasLoading?.gameObject.SetActive(false);
			countDownUI.Show(false);
		}
	}

	/// <summary>
	/// The rank panel shows in every mode except 1. In mode 4 it shows only for ghost racing or
	/// racing against NPCs.
	/// </summary>
	private void StartRace()
	{

		textCurrentRank.transform.parent.gameObject.SetActive(RoomManager.mode != 1 && (RoomManager.mode != 4 || (RoomManager.mode == 4 && (SingletonMonoBehaviour<PlayerManager>.Instance.IsGhostRacingMode || SingletonMonoBehaviour<PlayerManager>.Instance.IsRacingWithNPC))));
	}

	/// <summary>
	/// Each call creates a new repeating one-second coroutine and overwrites the stored handle.
	/// ShowFinishGame can stop only the most recent one.
	/// </summary>
	public void StartLoop()
	{
		coroutineUtilsCountTime = CoroutineUtils.CreateCoroutineRepeat(1, (tick) =>
		{
			timeCount++;
			ShowTextCountTime(timeCount);
		});
	}

	/// <summary>
	/// Whole seconds counted by the clock loop, returned as a float.
	/// </summary>
	public float GetResultTime()
	{
		return timeCount;
	}

	private void ShowTextCountTime(int second)
	{
		textCountTime.text = MyUtils.ConvertSecoundToTime(second);
	}

	/// <summary>
	/// Mode 4 shows results on canvasResult and every other mode on the share-ride canvas. Both
	/// paths end the video and stop the clock.
	/// </summary>
	public void ShowFinishGame(ResultGame resultGame)
	{
		if (RoomManager.mode == 4)
		{
			processVideo.OnEndCourse();
			canvasResult.GetComponent<ResultScreen>().ShowResultAsync(resultGame);
			coroutineUtilsCountTime?.Stop();
		}
		else
		{
			processVideo.OnEndCourse();
			canvasResultShareRide.GetComponent<ResultScreen>().ShowResultAsync(resultGame);
			coroutineUtilsCountTime?.Stop();
		}
	}


	private void UpdateRank(string rank_value, string sessionID)
	{
	}

	/// <summary>
	/// Updates only while the rank text is active. It skips the assignment when the text is
	/// unchanged, so rank 3 of 8 writes "3\n&lt;size=30&gt;/8&lt;/size&gt;" once.
	/// </summary>
	public void UpdateRankView(int c_rank, int l_rank)
	{
		if (textCurrentRank.gameObject.activeInHierarchy)
		{
			string text = String.Format("{0}\n<size=30>/{1}</size>", c_rank, l_rank);
			if (!textCurrentRank.text.Equals(text))
			{
				textCurrentRank.text = text;
			}
		}
	}

	public double GetVideoTime()
	{
		return processVideo.GetVideoTime();
	}

	private void BackMainPlayer()
	{
		ListPlayerPanel.Instance.BackLocalPlayer();
	}

	/// <summary>
	/// Acts only if the object being watched has exactly the given name. It then drops the rider
	/// from the panel and returns the camera to the local player.
	/// </summary>
	public void RemoveListPlayerSpectator(string playerName, string playerID)
	{
		if (currentView == null)
			return;

		if (String.Compare(currentView.name, playerName) != 0)
			return;

		ListPlayerPanel.Instance.RemovePlayer(playerID);
		BackMainPlayer();
	}

	/// <summary>
	/// Centres the minimap on the first course geometry point, longitude first. It throws if
	/// GeometryList is empty.
	/// </summary>
	private void minimapSetOrigin()
    {
		GeometryInfo geoIf = RuntimeData.courseInfo.GeometryList[0];
		Minimap.GetComponent<OnlineMaps>().SetPosition(geoIf.Longitude, geoIf.Latitude);
	}

	/// <summary>
	/// A null or empty name returns to the free spectator camera. Otherwise the camera attaches to
	/// the GameObject named "OtherPlayer_" plus the session id and the rider's name, as
	/// PlayerController names it, which must exist and have at least two children.
	/// </summary>
	public void SpectatorViewChange(string PlayerName = null, Player player = null)
	{
		if (string.IsNullOrEmpty(PlayerName))
		{
			Spectator.gameObject.SetActive(true);
			viewForPlayer.transform.SetParent(transform);
			viewForPlayer.transform.localPosition = Vector3.zero;
			viewForPlayer.transform.localEulerAngles = Vector3.zero;
			btnBackMainPlayer.gameObject.SetActive(false);

            // Puts the first child of the old view back at the position saved when it was
            // selected.
            if (currentView && currentView.transform.GetChild(0))
			    currentView.transform.GetChild(0).transform.localPosition = originViewPos;
			currentView = null;
			OnSelectPlayer?.Invoke(true, null);
			processVideo.TakePlayer(null);
			processVideo.CheckVideoTime(0);
			minimapSetOrigin();
		}
		else
		{
			Spectator.gameObject.SetActive(false);
			GameObject foundObject = GameObject.Find("OtherPlayer_" + PlayerName + "_" + player.name);
			// Restores both children of the previous rider before switching. Each is set to the
			// single originViewPos saved from its first child.
			if (currentView != null)
			{
				currentView.transform.GetChild(0).transform.localPosition = originViewPos;
				currentView.transform.GetChild(1).transform.localPosition = originViewPos;
			}
			currentView = foundObject;
			displayOtherModel();
			// The original child position is saved before both children are moved down by one
			// unit, which lets a later switch undo the offset.
			originViewPos = currentView.transform.GetChild(0).transform.localPosition;
			viewForPlayer.transform.SetParent(currentView.transform);
			viewForPlayer.transform.localPosition = Vector3.zero;
			viewForPlayer.transform.localEulerAngles = Vector3.zero;
			currentView.transform.GetChild(0).transform.localPosition = new Vector3(0, -1, 0);
			currentView.transform.GetChild(1).transform.localPosition = new Vector3(0, -1, 0);
			OnSelectPlayer?.Invoke(player.isLocalPlayer, player.name);

			// Finds the rider's PlayerController by session id; if several match, the last one
			// found wins.
			PlayerController[] obj = FindObjectsOfType<PlayerController>();
			foreach (var item in obj)
			{
				if (String.Compare(item.getSessionId(), player.sessionId) == 0)
				{
					viewPlayer = item;
				}
			}
			// Average speed is reset for the rider's road, then the video jumps to the rider's
			// time so the view matches their progress.
			CourseDataEncoder.Instance.ResetAverageSpeed(player.indexRoad);
			processVideo.TakePlayer(player);
			processVideo.CheckVideoTime(player.videoTime);
			if (RoomManager.mode == (int)CourseMode.Spectator)
			{
				btnBackMainPlayer.gameObject.SetActive(false);
			}
			else
			{
				btnBackMainPlayer.gameObject.SetActive(true);
				if (viewPlayer.IsFinishRoad())
				{
					btnBackMainPlayer.gameObject.SetActive(true);
				}
			}
		}
	}

	private void displayOtherModel()
	{
		var obj = FindObjectsOfType<BikePlayer>();
		foreach (var item in obj)
		{
			item.ShowModel(true);
		}
	}

	/// <summary>
	/// Attaches the camera to a rider and syncs the video and camera rotation to them. The clock is
	/// set from player.time in milliseconds, truncated, so 65432 gives 65 seconds. The back button
	/// appears only when viewing another rider while a local player exists.
	/// </summary>
	public void AddViewForPlayer(Transform playerTranform, Player player)
	{
		viewForPlayer.transform.SetParent(playerTranform);
		viewForPlayer.transform.localPosition = Vector3.zero;
		viewForPlayer.transform.localEulerAngles = Vector3.zero;
		viewForPlayer.GetComponentInChildren<CameraRotation>().OnViewAddParent();
		CourseDataEncoder.Instance.ResetAverageSpeed(player.indexRoad);
		processVideo.CheckVideoTime(player.videoTime);
		OnSelectPlayer?.Invoke(player.isLocalPlayer, player.name);

		Debug.Log(player.time / 1000f);
		timeCount = (int)(player.time / 1000);
		ShowTextCountTime(timeCount);
		btnBackMainPlayer.gameObject.SetActive(true && !player.isLocalPlayer && ListPlayerPanel.Instance.localPlayer != null);
	}

	/// <summary>
	/// Detaches the camera to a fixed pose under this controller and turns on RoomManager's
	/// street-view flag. The 360 image loads without waiting for the result.
	/// </summary>
	public void SetObservationView(Vector3 position, Vector3 euler, string path)
	{
		viewForPlayer.transform.SetParent(transform);
		viewForPlayer.transform.localPosition = position;
		viewForPlayer.transform.localEulerAngles = euler;
		RoomManager.isStreetView = true;
		newStatsComponent.OnStreetView();
		listPlayerPanel.HideLikeButton();
		viewForPlayer.GetComponent<View360>().ShowImage360(path).Forget();
	}

	/// <summary>
	/// Replaces the static playerStats so the next race starts from a fresh object, then removes
	/// the event handlers. The game-room handlers are removed only while RoomManager and its
	/// GameRoom still exist.
	/// </summary>
	private void OnDestroy()
	{
		playerStats = new PlayerStats();
		CourseDataEncoder.OnCreateDataVideoSuccess -= OnReady;
		processVideo.OnLoadVideoSuccess -= OnVideoLoaded;

		if (RoomManager.Instance && RoomManager.Instance.GameRoom != null)
		{
			RoomManager.Instance.GameRoom.OnStartRacing -= OnStartRacing;
			RoomManager.Instance.GameRoom.OnRankingChange -= UpdateRank;
			RoomManager.Instance.GameRoom.OnPublisherFinishGame -= ShowFinishGame;
			RoomManager.Instance.GameRoom.onChatReceived -= showLiveChat;
			RoomManager.Instance.GameRoom.onCutInReceived -= showCutIn;
			RoomManager.Instance.GameRoom.OnPublisherUseItem -= OnUseItem;
			RoomManager.Instance.GameRoom.OnWaitingTime -= OnWaitingTime;
		}

		if (RoomManager.Instance.VoiceRoom != null)
		{
			RoomManager.Instance.VoiceRoom.Dispose();
		}
	}

	/// <summary>
	/// Needs customPlayer, which ShowPlayer assigns. If the stored helmet is not valid, it falls
	/// back to avatar asset 1.
	/// </summary>
	public void UpdateAvatarGender()
    {
		var helmet = configDataManager.GetMasterStoreHelmet(RuntimeData.user.info.garage.useHelmetId);
		int helmetId = helmet.IsValid ? helmet.Id : 1;
		var helmetMaterial = AssetModels.Instance.GetCharacterAvatarAsset(helmetId).HelmetMaterial;
		customPlayer.SetupPlayer(isRegister: false);
		customPlayer.SetupPlayerWithHelmet(helmetMaterial);
	}

	/// <summary>
	/// Builds the showroom model from the user's garage ids. Avatar, bike and helmet materials all
	/// come from GetCharacterAvatarAsset, and the helmet falls back to asset 1 when invalid. Every
	/// transform, inactive ones included, is moved to layer 11.
	/// </summary>
	private void ShowPlayer()
	{
		Debug.Log("ShowPlayer");

		GameObject model = Instantiate(AssetModels.Instance.BlankPlayerModel, parentModel);
		var helmet = configDataManager.GetMasterStoreHelmet(RuntimeData.user.info.garage.useHelmetId);
		int characterId = RuntimeData.user.info.garage.useAvatarId;
		int bikeId = RuntimeData.user.info.garage.useBicycleId;
		int helmetId = helmet.IsValid ? helmet.Id : 1;
		var characterMaterial = AssetModels.Instance.GetCharacterAvatarAsset(characterId).BodyMaterial;
		var bikeMaterial = AssetModels.Instance.GetCharacterAvatarAsset(bikeId).BikeMaterial;
		var helmetMaterial = AssetModels.Instance.GetCharacterAvatarAsset(helmetId).HelmetMaterial;
		customPlayer = model.GetComponent<CustomPlayer>();
		customPlayer.SetupPlayer(characterMaterial, bikeMaterial);
		customPlayer.SetupPlayerWithHelmet(helmetMaterial);

		string colorFrame = RuntimeData.user.info.garage.bicycleFrameColor;
		// Frame colours "string" and "a" are skipped. Any other value is parsed with the invariant
		// culture as a hue at full saturation and value, so "0.5" gives cyan (0, 1, 1).
		if (String.Compare(RuntimeData.user.info.garage.bicycleFrameColor, "string") != 0 && String.Compare(RuntimeData.user.info.garage.bicycleFrameColor, "a") != 0)
		{
			Color color = Color.HSVToRGB(float.Parse(colorFrame, System.Globalization.CultureInfo.InvariantCulture), 1f, 1f);
			customPlayer.ChangeBikeColor(color);
		}
		model.transform.localScale = Vector3.one * 0.6f;
		model.transform.localPosition = new Vector3(-0.15f, 0.35f, 0.09f);
		model.transform.eulerAngles = new Vector3(0, -45, 0);
		model.transform.localScale = Vector3.one;
		model.GetComponentInChildren<Animator>().runtimeAnimatorController = animator;
		foreach (Transform tf in model.GetComponentsInChildren<Transform>(true))
		{
			tf.gameObject.layer = 11;
		}
		ShowRoomModel = customPlayer;
	}

	public CustomPlayer GetShowroomModel()
    {
		return ShowRoomModel;
    }

	/// <summary>
	/// Parses an item message from the game room. Cyclists respond to Sync for their own session by
	/// re-syncing running skills, and to rival-side Hits while no shield is up. Other user types
	/// respond only to messages about the rider they currently watch: own-bike items play an
	/// effect, and rival-side items activate or deactivate the cached skill.
	/// </summary>
	private void OnUseItem(string message)
        {
            var itemSkill = JsonUtility.FromJson<ItemSkillData>(message);
            switch (RuntimeData.user.type)
            {
                case MasterUserType.Cyclist:
                    {
                        if (itemSkill.action == ItemAction.Sync)
                        {
                            if (ListPlayerPanel.Instance.localPlayer.player.sessionId == itemSkill.sessionId)
                            {
                                foreach (var item in dicItemSkill.Values)
                                {
                                    var skill = item as ItemSkill;
                                    if (skill != null && skill.IsRunning && skill is IItemSyncable sync)
                                        sync.SyncItem();
                                }
                            }
                            break;
                        }

                        var itemData = configDataManager.GetMasterItem(itemSkill.id);
                        var skillData = configDataManager.GetMasterItemSkill(itemData.ItemSkillId);

                        if (itemSkill.action == ItemAction.Hit && skillData.Target == MasterTargetType.RivalSide && !itemSkillResolver.IsShied)
                        {
                            // Each received hit gets its own cancellation source, which is handed
                            // to the skill with the callbacks.
                            var cts = new CancellationTokenSource();
                            // Gets the cached skill for this item type or creates one and caches
                            // it. Load then runs on every hit, so the latest item data applies.
                            dicItemSkill.TryGetValue(itemData.ItemType, out var itemSkillFactory);

                            if (itemSkillFactory == null)
                            {
                                var factory = new ItemSkillCreator();
                                itemSkillFactory = factory.CreateItemSkill(itemData.ItemType);
                                dicItemSkill[itemData.ItemType] = itemSkillFactory;
                            }

                            itemSkillFactory.Load(itemData, skillData);
                            itemSkillFactory.Recevie(itemSkillResolver, itemSkill, OnUpdateTimeCount, null, cts);
                        }
                        break;
                    }
                default:
                    {
                        // Only messages about the rider currently selected in the panel are shown.
                        // A null selection never matches.
                        if (ListPlayerPanel.Instance.CurrentPlayerSelected?.player.sessionId == itemSkill.sessionId)
                        {
                            var itemData = configDataManager.GetMasterItem(itemSkill.id);
                            var skillData = configDataManager.GetMasterItemSkill(itemData.ItemSkillId);

                            if (skillData.Target == MasterTargetType.MyBicycle)
                            {
                                itemSkillResolver.PlayEffect(skillData.EffectPath).Forget();
                                break;
                            }

                            if (skillData.Target == MasterTargetType.RivalSide)
                            {
                                dicItemSkill.TryGetValue(itemData.ItemType, out var itemSkillFactory);

                                if (itemSkillFactory == null)
                                {
                                    var factory = new ItemSkillCreator();
                                    itemSkillFactory = factory.CreateItemSkill(itemData.ItemType);
                                    dicItemSkill[itemData.ItemType] = itemSkillFactory;
                                }

                                switch (itemSkill.action)
                                {
                                    case ItemAction.Hit:
                                        itemSkillResolver.PlayEffect(skillData.EffectPath).Forget();

                                        if (itemSkillFactory is IItemSyncable syncActive)
                                        {
                                            syncActive.Active();
                                        }

                                        break;
                                    case ItemAction.Active:
                                        if (itemSkillFactory is IItemSyncable sync)
                                        {
                                            sync.Active();
                                        }

                                        break;
                                    case ItemAction.Finish:
                                        if (itemSkillFactory is IItemSyncable syncFinish)
                                        {
                                            syncFinish.Deactive();
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Only Passengers act here. They deactivate and drop every cached skill, then send a Sync
        /// message for the given player. The cyclist with that sessionId handles it in OnUseItem by
        /// re-syncing its running skills.
        /// </summary>
        public void SyncItem(Player player)
        {
            if (RuntimeData.user.type == MasterUserType.Passenger)
            {
                foreach (var item in dicItemSkill.Values)
                {
                    var skill = item as ItemSkill;
                    if (skill != null && skill is IItemSyncable sync)
                        sync.Deactive();
                }

                dicItemSkill.Clear();

                var data = new ItemSkillData
                {
                    userId = (int)player.userId,
                    rank = player.rank,
                    sessionId = player.sessionId,
                    action = ItemAction.Sync
                };

                RoomManager.Instance.GameRoom.Send("item", JsonUtility.ToJson(data),
                    () =>
                    {
                        Debug.Log("Send sync item sucess");
                    },
                    s =>
                    {
                        Debug.LogError(s);
                    });
            }
        }

        private void OnUpdateTimeCount(int count)
        {
        }

        /// <summary>
        /// Shows item selection only when IsUseItem holds: mode 3, an item course, and not a
        /// Passenger.
        /// </summary>
        public void OpenSelectItemView()
        {
            if (IsUseItem)
            {
                chooseItemScreen.gameObject.SetActive(true);
            }
        }
    }
