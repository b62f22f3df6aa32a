/*
 * Checks LaodPhoto end to end through a built scene: the logo, the three image slots, PDF pages
 * with a mask, saving to DataContainer, and the fitting helpers. Each test builds the scene with
 * Harness, starts the engine loop and steps frames. Later input is given either as Player command
 * scripts or as lines in Player.In, where a file path answers a picker and an empty line cancels
 * it. Work that finishes after a load is waited for with Harness.Until or extra frames. The logo
 * is read through LaodPhoto's static getters and the logo file in persistent storage.
 */
using System;
using System.IO;
using System.Reflection;
using OneShot.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalnorel.Global;
using Zalnorel.Tools;
using Object = UnityEngine.Object;

public class LaodPhotoTests
{
    /// <summary>
    /// Looked up again on every use, so each test reads the LaodPhoto of the scene it has just
    /// built.
    /// </summary>
    static LaodPhoto Photo => Object.FindObjectOfType<LaodPhoto>();
    static RawImage Image(Component owner, string name) => owner.transform.Find(name).GetComponent<RawImage>();
    static readonly string Cerfa = Path.Combine(Harness.Root, "stubs", "downloads", "data", "cerfa.pdf");

    static Texture2D Load(byte[] png)
    {
        // The 2x2 size is only a starting size, because LoadImage resizes the texture to the
        // decoded PNG.
        var texture = new Texture2D(2, 2);
        texture.LoadImage(png);
        return texture;
    }

    /// <summary>
    /// Needs one frame after Begin so that Start methods have run before a test touches the scene.
    /// </summary>
    static void Start(string serverUrl = null)
    {
        Harness.Build(serverUrl);
        EngineLoop.Begin();
        Harness.Frames(1);
    }

    [Fact]
    public void Start_fits_the_image_slots_to_the_panel_and_takes_the_game_managers_logo()
    {
        Harness.Build();
        // A 400x100 logo is 4:1, so it fits a 200-wide slot as 200x50 and a 100-wide mini slot as
        // 100x25.
        var logo = new Texture2D(400, 100);
        // Set before Begin, so the logo is already in place when LaodPhoto reads it on start.
        Scene.Set(Object.FindObjectOfType<GameManager>(), "logo", logo);
        EngineLoop.Begin();
        Harness.Frames(1);

        for (int i = 1; i <= 3; i++)
        {
            Assert.Same(Harness.Field<Texture2D>(Photo, "defaultTexture"), Image(Photo, "image" + i).texture);
            Assert.Equal(new Vector2(300, 300), Image(Photo, "image" + i).rectTransform.sizeDelta);
        }
        Assert.Same(logo, LaodPhoto.GetLogoTexture());
        Assert.Equal(new Vector2(200, 50), LaodPhoto.GetLogoSize());
        Assert.Same(logo, LaodPhoto.GetLogoMiniTexture());
        Assert.Equal(new Vector2(100, 25), LaodPhoto.GetLogoMiniSize());
        Assert.Same(logo, Image(Object.FindObjectOfType<Tab_DP>(), "logoImage").texture);
    }

    [Fact]
    public void A_logo_saved_by_an_earlier_run_is_capped_shown_and_saved_back()
    {
        Harness.Build();
        // A 3840x1080 file is capped to 1920x540 on load. Fitting it to width 200 gives
        // 540/1920*200 = 56.25, which the test expects as 56.
        File.Copy(Harness.Picture(3840, 1080), Harness.Persistent("LogoImageDP.png"));
        EngineLoop.Begin();
        Harness.Frames(1);

        Assert.Equal((1920, 540), (LaodPhoto.GetLogoTexture().width, LaodPhoto.GetLogoTexture().height));
        // A loaded logo also serves as the mini texture, so both getters return the same object.
        Assert.Same(LaodPhoto.GetLogoTexture(), LaodPhoto.GetLogoMiniTexture());
        Assert.Equal(new Vector2(200, 56), LaodPhoto.GetLogoSize());
        Assert.Equal(1920, Load(File.ReadAllBytes(Harness.Persistent("LogoImageDP.png"))).width);
    }

