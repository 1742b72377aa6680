using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers the scene builders share: plain objects, UI elements, and blank placeholders for the
/// art (sprites, materials, meshes, sounds) that the Unity project held.
/// </summary>
public static class SceneKit
{
    /// <summary>
    /// Unity's "UI" layer: UI objects sit on it, and the UI camera draws it.
    /// </summary>
    public const int UILayer = 5;

    private static Sprite blankSprite;
    private static Material blankMaterial;
    private static Mesh blankMesh;

    /// <summary>
    /// A blank sprite placeholder.
    /// </summary>
    public static Sprite Blank
    {
        get
        {
            if (blankSprite == null)
            {
                blankSprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
                blankSprite.name = "Blank";
            }
            return blankSprite;
        }
    }

    /// <summary>
    /// A blank material placeholder.
    /// </summary>
    public static Material BlankMaterial
    {
        get
        {
            if (blankMaterial == null)
            {
                blankMaterial = new Material(Shader.Find("Standard"));
                blankMaterial.name = "Blank";
            }
            return blankMaterial;
        }
    }

    /// <summary>
    /// A unit cube mesh placeholder.
    /// </summary>
    public static Mesh BlankMesh
    {
        get
        {
            if (blankMesh == null)
            {
                blankMesh = new Mesh();
                blankMesh.name = "Blank";
                blankMesh.vertices = new Vector3[]
                {
                    new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(0.5f, -0.5f, -0.5f), new Vector3(0.5f, 0.5f, -0.5f), new Vector3(-0.5f, 0.5f, -0.5f),
                    new Vector3(-0.5f, -0.5f, 0.5f), new Vector3(0.5f, -0.5f, 0.5f), new Vector3(0.5f, 0.5f, 0.5f), new Vector3(-0.5f, 0.5f, 0.5f),
                };
                blankMesh.triangles = new int[]
                {
                    0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4,
                    2, 3, 7, 2, 7, 6, 1, 2, 6, 1, 6, 5, 0, 4, 7, 0, 7, 3,
                };
                blankMesh.RecalculateNormals();
                blankMesh.RecalculateBounds();
            }
            return blankMesh;
        }
    }

    /// <summary>
    /// A new GameObject under parent (or at the scene root).
    /// </summary>
    public static GameObject Go(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    /// <summary>
    /// A new GameObject under parent holding component T.
    /// </summary>
    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Go(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// An inactive holder: prefabs made under it stay asleep until they are instantiated.
    /// </summary>
    public static Transform Holder(string name, Transform parent = null)
    {
        var go = Go(name, parent);
        go.SetActive(false);
        return go.transform;
    }

    /// <summary>
    /// A UI object anchored in its parent between anchorMin and anchorMax, with a size and offset.
    /// </summary>
    public static RectTransform Ui(string name, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 size = default(Vector2), Vector2 position = default(Vector2))
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.layer = UILayer;
        var rt = (RectTransform)go.transform;
        if (parent != null)
        {
            rt.SetParent(parent, false);
        }
        rt.anchorMin = anchorMin;
        rt.anchorMax = anchorMax;
        rt.sizeDelta = size;
        rt.anchoredPosition = position;
        return rt;
    }

    /// <summary>
    /// A UI object filling its parent.
    /// </summary>
    public static RectTransform Stretch(string name, Transform parent)
    {
        return Ui(name, parent, Vector2.zero, Vector2.one);
    }

    /// <summary>
    /// A UI object of the given size centred at position (pixels from the parent's centre).
    /// </summary>
    public static RectTransform Box(string name, Transform parent, float x, float y, float width, float height)
    {
        return Ui(name, parent, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(width, height), new Vector2(x, y));
    }

    /// <summary>
    /// A UI text filling its parent.
    /// </summary>
    public static Text Label(string name, Transform parent, string text = "")
    {
        var label = Stretch(name, parent).gameObject.AddComponent<Text>();
        label.text = text;
        label.raycastTarget = false;
        return label;
    }

    /// <summary>
    /// A blank UI image filling its parent.
    /// </summary>
    public static Image Picture(string name, Transform parent)
    {
        var image = Stretch(name, parent).gameObject.AddComponent<Image>();
        image.sprite = Blank;
        return image;
    }

    /// <summary>
    /// A button with a blank image at the given place; caption adds a child text.
    /// </summary>
    public static Button Button(string name, Transform parent, float x, float y, float width, float height, string caption = null)
    {
        var rt = Box(name, parent, x, y, width, height);
        var image = rt.gameObject.AddComponent<Image>();
        image.sprite = Blank;
        var button = rt.gameObject.AddComponent<Button>();
        button.targetGraphic = image;
        if (caption != null)
        {
            Label("Text", rt, caption);
        }
        return button;
    }

    /// <summary>
    /// A toggle with a blank image at the given place; caption adds a child text.
    /// </summary>
    public static Toggle Toggle(string name, Transform parent, float x, float y, float width, float height, string caption = null)
    {
        var rt = Box(name, parent, x, y, width, height);
        var image = rt.gameObject.AddComponent<Image>();
        image.sprite = Blank;
        var toggle = rt.gameObject.AddComponent<Toggle>();
        toggle.targetGraphic = image;
        if (caption != null)
        {
            Label("Text", rt, caption);
        }
        return toggle;
    }

    /// <summary>
    /// A screen-space canvas with a raycaster and a scaler for the 1080x1920 reference screen.
    /// </summary>
    public static Canvas Canvas(string name, Transform parent, Camera camera, int sortingOrder)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.layer = UILayer;
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        var canvas = go.AddComponent<Canvas>();
        canvas.renderMode = camera != null ? RenderMode.ScreenSpaceCamera : RenderMode.ScreenSpaceOverlay;
        canvas.worldCamera = camera;
        canvas.planeDistance = 1f;
        canvas.sortingOrder = sortingOrder;
        var scaler = go.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = new Vector2(1080, 1920);
        go.AddComponent<GraphicRaycaster>();
        return canvas;
    }

    /// <summary>
    /// A sound: an AudioSourceRandomizer with one blank AudioSource child.
    /// </summary>
    public static AudioSourceRandomizer Sound(string name, Transform parent)
    {
        var sound = Add<AudioSourceRandomizer>(name, parent);
        Add<AudioSource>("Source", sound.transform).playOnAwake = false;
        return sound;
    }

    /// <summary>
    /// A visible placeholder body: a blank cube mesh with a renderer.
    /// </summary>
    public static MeshRenderer Body(string name, Transform parent)
    {
        var go = Go(name, parent);
        go.AddComponent<MeshFilter>().sharedMesh = BlankMesh;
        var renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = BlankMaterial;
        return renderer;
    }
}
