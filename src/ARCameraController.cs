/*
 * Drives an AR camera's view from a single button and reports the view with a Japanese text label.
 * Start takes the CameraRotation from the main camera, starts auto rotation and wires the button,
 * rotation callback and player selection. Each click steps statusAuto through four fixed views
 * placed around the center. A fifth click returns to auto rotation. OnCameraRotation turns the
 * button icon to the camera's yaw and updates the label. In RoomManager.mode 5, selecting the
 * local player turns auto rotation and the UI on or off by the biker's speed.
 */
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using UnityEngine.UI;

public class ARCameraController : MonoBehaviour
{
    [SerializeField]
    private GameObject activeUI;
    [SerializeField]
    private Button btnChangeAngle;
    [SerializeField]
    private Text txtCameraAngle;
    /// <summary>
    /// Taken from the main camera in Start; every view change in this class goes through it.
    /// </summary>
    private CameraRotation cameraRotation;
    private bool isLocalPlayerView;
    private bool autoRotate;
    /// <summary>
    /// Speed threshold for SetupAutoRotateBySpeed; a speed must exceed it, so exactly 10 counts as
    /// slow.
    /// </summary>
    private float SPEED_FOR_CHANGE = 10f;
    private bool showRearViewText = true;

    private int btnClickCounter;
    /// <summary>
    /// Click state: 0 is auto rotation, 1 to 4 are the fixed views, and reaching 5 wraps back to 0.
    /// </summary>
    private int statusAuto;

    private const string AUTO_ROTATE_TEXT = "自動回転";
    private const string REAR_VIEW_TEXT = "後ろ";

    void Start()
    {
        // A CameraRotation must be on the main camera; the rest of Start dereferences it.
        cameraRotation = Camera.main.gameObject.GetComponent<CameraRotation>();
        activeUI.SetActive(true);

        if (btnChangeAngle)
        {
            // Both hookups depend on the button; the auto-rotate start and the labels below run
            // either way.
            btnChangeAngle.onClick.AddListener(RotateCamera);
            cameraRotation.RotationChange += OnCameraRotation;
        }
        // Starts in auto mode: the rotation coroutine begins before the front angle and the 180
        // properties are applied.
        RotateCamera(true);
        cameraRotation.ResetAngle(cameraRotation.FRONT_ANGLE);
        cameraRotation.SetProperties(180, 5 == RoomManager.mode);
        txtCameraAngle.text = AUTO_ROTATE_TEXT;
        SingletonMonoBehaviour<GameController>.Instance.OnSelectPlayer += UpdateSelectedPlayer;
    }

