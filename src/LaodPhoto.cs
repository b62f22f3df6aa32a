/*
 * Lets the user pick images, logos and PDF pages from disk and fits them into Unity RawImage slots
 * while keeping their proportions. Picked files are opened through a native dialog, loaded in
 * coroutines, capped at 1920x1080 and then sized against a 4:3 reference, a reference rect or the
 * logo rects captured in Start. The current logo and logo-mini textures and sizes live in static
 * fields, so other code reads them through the static getters and the mini-logo event. The logo is
 * also written as a PNG in persistent data so that the next Start can restore it. PDF pages are
 * rendered at twice their point size, given the alpha of a mask texture and cropped to their
 * visible pixels, and Save encodes the logo, the first two PDF slots and every save-load image as
 * PNG bytes for DataContainer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using OneShot.Managers;
using Zalnorel.Global;
using Zalnorel.Tools;
using UnityEngine;
using UnityEngine.UI;
using Paroxe.PdfRenderer;

/// <summary>
/// Start must run before any resize method, because the reference sizes that those methods divide
/// by are read there.
/// </summary>
public class LaodPhoto : MonoBehaviour, ISaveLoadInterface
{
    [SerializeField] Button changeLogoButton; 
    [SerializeField] Button deleteLogoButton;
    [Space]
    [SerializeField] RawImage imageWithoutPool;
    [SerializeField] RectTransform imageWithoutPoolSizeRefrence;
    [SerializeField] RawImage imageWithPool;
    [SerializeField] RectTransform imageWithPoolSizeRefrence;
    /// <summary>
    /// Fallback PDF under StreamingAssets, opened by the PDF loader when the chosen file throws on
    /// opening.
    /// </summary>
    private string defaultPDFpath => Application.streamingAssetsPath + "/EmptyPDF";

    [Space]
    [SerializeField] private RawImage originalImageDP7;
    [SerializeField] private RectTransform imageSizeRefRectDP7;
    
    [Space]
    [SerializeField] GameObject logo;
    [SerializeField] RawImage logoMini;
    [SerializeField] RawImage pdf;
    [Space]
    [SerializeField] Texture2D startLogoTexture2D;
    [SerializeField] Texture2D startLogoMiniTexture2D;
    [SerializeField] Texture2D defaultTexture;
    /// <summary>
    /// Supplies the textures shown in the pool and no-pool previews after the delayed start.
    /// </summary>
    [SerializeField] TextureSource texSource;
    [Space]
    [SerializeField] List<RawImage> listPDFToRepalce = new List<RawImage>();
    /// <summary>
    /// Start fills at most the first three entries with defaultTexture; Save encodes every entry,
    /// so each one must then hold a Texture2D.
    /// </summary>
    [SerializeField] RawImage[] imagesToSaveLoadArray;
    
    [SerializeField] private Tab_DP tab_DP;
    
    /// <summary>
    /// Multiplier on pdfSize for the page render size: a 300x400 slot renders at 900x1200.
    /// </summary>
    private float qualityLevel = 3f; 
    /// <summary>
    /// Scratch texture for the latest loaded image; every load replaces it, so it only refers to
    /// the most recent one.
    /// </summary>
    private Texture2D _textureTemp; 
    
    /// <summary>
    /// Reference proportion for ResizeImage, set to 4:3 in Start.
    /// </summary>
    private Vector2 aspectRatio;
    /// <summary>
    /// Rect size of imageWithPool captured in Start; the two-argument ResizeImage fits into it.
    /// </summary>
    private Vector2 size;
    /// <summary>
    /// Written by both ResizeImage and ResizeLogo, so it holds whichever of them ran last.
    /// </summary>
    private Vector2 newSize;
    private Vector2 newSizeLogoMini;

    private Vector2 logoSize;
    /// <summary>
    /// Static, so the getters return the size and texture left by the last instance that resized a
    /// logo.
    /// </summary>
    private static Vector2 logoNewSize;
    private static Texture2D logoTexture;

    private Vector2 logoMiniSize;
    private static Vector2 logoMiniNewSize;
    private static Texture2D logoMiniTexture;
    
    /// <summary>
    /// Set in Start before the saved logo is read back; SaveLogoImage writes to this path.
    /// </summary>
    private string imageSaveDataPath;

    private Vector2 pdfSize;

    public static event Action <Vector2, Texture2D> OnChangeLogoTexture;
    public static event Action<Vector2, Texture2D> OnChangeLogoMiniTexture;

    /// <summary>
    /// Raised by ChangePDF with the 1-based slot index as soon as the load is started.
    /// </summary>
    public static event Action<int> OnChangePDFImage;

    public static event Action OnClearData;

    [Header("PDF Mask")]
    [SerializeField] private bool useOnlineCustomMask = true;
    [SerializeField] private Texture2D maskTexturePDF;


    /// <summary>
    /// Captures the reference sizes first, then applies the logo from GameManager if there is one,
    /// fits defaults into the first save slots, hooks the buttons, and finally lets a logo PNG
    /// saved in persistent data override all of that.
    /// </summary>
    void Start ()
    {
        aspectRatio = new Vector2(4f, 3f);
        size = imageWithPool.GetComponent<RectTransform>().rect.size;
        pdfSize = pdf.GetComponent<RectTransform>().rect.size;
        
        logoSize = logo.GetComponent<RectTransform>().rect.size;
        logoMiniSize = logoMini.GetComponent<RectTransform>().rect.size;

        // Until a texture is applied, the reported logo sizes equal the rect sizes of the logo
        // objects.
        logoNewSize = logoSize;
        logoMiniNewSize = logoMiniSize;

        // Both the logo and its mini version start from the same GameManager texture.
        if (GameManager.Instance.GetLogo() != null)
        {
            startLogoTexture2D = GameManager.Instance.GetLogo();
            startLogoMiniTexture2D = GameManager.Instance.GetLogo();
            
            ResizeLogo(startLogoTexture2D);
            ResizeLogoMini(startLogoMiniTexture2D);
            
            Debug.Log("Using saved logo from game manager");
        }
        else
        {
            Debug.Log("No logo found, using default logo.");
        }

        // When GameManager had no logo, these are the serialized default textures.
        logoTexture = startLogoTexture2D;
        logoMiniTexture = startLogoMiniTexture2D;

        // Only indices 0 to 2 get the default texture; further entries keep what the scene
        // assigned.
        for (var i = 0; i < imagesToSaveLoadArray.Length; i++)
        {
            if (i < 3)
            {
                ResizeImage(imagesToSaveLoadArray[i], defaultTexture);
            }
        }
        
        changeLogoButton.onClick.AddListener(() => ChangeLogo());
        // Deleting falls back to the start mini texture for both logo sizes and overwrites the
        // saved PNG with it, so the next Start loads that texture back.
        deleteLogoButton.onClick.AddListener(() =>
        {
            ResizeLogoMini(startLogoMiniTexture2D);
            ResizeLogo(startLogoMiniTexture2D);
            SaveLogoImage(startLogoMiniTexture2D);
        });
        
        // The saved file, when present, wins over the GameManager logo because it is applied last.
        imageSaveDataPath = Path.Combine(Application.persistentDataPath, "LogoImageDP.png");
        var tempTexture2D = LoadTextureFromFile(imageSaveDataPath);
        
        if (tempTexture2D != null)
        {
            _textureTemp = tempTexture2D;
            
            // Caps the loaded logo at 1920x1080: a ratio-preserving size is computed and passed
            // with the texture to ImgUtils.Point, then Apply uploads the pixels.
            if(_textureTemp.width > 1920 || _textureTemp.height > 1080)
            {
                Rect newSize = ImgUtils.ResizeImagePreservingRatio(_textureTemp.width, _textureTemp.height, 1920f, 1080f);
                ImgUtils.Point(_textureTemp, (int)newSize.width, (int)newSize.height, true);
                _textureTemp.Apply();
            }

            //logo
            ResizeLogo(_textureTemp);
            //logo mini
            ResizeLogoMini(_textureTemp);
            
            // Writes the capped texture back, so the file on disk holds the resized version.
            SaveLogoImage(_textureTemp);
        }
        

    }

    /// <summary>
    /// The coroutine restarts each time the component is enabled, so the previews are re-fitted
    /// after every enable.
    /// </summary>
    private void OnEnable()
    {
        StartCoroutine(WaitTillScreenshot());


    }

    /// <summary>
    /// Waits two seconds before reading from texSource; on the first enable this also means Start
    /// has already set size and aspectRatio, which the two-argument ResizeImage needs.
    /// </summary>
    IEnumerator WaitTillScreenshot()
    {
        //for setting default images at start.
        yield return new WaitForSeconds(2f);
        
        ResizeImage(imageWithoutPool, texSource.GetTextureWithoutPool(), imageWithoutPoolSizeRefrence.rect.size);
        // The DP7 image is fitted inside its reference rect with the max-constraint rule, unlike
        // the 4:3 rule used for the other two.
        ResizeImageWithMaxConstraints(originalImageDP7, texSource.GetTextureWithoutPool(), imageSizeRefRectDP7.rect.size.x, imageSizeRefRectDP7.rect.size.y);
        ResizeImage(imageWithPool, texSource.GetTextureWithPool());
    }

    /// <summary>
    /// The getters return the static values, so callers see the state left by the last ResizeLogo
    /// or ResizeLogoMini call.
    /// </summary>
    public static Vector2 GetLogoSize()
    {
        return logoNewSize;
    }
    
    public static Texture2D GetLogoTexture()
    {
        return logoTexture;
    }

    public static Vector2 GetLogoMiniSize()
    {
        return logoMiniNewSize;
    }

    public static Texture2D GetLogoMiniTexture()
    {
        return logoMiniTexture;
    }
    
    /// <summary>
    /// Reports false at once when the dialog is cancelled. With refRect the picture is fitted
    /// inside that rect's sizeDelta, otherwise against the 4:3 reference.
    /// </summary>
    public void ChangeImage(RawImage imageToReplace, Action<bool> onCompleted, RectTransform refRect = null)
    {
        string path = NativePanels.OpenFileDialog(new[] { "jpg", "jpeg", "png", "*" });

        if (!string.IsNullOrEmpty(path))
        {
            // The load coroutine reports whether the picture loaded once it has been assigned.
            StartCoroutine(LoadStandaloneImg(path, imageToReplace, refRect, onCompleted));

        }
        else
        {
            onCompleted?.Invoke(false);
        }
    }

    /// <summary>
    /// Runs the load to completion, then reports true.
    /// </summary>
    private IEnumerator WaitLoadStandaloneImage(RawImage imageToReplace, string sOpenPath, Action<bool> onCompleted)
    {
        yield return StartCoroutine(LoadStandaloneImg(sOpenPath, imageToReplace));
        onCompleted?.Invoke(true);
    }
    
    /// <summary>
    /// Same as the callback overload but with no result report and only the 4:3 fit.
    /// </summary>
    public void ChangeImage(RawImage imageToReplace)
    {
        string path = NativePanels.OpenFileDialog(new[] { "jpg", "jpeg", "png", "*" });

        if (!string.IsNullOrEmpty(path))
        {
            StartCoroutine(LoadStandaloneImg(path, imageToReplace));
        }
    }

    /// <summary>
    /// Turns the local path into a file URI so WWW can read it.
    /// </summary>
    IEnumerator LoadStandaloneImg(string path, RawImage imageToReplace, RectTransform refRect = null, Action<bool> onCompleted = null) 
    {
        Uri uri = new Uri(path);
        using (WWW www = new WWW(uri.AbsoluteUri)) 
        {
            yield return www;
            
            if (string.IsNullOrEmpty(www.error)) {

                // The 1x1 texture is only a placeholder; LoadImageIntoTexture replaces its size
                // and contents with the decoded image.
                _textureTemp = new Texture2D (1, 1);
                www.LoadImageIntoTexture (_textureTemp);

                if (_textureTemp.width > 1920 || _textureTemp.height > 1080)
                {
                    Rect newSize = ImgUtils.ResizeImagePreservingRatio(_textureTemp.width, _textureTemp.height ,1920,1080);
                    ImgUtils.Point(_textureTemp, (int) newSize.width, (int) newSize.height, true);
                    _textureTemp.Apply();
                }

                // sizeDelta matches the visible size only when the rect is not stretched by its
                // anchors.
                if (refRect != null)
                {
                    ResizeImageWithMaxConstraints(imageToReplace, _textureTemp, refRect.sizeDelta.x, refRect.sizeDelta.y);
                }
                else
                {
                    ResizeImage(imageToReplace, _textureTemp);
                }
                // The result is reported before the end-of-frame wait and the memory clean-up, so
                // callers may run while those are still pending.
                onCompleted?.Invoke(true);
                
                www.Dispose();
                yield return new WaitForEndOfFrame();
            } else {
                Debug.Log ("LoadStandaloneImg logo: " + www.error);
                onCompleted?.Invoke(false);
            }

            // Runs on success and failure alike, before leaving the using block.
            yield return MemoryController.ClearMemory();
        }
        
        // Executes after the request has been disposed, whichever branch ran.
        PC.objLightConfiguration.UpdateNightMode (DayNightModeEnum.Day);
    }

    /// <summary>
    /// Fits tex into size using 4:3 as the neutral proportion. Example with size 400x300: a
    /// 1600x900 texture gives (1600/4)/(900/3) = 1.33 &gt; 1, so width stays 400 and height becomes
    /// 300 * 300/400 = 225. A 900x1200 texture gives 0.56, so height stays 300 and width becomes
    /// 400 * 0.5625 = 225. Both sides are truncated to whole units.
    /// </summary>
    void ResizeImage(RawImage rawImage, Texture2D tex)
    {
        RectTransform rectTransform = rawImage.GetComponent<RectTransform>();
        float texAspectRatio = (tex.width / aspectRatio.x) / (tex.height / aspectRatio.y);
        if (texAspectRatio > 1.0)
        {
            newSize = new Vector2 ((int)size.x, (int)(size.y * (tex.height / aspectRatio.y) / (tex.width / aspectRatio.x)));
        }
        else
        {
            newSize = new Vector2 ((int)(size.x * (tex.width / aspectRatio.x) / (tex.height / aspectRatio.y)), (int)size.y);
        }
        rectTransform.sizeDelta = newSize;
        rawImage.texture = tex;
    }

    /// <summary>
    /// Same rule as above but against customSize and with a local newSize, leaving the shared field
    /// untouched.
    /// </summary>
    public void ResizeImage(RawImage rawImage, Texture2D tex, Vector2 customSize)
    {
        RectTransform rectTransform = rawImage.GetComponent<RectTransform>();
        float texAspectRatio = (tex.width / aspectRatio.x) / (tex.height / aspectRatio.y);
        Vector2 newSize;
        if (texAspectRatio > 1.0)
        {
            newSize = new Vector2 ((int)customSize.x, (int)(customSize.y * (tex.height / aspectRatio.y) / (tex.width / aspectRatio.x)));
        }
        else
        {
            newSize = new Vector2 ((int)(customSize.x * (tex.width / aspectRatio.x) / (tex.height / aspectRatio.y)), (int)customSize.y);
        }
        rectTransform.sizeDelta = newSize;
        rawImage.texture = tex;
    }

    /// <summary>
    /// Fits tex inside maxWidth x maxHeight, touching one side. Example with max 400x300 (ratio
    /// 1.33): a 1000x500 texture (2.0) is width-bound to 400x200, and a 500x1000 texture (0.5) is
    /// height-bound to 150x300. Unlike ResizeImage, the result is not truncated.
    /// </summary>
    public void ResizeImageWithMaxConstraints(RawImage rawImage, Texture2D tex, float maxWidth, float maxHeight)
    {
        RectTransform rectTransform = rawImage.GetComponent<RectTransform>();
        float texAspectRatio = (float)tex.width / tex.height;
        float maxAspectRatio = maxWidth / maxHeight;

        Vector2 newSize;
        if (texAspectRatio > maxAspectRatio)
        {
            // Texture is wider than max size, scale by width
            newSize = new Vector2(maxWidth, maxWidth / texAspectRatio);
        }
        else
        {
            // Texture is taller than max size, scale by height
            newSize = new Vector2(maxHeight * texAspectRatio, maxHeight);
        }

        rectTransform.sizeDelta = newSize;
        rawImage.texture = tex;
    }
    


    /// <summary>
    /// Only .pdf files are offered; a cancelled dialog reports false at once.
    /// </summary>
    public void LoadImageFromPDF(RawImage imageToReplace, Action<bool> onCompleted, RectTransform refRect = null)
    {
        string path = NativePanels.OpenFileDialog(new[] { "pdf" });

        if (!string.IsNullOrEmpty(path))
        {
            StartCoroutine(LoadAndConvertPdf(path, imageToReplace, onCompleted, refRect));
        }
        else
        {
            Debug.Log("PDF selection cancelled");
            onCompleted?.Invoke(false);
        }
    }

    private IEnumerator LoadAndConvertPdf(string path, RawImage imageToReplace, Action<bool> onCompleted, RectTransform refRect = null)
    {
        if (!File.Exists(path))
        {
            Debug.LogError("File not found at path: " + path);
        }
        else
        {
            byte[] pdfData = File.ReadAllBytes(path);
            // The file is read into memory and opened with an empty password.
            PDFDocument document = new PDFDocument(pdfData, "");

            // If you are unlucky and the PDF file does not load
            // (which could happen  because it is corrupted)
            if (document != null && document.IsValid)
            {
                // On va supposer qu'on veut rendre la première page
                using (PDFPage page = document.GetPage(0))
                {
                    // 1) Obtenir la taille de page PDF en points
                    Vector2 pageSize = page.GetPageSize(1f);

                    // 2) Définir un facteur d'échelle (ici x2)
                    float scale = 2f;
                    // Renders at twice the page size in points: a 612x792 page becomes 1224x1584
                    // pixels, and CeilToInt rounds fractional sizes up.
                    int renderWidth = Mathf.CeilToInt(pageSize.x * scale);
                    int renderHeight = Mathf.CeilToInt(pageSize.y * scale);

                    // 3) Créer notre PDFRenderer
                    PDFRenderer renderer = new PDFRenderer();

                    var settings = new PDFRenderer.RenderSettings();

                    // 4) Rendu manuel
                    Texture2D rendered = renderer.RenderPageToTexture(
                        page,
                        renderWidth,
                        renderHeight,
                        null, // ou un IPDFColoredRectListProvider si besoin
                        settings
                    );

                    // 5) Appliquer ta logique de masque / crop / etc.
                    if (rendered != null)
                    {
                        

                        // The online mask, when present and allowed, replaces maskTexturePDF for
                        // this and every later PDF load, since the serialized field is
                        // overwritten.
                        Texture2D onlineImage = GameManager.Instance.ExportDpDownloadManager.GetPdfMaskImage();

                        if (onlineImage != null && useOnlineCustomMask)
                        {
                            // Assign the online image texture to the maskTexturePDF variable
                            maskTexturePDF = onlineImage;
                            // Yields one frame before masking, only on this branch.
                            yield return null;
                        }
                        else
                        {
                            Debug.Log("Mask texture not found, proceeding with default mask.");
                        }

                        // --- APPLY MASK ---
                        Texture2D masked = ApplyMask(rendered, maskTexturePDF);
                        Debug.Log($"Masked size: {masked.width}x{masked.height}");

                        // Cropping works on the masked texture, so only pixels that the mask left
                        // with alpha above zero set the bounds.
                        Texture2D cropped = CropToVisible(masked); // crop direto do masked
                        // Frees the intermediate textures that are not the one shown.
                        if (masked != cropped) Destroy(masked);
                        // Each helper may return its input: ApplyMask returns rendered when the
                        // mask is unreadable, and CropToVisible returns masked when nothing is
                        // visible. Example: with an unreadable mask and visible content, masked
                        // equals rendered and cropped is new, so the first line destroys that
                        // texture and this check skips it.
                        if (rendered != masked && rendered != cropped) Destroy(rendered);

                        // --- APLICA NO RAWIMAGE ---
                        imageToReplace.texture = cropped;
                        // Resets the tint so the texture is shown in its own colours.
                        imageToReplace.color = Color.white;
                        
                        // Without refRect the image keeps its current rect size.
                        if (refRect != null)
                        {
                            ResizeImageWithMaxConstraints(imageToReplace, cropped, refRect.sizeDelta.x, refRect.sizeDelta.y);
                        }
                    }
                    else
                    {
                        Debug.LogError("Failed to render PDF page to texture.");
                    }

                    // Liberar recursos
                    renderer.Dispose();
                }

                // Libère le document
                document.Dispose();

                // Reports true for any valid document, after the page and the document are
                // disposed.
                onCompleted?.Invoke(true);
            }
            else
            {
                Debug.LogError("Invalid or corrupted PDF Document.");
                onCompleted?.Invoke(false);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Lê cada pixel do PDF e substitui a alpha pela alpha do mask
    /// </summary>
    Texture2D ApplyMask(Texture2D content, Texture2D mask)
    {
        // Probes readability with a single read: a non-readable mask throws, a missing mask throws
        // too, and either way the unmasked content is returned as is.
        try 
        {
            // só pra testar se o texture é readable
            mask.GetPixel(0, 0);
        }
        catch
        {
            Debug.Log("Mask texture is not readable. Enable Read/Write on the mask import settings.");
            return content;
        }

        // Builds a new RGBA32 texture the size of content; content itself is not modified.
        int width = content.width;
        int height = content.height;

        // 1) cria textura RGBA32 sem mipmaps
        Texture2D result = new Texture2D(width, height, TextureFormat.RGBA32, false);

        // prepara array de pixels
        Color[] pixels = new Color[width * height];

        for (int y = 0; y < height; y++)
        {
            // linha */height-1 → descobre em qual fração do mask estamos
            float v = (float)y / (height - 1);

            for (int x = 0; x < width; x++)
            {
                float u = (float)x / (width - 1);

                // 2) usa bilinear pra máxima suavidade
                Color mCol = mask.GetPixelBilinear(u, v);

                // **só pega o canal alfa da máscara**  
                float finalAlpha = mCol.a;

                // preserva a cor do PDF, mas aplica o novo alfa
                Color pCol = content.GetPixel(x, y);
                // Colour comes from the page and alpha only from the mask, so fully transparent
                // mask areas hide the page there.
                pCol.a = finalAlpha;

                // The row-major index matches the order SetPixels expects, bottom row first.
                pixels[y * width + x] = pCol;
            }
        }

        // aplica de uma vez só em performance + cache
        result.SetPixels(pixels);
        result.Apply();

        return result;
    }
    
    
    /// <summary>
    /// Redimensiona a textura para caber em (maxWidth x maxHeight) mantendo aspecto.
    /// Usa Graphics.Blit e filtro bilinear — suaviza e evita perda de qualidade visível.
    /// </summary>
    Texture2D ResizeTextureToMax(Texture2D source, int maxWidth, int maxHeight)
    {
        // Scales by the smaller of the two ratios so the result fits both limits. Example:
        // 4000x2000 into 1920x1080 gives min(0.48, 0.54) = 0.48 and a 1920x960 texture; each side
        // is at least 1.
        if (source == null) return null;

        int origW = source.width;
        int origH = source.height;

        // calcula escala mantendo proporção
        float scale = Mathf.Min((float)maxWidth / origW, (float)maxHeight / origH);

        int newW = Mathf.Max(1, Mathf.RoundToInt(origW * scale));
        int newH = Mathf.Max(1, Mathf.RoundToInt(origH * scale));

        // cria RenderTexture temporária com alpha
        RenderTexture rt = RenderTexture.GetTemporary(newW, newH, 0, RenderTextureFormat.ARGB32);
        GL.Clear(clearDepth: true, clearColor: true, backgroundColor: Color.clear);
        // Blit aplica filtro da textura de origem (recomendo source.filterMode = FilterMode.Bilinear)
        Graphics.Blit(source, rt);

        // lê o RT pra uma Texture2D com alpha
        RenderTexture prevActive = RenderTexture.active;
        RenderTexture.active = rt;

        Texture2D resized = new Texture2D(newW, newH, TextureFormat.RGBA32, false);
        resized.ReadPixels(new Rect(0, 0, newW, newH), 0, 0);
        resized.Apply();

        resized.wrapMode = TextureWrapMode.Clamp;
        resized.filterMode = FilterMode.Bilinear;
        resized.anisoLevel = 1;

        // volta e libera
        RenderTexture.active = prevActive;
        // The temporary render texture goes back to Unity's pool once its pixels are copied.
        RenderTexture.ReleaseTemporary(rt);

        return resized;
    }
    

    /// <summary>
    /// Percorre todos os pixels da textura e devolve um Texture2D recortado
    /// contendo a menor área de alfa &gt; 0.
    /// </summary>
    Texture2D CropToVisible(Texture2D src)
    {
        // 1) leia tudo de uma vez
        Color32[] cols = src.GetPixels32();
        // Finds the bounding box of the pixels with non-zero alpha and copies it out. Example: on
        // a 10x10 texture with visible pixels only in x 2..5 and y 3..7, the result is 4x5.
        int w = src.width, h = src.height;

        // 2) inicializa extremos invertidos
        int minX = w, minY = h, maxX = -1, maxY = -1;

        for (int y = 0; y < h; y++)
        {
            int row = y * w;
            for (int x = 0; x < w; x++)
            {
                if (cols[row + x].a != 0)
                {
                    if (x < minX) minX = x;
                    if (x > maxX) maxX = x;
                    if (y < minY) minY = y;
                    if (y > maxY) maxY = y;
                }
            }
        }

        // se não achou nada, devolve original
        if (maxX < minX || maxY < minY)
            return src;

        // 3) crop direto com GetPixels32
        int cw = maxX - minX + 1;
        int ch = maxY - minY + 1;

        Texture2D cropped = new Texture2D(cw, ch, TextureFormat.RGBA32, false);
        Color32[] dest = new Color32[cw * ch];

        for (int yy = 0; yy < ch; yy++)
        {
            // Source rows are offset by minY and columns by minX within the full-width pixel
            // array.
            int srcRow = (minY + yy) * w;
            int dstRow = yy * cw;
            for (int xx = 0; xx < cw; xx++)
            {
                dest[dstRow + xx] = cols[srcRow + (minX + xx)];
            }
        }

        cropped.SetPixels32(dest);
        cropped.Apply();
        return cropped;
    }
    
    
    
    /// <summary>
    /// Picks an image and loads it with the 4:3 fit, without the callback or reference-rect
    /// options.
    /// </summary>
    [Obsolete]
     public void ChangeImageDP3(RawImage imageToReplace)
     {
         string path = NativePanels.OpenFileDialog(new[] { "jpg", "jpeg", "png", "*" });

         if (!string.IsNullOrEmpty(path))
         {
             StartCoroutine(LoadStandaloneImgDP3(path, imageToReplace));
         }
     }
     /// <summary>
     /// Same load, cap and 4:3 fit as LoadStandaloneImg, without reporting a result.
     /// </summary>
     [Obsolete]
     IEnumerator LoadStandaloneImgDP3(string path, RawImage imageToReplace) 
     {
         Uri uri = new Uri(path);
         using (WWW www = new WWW(uri.AbsoluteUri)) 
         {
             yield return www;
             
             if (string.IsNullOrEmpty(www.error)) {

                 _textureTemp = new Texture2D (1, 1);
                 www.LoadImageIntoTexture (_textureTemp);

                 if (_textureTemp.width > 1920 || _textureTemp.height > 1080)
                 {
                     Rect newSize = ImgUtils.ResizeImagePreservingRatio(_textureTemp.width, _textureTemp.height ,1920,1080);
                     ImgUtils.Point(_textureTemp, (int) newSize.width, (int) newSize.height, true);
                     _textureTemp.Apply();
                 }
                 ResizeImage(imageToReplace, _textureTemp);
                 
                 www.Dispose();
                 yield return new WaitForEndOfFrame();
             } else {
                 Debug.Log ("LoadStandaloneImg logo:" + www.error);
             }

             yield return MemoryController.ClearMemory();
         }
     }
     
     /// <summary>
     /// index is 1-based, so index 1 targets listPDFToRepalce[0]. The event fires right after the
     /// load starts, before the page texture is assigned.
     /// </summary>
     [Obsolete]
    public void ChangePDF(int index)
     {
         string path = NativePanels.OpenFileDialog(new[] { "pdf", "*" });

         if (!string.IsNullOrEmpty(path))
         {
             StartCoroutine(LoadStandalonePDF(path, listPDFToRepalce[index - 1]));
             OnChangePDFImage?.Invoke(index);
         }
     }

     [Obsolete]
     private IEnumerator LoadStandalonePDF(string path, RawImage imageToReplace) 
     {
         Uri uri = new Uri(path);
         using (WWW www = new WWW(uri.AbsoluteUri)) 
         {
             yield return www;
             
             if (string.IsNullOrEmpty(www.error)) {

                 PDFDocument document;
                 try
                 {
                     document = new PDFDocument(path, "");    // If you don't know the password of the pdf file,
                                                                         // put an empty string instead
                                                                         // If you are unlucky and the PDF file does not load
                                                                         // (which could happen  because it is corrupted)
                 }
                 catch
                 {
                     // A document that throws on opening is replaced by the bundled empty PDF, so
                     // the slot still gets a page.
                     document = new PDFDocument(defaultPDFpath, "");
                 }

                 var page = document.GetPage(0);
                 var renderer = new PDFRenderer();
                 // The render size scales the slot size by qualityLevel rather than using the
                 // page's own size.
                 var texture = renderer.RenderPageToTexture(page, (int)(pdfSize.x * qualityLevel), (int)(pdfSize.y * qualityLevel));
                 renderer.Dispose();
                 page.Dispose();
                 document.Dispose();
                 
                 texture.filterMode = FilterMode.Bilinear;
                 // Bilinear filtering and anisotropic level 8 smooth the rendered page when it is
                 // shown scaled.
                 texture.anisoLevel = 8;
                 imageToReplace.texture = texture;
                 
                 www.Dispose();
                 yield return new WaitForEndOfFrame();
             } else {
                 Debug.Log ("LoadStandalonePDF logo:" + www.error);
             }

             yield return MemoryController.ClearMemory();
         }

         PC.objLightConfiguration.UpdateNightMode (DayNightModeEnum.Day);
     }

     /// <summary>
     /// A cancelled dialog does nothing; a chosen file starts the logo load.
     /// </summary>
     public void ChangeLogo()
     {
         string path = NativePanels.OpenFileDialog(new[] { "jpg", "jpeg", "png", "*" });

         if (!string.IsNullOrEmpty(path))
         {
             StartCoroutine(LoadStandaloneLogo(path));
         }
     }

     IEnumerator LoadStandaloneLogo(string path) 
     {
         Uri uri = new Uri(path);
         using (WWW www = new WWW(uri.AbsoluteUri)) 
         {
             yield return www;
             
             if (string.IsNullOrEmpty(www.error)) {

                 _textureTemp = new Texture2D (1, 1);
                 www.LoadImageIntoTexture (_textureTemp);

                 if (_textureTemp.width > 1920 || _textureTemp.height > 1080)
                 {
                     Rect newSize = ImgUtils.ResizeImagePreservingRatio(_textureTemp.width, _textureTemp.height ,1920,1080);
                     ImgUtils.Point(_textureTemp, (int) newSize.width, (int) newSize.height, true);
                     _textureTemp.Apply();
                 }
                
                 
                 // Both logo sizes are refreshed from the same texture, and the saved PNG is
                 // overwritten so the next Start restores this logo.
                 ResizeLogo (_textureTemp);
                 ResizeLogoMini (_textureTemp);
                 SaveLogoImage(_textureTemp);
                 
                 www.Dispose();
                 yield return new WaitForEndOfFrame();
             } else {
                 Debug.Log ("LoadStandaloneImg logo:" + www.error);
             }

             yield return MemoryController.ClearMemory();
         }
         
         PC.objLightConfiguration.UpdateNightMode (DayNightModeEnum.Day);
     }

     /// <summary>
     /// Fits tex into logoSize while keeping the texture's proportions. Example: a 200x100 logo
     /// rect and an 800x200 texture give (800/200)/(200/100) = 2 &gt; 1, so width stays 200 and
     /// height becomes 100 * 2 / 4 = 50.
     /// </summary>
     void ResizeLogo(Texture2D tex)
     {
         float texAspectRatio = (tex.width / logoSize.x) / (tex.height / logoSize.y);
         
         if (texAspectRatio > 1.0)
         {
             newSize = new Vector2 ((int)logoSize.x, (int)(logoSize.y * (tex.height / logoSize.y) / (tex.width / logoSize.x)));
         }
         else
         {
             newSize = new Vector2 ((int)(logoSize.x * (tex.width / logoSize.x) / (tex.height / logoSize.y)), (int)logoSize.y);
         }

         // Publishes through the static fields, then asks tab_DP to refresh so that views reading
         // them update.
         logoNewSize = newSize;
         logoTexture = tex;

         tab_DP.RefreshLogoImages();
     }

     /// <summary>
     /// Writes tex as PNG to imageSaveDataPath, replacing any earlier file; a null texture writes
     /// nothing. Textures in other formats are first copied into an RGBA32 texture through
     /// GetPixels, which needs tex to be readable.
     /// </summary>
     void SaveLogoImage(Texture2D tex)
     {
         if (tex != null)
         {
             // Verifica se a textura está no formato RGBA32
             if (tex.format != TextureFormat.RGBA32 && tex.format != TextureFormat.ARGB32)
             {
                 // Cria uma nova textura no formato RGBA32
                 Texture2D convertedTex = new Texture2D(tex.width, tex.height, TextureFormat.RGBA32, false);
                 convertedTex.SetPixels(tex.GetPixels());
                 convertedTex.Apply();
                 tex = convertedTex;
             }
             
             byte[] bytes = tex.EncodeToPNG();
             File.WriteAllBytes(imageSaveDataPath, bytes);
             Debug.Log("Texture logo saved to " + imageSaveDataPath);
         }
     }

     private Texture2D LoadTextureFromFile(string filePath)
     {
         if (File.Exists(filePath))
         {
             byte[] bytes = File.ReadAllBytes(filePath);
             // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded file.
             Texture2D tex = new Texture2D(2, 2);
             tex.LoadImage(bytes);
             Debug.Log("Texture logo loaded from " + filePath);
             return tex;
         }
         else
         {
             Debug.Log("File logo not found at " + filePath);
             return null;
         }
     }

     /// <summary>
     /// Same fit as ResizeLogo but against logoMiniSize; it then raises OnChangeLogoMiniTexture
     /// with the new size and texture instead of refreshing tab_DP.
     /// </summary>
     void ResizeLogoMini(Texture2D tex)
     {
         float texAspectRatio = (tex.width / logoMiniSize.x) / (tex.height / logoMiniSize.y);
         
         if (texAspectRatio > 1.0)
         {
             newSizeLogoMini = new Vector2 ((int)logoMiniSize.x, (int)(logoMiniSize.y * (tex.height / logoMiniSize.y) / (tex.width / logoMiniSize.x)));
         }
         else
         {
             newSizeLogoMini = new Vector2 ((int)(logoMiniSize.x * (tex.width / logoMiniSize.x) / (tex.height / logoMiniSize.y)), (int)logoMiniSize.y);
         }

         logoMiniNewSize = newSizeLogoMini;
         logoMiniTexture = tex;
         
         OnChangeLogoMiniTexture?.Invoke(newSizeLogoMini, tex);
     }

    /// <summary>
    /// Encodes the logo, the first two PDF slots and every save-load image to PNG, and hands each
    /// byte array with its length to DataContainer; each of these textures must be a Texture2D.
    /// </summary>
    public void Save()
    {
        var logoByte = logoTexture.EncodeToPNG();
        DataContainer.SetLogo(logoByte.Length, logoByte);
        
        var pdf1Byte = (listPDFToRepalce[0].texture as Texture2D).EncodeToPNG();
        DataContainer.SetPDF1(pdf1Byte.Length, pdf1Byte);
        
        var pdf2Byte = (listPDFToRepalce[1].texture as Texture2D).EncodeToPNG();
        DataContainer.SetPDF2(pdf2Byte.Length, pdf2Byte);

        // The two arrays are parallel: imageCountArray[i] is the byte length of
        // imageBytesArray[i].
        byte[][] imageBytesArray = new byte[imagesToSaveLoadArray.Length][];
        int[] imageCountArray = new int[imagesToSaveLoadArray.Length];

        for (var i = 0; i < imagesToSaveLoadArray.Length; i++)
        {
            Texture2D tex = imagesToSaveLoadArray[i].texture as Texture2D;
            // Each texture is passed through DeCompress before EncodeToPNG.
            tex.DeCompress();
            
            var imageByte = tex.EncodeToPNG();
            imageBytesArray[i] = imageByte;
            imageCountArray[i] = imageByte.Length;
        }
        DataContainer.SetImages(imageCountArray, imageBytesArray);
    }

    public void Load()
    {
    }

    public void Clear()
    {
    }

}