    [Fact]
    public void Change_logo_shrinks_shows_saves_and_lights_the_day_cancel_and_missing_files_change_nothing()
    {
        Start();
        // Night is set first so that the later check shows the logo change switching the lights to
        // day.
        PC.objLightConfiguration.UpdateNightMode(DayNightModeEnum.Night);
        Vector2 miniSize = default;
        // Records the size passed to the mini-logo event. It is removed in finally so the handler
        // does not leak into other tests.
        Action<Vector2, Texture2D> onMini = (size, _) => miniSize = size;
        LaodPhoto.OnChangeLogoMiniTexture += onMini;
        try
        {
            // 2400x1200 is capped to 1920x960, then fitted as 200x100 and as a 100x50 mini.
            Player.Run("click changeLogoButton\n" + Harness.Picture(2400, 1200));
            Harness.Until(() => File.Exists(Harness.Persistent("LogoImageDP.png")));
        }
        finally { LaodPhoto.OnChangeLogoMiniTexture -= onMini; }

        var logo = LaodPhoto.GetLogoTexture();
        Assert.Equal((1920, 960), (logo.width, logo.height));
        Assert.Equal(new Vector2(200, 100), LaodPhoto.GetLogoSize());
        Assert.Equal(new Vector2(100, 50), miniSize);
        Assert.Same(logo, Image(Object.FindObjectOfType<Tab_DP>(), "logoImage").texture);
        Harness.Until(() => Object.FindObjectOfType<LightConfiguration>().transform.Find("dayLights").gameObject.activeSelf);
        Assert.False(Object.FindObjectOfType<LightConfiguration>().transform.Find("nightLights").gameObject.activeSelf);

        // The first click is answered by an empty line and the second by a path that does not
        // exist. The logo must stay the same object after both.
        Player.Run("click changeLogoButton\n\nclick changeLogoButton\n/no/such/picture.png");
        Harness.Until(() => Harness.Log.ToString().Contains("LoadStandaloneImg logo:Could not find"));
        Assert.Same(logo, LaodPhoto.GetLogoTexture());
    }

    [Fact]
    public void Delete_logo_goes_back_to_the_start_mini_texture_and_saves_it()
    {
        Start();
        Player.Run("click deleteLogoButton");

        var startMini = Harness.Field<Texture2D>(Photo, "startLogoMiniTexture2D");
        Assert.Same(startMini, LaodPhoto.GetLogoTexture());
        Assert.Same(startMini, LaodPhoto.GetLogoMiniTexture());
        // After a delete, the file on disk holds exactly the start mini texture encoded as PNG.
        Assert.Equal(startMini.EncodeToPNG(), File.ReadAllBytes(Harness.Persistent("LogoImageDP.png")));
    }

    [Fact]
    public void Change_image_fits_the_picture_to_the_reference_rect_or_the_panel_and_reports_a_cancel()
    {
        Start();
        var results = new System.Collections.Generic.List<bool>();
        var refRect = (RectTransform)Photo.transform.Find("imageSizeRefRectDP7");
        // Three answers in order: a picture for image1, a picture for image2, and an empty line
        // that cancels image3.
        Player.In = new StringReader(Harness.Picture(800, 200) + "\n" + Harness.Picture(300, 600) + "\n\n");

        Photo.ChangeImage(Image(Photo, "image1"), results.Add, refRect);
        Photo.ChangeImage(Image(Photo, "image2"));
        // The cancel of image3 is reported before the image1 load finishes, so results reads false
        // and then true.
        Photo.ChangeImage(Image(Photo, "image3"), results.Add);
        Harness.Until(() => Image(Photo, "image2").texture.height == 600 && Image(Photo, "image1").texture.width == 800);

        Assert.Equal(new[] { false, true }, results);
        // 800x200 is 4:1, so in the reference rect it becomes 600x150.
        Assert.Equal(new Vector2(600, 150), Image(Photo, "image1").rectTransform.sizeDelta);
        // With no reference rect, the 300x600 picture is fitted to the panel: height bound at 300,
        // so 150x300.
        Assert.Equal(new Vector2(150, 300), Image(Photo, "image2").rectTransform.sizeDelta);
    }

