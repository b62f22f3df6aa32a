// Stand-in for the PDF Renderer asset, over Docnet.Core.
using System;
using System.IO;
using Docnet.Core;
using Docnet.Core.Exceptions;
using Docnet.Core.Models;
using Docnet.Core.Readers;
using UnityEngine;

namespace Paroxe.PdfRenderer
{
    public interface IPDFColoredRectListProvider { }

    public class PDFDocument : IDisposable
    {
        internal readonly byte[] data;
        internal readonly string password;

        public PDFDocument(byte[] data, string password) { this.data = data; this.password = password; }
        public PDFDocument(string path, string password) : this(File.ReadAllBytes(path), password) { }

        public bool IsValid
        {
            get
            {
                try { DocLib.Instance.GetDocReader(data, password, new PageDimensions(1)).Dispose(); return true; }
                catch (DocnetException) { return false; }
            }
        }

        public PDFPage GetPage(int index) => new(this, index);
        public void Dispose() { }
    }

    public class PDFPage : IDisposable
    {
        readonly PDFDocument doc;
        readonly int index;

        internal PDFPage(PDFDocument doc, int index) { this.doc = doc; this.index = index; }

        /// <summary>Size in PDF points times scale.</summary>
        public Vector2 GetPageSize(float scale = 1f) => Read(1, r => new Vector2(r.GetPageWidth() * scale, r.GetPageHeight() * scale));

        internal T Read<T>(double scale, Func<IPageReader, T> f)
        {
            using var reader = DocLib.Instance.GetDocReader(doc.data, doc.password, new PageDimensions(scale));
            using var page = reader.GetPageReader(index);
            return f(page);
        }

        public void Dispose() { }
    }

    public class PDFRenderer : IDisposable
    {
        public class RenderSettings { }

        /// <summary>Exactly width x height, on white paper, rows bottom-up.</summary>
        public Texture2D RenderPageToTexture(PDFPage page, int width, int height, IPDFColoredRectListProvider rectsProvider = null, RenderSettings renderSettings = null)
        {
            // In this stub rectsProvider and renderSettings are ignored, unlike the asset, which
            // applies its render settings and draws the provider's coloured rects.
            var (w, h, bgra) = page.Read(width / page.GetPageSize().x, r => (r.GetPageWidth(), r.GetPageHeight(), r.GetImage()));
            var pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                int i = ((height - 1 - y) * h / height * w + x * w / width) * 4, a = bgra[i + 3];
                byte On(int c) => (byte)(c * a / 255 + 255 - a);
                pixels[y * width + x] = new Color32(On(bgra[i + 2]), On(bgra[i + 1]), On(bgra[i]), 255);
            }
            var texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            texture.SetPixels32(pixels);
            return texture;
        }

        public void Dispose() { }
    }
}
