/*
 * Fits a RectTransform to the device safe area in canvas units. SetSafeAreaSize first reads the
 * parent CanvasScaler to work out the view size. It then pins the rect to the bottom-left corner
 * and sets its position and size from GetSafeArea. GetSafeAreaMargin turns the same rectangle into
 * four margins. Both getters use viewWidth and viewHeight as last set, so they match the screen
 * only after SetViewSize has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class SafeAreaController : MonoBehaviour
{
    [SerializeField] private RectTransform safeArea = null;

    [SerializeField] bool isLandscapeSymmetry;

    /// <summary>
    /// Serialized, but overwritten from the CanvasScaler whenever one is found.
    /// </summary>
    [SerializeField] float viewWidth;
    [SerializeField] float viewHeight;

    CanvasScaler canvasScaler;

    private void Start()
    {
        SetSafeAreaSize();
    }

    void SetViewSize()
    {
        canvasScaler = gameObject.GetComponentInParent(typeof(CanvasScaler)) as CanvasScaler;
        if(canvasScaler == null)
        {
            return;
        }

        viewWidth = canvasScaler.referenceResolution.x;
        viewHeight = canvasScaler.referenceResolution.y;

        // The matched axis keeps its reference size and the other follows the screen aspect. With
        // a 1920x1080 reference and match 0 on a 2400x1080 screen, width stays 1920 and height
        // becomes 1920*1080/2400 = 864. Only exactly 1 counts as matching height.
        if (canvasScaler.matchWidthOrHeight == 1)
        {
            viewWidth = viewHeight * (Screen.width / (float)Screen.height);
        }
        else
        {
            viewHeight = viewWidth * (Screen.height / (float)Screen.width);
        }
    }

    public void SetSafeAreaSize()
    {
        SetViewSize();

        if (safeArea == null || canvasScaler == null)
        {
            return;
        }
        safeArea.localRotation = Quaternion.identity;
        safeArea.localScale = Vector3.one;
        // Zero anchors and pivot measure anchoredPosition from the parent's bottom-left, the same
        // origin as Screen.safeArea.
        safeArea.anchorMin = Vector2.zero;
        safeArea.anchorMax = Vector2.zero;
        safeArea.pivot = Vector2.zero;

        var safeAreaRect = GetSafeArea();
        safeArea.anchoredPosition = new Vector2(safeAreaRect.x, safeAreaRect.y);
        safeArea.sizeDelta = new Vector2(safeAreaRect.width, safeAreaRect.height);
    }

    /// <summary>
    /// Safeareaの余白を算出する.
    /// </summary>
    public SafeAreaMargin GetSafeAreaMargin()
    {
        //各潰れ量の算出
        var safeAreaRect = GetSafeArea();

        var safeAreaMargin = new SafeAreaMargin();
        safeAreaMargin.left = safeAreaRect.x;
        safeAreaMargin.bottom = safeAreaRect.y;
        // Right and top margins are what remains beyond the safe rect's far edges.
        safeAreaMargin.right = viewWidth - (safeAreaRect.x + safeAreaRect.width);
        safeAreaMargin.top = viewHeight - (safeAreaRect.y + safeAreaRect.height);
        return safeAreaMargin;
    }

    /// <summary>
    /// Safeareaの値を算出する.
    /// </summary>
    public Rect GetSafeArea()
    {
        Rect safeAreaRect = Screen.safeArea;
        //UnityEditor上のイメージはDeviceSimulatorと兼用して確認してください。

        //幅・高さを取得
        var deviceWidth = Screen.width;
        var deviceHeight = Screen.height;

        // Scales pixel values to canvas units per axis, so a safe-area x of 120 px on a 2400 px
        // screen with view width 1920 gives 96.
        var marginX = safeAreaRect.x * (viewWidth / deviceWidth);
        var marginY = safeAreaRect.y * (viewHeight / deviceHeight);
        var safeAreaWidth = safeAreaRect.width * (viewWidth / deviceWidth);
        var safeAreaHeight = safeAreaRect.height * (viewHeight / deviceHeight);

        // 左右対称にする?
        if (isLandscapeSymmetry)
        {
            // In either landscape orientation, the larger side margin is used on both sides:
            // margins 96 and 0 on width 1920 become 96 each, leaving width 1728. Other
            // orientations keep the uneven margins.
            if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
            {
                marginX = Mathf.Max(marginX, viewWidth - (marginX + safeAreaWidth));
                safeAreaWidth = viewWidth - marginX * 2;
            }
            else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
            {
                marginX = Mathf.Max(marginX, viewWidth - (marginX + safeAreaWidth));
                safeAreaWidth = viewWidth - marginX * 2;
            }
        }

        return new Rect(
            marginX,
            marginY,
            safeAreaWidth,
            safeAreaHeight
        );
    }

    /// <summary>
    /// Margins in canvas units, as returned by GetSafeAreaMargin.
    /// </summary>
    public struct SafeAreaMargin
    {
        public float top;
        public float bottom;
        public float left;
        public float right;
    }
}