    [Fact]
    public void A_pdf_page_is_rendered_masked_by_the_downloaded_mask_cropped_and_fitted()
    {
        Start();
        // Waits until the mask download has been saved, so the PDF path uses the downloaded mask
        // and not the serialized one.
        Harness.Until(() => Harness.Log.ToString().Contains("DP mask image saved"));
        bool? result = null;
        Player.In = new StringReader(Cerfa);
        Photo.LoadImageFromPDF(Image(Photo, "image1"), ok => result = ok, (RectTransform)Photo.transform.Find("imageSizeRefRectDP7"));
        Harness.Frames(2);

        Assert.True(result);
        var page = (Texture2D)Image(Photo, "image1").texture;
        // The ranges hold a page that is smaller than the full 1190x1684 render because it is
        // cropped to the mask.
        Assert.InRange(page.width, 1000, 1120);
        Assert.InRange(page.height, 1500, 1600);
        // The left-edge pixel keeps non-zero alpha and the centre stays white, which shows that
        // the mask has been applied to the page and not blanked it.
        Assert.NotEqual(0, page.GetPixel(0, page.height / 2).a);
        Assert.Equal(Color.white, page.GetPixel(page.width / 2, page.height / 2));
        Assert.Equal(400, Image(Photo, "image1").rectTransform.sizeDelta.y);
        // Fitted by height to 400, so the width follows the page ratio, checked to 3 decimal
        // places.
        Assert.Equal(400f * page.width / page.height, Image(Photo, "image1").rectTransform.sizeDelta.x, 3);
    }

    [Fact]
    public void Without_a_downloaded_mask_the_serialized_one_is_used_and_a_file_that_is_no_pdf_is_refused()
    {
        // With this server URL no mask is downloaded, so the serialized mask is used.
        Start("http://127.0.0.1:9/");
        var results = new System.Collections.Generic.List<bool>();
        // The second answer is a PNG, not a PDF, so the second load reports false.
        Player.In = new StringReader(Cerfa + "\n" + Harness.Picture(10, 10));
        Photo.LoadImageFromPDF(Image(Photo, "image1"), results.Add);
        Photo.LoadImageFromPDF(Image(Photo, "image2"), results.Add);
        Harness.Frames(2);

        Assert.Equal(new[] { true, false }, results);
        // The full page size, with no mask crop.
        Assert.Equal((1190, 1684), (Image(Photo, "image1").texture.width, Image(Photo, "image1").texture.height));
    }

