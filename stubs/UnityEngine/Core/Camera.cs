// Stand-in for UnityEngine.Camera, Screen, RenderTexture and Ray: a fixed 1920x1080 screen, simple projection math, nothing drawn.
using System;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }
	public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, DefaultHDR = 9, RFloat = 14, R8 = 16 }

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
	}

	public static class Screen
	{
		static int s_Width = 1920, s_Height = 1080;
		public static int width => s_Width;
		public static int height => s_Height;
		/// <summary>
		/// A fixed 96 here; Unity reports the device's DPI, or 0 if unknown.
		/// </summary>
		public static float dpi => 96f;
		public static bool fullScreen { get; set; }
		public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static int sleepTimeout { get; set; }
		public static Vector2Int mainWindowPosition => Vector2Int.zero;
		public static Rect safeArea => new Rect(0, 0, s_Width, s_Height);
		public static Resolution currentResolution => new Resolution { width = s_Width, height = s_Height, refreshRate = 60 };
		/// <summary>
		/// Only the current resolution is listed; Unity lists every mode the display supports.
		/// </summary>
		public static Resolution[] resolutions => new[] { currentResolution };
		public static void SetResolution(int width, int height, bool fullscreen) { s_Width = width; s_Height = height; fullScreen = fullscreen; }
		public static void SetResolution(int width, int height, FullScreenMode mode) { s_Width = width; s_Height = height; fullScreenMode = mode; }
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);
	}

	public static class ScreenCapture
	{
		// Writes a blank PNG where the screenshot would go (nothing is rendered).
		public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);
		public static void CaptureScreenshot(string filename, int superSize)
		{
			var dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(filename));
			System.IO.Directory.CreateDirectory(dir);
			System.IO.File.WriteAllBytes(filename, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
		}
		public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height);
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public struct Ray
	{
		public Vector3 origin { get; set; }
		Vector3 m_Direction;
		public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_Direction = direction.normalized; }
		public Vector3 GetPoint(float distance) => origin + m_Direction * distance;
	}

	public sealed class Camera : Behaviour
	{
		public static Camera main => Engine.FindObjects(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
		/// <summary>
		/// Unity returns the camera that is rendering right now; this stub always returns main.
		/// </summary>
		public static Camera current => main;
		public static Camera[] allCameras => Engine.FindObjects(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).ToArray();
		public static int allCamerasCount => allCameras.Length;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public Rect pixelRect => new Rect(rect.x * pixelWidth, rect.y * pixelHeight, rect.width * pixelWidth, rect.height * pixelHeight);
		public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
		/// <summary>
		/// Setting aspect is ignored here; in Unity it overrides the ratio until ResetAspect is
		/// called.
		/// </summary>
		public float aspect { get => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; set { } }
		public bool allowHDR { get; set; }
		public bool allowMSAA { get; set; }
		public void Render() { }

		float HalfHeight(float z) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float hh = HalfHeight(v.z), hw = hh * aspect;
			return transform.TransformPoint(new Vector3((v.x * 2f - 1f) * hw, (v.y * 2f - 1f) * hh, v.z));
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			var l = transform.InverseTransformPoint(p);
			float hh = HalfHeight(orthographic ? 1f : l.z), hw = hh * aspect;
			if (hh == 0f) return new Vector3(0.5f, 0.5f, l.z);
			return new Vector3(l.x / hw * 0.5f + 0.5f, l.y / hh * 0.5f + 0.5f, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
		public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
		public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
		public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		public Ray ViewportPointToRay(Vector3 v)
		{
			var near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public bool useMipMap { get; set; }
		public int antiAliasing { get; set; } = 1;
		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
		internal RenderTexture() { }
		public bool Create() => true;
		public void Release() { }
		public bool IsCreated() => true;
		public void DiscardContents() { }
		/// <summary>
		/// Each call allocates a new texture and ReleaseTemporary does nothing, while Unity reuses
		/// pooled textures.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);
		public static void ReleaseTemporary(RenderTexture temp) { }
	}
}
