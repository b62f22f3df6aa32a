// Stand-in for Unity's textures: Texture2D holds real pixels, rows bottom-up as in Unity; PNG and JPEG go through
// StbImageSharp and StbImageWriteSharp. RenderTexture, GL and Graphics exist only so that code which needs a GPU
// builds; they throw when called.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear }
    public enum RenderTextureFormat { ARGB32 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        private Color32[] _pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Reinitialize(width, height);
        }

        /// <summary>Resizes to the new size; the pixels are cleared.</summary>
        public bool Reinitialize(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color32[width * height];
            return true;
        }

        public bool Reinitialize(int width, int height, TextureFormat textureFormat, bool hasMipMap)
        {
            format = textureFormat;
            return Reinitialize(width, height);
        }

        /// <summary>Takes the picture's size: a PNG becomes RGBA32, a JPEG RGB24. False when the data is no picture.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            // Unity's LoadImage gives ARGB32 for a PNG, but this stub uses RGBA32, and any data
            // not starting with the PNG signature byte, including formats other than JPEG, becomes
            // RGB24.
            format = data[0] == 0x89 ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            Reinitialize(image.Width, image.Height);
            for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                var i = ((height - 1 - y) * width + x) * 4;
                _pixels[y * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                var p = _pixels[y * width + x];
                var i = ((height - 1 - y) * width + x) * 4;
                (data[i], data[i + 1], data[i + 2], data[i + 3]) = (p.r, p.g, p.b, p.a);
            }
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        /// <summary>Coordinates outside the texture are clamped to its edge.</summary>
        public Color GetPixel(int x, int y) =>
            _pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];

        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy);
            float tx = fx - x0, ty = fy - y0;
            Color Lerp(Color a, Color b, float t) =>
                new(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
            // Neighbours off the edge come from GetPixel, so they are always clamped, even with
            // wrapMode Repeat, where Unity's bilinear lookup wraps around.
            return Lerp(Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx), Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx), ty);
        }

        public Color[] GetPixels() => Array.ConvertAll(_pixels, p => (Color)p);
        public void SetPixels(Color[] colors) => _pixels = Array.ConvertAll(colors, c => (Color32)c);
        public Color32[] GetPixels32() => (Color32[])_pixels.Clone();
        public void SetPixels32(Color32[] colors) => _pixels = (Color32[])colors.Clone();

        /// <summary>Pixels are always readable here: nothing to upload.</summary>
        public void Apply() { }

        public void ReadPixels(Rect source, int destX, int destY) => throw GpuMissing();

        internal static NotSupportedException GpuMissing() => new("The engine stand-in has no GPU.");
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect and pivot are ignored here, while Unity builds the sprite from that part of the
        /// texture around that pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture };
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => throw Texture2D.GpuMissing();
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) => throw Texture2D.GpuMissing();
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => throw Texture2D.GpuMissing();
    }
}
