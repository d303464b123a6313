// Stand-in for the TextureScale helper script (outside code): resizes a Texture2D in place,
// sampling the old pixels bilinearly.
using System;
using UnityEngine;

public class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		Color[] src = tex.GetPixels();
		int w = tex.width, h = tex.height;
		var dst = new Color[newWidth * newHeight];
		float stepX = newWidth > 1 ? (w - 1f) / (newWidth - 1) : 0f;
		float stepY = newHeight > 1 ? (h - 1f) / (newHeight - 1) : 0f;
		for (int y = 0; y < newHeight; y++) {
			float fy = y * stepY;
			int y0 = (int)fy, y1 = Math.Min(y0 + 1, h - 1);
			for (int x = 0; x < newWidth; x++) {
				float fx = x * stepX;
				int x0 = (int)fx, x1 = Math.Min(x0 + 1, w - 1);
				Color bottom = Lerp(src[y0 * w + x0], src[y0 * w + x1], fx - x0);
				Color top = Lerp(src[y1 * w + x0], src[y1 * w + x1], fx - x0);
				dst[y * newWidth + x] = Lerp(bottom, top, fy - y0);
			}
		}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels(dst);
		tex.Apply();
	}

	static Color Lerp(Color a, Color b, float t)
	{
		return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
	}
}
