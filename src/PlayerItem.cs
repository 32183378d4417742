/*
 * One row of a race player list. SetData binds the row to a room player and fills in the name,
 * icon, rank and zeroed stats. Each UpdateData call then refreshes speed, time and power and
 * copies the player's rank into new_rank. ChangePosition or ChangePositionWithAnimation later
 * moves the row to match that rank. Outside share-ride mode, the row wires a like button to the
 * game room and plays an animation when a like message arrives for the local player.
 * UpdateDistanceLocal fades the matching 3D player model by distance and writes the distance
 * label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RBLib;
using jp.co.galvivio.Application.RoomManagement;

public class PlayerItem : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private Text nickname;
    [SerializeField] private GameObject speedGo;
    [SerializeField] private GameObject powerGo;
    [SerializeField] private Text speed;
    [SerializeField] private Text power;
    [SerializeField] private Text time;
    [SerializeField] private Text distanceLocal;
    [SerializeField] private GameObject status;
    [SerializeField] private Text txtRank;
    [SerializeField] private Animator LikeAnim;

    [SerializeField] private Sprite spriteSelect;
    [SerializeField] private Sprite spriteUnselect;
    [SerializeField] private Sprite spriteHostShareRide;
    [HideInInspector] public Button btnSelect;

    /// <summary>
    /// The room player shown by this row, set by SetData and read by the update, like and distance
    /// methods.
    /// </summary>
    public jp.co.galvivio.Application.RoomManagement.Player player;

    public Button btnLike;
    /// <summary>
    /// Anchored position the like button slides to after a click; it is a target position, not an
    /// offset.
    /// </summary>
    public Vector2 btnLikeMoveDis;
    /// <summary>
    /// Zero-based position the row currently sits at, while new_rank holds the latest reported one;
    /// HasNewRank is true while they differ.
    /// </summary>
    [SerializeField] int rank = 1;
    [SerializeField] public int new_rank = 1;

    Color unSelectColor;

    /// <summary>
    /// Last distance passed to UpdateDistanceLocal.
    /// </summary>
    public float distance;
    public GameObject DistanceLocal;

    private ModelPlayerComponent _playerModel;

    public ModelPlayerComponent playerModel
    {
        // If the search finds nothing, null is not cached, so every access searches again until
        // the model exists.
        get { return _playerModel ?? (_playerModel = GetPlayerModel()); }
    }

    const float NORMAL_DISTANCE = 7.0f;
    const float FADE_DISTANCE = 5f;
    // The distance at which riders have faded out, as UpdateDistanceLocal last worked it out.
    public static float CurrentNormalDistance = NORMAL_DISTANCE;
    /// <summary>
    /// Set only in share-ride mode by SetData, and true just for the row at index 3.
    /// </summary>
    [SerializeField] bool _isHost;

    public bool IsHost { get => _isHost; }

    private void OnEnable()
    {
        unSelectColor = GetComponent<Image>().color;
        btnSelect = GetComponent<Button>();

        // In share-ride mode, the like button and like event are left unwired, and OnDisable
        // checks the same flag so subscriptions stay balanced.
        if (!PlayerManager.Instance.IsShareRideMode)
        {
            btnLike.onClick.AddListener(OnClickBtnLike);
            RoomManager.Instance.GameRoom.onPlayerLiked += LikedMess;

            ShowStatusByMode();
        }
    }

    private ModelPlayerComponent GetPlayerModel()
    {
        // Searches every PlayerController in the scene for a matching session id; the first match
        // wins.
        foreach (PlayerController item in FindObjectsOfType<PlayerController>())
        {
            if (string.Compare(item.getSessionId(), player.sessionId) == 0)
            {
                return item.GetComponent<ModelPlayerComponent>();
            }
        }

        return null;
    }

    private void ShowStatusByMode()
    {
        // Both stat objects are hidden and status is shown first, so each mode only turns on what
        // it needs. Modes 3 and 4 show speed, Spectator hides the whole status, and any other mode
        // shows status with neither stat.
        powerGo.SetActive(false);
        speedGo.SetActive(false);
        status.gameObject.SetActive(true);

        if (RoomManager.mode == 4)
        {
            speedGo.SetActive(true);
        }
        else
        if (RoomManager.mode == 3)
        {
            speedGo.SetActive(true);
        }
        else
        if (RoomManager.mode == (int)CourseMode.Spectator)
        {
            status.SetActive(false);
        }
    }

    private void OnDisable()
    {
        if (!PlayerManager.Instance.IsShareRideMode)
        {
            btnLike.onClick.RemoveAllListeners();
            RoomManager.Instance.GameRoom.onPlayerLiked -= LikedMess;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Users of type 1 never see the time label, and UpdateData shows it again only for other
        // types.
        if (RuntimeData.user.type == 1 && time != null)
        {
            time.gameObject.SetActive(false);
        }
    }

    public void OnClickBtnLike()
    {
        Debug.Log("liked player: " + player.sessionId);

        // Sends the like to the room by session id, then disables the button component so it stops
        // taking clicks.
        RoomManager.Instance.GameRoom.Send("LIKE_PLAYER", new { sessionId = player.sessionId });
        btnLike.enabled = false;
        StartCoroutine(scoll(btnLike.gameObject.GetComponent<RectTransform>(), btnLikeMoveDis));

        // Also calls PlayerLiked on the info of every scene PlayerController with this session id.
        foreach (PlayerController item in FindObjectsOfType<PlayerController>())
        {
            if (string.Compare(item.getSessionId(), player.sessionId) == 0)
            {
                item.CurrentBikePlayer.info.PlayerLiked();
            }
        }
    }

    public void LikedMess(string res)
    {
        // Every like message reaches every subscribed row, but only the local player's row plays
        // the trigger, whatever res holds.
        if (!player.isLocalPlayer)
        {
            return;
        }

        LikeAnim.SetTrigger("Liked");
    }

    /// <summary>
    /// Moves the rect 3 units per frame toward the target, so a button 10 units away arrives in
    /// four frames (3, 3, 3, 1). The loop ends only when the position equals the target exactly.
    /// </summary>
    IEnumerator scoll(RectTransform scrollBody, Vector2 ScrollDistance)
    {
        Vector2 Target = ScrollDistance;

        while (scrollBody.anchoredPosition != Target)
        {
            yield return new WaitForEndOfFrame();
            scrollBody.anchoredPosition = Vector2.MoveTowards(scrollBody.anchoredPosition, Target, 3.0f);
        }
    }

    public void SetData(jp.co.galvivio.Application.RoomManagement.Player player, int index)
    {
        this.player = player;

        SetNamePlayer(player.name);

        if (speed != null)
        {
            speed.text = "0km/h";
        }

        if (time != null)
            time.text = "00:00";

        if (power != null)
            power.text = "0w/kg";

        // Falls back to the list index while the server rank is still 0.
        if (txtRank != null)
            txtRank.text = player.rank != 0 ? player.rank.ToString() : index.ToString();

        if (PlayerManager.Instance.IsShareRideMode)
        {
            _isHost = index == 3;

            if (_isHost)
            {
                SetHostShareRide();
            }
        }

        if (this.player.isLocalPlayer)
        {
            // The local player's own row hides its distance label.
            distanceLocal.gameObject.SetActive(false);
        }

        // Both start equal, so HasNewRank stays false until UpdateData reports a different rank.
        // Rank 1 maps to position 0, and rank 0 gives -1.
        rank = player.rank - 1;
        new_rank = player.rank - 1;

        if (player.iconUrl != null)
        {
            // A remote icon is downloaded, cropped to 64x64 and cached temporarily. The callback
            // checks the image and the sprite for null before assigning.
            DownloadImageManager.Instance.LoadImage(player.iconUrl,
                    (imgSprite, objParams) =>
                    {
                        if (icon != null && imgSprite != null)
                        {
                            icon.sprite = imgSprite;
                        }
                    }, ImageAction.CROP, 64, 64, CacheType.Temp);
        }
        else
        {
            // Without a URL, iconId indexes the built-in icon list.
            icon.sprite = AssetModels.Instance.UserIconList[(int)player.iconId];
        }
    }

    public void UpdateData(float deltaTime = 0)
    {
        // Once the player's model reports finishing, speed shows zero and time, power and rank
        // stop updating.
        if(playerModel != null && playerModel.IsFinishRoad)
        {
            if (speed != null)
            {
                speed.text = "0km/h";
            }
            return;
        }

        if (speed != null)
        {
            // Shows up to two decimals, and a comma separator becomes a dot, so 12.5 shows
            // "12.5km/h" in any culture.
            speed.text = player.speed.ToString("0.##").Replace(',', '.') + "km/h";
        }

        // deltaTime is truncated to whole seconds before formatting.
        if (time != null)
            time.text = MyUtils.ConvertToTime((int)deltaTime);

        if (power != null)
            power.text = string.Format("{0}w/kg", player.power);

        // Only records the change; the row moves when a caller runs ChangePosition or
        // ChangePositionWithAnimation.
        new_rank = player.rank - 1;

        if (RuntimeData.user.type != 1 && time != null)
        {
            time.gameObject.SetActive(true);
        }
    }

    public void ChangePositionWithAnimation(int index)
    {
        // Coroutines cannot start on an inactive object, so inactive rows jump straight to the new
        // sibling index.
        if (gameObject.activeInHierarchy)
        {
            if (new_rank != rank)
            {
                StartCoroutine(Move(index));
            }
        }
        else
        {
            Vector3 move = new Vector3(transform.localPosition.x,
                transform.localPosition.y - (GetComponent<RectTransform>().rect.height * (new_rank - rank)), 0);
            rank = new_rank;
            // The sibling index equals the zero-based rank, so the parent orders rows by rank.
            transform.SetSiblingIndex(rank);

            if (txtRank != null)
            {
                txtRank.text = player.rank.ToString();
            }
        }
    }
    /// <summary>
    /// Moves instantly, with no animation and no check for activity.
    /// </summary>
    public void ChangePosition()
    {
        rank = new_rank;
        transform.SetSiblingIndex(rank);
        if (txtRank != null)
        {
            txtRank.text = player.rank.ToString();
        }
    }

    /// <summary>
    /// Sets the rank and the sibling index at once, using the given index, then waits about 0.25 s
    /// while time grows by twice deltaTime up to 0.5.
    /// </summary>
    IEnumerator Move(int index)
    {
        float time = 0f;
        Vector3 move = new Vector3(transform.localPosition.x,
            transform.localPosition.y - (GetComponent<RectTransform>().rect.height * (new_rank - rank)), 0);
        rank = new_rank;
        transform.SetSiblingIndex(index);

        if (txtRank != null)
        {
            txtRank.text = player.rank.ToString();
        }

        while (time < 0.5f)
        {
            time += Time.deltaTime * 2;
            yield return 0;
        }
    }

    public bool HasNewRank()
    {
        return (rank != new_rank);
    }

    public void Select()
    {
        GetComponent<Image>().sprite = spriteSelect;
    }

    public void UnSelect()
    {
        GetComponent<Image>().sprite = spriteUnselect;
    }

    protected virtual void SetNamePlayer(string name)
    {
        nickname.text = name;
    }

    protected virtual void SetColorNamePlayer(Color32 color)
    {
        nickname.color = color;
    }

    public void SetHostShareRide()
    {
        GetComponent<Image>().sprite = spriteHostShareRide;
    }

    public void UpdateDistanceLocal(float distance)
    {
        // Does nothing until a GameController exists and the matching model with customPlayer is
        // found.
        if (!GameController.Instance || !playerModel || !playerModel.customPlayer)
        {
            return;
        }

        // The range shrinks as the view moves forward: with the view at z = 1,
        // CurrentNormalDistance is 7 - 1 - 0.1 = 5.9.
        CurrentNormalDistance = NORMAL_DISTANCE - GameController.Instance.ViewForPlayer.localPosition.z - 0.1f;
        // Fading starts at two thirds of that range and runs over half of that again, so 5.9 gives
        // fadeDistance ≈ 3.93 and minimizeDistance ≈ 1.97.
        float fadeDistance = (NORMAL_DISTANCE - GameController.Instance.ViewForPlayer.localPosition.z - 0.1f) / 3f * 2f;
        float minimizeDistance = fadeDistance / 2f;
        // Applies once the distance minus the model's z offset reaches fadeDistance. With the
        // numbers above, a distance of 4.92 gives alpha ≈ 1 - 0.99/1.97 ≈ 0.5, and 5.9 or more
        // clamps to 0.
        if (distance - playerModel.offset.z >= fadeDistance)
        {
            float value = 1 - ((distance - fadeDistance) / minimizeDistance);
            playerModel.SetAlpha(Mathf.Clamp01(value));
        }
        else
        {
            playerModel.SetAlpha(1);
        }

        this.distance = distance;
        if (gameObject.IsActive())
        {
            // Below 1000, the label shows whole metres with group separators ("850m"); from 1000
            // it shows km with up to two decimals, so 1234 gives "1.23km".
            distanceLocal.text = (distance >= 1000) ? (distance / 1000).ToString("0.##") + "km" : distance.ToString("N0") + "m";
        }
    }

    public void OnOffPWR(bool status)
    {

    }
    /// <summary>
    /// Same label format as UpdateDistanceLocal, but with no fading and no stored distance.
    /// </summary>
    public void UpdateDistanceOnCreate(float distance)
    {
        distanceLocal.text = (distance >= 1000) ? (distance / 1000).ToString("0.##") + "km" : distance.ToString("N0") + "m";
    }
}