    [Fact]
    public void The_mask_keeps_the_page_colour_under_the_masks_alpha()
    {
        Start();
        // The content is 3x2 and the mask is 3x1, so the single mask row covers both content rows
        // column by column.
        var content = new Texture2D(3, 2);
        content.SetPixels(new[] { Color.red, Color.black, Color.white, Color.red, Color.black, Color.white });
        var mask = new Texture2D(3, 1);
        mask.SetPixels(new[] { new Color(1, 1, 1, 0), new Color(0, 0, 0, 0.6f), new Color(0, 0, 0, 1) });

        // ApplyMask is non-public and is called by reflection, so renaming it or changing its
        // parameters breaks this test at run time.
        var masked = (Texture2D)typeof(LaodPhoto).GetMethod("ApplyMask", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(Photo, new object[] { content, mask });

        // Column 0: the page colour red is kept, and alpha 0 is taken from the mask.
        Assert.Equal(new Color(1, 0, 0, 0), masked.GetPixel(0, 1));
        // Column 1: the mask colour is discarded and only its 0.6 alpha is used.
        Assert.Equal(new Color(0, 0, 0, 0.6f), masked.GetPixel(1, 0));
        Assert.Equal(Color.white, masked.GetPixel(2, 1));
    }

    [Fact]
    public void Two_seconds_after_enable_the_pictures_without_and_with_the_pool_are_shown()
    {
        Start();
        var source = Object.FindObjectOfType<TextureSource>();
        // After 110 frames the delay has not run out yet, so the pool image is still empty.
        Harness.Frames(110);
        Assert.Null(Image(Photo, "imageWithPool").texture);

        // After 125 frames in total both textures from TextureSource are shown.
        Harness.Frames(15);
        Assert.Same(source.GetTextureWithoutPool(), Image(Photo, "imageWithoutPool").texture);
        Assert.Same(source.GetTextureWithPool(), Image(Photo, "imageWithPool").texture);
        Assert.Equal(new Vector2(400, 400), Image(Photo, "originalImageDP7").rectTransform.sizeDelta);
    }

    [Fact]
    public void Save_keeps_the_logo_the_pdf_slots_and_every_image_slot_as_png_with_their_sizes()
    {
        Start();
        Photo.Save();

        Assert.Equal(LaodPhoto.GetLogoTexture().EncodeToPNG(), DataContainer.Logo);
        Assert.Equal(DataContainer.Logo.Length, DataContainer.LogoSize);
        // The PDF and image slots still hold their starting textures, which decode back to 32
        // pixels.
        Assert.Equal(32, Load(DataContainer.PDF2).height);
        Assert.Equal(DataContainer.PDF1.Length, DataContainer.PDF1Size);
        Assert.Equal(3, DataContainer.Images.Length);
        Assert.Equal(DataContainer.Images[2].Length, DataContainer.ImageSizes[2]);
        Assert.Equal(32, Load(DataContainer.Images[0]).width);
    }

    [Fact]
    public void The_obsolete_loaders_render_a_pdf_into_its_slot_and_load_a_picture()
    {
        Start();
        int changed = 0;
        Action<int> onPdf = index => changed = index;
        LaodPhoto.OnChangePDFImage += onPdf;
        Player.In = new StringReader(Cerfa + "\n" + Harness.Picture(2000, 1000));
#pragma warning disable CS0612
        // Passes index 2, so the PDF lands in the pdf2 slot and the event reports 2.
        try { Photo.ChangePDF(2); }
        finally { LaodPhoto.OnChangePDFImage -= onPdf; }
        Photo.ChangeImageDP3(Image(Photo, "image1"));
#pragma warning restore CS0612
        Harness.Until(() => Image(Photo, "pdf2").texture.width == 600 && Image(Photo, "image1").texture?.height == 960);

        Assert.Equal(2, changed);
        // The page is rendered 600 wide, and its height follows the page ratio to 849.
        Assert.Equal(849, Image(Photo, "pdf2").texture.height);
        Assert.Equal(1920, Image(Photo, "image1").texture.width);
        // 1920x960 is 2:1, so it fits the panel as 400x200.
        Assert.Equal(new Vector2(400, 200), Image(Photo, "image1").rectTransform.sizeDelta);
    }

    [Fact]
    public void Pictures_fit_by_the_panel_ratio_or_inside_a_maximum_in_both_directions()
    {
        Start();
        var image = Image(Photo, "image1");
        // ResizeImage fits into the given box: 4:1 in 400x300 is width bound, giving 400x100, and
        // 1:2 is height bound, giving 150x300.
        Photo.ResizeImage(image, new Texture2D(800, 200), new Vector2(400, 300));
        Assert.Equal(new Vector2(400, 100), image.rectTransform.sizeDelta);
        Photo.ResizeImage(image, new Texture2D(300, 600), new Vector2(400, 300));
        Assert.Equal(new Vector2(150, 300), image.rectTransform.sizeDelta);
        // The max constraints give the same result both ways: 1000x500 becomes 400x200 (width
        // bound) and 500x1000 becomes 150x300 (height bound).
        Photo.ResizeImageWithMaxConstraints(image, new Texture2D(1000, 500), 400, 300);
        Assert.Equal(new Vector2(400, 200), image.rectTransform.sizeDelta);
        Photo.ResizeImageWithMaxConstraints(image, new Texture2D(500, 1000), 400, 300);
        Assert.Equal(new Vector2(150, 300), image.rectTransform.sizeDelta);

        // 3840x1080 inside 1920x1080 is width bound, giving 1920x540. 1000x2000 is height bound,
        // giving 540x1080.
        Assert.Equal(new Rect(0, 0, 1920, 540), ImgUtils.ResizeImagePreservingRatio(3840, 1080, 1920, 1080));
        Assert.Equal(new Rect(0, 0, 540, 1080), ImgUtils.ResizeImagePreservingRatio(1000, 2000, 1920, 1080));
    }
}
