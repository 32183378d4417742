// Stand-in for Unity asset types: ScriptableObject, Texture/Texture2D (keeps bytes and size), Sprite, Material, Shader, TextAsset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		[NonSerialized] internal bool m_Awoken;
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.InitScriptableObject(so);
			return so;
		}
		public static ScriptableObject CreateInstance(string className)
		{
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
				foreach (var t in a.GetTypes()) if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
			return null;
		}
		public void SetDirty() { }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, YUY2 = 21, ETC_RGB4 = 34, ETC2_RGBA8 = 47, ASTC_4x4 = 48, R8 = 63 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		public virtual int width { get => m_Width; set => m_Width = value; }
		public virtual int height { get => m_Height; set => m_Height = value; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
		/// <summary>
		/// Fixed values: one mip level and a zero native pointer, unlike Unity, which reports the
		/// GPU texture's.
		/// </summary>
		public int mipmapCount => 1;
		public Vector2 texelSize => new Vector2(width > 0 ? 1f / width : 0, height > 0 ? 1f / height : 0);
		public IntPtr GetNativeTexturePtr() => IntPtr.Zero;
	}

	public sealed class Texture2D : Texture
	{
		internal byte[] m_Encoded;
		Color32[] m_Pixels;
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public bool isReadable { get; set; } = true;
		/// <summary>
		/// Each read makes a new 4x4 texture whose pixels are transparent black, unlike Unity's
		/// shared white and black textures.
		/// </summary>
		public static Texture2D whiteTexture => new Texture2D(4, 4) { name = "white" };
		public static Texture2D blackTexture => new Texture2D(4, 4) { name = "black" };
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
		/// <summary>
		/// The mipChain and linear arguments are ignored.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { format = textureFormat; }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height) { format = textureFormat; }
		internal Texture2D() { }

		Color32[] Pixels => m_Pixels != null && m_Pixels.Length == m_Width * m_Height ? m_Pixels : (m_Pixels = new Color32[Math.Max(0, m_Width * m_Height)]);
		/// <summary>
		/// Out-of-range coordinates are always clamped here, while Unity clamps or repeats them
		/// according to wrapMode.
		/// </summary>
		public Color GetPixel(int x, int y) => m_Width * m_Height == 0 ? Color.clear : (Color)Pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)];
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) Pixels[y * m_Width + x] = c; }
		public Color[] GetPixels() { var p = Pixels; var r = new Color[p.Length]; for (int i = 0; i < p.Length; i++) r[i] = p[i]; return r; }
		public Color32[] GetPixels32() => (Color32[])Pixels.Clone();
		public void SetPixels(Color[] colors) { var p = Pixels; for (int i = 0; i < p.Length && i < colors.Length; i++) p[i] = colors[i]; }
		public void SetPixels32(Color32[] colors) { var p = Pixels; Array.Copy(colors, p, Math.Min(p.Length, colors.Length)); }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int width, int height) { m_Width = width; m_Height = height; m_Pixels = null; return true; }
		public bool Reinitialize(int width, int height) => Resize(width, height);
		/// <summary>
		/// ReadPixels and LoadRawTextureData do nothing, and GetRawTextureData gives zeros, because
		/// no GPU data or raw format is kept.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		public bool LoadImage(byte[] data) => ImageConversion.LoadImage(this, data);
		public bool LoadImage(byte[] data, bool markNonReadable) => ImageConversion.LoadImage(this, data);
		public void LoadRawTextureData(byte[] data) { }
		public byte[] GetRawTextureData() => new byte[m_Width * m_Height * 4];
		public byte[] EncodeToPNG() => ImageConversion.EncodeToPNG(this);
		public byte[] EncodeToJPG() => ImageConversion.EncodeToJPG(this);
		public byte[] EncodeToJPG(int quality) => ImageConversion.EncodeToJPG(this);
	}

	public static class ImageConversion
	{
		// Reads the size from a PNG or JPEG header and keeps the bytes; nothing is decoded.
		public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);
		public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
		{
			// Only the width and height are read from the PNG or JPEG header, so the pixels stay
			// transparent black where Unity would decode the image; bad or short data gives an 8x8
			// texture and false.
			if (data == null || data.Length < 24) { tex.Resize(8, 8); return false; }
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				tex.Resize(BigEndian(data, 16), BigEndian(data, 20)); tex.m_Encoded = data; return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 9 < data.Length;)
				{
					if (data[i] != 0xFF) { i++; continue; }
					byte marker = data[i + 1];
					int len = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						tex.Resize((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]); tex.m_Encoded = data; return true;
					}
					i += 2 + len;
				}
			}
			tex.Resize(8, 8);
			return false;
		}
		static int BigEndian(byte[] d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];
		static readonly byte[] s_BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");
		/// <summary>
		/// Returns the loaded file's bytes instead of encoding the current pixels, so SetPixel
		/// changes never reach the output, unlike Unity; with nothing loaded it gives s_BlankPng.
		/// </summary>
		public static byte[] EncodeToPNG(this Texture2D tex) => tex.m_Encoded != null && tex.m_Encoded[0] == 0x89 ? (byte[])tex.m_Encoded.Clone() : (byte[])s_BlankPng.Clone();
		public static byte[] EncodeToJPG(this Texture2D tex) => tex.m_Encoded != null ? (byte[])tex.m_Encoded.Clone() : (byte[])s_BlankPng.Clone();
		public static byte[] EncodeToJPG(this Texture2D tex, int quality) => EncodeToJPG(tex);
	}

	public enum SpriteMeshType { FullRect, Tight }

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect => rect;
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Vector4 border { get; private set; }
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
		internal Sprite() { texture = new Texture2D(8, 8); rect = new Rect(0, 0, 8, 8); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border) { var s = Create(texture, rect, pivot, pixelsPerUnit); s.border = border; return s; }
	}

	public sealed class Shader : Object
	{
		internal Shader() { }
		/// <summary>
		/// Any name gives a new shader, never the null that Unity returns for an unknown name.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
		public static int PropertyToID(string name) => name.GetHashCode();
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		readonly HashSet<string> m_Keywords = new HashSet<string>();
		public Shader shader { get; set; }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; m_Props = new Dictionary<string, object>(source.m_Props); name = source.name; }
		internal Material() { }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
		public Vector2 mainTextureScale { get => m_Props.TryGetValue("_MainTex_ST", out var v) ? (Vector2)v : Vector2.one; set => m_Props["_MainTex_ST"] = value; }
		public int renderQueue { get; set; } = 2000;
		T Get<T>(string n, T d) => m_Props.TryGetValue(n, out var v) && v is T t ? t : d;
		/// <summary>
		/// True only once a value has been set, whereas Unity asks the shader; SetFloat by id
		/// stores under a separate key that GetFloat by name never reads.
		/// </summary>
		public bool HasProperty(string n) => m_Props.ContainsKey(n);
		public Color GetColor(string n) => Get(n, Color.white);
		public void SetColor(string n, Color c) => m_Props[n] = c;
		public float GetFloat(string n) => Get(n, 0f);
		public void SetFloat(string n, float v) => m_Props[n] = v;
		public void SetFloat(int id, float v) => m_Props["#" + id] = v;
		public int GetInt(string n) => Get(n, 0);
		public void SetInt(string n, int v) => m_Props[n] = v;
		public Vector4 GetVector(string n) => Get(n, Vector4.zero);
		public void SetVector(string n, Vector4 v) => m_Props[n] = v;
		public Texture GetTexture(string n) => Get<Texture>(n, null);
		public void SetTexture(string n, Texture t) => m_Props[n] = t;
		public Vector2 GetTextureOffset(string n) => Get(n + "_Offset", Vector2.zero);
		public void SetTextureOffset(string n, Vector2 v) => m_Props[n + "_Offset"] = v;
		public void SetTextureScale(string n, Vector2 v) => m_Props[n + "_Scale"] = v;
		public void EnableKeyword(string k) => m_Keywords.Add(k);
		public void DisableKeyword(string k) => m_Keywords.Remove(k);
		public bool IsKeywordEnabled(string k) => m_Keywords.Contains(k);
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }
		public string text => System.Text.Encoding.UTF8.GetString(m_Bytes);
		public byte[] bytes => m_Bytes;
		public override string ToString() => text;
	}

	[Serializable]
	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;
		public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
		public void Encapsulate(Vector3 p) { var mn = Vector3.Min(min, p); var mx = Vector3.Max(max, p); center = (mn + mx) * 0.5f; extents = (mx - mn) * 0.5f; }
		public bool Intersects(Bounds b) => min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
	}
}
