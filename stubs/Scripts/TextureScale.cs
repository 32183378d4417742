// Stand-in for TextureScale (the Unity community wiki script): resizes a texture in place with bilinear
// filtering.
using UnityEngine;

public static class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		var source = tex.GetPixels32();
		int w = tex.width, h = tex.height;
		var result = new Color32[newWidth * newHeight];
		if (source.Length == w * h && w > 0 && h > 0)
		{
			float rx = newWidth > 1 ? (w - 1f) / (newWidth - 1) : 0, ry = newHeight > 1 ? (h - 1f) / (newHeight - 1) : 0;
			// Scales every row on the calling thread, whereas the wiki script spreads the rows
			// over worker threads.
			for (int y = 0; y < newHeight; y++)
			{
				float fy = y * ry;
				int y0 = (int)fy, y1 = Mathf.Min(y0 + 1, h - 1);
				for (int x = 0; x < newWidth; x++)
				{
					float fx = x * rx;
					int x0 = (int)fx, x1 = Mathf.Min(x0 + 1, w - 1);
					Color top = Color.Lerp(source[y0 * w + x0], source[y0 * w + x1], fx - x0);
					Color bottom = Color.Lerp(source[y1 * w + x0], source[y1 * w + x1], fx - x0);
					result[y * newWidth + x] = Color.Lerp(top, bottom, fy - y0);
				}
			}
		}
		tex.Reinitialize(newWidth, newHeight);
		tex.SetPixels32(result);
		tex.Apply();
	}
}
