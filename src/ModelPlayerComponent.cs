/*
 * Owns the visible rider model of a BikePlayer. LoadModel instantiates a blank player model under
 * this object, dresses it through CustomPlayer, places it at posPlayer and caches its Animator and
 * renderers. Later calls with a model already loaded only restyle it. ChangeRoadLane builds the
 * lane offsets, then MoveToLane sets a target that UpdateLanePosition eases toward, moving the
 * biker between ListPlayerPanel lane lists on arrival. The lean and angle methods rotate the model
 * about Z, and Update drives animator speed and triggers from biker.Speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ModelPlayerComponent : MonoBehaviour
{
    [SerializeField] private Transform posPlayer;
    [SerializeField] private Text txtPlayerName;
    [SerializeField] private CanvasGroup bgPlayerName;

    private GameObject _plane;

    public CanvasGroup BgPlayerName => bgPlayerName;
    public Transform PosPlayer => posPlayer;
    public GameObject Plane => _plane;

    /// <summary>
    /// Maximum lean in degrees. 345 elsewhere is its left-side mirror in 0..360 form (360 - 15).
    /// </summary>
    protected const float degreeLean = 15f;
    #region AnimationSpeedUp

    /// <summary>
    /// Radius of the nearby-biker query in CheckBikeNear. A hit closer than minDistance triggers
    /// SpeedUp.
    /// </summary>
    protected float area = 8;
    protected float minDistance = 5f;

    /// <summary>
    /// Speed at which the animator plays at normal rate. It also scales how fast leans rotate.
    /// </summary>
    private const float speedAnimationNormal = 10;
    private float maxAnimation = 1;
    /// <summary>
    /// At or above this speed the animator is clamped to maxAnimation and the SpeedUp animation
    /// plays.
    /// </summary>
    private const float maxSpeedUp = 20;

    /// <summary>
    /// Upper bound on the frame spacing used by WaitToCheck.
    /// </summary>
    protected const int targetFrameRate = 40;
    /// <summary>
    /// Per-rider offset taken from PlayerManager so riders run their checks on different frames.
    /// </summary>
    protected int myIdFrameCount = 0;
    /// <summary>
    /// Layer mask for the nearby-biker query. The value 128 is bit 7.
    /// </summary>
    private LayerMask layerCastAll = 128;
    #endregion

    /// <summary>
    /// Every renderer under the loaded model, including inactive ones, toggled by ShowModel.
    /// </summary>
    private List<Renderer> list = new List<Renderer>();

    public int currentAvatarIndex = -1;
    public int currentBicycleIndex = -1;
    /// <summary>
    /// "string" and "a" both mean "no custom bike colour".
    /// </summary>
    public string currentBicycleColor = "string";

    private GameObject currentModel;
    private Animator animator;
    /// <summary>
    /// IsNeedSpeedUp stays true while SpeedUp is wanted. IsAnimationSpeedUpRunning stays true for
    /// the 3 seconds after an Update-triggered SpeedUp.
    /// </summary>
    private bool IsNeedSpeedUp = false;
    private bool IsAnimationSpeedUpRunning = false;

    private bool isRunning = false;

    private ENameAnimation currentAnimation;

    private BikePlayer biker;

    /// <summary>
    /// MoveToLane changes this as soon as a move starts, before the model arrives.
    /// </summary>
    public int _currentLane = -1;
    public Vector3 offset = Vector3.zero;

    /// <summary>
    /// Set by the lean and angle methods and cleared by their coroutines. UpdateAngle with isReset
    /// does nothing while it is set.
    /// </summary>
    private bool IsInConer = false;//not only used check coner
    private bool angleTooBig = false;
    public bool AngleTooBigAndInConer => angleTooBig && IsInConer;

    public bool IsFinishRoad => biker.IsFinishRoad;

    public CustomPlayer customPlayer;

    [Inject] private readonly ConfigDataManager m_configDataManager;
    private void OnEnable()
    {

    }

    private void OnDisable()
    {

    }

    void Awake()
    {
        // Requires a BikePlayer on this object and a child named Plane under posPlayer.
        biker = GetComponent<BikePlayer>();
        if (PlayerManager.Instance)
        {
            // Takes the next id from the shared counter so each rider gets its own frame offset.
            myIdFrameCount = PlayerManager.Instance.CountIdPlayer;
            PlayerManager.Instance.CountIdPlayer++;
        }

        _plane = posPlayer.Find("Plane").gameObject;
    }

    void Start()
    {

    }

    private void Prepare()
    {
        // Clears the speed-up flag so Update can trigger SpeedUp again.
        IsNeedSpeedUp = false;
        PlayerAnimation(ENameAnimation.Prepare);
    }

    public void StartGame()
    {
        PlayerAnimation(ENameAnimation.Start);
    }

    public void Run()
    {
        PlayerAnimation(ENameAnimation.RunNow);
    }

    public void StopGame()
    {
        PlayerAnimation(ENameAnimation.FinishRoad);
    }

    public void ShowModel(bool isShow)
    {
        // Affects only the renderers collected by LoadModel, so it has no effect on models before
        // the first load.
        foreach (var item in list)
        {
            item.enabled = isShow;
        }
        if (!biker.IsLocal)
            bgPlayerName.gameObject.SetActive(isShow);
    }

    public void PlayerAnimation(ENameAnimation nameTrigger)
    {
        // The trigger name is the enum name, so enum names must match the animator's trigger
        // parameters. Before LoadModel the animator is null and nothing happens.
        if (nameTrigger == ENameAnimation.None)
            return;

        currentAnimation = nameTrigger;
        animator?.SetTrigger(nameTrigger.ToString());
    }

    public void UpdateGender(bool isFemale = false)
    {
        if (biker.IsLocal)
            customPlayer.SetupPlayer(null, null, isRegister: false);
        else
            customPlayer.SetupPlayer(null, null, isRegister: true, isFemale);
        // Needs a loaded model. The Animator is read again and given the in-game controller, and a
        // moving rider restarts its run animation.
        animator = currentModel.GetComponentInChildren<Animator>();
        animator.runtimeAnimatorController = AssetModels.Instance.AnimatorPlayerInGame;
        if (biker.Speed > 0)
        {
            Run();
        }
    }

    public void LoadModel(int indexAvatar, int indexBicycle, string bikeColor, bool isNeedPrepare = true, int gender = 0, bool isLocal = true)
    {
        // Once a model exists, calls only restyle it and ignore isNeedPrepare.
        if (currentModel)
        {
            UpdatePlayer(indexAvatar, indexBicycle, bikeColor, gender, isLocal);
            return;
        }
        currentAvatarIndex = indexAvatar;
        currentBicycleIndex = indexBicycle;
        currentBicycleColor = bikeColor;

        Debug.LogError("LoadModel: " + bikeColor);

        var obj = Instantiate(AssetModels.Instance.BlankPlayerModel, transform);

        // Both materials come from the avatar asset table: the body from the avatar index, the
        // bike from the bicycle index.
        var bodyMaterial = AssetModels.Instance.GetCharacterAvatarAsset(currentAvatarIndex).BodyMaterial;
        var bikeMaterial = AssetModels.Instance.GetCharacterAvatarAsset(currentBicycleIndex).BikeMaterial;

        customPlayer = obj.GetComponent<CustomPlayer>();

        if (isLocal)
        {
            var masterStoreHelmet = m_configDataManager.GetMasterStoreHelmet(RuntimeData.user.info.garage.useHelmetId);
            // The local rider's helmet comes from the garage selection, and id 1 is used when that
            // entry is invalid.
            var helmetId = masterStoreHelmet.IsValid ? masterStoreHelmet.Id : 1;
            var helmetMaterial = AssetModels.Instance.GetCharacterAvatarAsset(helmetId).HelmetMaterial;

            customPlayer.SetupPlayer(bodyMaterial, bikeMaterial, isRegister: false);
            customPlayer.SetupPlayerWithHelmet(helmetMaterial);
        }
        else
        {
            // gender 1 goes as false and any other value as true in the fourth argument, the one
            // UpdateGender passes as isFemale.
            customPlayer.SetupPlayer(bodyMaterial, bikeMaterial, isRegister: true, gender != 1);
            if (!biker.IsLocal)
                bgPlayerName.gameObject.SetActive(true);
        }

        // Any other string is parsed with invariant culture as a hue at full saturation and value,
        // so "0.5" gives cyan. A non-numeric string makes float.Parse throw.
        if (string.Compare(currentBicycleColor, "string") != 0 && string.Compare(currentBicycleColor, "a") != 0)
        {
            var color = Color.HSVToRGB(float.Parse(currentBicycleColor, System.Globalization.CultureInfo.InvariantCulture), 1, 1);
            customPlayer.ChangeBikeColor(color);
        }
       

        // The model sits 0.12 above posPlayer at 0.6 scale. ChangeRoadLane and MoveToLane reuse
        // the same 0.12 offset so lane positions line up.
        obj.transform.localPosition = posPlayer.localPosition + new Vector3(0, 0.12f, 0);
        obj.transform.localScale = posPlayer.localScale * 0.6f;
        obj.transform.localRotation = posPlayer.localRotation;
        currentModel = obj;
        //change ignore raycast
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            // Only direct children get this object's layer, and deeper descendants keep their own.
            obj.transform.GetChild(i).gameObject.layer = gameObject.layer;
        }
        animator = obj.GetComponentInChildren<Animator>();

        animator.runtimeAnimatorController = AssetModels.Instance.AnimatorPlayerInGame;

        // The model starts fully opaque in Transparent mode so SetAlpha can fade it later.
        customPlayer.SetAlpha(CustomPlayer.RendererMode.Transparent, 1);
        if (isNeedPrepare)
            Prepare();
        else
            Run();
        var a = obj.GetComponentsInChildren<Renderer>(true);
        list.AddRange(a);
    }

    private void UpdatePlayer(int indexAvatar, int indexBicycle, string bikeColor, int gender, bool isLocal)
    {
        // The model is restyled only when the avatar, bicycle or colour string differs from the
        // stored one.
        if (currentAvatarIndex != indexAvatar || currentBicycleIndex != indexBicycle || string.Compare(currentBicycleColor, bikeColor) != 0)
        {
            currentAvatarIndex = indexAvatar;
            currentBicycleIndex = indexBicycle;
            currentBicycleColor = bikeColor;

            var bodyMaterial = AssetModels.Instance.GetCharacterAvatarAsset(currentAvatarIndex).BodyMaterial;
            var bikeMaterial = AssetModels.Instance.GetCharacterAvatarAsset(currentBicycleIndex).BikeMaterial;


            // As in the first load, the local rider keeps the user's gender and its helmet.
            customPlayer.SetupPlayer(bodyMaterial, bikeMaterial, isRegister: !isLocal, gender != 1, ignoreHelmet: isLocal);

            if (string.Compare(currentBicycleColor, "string") != 0 && string.Compare(currentBicycleColor, "a") != 0)
            {
                var color = Color.HSVToRGB(float.Parse(currentBicycleColor, System.Globalization.CultureInfo.InvariantCulture), 1, 1);
                customPlayer.ChangeBikeColor(color);
            }
        }
    }
    public int CurrentLane
    {
        get => _currentLane;
    }

    private float[] LANE_POSITION;
    private bool _isLaneLeft;
    public void ChangeRoadLane(int indexRoad, int indexLane, bool isLaneLeft)
    {
        Debug.LogError(string.Format("indexRoad: {0} - indexLane: {1} - isLaneLeft: {2}", indexRoad, indexLane, isLaneLeft));
        int laneAmount = 3;
        // Lane offsets are a fifth of the road width, or 0.3 when the width is 0. For example,
        // RoadWidth 10 gives {2, 0, -2}.
        var roadWidth = RuntimeData.courseInfo.RoadWidth != 0f ? RuntimeData.courseInfo.RoadWidth / 5f : 0.3f;

        // The array is built on the first call only, so later road-width changes do not affect it.
        LANE_POSITION = LANE_POSITION ?? new float[] { roadWidth, 0, -roadWidth };
        // When isLaneLeft is false the index is mirrored, so lane 0 reads slot 2, which is
        // -roadWidth.
        var posX = LANE_POSITION[isLaneLeft ? indexLane : laneAmount - indexLane - 1];
        _isLaneLeft = isLaneLeft;
        Debug.LogError("posX: " + (laneAmount - indexLane - 1));
        var newPos = posPlayer.localPosition;
        newPos.x = posX;
        newPos.y = -1.2f;
        newPos.z = 2 * indexRoad;
        // Each road index is spaced 2 units apart in Z, and that Z is kept in offset.
        offset = new Vector3(0, 0, newPos.z);
        posPlayer.localPosition = newPos;

        if (currentModel)
        {
            currentModel.transform.localPosition = posPlayer.localPosition + new Vector3(0, 0.12f, 0);
        }

        _currentLane = indexLane;

        // Requires a PlayerController on the same object.
        txtPlayerName.text = GetComponent<PlayerController>().GetPlayerName();
    }

    [HideInInspector]
    public bool _isMoveToLane;
    private Vector3 currentVelocity = Vector3.zero;
    public Vector3 _targetLanePos;
    private float smoothTime = 2f;
    public bool IsMoveToLane => _isMoveToLane;
    private int oldLane;
    public void MoveToLane(int indexLane)
    {
        // Requests are ignored while a move is still running. This call only sets the target, and
        // UpdateLanePosition performs the motion.
        if(!_isMoveToLane)
        {
            oldLane = _currentLane;
            _currentLane = indexLane;
            Debug.LogError(string.Format("{0} - MoveToLane: {1}", txtPlayerName.text, indexLane));
            _isMoveToLane = true;
            var posX = posPlayer.localPosition;
            // The index is mirrored as in ChangeRoadLane, and this needs ChangeRoadLane to have built
            // LANE_POSITION first.
            posX.x = LANE_POSITION[_isLaneLeft ? indexLane : 2 - indexLane];
            // The target includes the 0.12 model offset because it is compared with the model's
            // position, not posPlayer's.
            _targetLanePos = posX + new Vector3(0, 0.12f, 0);
            if (currentModel)
            {
                Debug.LogError(string.Format("{0} - ChangedLane: {1} - position: {2}", txtPlayerName.text, indexLane, LANE_POSITION[indexLane]));
            }
            txtPlayerName.text = GetComponent<PlayerController>().GetPlayerName();
        }
    }

    /// <summary>
    /// Eases the model toward _targetLanePos with SmoothDamp over a 2-second smooth time, so it
    /// should be called once per frame. It needs a loaded model. A distance of 0 only runs the
    /// arrival check.
    /// </summary>
    public void UpdateLanePosition(float distance)
    {
        void Update()
        {
            // Within 0.01 of the target the model snaps into place, the move ends, and the biker
            // moves from the old lane's list to the new lane's list.
            if (_isMoveToLane && Vector3.Distance(currentModel.transform.localPosition, _targetLanePos) < 0.01f)
            {
                currentModel.transform.localPosition = _targetLanePos;
                _isMoveToLane = false;
                SingletonMonoBehaviour<ListPlayerPanel>.Instance.GetPlayerInLane(oldLane).Remove(biker);
                SingletonMonoBehaviour<ListPlayerPanel>.Instance.GetPlayerInLane(_currentLane).Add(biker);
            }
        }

        if(distance == 0)
        {
            Update();
            return;
        }

        var currentPos = currentModel.transform.localPosition;
        var targetPos = _targetLanePos;
        targetPos.x = targetPos.x > currentPos.x ? Mathf.Clamp(currentPos.x + distance, currentPos.x + distance, targetPos.x) : currentPos.x - distance > targetPos.x ? currentPos.x - distance : targetPos.x;
        var nextPos = Vector3.SmoothDamp(currentPos, _targetLanePos, ref currentVelocity, smoothTime);
        currentModel.transform.localPosition = nextPos;

        var newPostOh = posPlayer.localPosition;
        newPostOh.x = nextPos.x;
        // posPlayer follows the model's X so objects under it keep up with the move.
        posPlayer.localPosition = newPostOh;

        Update();
    }

    public void UpdateRotation(Quaternion quaternion)
    {
        if (currentModel)
        {
            // Using Time.deltaTime as the factor turns each call by that fraction of the remaining
            // angle, so at 50 fps it turns 2% of the way.
            currentModel.transform.rotation = Quaternion.Slerp(currentModel.transform.rotation, quaternion, Time.deltaTime);
        }
    }

    public void SetLeanAngle(float angle)
    {
        StartCoroutine(lean(angle));
    }

    private IEnumerator lean(float angle)
    {
        // Steps the Z angle toward the target at biker.Speed / 30 * 10 degrees per second until it
        // roughly matches, so speed 30 gives 10 degrees per second. It then clears the root
        // BikePlayer's isTurning flag and both corner flags.
        var pos = Vector3.forward * angle;
        while (!Mathf.Approximately(currentModel.transform.localEulerAngles.z, pos.z))
        {
            yield return new WaitForEndOfFrame();
            currentModel.transform.localEulerAngles = Vector3.MoveTowards(currentModel.transform.localEulerAngles, pos, Time.deltaTime * (biker.Speed / 30 * speedAnimationNormal));
        }
        currentModel.transform.root.GetComponent<BikePlayer>().isTurning = false;
        IsInConer = false;
        angleTooBig = false;
    }

    public void UpdateLeanAngle(bool isLeft, float angle)
    {
        // Angles between -10 and 10 are ignored.
        if (angle > -10 && angle < 10)
            return;

        if (currentModel)
        {
            if (isLeft)
            {
                IsInConer = true;
                angleTooBig = true;
                // Starting a left lean from 359.9 lets MoveTowards go down to 345 instead of
                // sweeping up from 0. A right lean starts at 0 and heads for 15.
                currentModel.transform.localEulerAngles = Vector3.forward * 359.9f;
                SetLeanAngle(345f);
            }
            else
            {
                IsInConer = true;
                angleTooBig = true;
                currentModel.transform.localEulerAngles = Vector3.zero;
                SetLeanAngle(degreeLean);
            }
        }
    }

    /// <summary>
    /// Snaps the lean to 0 or 359.9 depending on the sign of angle and marks a corner. The flag
    /// angleTooBig is set when the angle exceeds 15. Wait clears both flags after 120 / speed
    /// seconds, so speed 30 gives 4 seconds.
    /// </summary>
    public void SetAngle(float angle)
    {
        if (currentModel)
        {
            Vector3 euler = Vector3.zero;
            if (angle < 0)
            {
                euler = Vector3.forward * 359.9f;
            }
            currentModel.transform.localEulerAngles = euler;
            IsInConer = true;
            if (Mathf.Abs(angle) > degreeLean)
            {
                angleTooBig = true;
               
            }
            StartCoroutine(Wait());
        }
    }

    public void UpdateAngle(float angle, bool isReset = false)
    {
        if (angle > -10 && angle < 10)
            return;

        if (currentModel)
        {
            Vector3 eulerEnd;

            if (!isReset)
            {
                float result;
                // Angles are clamped to the lean limit, so 20 gives 15 and -20 gives 345.
                if (angle > degreeLean)
                {
                    result = degreeLean;
                }
                else if (angle < (-1 * degreeLean))
                {
                    result = 345;
                }
                else
                {
                    // A negative lean takes the same 0..360 form as 345 above: -12 as 348.
                    result = angle < 0 ? 360 + angle : angle;
                }

                eulerEnd = Vector3.forward * result;
            }
            else
            {
                // During a corner, resets are skipped. Otherwise the angle is used unclamped.
                if (IsInConer) return;
                eulerEnd = angle == 0 ? Vector3.zero : Vector3.forward * angle;
            }

            // Stops once the rotation already matches. Otherwise it makes one speed-scaled step
            // per call.
            if (currentModel.transform.localEulerAngles == eulerEnd) return;

            currentModel.transform.localEulerAngles = Vector3.MoveTowards(currentModel.transform.localEulerAngles, eulerEnd, Time.deltaTime * (biker.Speed / 30 * speedAnimationNormal));
        }
    }

    private IEnumerator Wait()
    {
        yield return new WaitForSeconds(30f / biker.Speed * 4f);
        IsInConer = false;
        angleTooBig = false;
    }

    private void UpdateAnimatorSpeed()
    {
        // Below maxSpeedUp the rate is speed / 10, so speed 5 gives 0.5 and speed 15 gives 1.5. At
        // 20 or above it is maxAnimation.
        animator.speed = biker.Speed >= maxSpeedUp ? maxAnimation : biker.Speed / speedAnimationNormal;
    }

    void Update()
    {
        if (currentAnimation == ENameAnimation.RunNow && animator)
        {
            // Demo mode and remote riders follow their speed. A local rider freezes its animation
            // while not cycling.
            if (BLEManager.Instance.IsDemo || !biker.IsLocal)
            {
                UpdateAnimatorSpeed();
            }
            else if (!BLEManager.Instance.IsCycling)
            {
                animator.speed = 0;
            }
            else
            {
                UpdateAnimatorSpeed();
            }
        }

        // isRunning makes Run fire once each time speed rises from 0.
        if (biker.Speed == 0)
        {
            isRunning = false;
        }
        if (biker.Speed > 0 && !isRunning)
        {
            isRunning = true;
            Run();
        }

        // Reaching maxSpeedUp triggers SpeedUp once and starts the 3-second timer. After dropping
        // below that speed, Run resumes only after the timer has cleared the running flag.
        if (biker.Speed >= maxSpeedUp)
        {
            if (!IsNeedSpeedUp)
            {
                IsNeedSpeedUp = true;
                IsAnimationSpeedUpRunning = true;
                PlayerAnimation(ENameAnimation.SpeedUp);
                StartCoroutine(WaitToEndSpeedUp());
            }
        }
        else if (IsNeedSpeedUp && !IsAnimationSpeedUpRunning)
        {
            IsNeedSpeedUp = false;
            Run();
        }
    }

    public void SetAlpha(float alpha)
    {
        customPlayer.SetAlpha(CustomPlayer.RendererMode.Transparent, alpha);
        BgPlayerName.alpha = alpha;
        // Alpha 0 hides the Plane, and any other alpha shows it again.
        if (alpha == 0)
            Plane.SetActive(false);
        else if(!Plane.activeSelf)
            Plane.SetActive(true);
    }

    protected virtual void WaitToCheck()
    {
        // Runs CheckBikeNear on one frame in every value frames, where value is the rider count
        // capped at 40. The rider id shifts which frame that is: with 5 riders and id 3, it runs
        // when (frame + 3) % 5 == 0.
        var value = Mathf.Min(PlayerManager.CountAllBiker, targetFrameRate);
        if (value <= 0)
            value = targetFrameRate;
        if ((Time.frameCount + myIdFrameCount) % value != 0)
        {
            return;
        }

        CheckBikeNear();
    }

    private void CheckBikeNear()
    {
        // The check is skipped while a speed-up is already wanted.
        if (IsNeedSpeedUp) return;

        // The query is centred 10 units behind this transform, with radius area.
        List<RaycastHit> theseObjectAreInYourArea = MyUtils.GetRaycastHitInYourArea<BikePlayer>(this.transform.position - this.transform.forward.normalized * 10, layerCastAll, area);
        if (theseObjectAreInYourArea.Count > 0)
        {
            var dis = Mathf.Infinity;
            for (int i = 0; i < theseObjectAreInYourArea.Count; i++)
            {
                RaycastHit hit = theseObjectAreInYourArea[i];
                float distance = MyUtils.Distance(this.transform.position, hit.transform.position);
                if (distance < dis)
                {
                    dis = distance;
                    // Any hit closer than minDistance ends the search and triggers SpeedUp with
                    // its timer.
                    if (distance < minDistance)
                    {
                        IsNeedSpeedUp = true;
                        break;
                    }
                }
            }
            if (IsNeedSpeedUp)
            {
                PlayerAnimation(ENameAnimation.SpeedUp);
                StartCoroutine(WaitToEndSpeedUp());
            }
        }
    }

    private IEnumerator WaitToEndSpeedUp()
    {
        // After 3 seconds, Update can return to Run once speed is below maxSpeedUp.
        yield return new WaitForSeconds(3f);
        IsAnimationSpeedUpRunning = false;
    }
}
