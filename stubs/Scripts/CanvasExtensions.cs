// Stand-in for the community RawImage extension SizeToParent: sizes the image to the largest rectangle of its
// texture's aspect ratio that fits inside its parent.
using UnityEngine;
using UnityEngine.UI;

public static class CanvasExtensions
{
	public static Vector2 SizeToParent(this RawImage image, float padding = 0)
	{
		var rect = image.rectTransform;
		var parent = rect != null ? rect.parent as RectTransform : null;
		if (image.texture == null || parent == null || image.texture.height == 0) return rect != null ? rect.sizeDelta : Vector2.zero;
		float ratio = (float)image.texture.width / image.texture.height;
		float maxWidth = parent.rect.width * (1 - padding), maxHeight = parent.rect.height * (1 - padding);
		float height = maxHeight, width = height * ratio;
		if (width > maxWidth)
		{
			width = maxWidth;
			height = width / ratio;
		}
		rect.sizeDelta = new Vector2(width, height);
		return rect.sizeDelta;
	}
}
