/*
 * Scales a texture so it fills a target size, trimming equally from both ends of whichever axis is
 * too long for the target's aspect ratio. Each target pixel is sampled with bilinear
 * interpolation, and the result goes into a new texture with mipmaps. The source texture must be
 * readable by GetPixels32.
 */
using UnityEngine;
using UnityEngine.Networking;

public class TextureTools : MonoBehaviour
{
    public static Texture2D ResampleAndCrop(Texture2D source, int targetWidth, int targetHeight)
    {
        int sourceWidth = source.width;
        int sourceHeight = source.height;
        float sourceAspect = (float)sourceWidth / sourceHeight;
        float targetAspect = (float)targetWidth / (float)targetHeight;
        int xOffset = 0;
        int yOffset = 0;
        float factor = 1;
        // For example, a 400x200 source scaled to 100x100 gives a factor of 0.5 and an xOffset of
        // (400 - 200) * 0.5 = 100. Only source columns 100 to 299 are sampled.
        if (sourceAspect > targetAspect)
        { // crop width
            factor = (float)targetHeight / sourceHeight;
            xOffset = (int)((sourceWidth - sourceHeight * targetAspect) * 0.5f);
        }
        else
        { // crop height
            factor = (float)targetWidth / sourceWidth;
            yOffset = (int)((sourceHeight - sourceWidth / targetAspect) * 0.5f);
        }
        Color32[] data = source.GetPixels32();
        Color32[] data2 = new Color32[targetWidth * targetHeight];
        for (int y = 0; y < targetHeight; y++)
        {
            for (int x = 0; x < targetWidth; x++)
            {
                // Clamping keeps the floor and ceiling neighbours within the source bounds at the
                // right and bottom edges.
                var p = new Vector2(Mathf.Clamp(xOffset + x / factor, 0, sourceWidth - 1), Mathf.Clamp(yOffset + y / factor, 0, sourceHeight - 1));
                // bilinear filtering
                var c1 = data[Mathf.FloorToInt(p.x) + sourceWidth * Mathf.FloorToInt(p.y)];
                var c2 = data[Mathf.FloorToInt(p.x) + sourceWidth * Mathf.CeilToInt(p.y)];
                var c3 = data[Mathf.CeilToInt(p.x) + sourceWidth * Mathf.FloorToInt(p.y)];
                var c4 = data[Mathf.CeilToInt(p.x) + sourceWidth * Mathf.CeilToInt(p.y)];
                // The fractional parts are the blend weights: pairs of pixels are blended along y
                // first, then the two results along x.
                var f = new Vector2(Mathf.Repeat(p.x, 1f), Mathf.Repeat(p.y, 1f));
                data2[x + y * targetWidth] = Color.Lerp(Color.Lerp(c1, c2, f.y), Color.Lerp(c3, c4, f.y), f.x);
            }
        }
        Texture2D nTex = new Texture2D(targetWidth, targetHeight);
        nTex.SetPixels32(data2);
        // Passing true also rebuilds the mipmap levels from the new pixels.
        nTex.Apply(true);

        return nTex;
    }
}
