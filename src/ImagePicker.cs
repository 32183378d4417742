/*
 * Lets the user choose an avatar image and shows a preview of it. CallImagePicker opens the
 * Windows open-file dialog through DllTest. A chosen path, like one delivered by the
 * PickerEventListener events or by OnSuccess, is stored in filePathNotSave, sets choosen, and is
 * handed to RemoteResourceResolver.LoadAvatarPreviewImage. The resulting sprite comes back through
 * AvatarPreviewIconProperty, which is subscribed in OnEnable, and is placed on imgLogo. The static
 * helpers decode JPEG bytes into a texture and rotate it upright according to its EXIF
 * orientation.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ImagePicker : MonoBehaviour
{
    public string filePath;
    public string filePathNotSave;
    public Image imgLogo;
    public bool choosen;

    bool nowSave = true;
    
    
    /// <summary>
    /// OnEnable dereferences this field, so it has to be injected before the component is enabled.
    /// </summary>
    [Inject] private readonly RemoteResourceResolver remoteResourceResolver;
    System.IDisposable previewSubscription;


    void Start()
    {
    }



    /// <summary>
    /// The handlers and the subscription are added here and removed in OnDisable, so enabling and
    /// disabling the object repeatedly never leaves duplicate handlers.
    /// </summary>
    void OnEnable()
    {
        //Registering Events
        PickerEventListener.onImageLoad += OnImageLoad;
        PickerEventListener.onImageSelect += OnImageSelect;
        PickerEventListener.onError += OnError;
        PickerEventListener.onCancel += OnCancel;

        // A null icon or a missing imgLogo is ignored, so the current sprite stays in place.
        previewSubscription = remoteResourceResolver.AvatarPreviewIconProperty.Subscribe(icon =>
        {
            if (icon != null && imgLogo != null)
            {
                imgLogo.sprite = icon;
            }
        });
    }

    void OnDisable()
    {
        //Unregistering Events
        PickerEventListener.onImageLoad -= OnImageLoad;
        PickerEventListener.onImageSelect -= OnImageSelect;
        PickerEventListener.onError -= OnError;
        PickerEventListener.onCancel -= OnCancel;

        previewSubscription.Dispose();
    }



    /// <summary>
    /// save is only recorded in nowSave. The dialog blocks until it closes, and any chosen file is
    /// handled inside LoadFile.
    /// </summary>
    public void CallImagePicker(bool save = true)
    {
        nowSave = save;

        LoadFile();
    }

    void OnImageSelect(string imgPath, ImageAndVideoPicker.ImageOrientation imgOrientation)
    {
        Debug.Log("Image Select Location : " + imgPath);
    }

    void OnImageLoad(string imgPath, Texture2D tex, ImageAndVideoPicker.ImageOrientation imgOrientation)
    {
        Debug.Log("Image Location : " + imgPath);
        filePathNotSave = imgPath;
        choosen = true;
        remoteResourceResolver.LoadAvatarPreviewImage(imgPath);
    }

    void OnError(string errorMsg)
    {
        Debug.Log("Error : " + errorMsg);
    }

    void OnCancel()
    {
        Debug.Log("Cancel by user");
    }

    void LoadFileMobileAndroid()
    {
    }

    void LoadFileMobileIOS()
    {
    }

    /// <summary>
    /// Expects at least one path; a null first entry is treated as a cancel.
    /// </summary>
    private void OnSuccess(string[] paths)
    {
        string path = paths[0];
        if (path == null)
        {
            Debug.Log("Cancel");
            return;
        }

        Debug.Log("Picker file : " + filePath);
        choosen = true;
        filePathNotSave = path;

        remoteResourceResolver.LoadAvatarPreviewImage(path);
    }

    private void OnCancelSimple()
    {

    }

    void LoadFile()
    {
        OpenFileName ofn = new OpenFileName();

        // The dialog reads structSize to check the struct's layout, so it must be the marshalled
        // size.
        ofn.structSize = Marshal.SizeOf(ofn);

        // Win32 filter format: pairs of a display name and a pattern, separated by null characters
        // and ended by a double null.
        ofn.filter = "Image" + "\0*.jpg" + "\0\0";

        // Preallocated buffers that the dialog writes into; maxFile and maxFileTitle tell it their
        // capacity in characters.
        ofn.file = new string(new char[256]);

        ofn.maxFile = ofn.file.Length;

        ofn.fileTitle = new string(new char[64]);

        ofn.maxFileTitle = ofn.fileTitle.Length;

        ofn.initialDir = Application.dataPath;//默认路径

        ofn.title = "Upload Train Schedule";

        ofn.defExt = "JPG, PNG, JPEG";//显示文件的类型

        ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000200 | 0x00000008;

        // Returns false when the user cancels or the dialog fails, and in that case nothing is
        // changed.
        if (DllTest.GetOpenFileName1(ofn))
        {
            Debug.Log("Selected file with full path: {0}" + ofn.file);
            string path = ofn.file;

            if (path == null)
            {
                Debug.Log("Cancel");
                return;
            }

            Debug.Log("Picker file : " + path);
            choosen = true;
            filePathNotSave = path;

            remoteResourceResolver.LoadAvatarPreviewImage(path);
        }

    }

    public void SetImageLocal(string url = null)
    {
        // Starts a coroutine by its string name, which Unity resolves at run time on this
        // component. When url is null, filePath is passed instead.
        StartCoroutine("LoadImageURL", url == null ? filePath : url);
    }

    /// <summary>
    /// The 8×8 texture is a placeholder that LoadImage resizes to the decoded image. BottomRight
    /// gets two clockwise turns (180°), RightTop gets one clockwise turn, and LeftBottom gets one
    /// counterclockwise turn. Any other orientation is returned as decoded.
    /// </summary>
    public static Texture2D LoadTextureCorrectRotation(byte[] bytes)
    {
        var exif = ExifLib.ExifReader.ReadJpeg(bytes, "Avatar");
        Texture2D tex2d = new Texture2D(8, 8);
        tex2d.LoadImage(bytes);
        ExifLib.ExifOrientation orient = exif.Orientation;

        Debug.Log(string.Format("Orientation {0}", orient));

        switch (orient)
        {
            case ExifLib.ExifOrientation.BottomRight:
                tex2d = RotateTexture(tex2d, true);
                tex2d = RotateTexture(tex2d, true);
                break;

            case ExifLib.ExifOrientation.RightTop:

                tex2d = RotateTexture(tex2d, true);

                break;

            case ExifLib.ExifOrientation.LeftBottom:
                tex2d = RotateTexture(tex2d, false);
                break;

            case ExifLib.ExifOrientation.TopLeft:
                break;
            default:
                break;
        }
        return tex2d;
    }

    /// <summary>
    /// Returns a new h×w texture and leaves the input unchanged. GetPixels32 lists pixels row by
    /// row from the bottom-left, so pixel (i, j) sits at index j*w+i and is written to column h−1−j
    /// of row i in the result. Example with w 3 and h 2: counterclockwise, the bottom-left pixel
    /// (index 0) goes to index 1, the bottom-right of the 2×3 result; clockwise, that same slot
    /// instead receives index 5, the original top-right.
    /// </summary>
    public static Texture2D RotateTexture(Texture2D t, bool clockwise)
    {
        Color32[] original = t.GetPixels32();
        Color32[] rotated = new Color32[original.Length];
        int w = t.width;
        int h = t.height;

        int iRotated, iOriginal;

        for (int j = 0; j < h; ++j)
        {
            for (int i = 0; i < w; ++i)
            {
                iRotated = (i + 1) * h - j - 1;
                iOriginal = clockwise ? original.Length - 1 - (j * w + i) : j * w + i;
                rotated[iRotated] = original[iOriginal];
            }
        }

        Texture2D rotatedTexture = new Texture2D(h, w);
        rotatedTexture.SetPixels32(rotated);
        rotatedTexture.Apply();
        return rotatedTexture;
    }
}
