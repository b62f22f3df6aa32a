using UnityEngine;

namespace Zalnorel.Tools
{
    public static class ImgUtils
    {
        /// <summary>
        /// The largest size inside maxWidth x maxHeight with the picture's ratio. For 3840x1080 in 1920x1080 that is
        /// 1920x540.
        /// </summary>
        public static Rect ResizeImagePreservingRatio(int width, int height, float maxWidth, float maxHeight)
        {
            float scale = Mathf.Min(maxWidth / width, maxHeight / height);
            return new Rect(0, 0, Mathf.RoundToInt(width * scale), Mathf.RoundToInt(height * scale));
        }

        /// <summary>
        /// Resizes the texture in place, each new pixel taking the nearest old one. Callers Apply afterwards.
        /// </summary>
        public static void Point(Texture2D texture, int width, int height, bool mipmap)
        {
            Color32[] source = texture.GetPixels32();
            int oldWidth = texture.width, oldHeight = texture.height;
            Color32[] result = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                int row = y * oldHeight / height * oldWidth;
                for (int x = 0; x < width; x++)
                {
                    result[y * width + x] = source[row + x * oldWidth / width];
                }
            }
            texture.Reinitialize(width, height);
            texture.SetPixels32(result);
        }

        /// <summary>
        /// Makes the texture an uncompressed RGBA32 texture in place, keeping its pixels.
        /// </summary>
        public static void DeCompress(this Texture2D texture)
        {
            Color32[] pixels = texture.GetPixels32();
            texture.Reinitialize(texture.width, texture.height, TextureFormat.RGBA32, false);
            texture.SetPixels32(pixels);
            texture.Apply();
        }
    }
}
