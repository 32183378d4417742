// Stand-in for UnityEngine.Random, SystemInfo, RangeInt/RectInt/BoundsInt and LayerMask.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random();
		public struct State { internal int seed; }
		public static void InitState(int seed) => s_Rng = new System.Random(seed);
		public static int seed { set => InitState(value); }
		/// <summary>
		/// The state getter always returns an empty State and the setter ignores its value in this
		/// stub, so saving and restoring the sequence has no effect, unlike Unity, where restoring
		/// a saved state repeats the same numbers.
		/// </summary>
		public static State state { get => new State(); set { } }
		public static float value => (float)s_Rng.NextDouble();
		public static float Range(float min, float max) => min + (float)s_Rng.NextDouble() * (max - min);
		public static int Range(int min, int max) => max <= min ? min : s_Rng.Next(min, max);
		public static Vector2 insideUnitCircle { get { float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
		public static Vector3 onUnitSphere { get { var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); return v == Vector3.zero ? Vector3.up : v.normalized; } }
		public static Vector3 insideUnitSphere => onUnitSphere * Mathf.Pow(value, 1f / 3f);
		public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
		/// <summary>
		/// Each channel is drawn on its own here, not through hue, saturation and value as in
		/// Unity's ColorHSV; alpha is 1 in both.
		/// </summary>
		public static Color ColorHSV() => new Color(value, value, value, 1f);
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

	public static class SystemInfo
	{
		public const string unsupportedIdentifier = "n/a";
		public static string deviceUniqueIdentifier
		{
			get
			{
				// This identifier is a hash of the machine and user names here, not Unity's own
				// device identifier.
				var bytes = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(bytes).ToLowerInvariant();
			}
		}
		/// <summary>
		/// The model, operating system, processor type and frequency, memory sizes and graphics
		/// strings are fixed values in this stub, whereas Unity reads them from the device.
		/// </summary>
		public static string deviceModel => "PC";
		public static string deviceName => Environment.MachineName;
		public static DeviceType deviceType => DeviceType.Desktop;
		public static string operatingSystem => "Windows 10  (10.0.19045) 64bit";
		public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Windows;
		public static string processorType => "x86_64";
		public static int processorCount => Environment.ProcessorCount;
		public static int processorFrequency => 3000;
		public static int systemMemorySize => 16384;
		public static string graphicsDeviceName => "Stand-in GPU";
		public static string graphicsDeviceVendor => "Stand-in";
		public static string graphicsDeviceVersion => "Direct3D 11.0";
		public static int graphicsMemorySize => 4096;
		public static float batteryLevel => -1f;
		public static bool supportsGyroscope => false;
		public static bool supportsAccelerometer => false;
		public static bool supportsLocationService => false;
		public static bool supportsVibration => false;
	}

	[Serializable]
	public struct RangeInt
	{
		public int start, length;
		public RangeInt(int start, int length) { this.start = start; this.length = length; }
		public int end => start + length;
	}

	[Serializable]
	public struct RectInt : IEquatable<RectInt>
	{
		public int x, y, width, height;
		public RectInt(int x, int y, int width, int height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public Vector2Int position => new Vector2Int(x, y);
		public Vector2Int size => new Vector2Int(width, height);
		public bool Equals(RectInt o) => x == o.x && y == o.y && width == o.width && height == o.height;
		public override bool Equals(object o) => o is RectInt r && Equals(r);
		public override int GetHashCode() => HashCode.Combine(x, y, width, height);
	}

	[Serializable]
	public struct BoundsInt : IEquatable<BoundsInt>
	{
		public Vector3Int position, size;
		public BoundsInt(Vector3Int position, Vector3Int size) { this.position = position; this.size = size; }
		public bool Equals(BoundsInt o) => position == o.position && size == o.size;
		public override bool Equals(object o) => o is BoundsInt b && Equals(b);
		public override int GetHashCode() => HashCode.Combine(position, size);
	}

	[Serializable]
	public struct LayerMask
	{
		int m_Mask;
		public int value { get => m_Mask; set => m_Mask = value; }
		public static implicit operator int(LayerMask m) => m.m_Mask;
		public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
		/// <summary>
		/// Only Default (0) and UI (5) are known here and any other name gives -1, while Unity also
		/// resolves its other built-in layers and the project's named layers.
		/// </summary>
		public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : layerName == "UI" ? 5 : -1;
		public static string LayerToName(int layer) => layer == 0 ? "Default" : layer == 5 ? "UI" : "";
		public static int GetMask(params string[] layerNames) { int m = 0; foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
	}
}