    private void RotateCamera()
    {
        // Example cycle: clicks move statusAuto to 1, 2, 3 and 4, then the fifth sets it to 0 and
        // restarts auto rotation.
        statusAuto++;

        if (statusAuto == 5)
        {
            statusAuto = 0;
            txtCameraAngle.text = AUTO_ROTATE_TEXT;
            cameraRotation.rotate = -1;
            autoRotate = true;
            // Returning to auto mode puts the camera back at the rear offset (0, 0, 1.5), the same
            // position case 1 uses.
            cameraRotation.transform.localPosition = new Vector3(0, 0, 1.5f);
            cameraRotation.SetProperties(180, 5 == RoomManager.mode);
            RotateCamera(true);
        }
        else
        {
            autoRotate = false;
            // StopAutoRotate acts only while statusAuto is 1, so only the first click after auto
            // mode stops the camera's auto rotation.
            StopAutoRotate();
        }

        // The rear label is forced here at most once per instance, because showRearViewText stays
        // false afterwards.
        if (cameraRotation.IsRearView && showRearViewText)
        {
            txtCameraAngle.text = REAR_VIEW_TEXT;
            showRearViewText = false;
        }

        if (!autoRotate)
        {
            Vector3 vectorPos = cameraRotation.transform.localPosition;
            int rotateAngle = 0;
            // Each fixed view puts the camera 1.5 units from the center on one axis with a
            // matching yaw, e.g. case 2 places it at x = -1.5 with angle 90.
            switch (statusAuto)
            {
                case 0:
                    rotateAngle = 180;

                    break;
                case 1:
                    txtCameraAngle.text = REAR_VIEW_TEXT;
                    rotateAngle = 180;
                    vectorPos.x = 0;
                    vectorPos.z = 1.5f;
                    vectorPos.y = 0;
                    break;
                case 2:
                    txtCameraAngle.text = "右";
                    vectorPos.x = -1.5f;
                    vectorPos.z = 0;
                    vectorPos.y = 0;
                    rotateAngle = 90;
                    break;
                case 3:
                    txtCameraAngle.text = "前";
                    vectorPos.x = 0;
                    vectorPos.y = 0;
                    vectorPos.z = -1.5f;
                    rotateAngle = 0;

                    break;
                case 4:
                    txtCameraAngle.text = "左";
                    vectorPos.x = 1.5f;
                    vectorPos.z = 0;
                    vectorPos.y = 0;
                    rotateAngle = 270;
                    break;
                default:
                    break;
            }

            cameraRotation.transform.localPosition = vectorPos;
            cameraRotation.SetProperties(rotateAngle,  5 == RoomManager.mode);

            // The button icon follows the view: angle 90 gives z = -((90 + 180) % 360) = -270
            // degrees.
            btnChangeAngle.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -((rotateAngle + 180) % 360)));
        }
    }

    private void OnCameraRotation(float angle)
    {
        // A single +360 brings one negative turn into range, e.g. -90 becomes 270, before the
        // button is turned by the negated angle.
        if (angle < 0)
        {
            angle += 360;
        }

        btnChangeAngle.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -angle));

        if (btnClickCounter == 4)
            return;

        // The float is truncated before the modulo, so 90.7 still matches case 90, while 359.6
        // becomes 359 and 360 becomes 0, both of which fall to default.
        int currentAngle = (int)angle % 360;
        Debug.Log(angle + "     " + currentAngle);
        // Labels change only when statusAuto is not 0, so the auto label is kept; every branch
        // also resets activeUI to the origin at unit scale.
        switch (currentAngle)
        {
            case 90:
                if (statusAuto != 0)
                    txtCameraAngle.text = "左";
                Debug.Log(string.Format("Camera Angle {0}", currentAngle));
                activeUI.transform.localPosition = Vector3.zero;
                activeUI.transform.localScale = Vector3.one;
                break;
            case 180:
                if (statusAuto != 0)
                    txtCameraAngle.text = "前";
                Debug.Log(string.Format("Camera Angle {0}", currentAngle));
                activeUI.transform.localPosition = Vector3.zero;
                activeUI.transform.localScale = Vector3.one;
                break;
            case 270:
                if (statusAuto != 0)
                    txtCameraAngle.text = "右";
                Debug.Log(string.Format("Camera Angle {0}", currentAngle));
                activeUI.transform.localPosition = Vector3.zero;
                activeUI.transform.localScale = Vector3.one;
                break;
            default:
                if (statusAuto != 0)
                    txtCameraAngle.text = REAR_VIEW_TEXT;
                Debug.Log(string.Format("Camera Angle {0}", currentAngle));

                // While auto rotating, this restores the auto label even after the line above set
                // the rear one.
                if (autoRotate)
                {
                    txtCameraAngle.text = AUTO_ROTATE_TEXT;
                }
                
                activeUI.transform.localPosition = Vector3.zero;
                activeUI.transform.localScale = Vector3.one;
                break;
        }
    }

    private void UpdateSelectedPlayer(bool isLocalPlayer, string name)
    {
        // Only in mode 5 does the local player's speed decide auto rotation; selecting a remote
        // player in mode 5 leaves isLocalPlayerView unchanged.
        if (isLocalPlayer)
        {
            isLocalPlayerView = true;
            if (5 == RoomManager.mode)
            {
                SetupAutoRotateBySpeed(SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.Speed);
            }
        }
        else if (5 != RoomManager.mode)
        {
            isLocalPlayerView = false;
        }
    }

    private void Update()
    {
        if (5 == RoomManager.mode)
        {
            if (SingletonMonoBehaviour<ListPlayerPanel>.Instance.CurrentPlayerSelected != null)
            {
            }
        }
    }

    private void SetupAutoRotateBySpeed(float speed)
    {
        // Low speed hides the whole active UI as well, e.g. speed 8 turns off both auto rotation
        // and the UI.
        if (speed > SPEED_FOR_CHANGE)
        {
            autoRotate = true;
            activeUI.SetActive(true);
        }
        else
        {
            autoRotate = false;
            activeUI.SetActive(false);
        }
    }

    private void RotateCamera(bool isAuto)
    {
        autoRotate = isAuto;
        // RotateAR runs as a coroutine owned by this component, so it stops when this object is
        // disabled or destroyed.
        StartCoroutine(cameraRotation.RotateAR(isAuto));
    }

    public void AutoRotate()
    {
        // Has effect only in auto mode; it sets rotate to 0 after the call, whereas the return to
        // auto mode sets it to -1.
        if (statusAuto == 0)
        {
            cameraRotation.AutoRotate();
            cameraRotation.rotate = 0;
        }
    }

    public void StopAutoRotate()
    {
        if (statusAuto == 1)
        {
            cameraRotation.StopAutoRotate();
        }
    }

    private void OnDestroy()
    {
        // Unity's object check is false for a destroyed instance, so the unsubscribe is skipped
        // once the singleton is gone.
        if (SingletonMonoBehaviour<GameController>.Instance)
        {
            SingletonMonoBehaviour<GameController>.Instance.OnSelectPlayer -= UpdateSelectedPlayer;
        }
    }
}
