/*
 * Moves the operating system's IME composition window so it sits at the InputField on the same
 * GameObject. A coroutine runs at the end of every frame and acts only while that field has focus.
 * It takes the field's top-left corner in screen space and flips it to top-down coordinates. It
 * then scales the point for fullscreen, lifts it by a DPI-scaled shift and passes it to the input
 * module as the composition cursor position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IMEFixer : MonoBehaviour
{
    private InputField _inputField;

    private const int settingScreenDpi = 120;
    private void Awake()
    {
        _inputField = GetComponent<InputField>();
    }

    private static float Multipiler
    {
        get
        {
            if(IsFullScreen)
            {
                // In fullscreen, the point is scaled by the chosen game height over the display
                // height. For example, a VIDEO_RESOLUTION of 1 gives 720, which on a 1080-high
                // display gives about 0.667.
                return GameResolution * 1.0f / Screen.currentResolution.height;
            }
            return 1;
        }
    }

    private static bool IsFullScreen
    {
        get
        {
            return PlayerPrefs.GetInt("FULLSCREEN", 1) == 1;
        }
    }

    private static int GameResolution
    {
        get
        {
            int resolutionID = PlayerPrefs.GetInt("VIDEO_RESOLUTION", 0);
            int resolution;
            switch(resolutionID)
            {
                case 0: resolution = 1080; break;
                case 1: resolution = 720; break;
                case 2: resolution = 576; break;
                default: resolution = 1080; break;
            }
            return resolution;
        }
    }

    private int _shiftPostion
    {
        get
        {
            if(Screen.dpi <= 0)
                return Mathf.RoundToInt(settingShiftPostion);
            // The base shift is scaled by the ratio of the screen DPI to 120. For example, 144 dpi
            // with a base of 200 gives 240. When the DPI is unknown (0 or less), the base shift is
            // used unscaled.
            return Mathf.RoundToInt(Screen.dpi * settingShiftPostion / settingScreenDpi);
        }
    }

    private void Start() 
    {
        StartCoroutine(LateLateUpdate());    
    }

    System.Collections.IEnumerator LateLateUpdate()
    {
        while(true)
        {
            yield return new WaitForEndOfFrame();
            if (_inputField != null)
            {
                if (_inputField.isFocused)
                {
                    UpdateImePosition();
                }
            }
        }
    }

    private BaseInput input
    {
        get
        {
            if (EventSystem.current && EventSystem.current.currentInputModule)
            {
                return EventSystem.current.currentInputModule.input;
            }
            return null;
        }
    }

    private void UpdateImePosition()
    {
        if(_inputField == null)
        {
            return;
        }

        var rectangle = GetScreenCoordinates(_inputField.GetComponent<RectTransform>());        
        // The point is y plus height, which is the field's top edge in Unity's bottom-up screen
        // coordinates. It is flipped to top-down coordinates and offset by the window position.
        var editBoxWindowPosition = ConvertScreenPositionToHarwarePosition(new Vector2(rectangle.x, rectangle.y + rectangle.height));
        var canvasPosition = editBoxWindowPosition * Multipiler 
            - new Vector2Int(0, _shiftPostion) - Screen.mainWindowPosition;
        
        input.compositionCursorPos = canvasPosition;
    }

    private static int settingShiftPostion
    {
        get
        {
            // A major version below 10, or 10 with a build below 22000, gives a base of 200; any
            // newer version gives 280. Fullscreen then adds 40.
            int defaultValue = ((System.Environment.OSVersion.Version.Major <= 10) && (System.Environment.OSVersion.Version.Major != 10 || System.Environment.OSVersion.Version.Build < 22000)) ? 200 : 280;
            if(IsFullScreen)
            {
                return defaultValue + 40;
            }
            return defaultValue;
        }
    }

    /// <summary>
    /// This buffer is shared and reused on every call. It works because GetWorldCorners fills it in
    /// the order bottom-left, top-left, top-right, bottom-right, so indexes 0 and 2 are opposite
    /// corners.
    /// </summary>
    private static Vector3[] worldCorners = new Vector3[4];

    private static Rect GetScreenCoordinates(RectTransform uiElement)
    {
        uiElement.GetWorldCorners(worldCorners);
        return new Rect(
            worldCorners[0].x, 
            worldCorners[0].y,
            worldCorners[2].x - worldCorners[0].x, 
            worldCorners[2].y - worldCorners[0].y
            );
    }

    private static Vector2 ConvertScreenPositionToHarwarePosition(Vector2 positon)
    {
        var inUnityScreenCoordinates = new Vector2(positon.x, Screen.height - positon.y);
        var winPosition = Screen.mainWindowPosition;           
        return inUnityScreenCoordinates + new Vector2(winPosition.x, winPosition.y);
    }
}
