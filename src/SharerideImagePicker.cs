/*
 * Delivers the path of a user-picked image to a one-shot callback stored by CallImagePicker.
 * CallImagePicker opens a Win32 open-file dialog through DllTest. Other delivery paths come from
 * PickerEventListener events, which are subscribed while the component is enabled, from
 * NativeGallery, and from OnSuccess. Each path that delivers calls the callback and then clears
 * it, so one request gets at most one answer. Static helpers load image bytes into a texture and
 * turn it upright by its EXIF orientation.
 */
using System;
using System.Runtime.InteropServices;
using ExifLib;
using UnityEngine;

public class SharerideImagePicker : MonoBehaviour
{
    /// <summary>
    /// Set per request; while it is null, delivered paths are only logged.
    /// </summary>
    private Action<string> _onImageLoad;

    void Start()
    {
    }

    void OnEnable()
    {
        PickerEventListener.onImageLoad += OnImageLoad;
        PickerEventListener.onImageSelect += OnImageSelect;
        PickerEventListener.onError += OnError;
        PickerEventListener.onCancel += OnCancel;
    }

    /// <summary>
    /// Unsubscribes from the static events so a disabled picker is not called.
    /// </summary>
    void OnDisable()
    {
        PickerEventListener.onImageLoad -= OnImageLoad;
        PickerEventListener.onImageSelect -= OnImageSelect;
        PickerEventListener.onError -= OnError;
        PickerEventListener.onCancel -= OnCancel;
    }

    public void CallImagePicker(Action<string> onImageLoad = null)
    {
        _onImageLoad = onImageLoad;
        LoadFile();
        return;
    }

    void OnImageSelect(string imgPath, ImageAndVideoPicker.ImageOrientation imgOrientation)
    {
        Debug.Log("Image Select Location : " + imgPath);
    }

    void OnImageLoad(string imgPath, Texture2D tex, ImageAndVideoPicker.ImageOrientation imgOrientation)
    {
        Debug.Log("Image Location : " + imgPath);

        if (_onImageLoad != null)
        {
            _onImageLoad(imgPath);
            _onImageLoad = null;
        }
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

    private void PickImage()
    {
        Debug.Log("Permission result: " + NativeGallery.GetImageFromGallery(path =>
        {
            Debug.Log("Image path: " + path);
            if (_onImageLoad != null)
            {
                _onImageLoad(path);
                _onImageLoad = null;
            }
        }, "", "image/*"));
    }

    private void OnSuccess(string[] paths)
    {
        // Only the first path is used; a null first entry is treated as cancel.
        string path = paths[0];
        if (path == null)
        {
            Debug.Log("Cancel");
            return;
        }

        Debug.Log("Picker file : " + path);
        if (_onImageLoad != null)
        {
            _onImageLoad(path);
            _onImageLoad = null;
        }
    }

    private void OnCancelSimple()
    {
    }

    private void LoadFile()
    {
        OpenFileName ofn = new OpenFileName();
        ofn.structSize = Marshal.SizeOf(ofn);
        // Win32 filter format: pairs of description and pattern, each part ended by a null
        // character.
        ofn.filter = "Image Files (*.png;*.jpg;*.jpeg)\0*.png;*.jpg;*.jpeg\0";
        // The dialog writes the chosen path into this 256-character buffer, and maxFile gives it
        // the buffer size.
        ofn.file = new string(new char[256]);
        ofn.maxFile = ofn.file.Length;
        ofn.fileTitle = new string(new char[64]);
        ofn.maxFileTitle = ofn.fileTitle.Length;
        ofn.initialDir = Application.dataPath; //default path

        ofn.title = "Upload Train Schedule";
        ofn.defExt = "JPG, PNG, JPEG"; //显示文件的类型
        ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000200 | 0x00000008; //OFN_EXPLORER|OFN_FILEMUSTEXIST|OFN_PATHMUSTEXIST| OFN_ALLOWMULTISELECT|OFN_NOCHANGEDIR
        // Returns false on cancel or error, so no callback runs and the stored callback stays in
        // place.
        if (DllTest.GetOpenFileName(ofn))
        {
            Debug.Log("Selected file with full path: {0}" + ofn.file);

            string path = ofn.file;
            if (path == null)
            {
                Debug.Log("Cancel");
                return;
            }

            Debug.Log("Picker file : " + path);
            if (_onImageLoad != null)
            {
                _onImageLoad(path);
                _onImageLoad = null;
            }
        }
    }

    public static Texture2D LoadTextureCorrectRotation(byte[] bytes)
    {
        // Reads the EXIF orientation; LoadImage then resizes the 8x8 placeholder texture to the
        // image's real size.
        var jpegInfo = ExifLib.ExifReader.ReadJpeg(bytes, "Avatar");
        var tex = new Texture2D(8, 8);

        tex.LoadImage(bytes);
        var textOri = jpegInfo.Orientation;
        Debug.Log(string.Format("Orientation {0}", textOri));

        // RightTop gets one clockwise turn, BottomRight two (180 degrees), and LeftBottom one
        // counterclockwise turn; TopLeft and any other value, such as mirrored ones, are returned
        // as loaded.
        switch (textOri)
        {
            case ExifOrientation.TopLeft:
                break;

            case ExifOrientation.RightTop:
                tex = RotateTexture(tex, true);
                break;

            case ExifOrientation.BottomRight:
                tex = RotateTexture(tex, true);
                tex = RotateTexture(tex, true);
                break;

            case ExifOrientation.LeftBottom:
                tex = RotateTexture(tex, false);
                break;
        }

        return tex;
    }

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
                // Source pixel (i, j) goes to row i, column h-1-j of the new h-wide texture; for
                // w=3 and h=2, pixel (0,0) lands at index 1. Counterclockwise reads the source in
                // order, while clockwise reads it from the far end, which is a half turn before
                // the quarter turn.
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
