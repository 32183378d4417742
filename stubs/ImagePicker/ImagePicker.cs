// Stand-in for the Asset Store "Image and Video Picker" (namespace ImageAndVideoPicker) and NativeGallery
// (yasirkula). There is no device gallery here: nothing is ever picked, and a pick reports cancel.
using System;
using UnityEngine;

namespace ImageAndVideoPicker
{
	public enum ImageOrientation
	{
		UNKNOWN,
		NORMAL,
		ROTATE_90,
		ROTATE_180,
		ROTATE_270,
		FLIP_HORIZONTAL,
		FLIP_VERTICAL,
		TRANSPOSE,
		TRANSVERSE
	}

}

// The picker's callbacks (a global class, as the asset has it).
public static class PickerEventListener
{
	public static event Action<string, ImageAndVideoPicker.ImageOrientation> onImageSelect;
	public static event Action<string, Texture2D, ImageAndVideoPicker.ImageOrientation> onImageLoad;
	public static event Action<string> onError;
	public static event Action onCancel;
}

public static class NativeGallery
{
	public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

	public delegate void MediaPickCallback(string path);

	// The callback gets null, as on a cancelled pick.
	public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
	{
		callback?.Invoke(null);
		return Permission.Granted;
	}
}
