/*
 * Places a floating name tag over a 3D target on a canvas and shows that rider's label, colour,
 * avatar, rank and a slider value. SetData fills the tag and should run before the first Update.
 * Target and CanvasVideo must also be assigned by then, because every frame projects a point one
 * unit above Target through Camera.main. The info panel is hidden whenever that point leaves the
 * viewport. Otherwise the tag is moved to that point in the canvas's local space.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfomationComponent : MonoBehaviour
{
    [SerializeField]
    private GameObject infoObj;
    [SerializeField]
    private Image imageAvatar;
    [SerializeField]
    private Image boderAvatar;
    [SerializeField]
    private Image bgAvatar;
    [SerializeField]
    private Image arrow;
    [SerializeField]
    private Text textName;
    [SerializeField]
    private Text textRankNearestPlayer;
    [SerializeField]
    private Text textWkg;
    [SerializeField]
    private Slider slider;
    [SerializeField]
    private Animator anim;

    private RectTransform rect;
    private bool isCanShow = false;
    public Color32 MyColor { get; set; }
    private Color32 ownColor = Color.red;
    Color32[] arr = new Color32[] { Color.yellow, Color.blue, Color.green, Color.cyan, Color.red, Color.white, Color.gray };
    string[] colorHex = new string[] { "F0F8FF", "FF7F50", "B22222", "FF69B4", "FFFACD", "ffc0cb", "ffe4e1", "008080", "d3ffce", "bada55", "660066" };
    public Transform Target { get; set; }
    float height = 1f;
    public Canvas CanvasVideo { get; set; }

    // Start is called before the first frame update
    void Start()
    {
        // Caches the RectTransform used by every later positioning call and turns the tag 180
        // degrees about Y.
        rect = GetComponent<RectTransform>();
        var euler = rect.localEulerAngles;
        euler.y = 180f;
        rect.localEulerAngles = euler;
    }

    // Update is called once per frame
    void Update()
    {
        ChangeAnchoredPositionFromWorldPosition(Camera.main, CanvasVideo);
    }

    public void PlayerLiked()
    {
        Debug.Log("Player like");
        anim.SetTrigger("Liked");
    }

    bool isLocal = false;
    /// <summary>
    /// Looks up the avatar asset by index and forwards its Logo sprite to the sprite overload.
    /// </summary>
    public void SetData(int indexInList, string nameP, bool isLocal, int indexAvatar)
    {
        Debug.LogError("SetData: " + indexAvatar);
        var character = AssetModels.Instance.GetCharacterAvatarAsset(indexAvatar);
        SetData(indexInList, nameP, isLocal, character.Logo);
    }

    public void SetData(int indexInList,string nameP, bool isLocal, Sprite spriteAvatar = null)
    {
        // Resets the value bar so a reused tag starts from zero.
        slider.value = 0;
        textWkg.text = (slider.value * 10).ToString("0,0");
        this.isLocal = isLocal;
        // The local rider reads YOU and is always allowed to show. Other riders keep their current
        // isCanShow and get a 1-based label, so indexInList 2 reads "3P".
        if (isLocal)
        {
            textName.text = $"YOU";
            isCanShow = true;
        }
        else
            textName.text = $"{indexInList+1}P";
        // The colour cycles through the seven entries of arr, so indexInList 9 gives 9 % 7 = 2,
        // which is green. The border uses that colour at alpha 200 and the background at alpha
        // 128.
        MyColor = arr[indexInList % arr.Length];
        textName.color = MyColor;
        arrow.color = textName.color;
        var c = (Color32)textName.color;
        boderAvatar.color = new Color32(c.r, c.g, c.b, 200);//200
        bgAvatar.color = new Color32(c.r, c.g, c.b, 128);

        imageAvatar.sprite = spriteAvatar;
        textName.gameObject.SetActive(true);
        textName.color = Color.red;
    }

    public void UpdateAvatar(int indexAvatar)
    {
        var character = AssetModels.Instance.GetCharacterAvatarAsset(indexAvatar);
        imageAvatar.sprite = character.Logo;
    }

    public void CheckRankNearest(int numberRank)
    {
        // The local rider always shows "0". Every other rider gets ordinal text built by MyUtils.
        if (isLocal)
        {
            textRankNearestPlayer.text = "0";
            return;
        }
        textRankNearestPlayer.text = MyUtils.NumberToRankOrdinal(numberRank,true,55,"#4B2836");
    }

    public void CanShow(bool isCan)
    {
        isCanShow = isCan;
    }

    private void ShowHideInfo(bool isShow)
    {
        // The panel is visible only when the target is on screen and showing is allowed.
        infoObj.SetActive(isShow && isCanShow);
    }

    private void ChangeAnchoredPositionFromWorldPosition(Camera camera, Canvas canvas)
    {
        if (isLocal)
        {
            // Moving the local tag to the last sibling draws it above the other tags under the
            // same parent.
            transform.SetAsLastSibling();
        }
        var point = new Vector3(Target.position.x, Target.position.y + height, Target.position.z);
        var screenPos = camera.WorldToViewportPoint(point);
        // The point counts as on screen only when it lies in front of the camera (z > 0) and
        // strictly inside 0..1 on both viewport axes.
        var onScreen = screenPos.z > 0.0f && screenPos.x > 0.0f && screenPos.x < 1.0f && screenPos.y > 0.0f && screenPos.y < 1.0f;

        ShowHideInfo(onScreen);
        if(!onScreen)
            return;

        // Update passes Camera.main, so this screen projection uses the same camera as the
        // viewport test.
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(point);

        Vector2 screenPos2D = new Vector2(screenPoint.x, screenPoint.y);

        // Converts the screen point into the canvas's local space, and that point becomes the
        // tag's anchored position.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(), screenPos2D, Camera.main, out Vector2 localPos);
        rect.anchoredPosition = localPos;
    }

    public void UpdateKgW(float value)
    {
        var a = value;
        slider.value = a;
        // The text shows the slider value times ten, so 2.5 reads "25".
        textWkg.text = (slider.value * 10).ToString("0,0");
    }
}
