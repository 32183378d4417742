/*
 * Shows race events on a status board as timed pop-ups and keeps a scrolling history list of them.
 * Game-room messages and overtake events from the player panel both arrive in OnReceiveMessage.
 * Finish and overtake notices are queued in _messages and played one at a time by ShowMessage,
 * while leave and landmark events go straight into the history. History rows come from a fixed
 * pool built in Init and handed out by SpawnNewMessage, which recycles the oldest row once all
 * rows are in use. The _canCancel flag and the cancellation token source link successive pop-up
 * runs, and the fade-out callback of each pop-up restarts the run while messages remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DG.Tweening;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using UnityEngine.UI;

public class HistoryStatusBoard : MonoBehaviour
{
    /// <summary>
    /// A queued pop-up entry; its type decides the text color and whether it is copied into the
    /// history after fading.
    /// </summary>
    public class Message
    {
        public MessageDataType type;
        public string message;

        public Message(MessageDataType type, string message)
        {
            this.type = type;
            this.message = message;
        }
    }

    /// <summary>
    /// Number of history rows Init creates; SpawnNewMessage indexes pooledObjects up to this count,
    /// so it must not exceed the list's size.
    /// </summary>
    public int amountToPool = 12;

    public List<GameObject> pooledMessages;

    public List<GameObject> pooledObjects;

    /// <summary>
    /// FIFO of pending pop-ups; index 0 is the one being shown, and it is removed once its first
    /// 1.5 s have passed.
    /// </summary>
    private List<Message> _messages = new List<Message>();

    /// <summary>
    /// Belongs to the current pop-up run; starting a new run cancels it, which ends that run's 8.5
    /// s wait and the board-dimming wait.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource;

    /// <summary>
    /// Pop-up slots; an inactive slot counts as free, and each pop-up takes the first free one.
    /// </summary>
    [SerializeField]
    List<GameObject> _messageTextList;
    [SerializeField]
    private Transform _historyTransformContainer;
    [SerializeField]
    private GameObject _historyMessageItem;
    float fadeDuration = 0.5f;
    /// <summary>
    /// False during a pop-up's first 1.5 s, when ShowMessage() ignores requests; messages queued
    /// then are drained by the fade-out callback instead.
    /// </summary>
    bool _canCancel = true;

    [SerializeField]
    CanvasGroup _statusBoardCanvasGroup;
    
    CancellationTokenSource _statusBoardCts;

    private void Awake()
    {
        // Building the pool in Awake means rows exist before Start subscribes to the events that
        // spawn them.
        Init();
    }

    private void Start()
    {
        // Both singletons must already exist when Start runs, since they are dereferenced without
        // checks here.
        RoomManager.Instance.GameRoom.onMessageReceived += OnReceiveMessage;
        ListPlayerPanel.Instance.OnPlayerOverTake += OnReceiveMessage;
    }

    private void OnDestroy()
    {
        // Unity's bool check on the singleton covers the case where it was destroyed before this
        // board during teardown.
        if (RoomManager.Instance && RoomManager.Instance.GameRoom != null)
        {
            RoomManager.Instance.GameRoom.onMessageReceived -= OnReceiveMessage;
        }

        if (ListPlayerPanel.Instance)
        {
            ListPlayerPanel.Instance.OnPlayerOverTake -= OnReceiveMessage;
        }
    }

    void Init()
    {
        Debug.Log($"<color=maroon>INIT DATA</color>");
        foreach (GameObject item in _messageTextList)
        {
            // All slots start hidden so ShowMessage's search for an inactive slot can find them.
            item.gameObject.SetActive(false);
        }

        //AddPool
        pooledObjects = new List<GameObject>();
        for (int i = 0; i < amountToPool; i++)
        {
            Debug.Log($"<color=maroon>CREATE ONE POOL ITEM</color>");
            GameObject obj = Instantiate(_historyMessageItem, _historyTransformContainer);
            obj.SetActive(false);
            pooledObjects.Add(obj);
        }
    }

    void OnReceiveMessage(MessageData messageData)
    {
        // Overtake events are kept only when they concern the local user, the reverse of the
        // filter applied to every other type below.
        if (messageData.type == "PLAYER_OVERTAKE")
        {
            if (messageData.data.userId != RuntimeData.user.info.userId)
                return;
            _messages.Add(new Message(MessageDataType.PLAYER_OVERTAKE,
                $"{messageData.overTakedPlayerName}さんを追い越した！"));
            ShowMessage();
            return;
        }

        // Other events about the local player are dropped, so only other players' finishes,
        // departures and landmark passes appear.
        if (messageData.data.userId == RuntimeData.user.info.userId)
            return;
        switch (messageData.type)
        {
            case "PLAYER_FINISH":
                // A finish is queued only if the reported distance has reached the course length.
                if (messageData.data.distance >= CourseDataEncoder.Instance.lengthCourse)
                    _messages.Add(new Message(MessageDataType.PLAYER_FINISH,
                        $"{messageData.data.name}さんが{messageData.data.rank}位でゴールしました！"));
                break;
            case "PLAYER_LEAVE":
                var Pmessage = SpawnNewMessage();
                // The Text sits below the pooled row, so its parent is moved to the top of the
                // container to list the newest entry first.
                Pmessage.transform.parent.SetAsFirstSibling();
                Pmessage.text = messageData.data.name + "さん が退出しました。";
                Pmessage.color = Color.red;
                break;
            case "FAMOUS_PLACE":
                var Famessage = SpawnNewMessage();
                Famessage.transform.parent.SetAsFirstSibling();
                Famessage.text = messageData.data.name + "さんが" + messageData.place.Name + "を通過しました。";
                Famessage.color = Color.white;
                break;
        }

        // Leave and landmark events queue nothing, so the board is only retriggered when a message
        // is queued.
        if (_messages.Count != 0)
            ShowMessage();
    }

    /// <summary>
    /// Returns the first inactive pooled row; when all are active, the first (oldest) row in the
    /// list is moved to the end and its text overwritten. For example, with 12 rows all shown,
    /// row 1 is rotated to the last index and reused.
    /// </summary>
    Text SpawnNewMessage()
    {
        GameObject firstObject = null;
        for (int i = 0; i < amountToPool; i++)
        {
            if (!pooledObjects[i].activeInHierarchy)
            {
                pooledObjects[i].SetActive(true);
                firstObject = pooledObjects[i];
                break;
            }
        }

        // With every row in use, the reused row stays active and keeps its place in the container
        // until the caller moves it.
        if (firstObject == null)
        {
            firstObject = pooledObjects[0];
            pooledObjects.RemoveAt(0);
            pooledObjects.Add(firstObject);
        }

        return firstObject.GetComponentInChildren<Text>();
    }

    void ShowMessage()
    {
        // While blocked, the request is dropped; the queued message is not lost because the
        // running pop-up's fade-out callback calls this again.
        if (_canCancel)
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();
            ShowMessage(_cancellationTokenSource.Token);
        }
    }

    /// <summary>
    /// Sequence: brighten the board, fill a free slot, fade it in, hold for 1.5 s, dequeue, hold
    /// another 8.5 s if the queue is empty, then start dimming; the finally block fades the slot
    /// out. Example: a single finish shows for 10 s, then fades out, and the board dims 10 s later
    /// unless a new run cancels first.
    /// </summary>
    private async Task ShowMessage(CancellationToken cancellationToken)
    {
        // Only starts when a message is queued; messages queued while a pop-up runs are drained
        // through the OnComplete callback below.
        if (_messages.Count == 0)
            return;
        // Set before anything else so that no second run can start while this message is in its
        // minimum display time.
        _canCancel = false;
        var messageData = _messages[0];
        ShowStatusBoard();
        if (messageData.type == MessageDataType.PLAYER_FINISH || messageData.type == MessageDataType.PLAYER_OVERTAKE)
        {
            // If every slot is active, nothing is shown and the message stays at index 0.
            var messageObj = _messageTextList.FirstOrDefault(x => !x.gameObject.activeSelf)?.GetComponentInChildren<CanvasGroup>(true);
            if (messageObj != null)
            {
                var text = messageObj.gameObject.GetComponentInChildren<Text>(true);
                text.text = messageData.message;
                messageObj.gameObject.SetActive(true);
                
                if (messageData.type == MessageDataType.PLAYER_LEAVE)
                {
                    text.color = Color.red;
                }
                else text.color = Color.white;

                messageObj.DOFade(1f, fadeDuration);
                try
                {
                    // The minimum on-screen time; only after it can a newer message cancel this
                    // run.
                    await Task.Delay(TimeSpan.FromSeconds(1.5), cancellationToken);
                    _canCancel = true;
                    _messages.RemoveAt(0);
                    // The last message lingers 8.5 s more; when others are waiting, the slot fades
                    // right away so the next one follows.
                    if (_messages.Count == 0)
                        await Task.Delay(TimeSpan.FromSeconds(8.5), cancellationToken);
                    // Not awaited; it runs its own 10 s wait on the same token, so the finally
                    // block below runs immediately.
                    HideStatusBoard(cancellationToken);
                }
                finally { 
                    // Runs on normal completion and when the 8.5 s wait is cancelled, so the slot
                    // always fades out and is freed.
                    messageObj.DOFade(0f, fadeDuration).OnComplete(() =>
                    {
                        if (_messages.Count() != 0)
                            ShowMessage();
                        // Overtake notices exist only as pop-ups; finishes are copied into the
                        // history once their pop-up has faded.
                        if (messageData.type != MessageDataType.PLAYER_OVERTAKE)
                        {
                            var message = SpawnNewMessage();
                            message.transform.parent.SetAsFirstSibling();
                            message.text = messageData.message;

                            if (messageData.type == MessageDataType.PLAYER_LEAVE)
                            {
                                message.color = Color.red;
                            }
                            else message.color = Color.white;
                        }
                        // Deactivated last, which marks the slot free for the next search in
                        // ShowMessage.
                        messageObj.gameObject.SetActive(false);
                    });
                }
            }
        }
    }

    /// <summary>
    /// A cancellation is caught and logged, and the board is then dimmed at once instead of after
    /// the full 10 s.
    /// </summary>
    async void HideStatusBoard(CancellationToken cancellationToken)
    {
        try
        {
            await Task.Delay(TimeSpan.FromSeconds(10), cancellationToken);
        }
        catch (TaskCanceledException e)
        {
            Debug.Log($"HideStatusBoard: {e}");
        }

        // Unity's null check covers the board being destroyed during the wait.
        if (_statusBoardCanvasGroup)
        {
            // Dims the board to 40% opacity rather than hiding it; ShowStatusBoard brings it back
            // to full.
            _statusBoardCanvasGroup.DOFade(0.4f, fadeDuration);
        }
    }
    
    void ShowStatusBoard()
    {
        _statusBoardCanvasGroup.DOFade(1f, fadeDuration);
    }
    
}
