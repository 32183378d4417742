// Stand-in for uGUI (UnityEngine.UI): Graphic, MaskableGraphic, Image, RawImage, Text. They hold their state;
// nothing is drawn. Text estimates glyph sizes (half an em narrow, one em wide) for its preferred width and best fit.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		public virtual Color color { get => m_Color; set => m_Color = value; }
		public bool raycastTarget = true;
		public virtual Texture mainTexture => null;
		public RectTransform rectTransform => transform as RectTransform;
		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;
		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
		public override Texture mainTexture => m_Sprite != null ? m_Sprite.texture : null;

		public override void SetNativeSize()
		{
			if (m_Sprite == null || rectTransform == null) return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = m_Sprite.rect.size;
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;
		public Texture texture { get => m_Texture; set => m_Texture = value; }
		public override Texture mainTexture => m_Texture;
	}

	public class TextGenerator
	{
		public int fontSizeUsedForBestFit { get; internal set; }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
		public int fontSize = 14;
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public bool resizeTextForBestFit;
		public int resizeTextMinSize = 10;
		public int resizeTextMaxSize = 40;
		public float lineSpacing = 1f;

		readonly TextGenerator m_Generator = new TextGenerator();

		// Filled on read: with best fit, the largest size from max down to min whose estimated text block fits the rect.
		public TextGenerator cachedTextGenerator
		{
			get
			{
				int size = fontSize;
				if (resizeTextForBestFit)
				{
					var r = rectTransform != null ? rectTransform.rect : default;
					size = resizeTextMaxSize;
					while (size > resizeTextMinSize && !Fits(size, r)) size--;
				}
				m_Generator.fontSizeUsedForBestFit = size;
				return m_Generator;
			}
		}

		public float preferredWidth => Widest() * fontSize;

		bool Fits(int size, Rect r) => Widest() * size <= r.width && (m_Text.Split('\n').Length) * size * lineSpacing * 1.15f <= r.height;

		// Width of the longest line in ems.
		float Widest()
		{
			float widest = 0f;
			foreach (var line in m_Text.Split('\n'))
			{
				float w = 0f;
				foreach (var c in line) w += c < 0x1100 ? 0.55f : 1f;
				widest = Mathf.Max(widest, w);
			}
			return widest;
		}
	}
}
