/*
 * Drives Tab_DP1 through Player command scripts and checks the page UI against it. The page covers
 * its caption, the scale dropdown shared with GeoLocationView, the background toggle between map
 * and custom picture, the movable circle and the shapes placed inside PdfInnerRect. Each test
 * builds a fresh scene and runs an empty script so the page has started. Later clicks, drags, key
 * presses and file answers go through Player.Run. Screen positions in the scripts are in a
 * 1920x1080 space, as the point-of-view and pool positions show.
 */
using System.IO;
using System.Linq;
using OneShot.Mode2d.GeoLocation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class Tab_DP1Tests
{
    static Tab_DP1 Page => Object.FindObjectOfType<Tab_DP1>();
    static GameObject Named(string name) => Harness.Named<Transform>(name).gameObject;
    /// <summary>
    /// The inactive circle is included, so the lookup still works after the toggle hides it.
    /// </summary>
    static Transform Circle => Object.FindObjectsOfType<MovableObjectScript>(true)[0].transform;
    static ShapeDP[] Shapes => Object.FindObjectOfType<PdfInnerRect>().GetComponentsInChildren<ShapeDP>();
    /// <summary>
    /// Reads an input field if one has that name, and otherwise a plain text.
    /// </summary>
    static string Text(string name) => Harness.Named<TMP_InputField>(name)?.text ?? Harness.Named<TMP_Text>(name).text;

    static void Start(string serverUrl = null)
    {
        Harness.Build(serverUrl);
        Player.Run("");
    }

    [Fact]
    public void The_typed_caption_shows_under_the_page_and_the_bottom_text_can_be_set()
    {
        Start();
        Player.Run("type inputFieldText Piscine 8x4");
        Assert.Equal("Piscine 8x4", Text("textFromInputField"));

        Page.SetBottomText("Plan");
        Assert.Equal("Plan", Page.GetBottomText());
        Assert.Equal("Plan", Text("textFromInputField"));
    }

    [Fact]
    public void The_dp0_button_clicks_the_map_canvass_dp0_button()
    {
        Start();
        int clicks = 0;
        // A listener is added to the map canvas's own button, so the count shows that the page
        // forwards its click there.
        Object.FindObjectOfType<Mode2D_mapCanvas>().transform.Find("dp0Button").GetComponent<Button>().onClick.AddListener(() => clicks++);
        Player.Run("click dp0Button");
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void The_circle_shows_hides_and_drags_but_not_while_adding_nor_from_inside_the_open_scale_list()
    {
        Start();
        Player.Run("click circleToggle");
        Assert.False(Circle.gameObject.activeSelf);
        Player.Run("click circleToggle\nclick bgImageToggle\nclick dp1ScaleDropdown");
        Assert.True(Circle.gameObject.activeSelf);
        // The open dropdown's Viewport is the only exception rect, so a drag that starts inside
        // the open list does not move the circle.
        Assert.Equal("Viewport", Circle.GetComponent<MovableObjectScript>().exceptionRects.Single().name);
        Player.Run("drag 1060 690 1060 500");
        Assert.Equal(new Vector3(100, 100), Circle.localPosition);

        Player.Run("select dp1ScaleDropdown 2\ndrag 1060 640 1160 600");
        Assert.Equal(new Vector3(200, 60), Circle.localPosition);
        // In add mode the drag is not applied to the circle, so it stays at (200, 60).
        Player.Run("click addCircleButton\ndrag 1160 600 1000 600");
        Assert.Equal(new Vector3(200, 60), Circle.localPosition);
    }

    [Fact]
    public void The_background_toggle_switches_map_and_custom_picture_which_the_loaders_fill_unless_cancelled()
    {
        // With this server URL nothing is downloaded, so the page starts in automatic map mode.
        Start("http://127.0.0.1:9/");
        Assert.True(Named("mapRawImage").activeSelf && Page.IsAutoDpImageMode);
        Assert.False(Named("customRawImage").activeSelf || Named("dp1ScaleDropdown").activeSelf);

        // Both loaders are cancelled by empty answers, which must leave the toggle on and the map
        // shown.
        Player.Run("click changeImageButton\n\nclick changeImageFromPDFButton\n");
        Assert.True(Page.GetBgImageToggleValue());

        Player.Run("click changeImageButton\n" + Harness.Picture(300, 600));
        Harness.Until(() => Harness.Named<RawImage>("customRawImage").texture != null);
        Assert.False(Page.GetBgImageToggleValue() || Page.IsAutoDpImageMode);
        Assert.True(Named("customRawImage").activeSelf && Named("dp1ScaleDropdown").activeSelf);
        Assert.False(Named("mapRawImage").activeSelf);
        // The 300x600 picture keeps its 1:2 ratio at 400x800.
        Assert.Equal(new Vector2(400, 800), ((RectTransform)Named("customRawImage").transform).sizeDelta);

        // Toggled off again first, so a custom picture stays shown and the PDF page replaces it at
        // its full width of 1190.
        Player.Run("click bgImageToggle\nclick changeImageFromPDFButton\n" + Path.Combine(Harness.Root, "stubs/downloads/data/cerfa.pdf"));
        Assert.False(Page.GetBgImageToggleValue());
        Assert.Equal(1190, Harness.Named<RawImage>("customRawImage").texture.width);
    }

    [Fact]
    public void The_cadastre_button_opens_the_downloaded_address_and_nothing_without_the_file()
    {
        // Without the downloaded csv, the button opens no address at all.
        Start("http://127.0.0.1:9/");
        Player.Run("click cadastreLinkButton");
        Assert.DoesNotContain("OpenURL", Harness.Log.ToString());

        Start();
        // Waits until the csv has been saved, because the address comes from it.
        Harness.Until(() => Harness.Log.ToString().Contains("DP csv saved"));
        Player.Run("click cadastreLinkButton");
        Assert.Contains("OpenURL: https://cadastre.example/parcelle", Harness.Log.ToString());
    }

    [Fact]
    public void The_scale_list_sets_the_scale_and_header_which_with_the_map_rect_follow_on_enable()
    {
        Start();
        var geo = Object.FindObjectOfType<GeoLocationView>();
        var dropdown = Harness.Named<TMP_Dropdown>("dp1ScaleDropdown");
        Assert.Equal(geo.GetDp1ScaleDropDownValues(), dropdown.options.Select(o => o.text));
        // The dropdown starts at index 2 with the same options as GeoLocationView, and the map
        // rect starts at 640x640.
        Assert.Equal(2, dropdown.value);
        Assert.Equal(new Vector2(640, 640), ((RectTransform)Named("mapRawImage").transform).sizeDelta);

        Player.Run("click bgImageToggle\nselect dp1ScaleDropdown 4");
        Assert.Equal(10000, geo.GetCurrentDp1Scale());
        Assert.EndsWith("Echelle: 1/10000</size>", Text("headerText"));

        // The scale is changed behind the page's back. Only the disable and enable cycle makes the
        // header follow it, to 1/500.
        geo.OnDp1ScaleValueChanged(0);
        var page = Page.gameObject;
        page.SetActive(false);
        page.SetActive(true);
        Assert.EndsWith("Echelle: 1/500</size>", Text("headerText"));
    }

    [Fact]
    public void The_echelle_toggle_shows_and_hides_the_size_marker()
    {
        Start();
        Player.Run("click echelleToggle");
        Assert.False(Named("echelleSizeObject").activeSelf || Page.GetToggleEchelleValue());
        Page.SetToggleEchelleValue(true);
        Assert.True(Named("echelleSizeObject").activeSelf && Page.GetToggleEchelleValue());
    }

    [Fact]
    public void An_add_button_places_one_shape_of_its_colour_selected_with_its_panel_and_a_click_outside_ends_adding()
    {
        Start();
        Player.Run("click redRectangleButton\nclick addRectangleButton\nmouse 720 405");

        var shape = Shapes.Single();
        Assert.Equal(ShapeType.Rectangle, shape.shapeType);
        // The shape is placed at the clicked point, takes the red picked before the add, and is
        // selected with its properties panel.
        Assert.Equal(new Vector3(720, 405), shape.transform.position);
        Assert.Equal(Color.red, shape.GetComponent<Image>().color);
        Assert.Same(shape, Page.GetSelectedShape());
        Assert.True(shape.transform.Find("selectionFrame").gameObject.activeSelf);
        Assert.True(Named("RectangleShapeSelectUi").transform.Find("propertiesPanel").gameObject.activeSelf);
        Assert.Equal("80", Text("widthInputField"));

        Player.Run("mouse 800 300\nclick addCircleButton\nmouse 100 100\nmouse 900 300");
        // The first click outside the page ends adding and deselects. The add mode started after
        // it is then ended by a click outside as well, so only one shape exists.
        Assert.Single(Shapes);
    }

    [Fact]
    public void Clicks_select_and_deselect_shapes_keys_move_and_delete_them_and_a_pool_is_only_deselected()
    {
        Start();
        // Escape deselects the new line.
        Player.Run("click addLineButton\nmouse 720 405\nkey Escape");
        var line = Shapes.Single();
        Assert.Null(Page.GetSelectedShape());

        // Choosing a colour while a shape is selected recolours that shape. The click at 1720 990
        // does not deselect it.
        Player.Run("mouse 720 405\nclick blackCircleButton\nmouse 1720 990");
        Assert.Same(line, Page.GetSelectedShape());
        Assert.Equal(Color.black, line.GetComponent<Image>().color);
        Assert.Equal("4", Text("thicknessInputField"));

        // Each arrow press moves by 0.2: 5 presses up give +1 (405 to 406) and 10 presses left
        // give -2 (720 to 718).
        Player.Run("key UpArrow 5\nkey LeftArrow 10");
        Assert.Equal(718, line.transform.position.x, 2);
        Assert.Equal(406, line.transform.position.y, 2);
        Player.Run("mouse 700 200");
        Assert.Null(Page.GetSelectedShape());

        // A pool at normalised (0.5, 0.3) sits at 960x324 on screen, which is where the script
        // clicks.
        var pool = Object.FindObjectOfType<PdfInnerRect>().SpawnShape(ShapeType.Pool, Color.white, new Vector3(0.5f, 0.3f), false);
        // Delete removes the selected line but not the pool, which Escape only deselects.
        Player.Run("mouse 960 324\nkey Delete\nmouse 718 406\nkey Delete\nkey Escape");
        Assert.Same(pool, Shapes.Single());
        Assert.Null(Page.GetSelectedShape());
    }

    [Fact]
    public void The_panels_show_the_values_they_are_given()
    {
        Start();
        Page.UpdateRectangleUIData(8, 4.5f, true);
        Page.UpdateCircleUIData(2.25f);
        Page.UpdateMeasureArrowUIData("12 m");
        Page.UpdatePointDeVueUiData("PDV 1");

        Assert.Equal(new[] { "8", "4.5", "2.25", "12 m", "PDV 1" },
            new[] { "widthInputField", "lengthInputField", "diameterInputField", "lengthText", "valueText" }.Select(Text));
    }

    [Fact]
    public void Saved_points_of_view_come_back_at_their_position_and_angle()
    {
        Start();
        // Each position is three floats stored as bytes, in normalised page coordinates.
        var data = new[] { (0.5f, 0.5f, 30f), (0.25f, 0.75f, 90f) }.Select(p => new DataContainer.PointOfViewData
        {
            position = new[] { p.Item1, p.Item2, 0f }.SelectMany(System.BitConverter.GetBytes).ToArray(),
            angle = p.Item3,
        }).ToArray();
        Page.SpawnPointOfViewShapes(data);

        var shapes = Page.GetPointOfViewShapes();
        // (0.5, 0.5) maps to 960x540 and (0.25, 0.75) maps to 480x810.
        Assert.Equal(new[] { new Vector3(960, 540), new Vector3(480, 810) }, shapes.Select(s => s.transform.position));
        Assert.Equal(90f, shapes[1].transform.rotation.eulerAngles.z, 3);
    }

    [Fact]
    public void Save_and_clear_the_custom_picture_caption_and_toggles()
    {
        Start();
        // Before any custom picture is set, the stored bytes are a single byte.
        Assert.Single(Page.GetCustomImageBytes());
        Assert.Same(Harness.Named<RawImage>("pdfImg"), Page.GetPdf());

        // Setting a texture turns the background toggle off, hides the map and fits 1200x400 to
        // 600x200. The bytes are the PNG of that texture.
        Page.SetBgImageTexture(new Texture2D(1200, 400));
        Assert.False(Page.GetBgImageToggleValue() || Named("mapRawImage").activeSelf);
        Assert.Equal(new Vector2(600, 200), ((RectTransform)Named("customRawImage").transform).sizeDelta);
        var png = new Texture2D(1, 1);
        png.LoadImage(Page.GetCustomImageBytes());
        Assert.Equal(1200, png.width);

        Page.SetCircleToggleValue(false);
        Page.SetBottomText("x");
        // Clear empties the picture and caption and sets the circle and background toggles back
        // on.
        Page.Clear();
        Assert.Null(Harness.Named<RawImage>("customRawImage").texture);
        Assert.Equal("", Page.GetBottomText());
        Assert.True(Page.GetCircleToggleValue() && Circle.gameObject.activeSelf && Page.GetBgImageToggleValue());

        // Turning the toggle off after Clear still shows the now empty custom picture.
        Page.SetBgImageToggleValue(false);
        Assert.True(Named("customRawImage").activeSelf);
    }
}
