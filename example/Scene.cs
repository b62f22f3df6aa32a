using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using OneShot.Managers;
using OneShot.Mode2d.GeoLocation;
using OneShot.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds what the Unity scene holds: a Canvas with its camera and raycaster, an EventSystem and one object for each
/// of the project's components, whose empty serialized references are then filled as the scene would fill them.
/// Nothing runs until the player starts.
/// </summary>
public static class Scene
{
    public static void Build(string serverUrl, string persistentDataPath)
    {
        EngineLoop.Reset();
        Application.persistentDataPath = persistentDataPath;

        var canvas = new GameObject("Canvas", typeof(Canvas), typeof(GraphicRaycaster));
        var canvasRect = (RectTransform)canvas.transform;
        canvasRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        canvasRect.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
        canvas.GetComponent<Canvas>().worldCamera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
        new GameObject("EventSystem", typeof(EventSystem));

        var manager = new GameObject("GameManager", typeof(GameManager), typeof(ExportDpDownloadManager));
        Add<LibraryImageButton>(canvas, typeof(Image), typeof(Button));
        Add<UIRotateConstant>(canvas);
        Add<SetTextM>(canvas);
        Add<SetLogoInfoText>(canvas);
        var photo = Add<LaodPhoto>(canvas);
        var tabDp = Add<Tab_DP>(canvas);
        Add<TextureSource>(canvas);
        Add<LightConfiguration>(canvas);

        // The DP1 page: the page area where shapes go (screen x 660 to 1260, y 140 to 940), the movable circle, the
        // map objects, one shape prefab of each type under an inactive holder and a side panel for each shape type.
        // The circle comes first, so that it takes a press before the page's Update does, as a drag from the event
        // system would.
        Place(Add<MovableObjectScript>(canvas, typeof(Image)), 100, 100, 120, 120);
        var dp1 = Add<Tab_DP1>(canvas);
        ((RectTransform)dp1.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        Add<GeoLocationView>(canvas);
        Add<GeoMapUiController>(canvas);
        Add<Mode2D_mapCanvas>(canvas);
        ((RectTransform)Add<PdfInnerRect>(dp1.gameObject).transform).sizeDelta = new Vector2(600, 800);
        var prefabs = new GameObject("ShapePrefabs");
        prefabs.SetActive(false);
        foreach (var type in Enum.GetValues<ShapeType>())
        {
            var shape = (ShapeDP)Add(type switch
            {
                ShapeType.Rectangle or ShapeType.Circle or ShapeType.Pool => typeof(StandardShape),
                ShapeType.Line or ShapeType.MeasureArrow => typeof(LineShape),
                ShapeType.Text => typeof(ReSizableInputTextRect),
                _ => typeof(ShapeDP),
            }, prefabs, typeof(Image));
            shape.name = type + "Shape";
            shape.shapeType = type;
            ((RectTransform)shape.transform).sizeDelta = type is ShapeType.Line or ShapeType.MeasureArrow ? new Vector2(120, 4) : new Vector2(80, 40);
            if (type == ShapeType.PointOfView) shape.gameObject.AddComponent<PointOfViewObject>();
        }
        var panelTypes = new[] { typeof(RectangleShapeSelectUi), typeof(CircleShapeSelectUi), typeof(LineShapeSelectUi),
            typeof(DP2_TextInputHolder), typeof(MeasureArrowSelectUi), typeof(PointOfViewSelectUI) };
        for (int i = 0; i < panelTypes.Length; i++)
        {
            var type = (ShapeType)i;
            var panel = Place(Add(panelTypes[i], canvas), 760, 450 - i * 150, 360, 140);
            Set(panel, "shapeType", type);
            var buttons = new GameObject(type + "Buttons", typeof(UiButton));
            buttons.transform.SetParent(panel.transform);
            Set(panel, "addButton", Place(Button(buttons, "add" + type + "Button"), -120, 0, 80, 40));
            Set(panel, "colorButtons", new[] { Color.red, Color.black }.Select((color, n) =>
            {
                var button = Place(Button(buttons, (n == 0 ? "red" : "black") + type + "Button"), n * 60, 0, 40, 40);
                button.GetComponent<Image>().color = color;
                return button;
            }).ToArray());
        }

        foreach (var component in Object.FindObjectsOfType<MonoBehaviour>(true)) Fill(component);

        // No company logo is set in this scene.
        Set(manager.GetComponent<GameManager>(), "logo", null);

        // The picture panels: two PDF slots holding a page each, three image slots, one logo image on the DP pages.
        Set(photo, "listPDFToRepalce", Enumerable.Range(1, 2).Select(i => Image(photo, "pdf" + i, 200, 283, Blank())).ToList());
        Set(photo, "imagesToSaveLoadArray", Enumerable.Range(1, 3).Select(i => Image(photo, "image" + i, 400, 300, null)).ToArray());
        Set(tabDp, "logoImages", new[] { Image(tabDp, "logoImage", 200, 100, null) });
        foreach (var (field, width, height) in new[] { ("imageWithPool", 400, 300), ("imageWithPoolSizeRefrence", 400, 300),
                     ("imageWithoutPool", 400, 300), ("imageWithoutPoolSizeRefrence", 400, 300), ("originalImageDP7", 600, 400),
                     ("imageSizeRefRectDP7", 600, 400), ("pdf", 200, 283), ("logo", 200, 100), ("logoMini", 100, 50) })
            ((RectTransform)photo.transform.Find(field)).sizeDelta = new Vector2(width, height);

        // Buttons the inspector wires to LaodPhoto's other public loaders.
        RawImage Slot(string name) => photo.transform.Find(name).GetComponent<RawImage>();
        Button(photo, "loadImage1Button", () => photo.ChangeImage(Slot("image1")));
#pragma warning disable CS0612
        Button(photo, "changePdf1Button", () => photo.ChangePDF(1));
        Button(photo, "changePdf2Button", () => photo.ChangePDF(2));
        Button(photo, "changeImageDP3Button", () => photo.ChangeImageDP3(Slot("originalImageDP7")));
#pragma warning restore CS0612

        // The DP1 page's hand-set parts: hidden panels and cursor, the scale list above the circle (it opens over
        // it), the map image, the custom picture's frame.
        foreach (var panel in Object.FindObjectsOfType<SelectUiBase>(true)) panel.transform.Find("propertiesPanel").gameObject.SetActive(false);
        dp1.transform.Find("mouseIconImage").gameObject.SetActive(false);
        Place(dp1.transform.Find("dp1ScaleDropdown"), 100, 250, 160, 30).gameObject.AddComponent<EventTrigger>();
        Place(Object.FindObjectOfType<GeoMapUiController>().transform.Find("mapImage"), 0, 0, 640, 640);
        Place(dp1.transform.Find("customRawImageRect"), 0, 0, 600, 800);

        // Both mirrors of each list point at the download server, same paths.
        var downloads = manager.GetComponent<ExportDpDownloadManager>();
        foreach (var field in typeof(ExportDpDownloadManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                     .Where(f => f.FieldType == typeof(List<string>)))
        {
            var urls = (List<string>)field.GetValue(downloads);
            for (int i = 0; i < urls.Count; i++) urls[i] = serverUrl.TrimEnd('/') + new Uri(urls[i]).AbsolutePath;
        }
    }

    static T Add<T>(GameObject parent, params Type[] with) where T : Component => (T)Add(typeof(T), parent, with);

    static Component Add(Type type, GameObject parent, params Type[] with)
    {
        var go = new GameObject(type.Name, with.Append(type).ToArray());
        go.transform.SetParent(parent.transform);
        return go.GetComponent(type);
    }

    /// <summary>
    /// Sets the local position and size of the component's rect.
    /// </summary>
    static T Place<T>(T component, float x, float y, float width, float height) where T : Component
    {
        var rect = (RectTransform)component.transform;
        rect.localPosition = new Vector3(x, y);
        rect.sizeDelta = new Vector2(width, height);
        return component;
    }

    /// <summary>
    /// Fills each empty serialized reference: a project type gets the scene's object of that type (an array or list
    /// all of them); a UI or engine type a new child object named after the field; a texture or sprite a blank
    /// placeholder.
    /// </summary>
    static void Fill(MonoBehaviour component)
    {
        for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsPublic && !field.IsDefined(typeof(SerializeField))) continue;
                var value = field.GetValue(component);
                var many = field.FieldType.IsArray || field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>);
                var element = field.FieldType.IsArray ? field.FieldType.GetElementType() : many ? field.FieldType.GetGenericArguments()[0] : field.FieldType;
                if (!typeof(Object).IsAssignableFrom(element) || (many ? value != null && ((ICollection)value).Count > 0 : (Object)value != null)) continue;
                if (element.Assembly == typeof(GameManager).Assembly)
                {
                    var found = Object.FindObjectsOfType<MonoBehaviour>(true).Where(element.IsInstanceOfType).ToArray();
                    if (!many) field.SetValue(component, found.FirstOrDefault());
                    else if (field.FieldType.IsArray)
                    {
                        var array = Array.CreateInstance(element, found.Length);
                        Array.Copy(found, array, found.Length);
                        field.SetValue(component, array);
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(field.FieldType);
                        foreach (var item in found) list.Add(item);
                        field.SetValue(component, list);
                    }
                }
                else if (many) continue;
                else if (element == typeof(Texture2D) || element == typeof(Texture)) field.SetValue(component, Blank());
                else if (element == typeof(Sprite)) field.SetValue(component, Sprite.Create(Blank(), new Rect(0, 0, 32, 32), Vector2.zero));
                else
                {
                    var child = new GameObject(field.Name);
                    child.transform.SetParent(component.transform);
                    field.SetValue(component, element == typeof(GameObject) ? child
                        : child.GetComponent(element) ?? child.AddComponent(element));
                }
            }
        }
    }

    static Button Button(object parent, string name, UnityEngine.Events.UnityAction onClick = null)
    {
        var button = new GameObject(name, typeof(Image), typeof(Button)).GetComponent<Button>();
        button.transform.SetParent(((parent as Component)?.gameObject ?? (GameObject)parent).transform);
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static RawImage Image(Component parent, string name, float width, float height, Texture texture)
    {
        var image = new GameObject(name, typeof(RawImage)).GetComponent<RawImage>();
        image.transform.SetParent(parent.transform);
        image.rectTransform.sizeDelta = new Vector2(width, height);
        image.texture = texture;
        return image;
    }

    /// <summary>
    /// A blank, opaque white picture.
    /// </summary>
    public static Texture2D Blank(int width = 32, int height = 32)
    {
        var texture = new Texture2D(width, height);
        texture.SetPixels32(Enumerable.Repeat(new Color32(255, 255, 255, 255), width * height).ToArray());
        return texture;
    }

    /// <summary>
    /// Sets a serialized field by hand, as the scene's inspector does.
    /// </summary>
    public static void Set(object component, string field, object value)
    {
        FieldInfo info = null;
        for (var type = component.GetType(); info == null; type = type.BaseType)
            info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        info.SetValue(component, value);
    }
}
