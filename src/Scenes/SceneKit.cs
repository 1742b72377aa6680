using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers the scene builders share: plain objects, UI elements, world bodies, colliders, cameras
/// and paths, and blank placeholders for the art (sprites, materials, meshes, sounds) that the
/// Unity project held.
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
                blankSprite = NewSprite("Blank");
            }
            return blankSprite;
        }
    }

    /// <summary>
    /// A new blank sprite of its own (for a look that the code tells apart from Blank).
    /// </summary>
    public static Sprite NewSprite(string name)
    {
        var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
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
    /// A UI text of the given size centred at position (pixels from the parent's centre).
    /// </summary>
    public static Text Text(string name, Transform parent, float x, float y, float width, float height, string text)
    {
        var label = Box(name, parent, x, y, width, height).gameObject.AddComponent<Text>();
        label.text = text;
        label.raycastTarget = false;
        return label;
    }

    /// <summary>
    /// A TextMeshPro UI text of the given size centred at position.
    /// </summary>
    public static TMP_Text Tmp(string name, Transform parent, float x, float y, float width, float height, string text = "")
    {
        var label = Box(name, parent, x, y, width, height).gameObject.AddComponent<TextMeshProUGUI>();
        label.text = text;
        label.raycastTarget = false;
        return label;
    }

    /// <summary>
    /// A blank UI image of the given size centred at position; hit makes it a raycast target.
    /// </summary>
    public static Image Image(string name, Transform parent, float x, float y, float width, float height, bool hit = false)
    {
        var image = Box(name, parent, x, y, width, height).gameObject.AddComponent<Image>();
        image.sprite = Blank;
        image.raycastTarget = hit;
        return image;
    }

    /// <summary>
    /// A button with a blank image at the given place; caption adds a child text, target makes a
    /// tap call target.method(argument) as a serialized listener (so prefab copies call their copy).
    /// </summary>
    public static Button Button(string name, Transform parent, float x, float y, float width, float height, string caption = null, Object target = null, string method = null, object argument = null)
    {
        var image = Image(name, parent, x, y, width, height, true);
        var button = image.gameObject.AddComponent<Button>();
        button.targetGraphic = image;
        if (caption != null)
        {
            Label("Text", image.transform, caption);
        }
        if (target != null)
        {
            button.onClick.AddPersistentListener(target, method, argument);
        }
        return button;
    }

    /// <summary>
    /// A toggle with a blank image at the given place; caption adds a child text.
    /// </summary>
    public static Toggle Toggle(string name, Transform parent, float x, float y, float width, float height, string caption = null)
    {
        var image = Image(name, parent, x, y, width, height, true);
        var toggle = image.gameObject.AddComponent<Toggle>();
        toggle.targetGraphic = image;
        if (caption != null)
        {
            Label("Text", image.transform, caption);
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
    /// A sound: an AudioSourceRandomizer with one blank AudioSource child, its Sources serialized as
    /// the scene would hold them (a copy made while asleep has them before its Awake).
    /// </summary>
    public static AudioSourceRandomizer Sound(string name, Transform parent)
    {
        var sound = Add<AudioSourceRandomizer>(name, parent);
        Add<AudioSource>("Source", sound.transform).playOnAwake = false;
        sound.Sources = sound.GetComponentsInChildren<AudioSource>(true);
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

    /// <summary>
    /// Sets t's local position and returns t.
    /// </summary>
    public static Transform Put(Transform t, float x, float y, float z)
    {
        t.localPosition = new Vector3(x, y, z);
        return t;
    }

    /// <summary>
    /// A blank box body at a local position and scale.
    /// </summary>
    public static Transform Block(string name, Transform parent, Vector3 position, Vector3 scale)
    {
        var t = Body(name, parent).transform;
        t.localPosition = position;
        t.localScale = scale;
        return t;
    }

    /// <summary>
    /// A box collider on go.
    /// </summary>
    public static BoxCollider Collider(GameObject go, Vector3 center, Vector3 size)
    {
        var box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        return box;
    }

    /// <summary>
    /// A world camera that only lends its pose to the main camera (disabled): at position (in
    /// parent space) looking at target (world space; parents here are unrotated, unscaled).
    /// </summary>
    public static Camera Cam(string name, Transform parent, Vector3 position, Vector3 target)
    {
        var cam = Add<Camera>(name, parent);
        cam.enabled = false;
        cam.fieldOfView = 60f;
        cam.transform.localPosition = position;
        cam.transform.LookAt(parent.TransformPoint(target));
        return cam;
    }

    /// <summary>
    /// A path through points (local to the new Pathing), each node facing along the path; its
    /// node distances baked as the editor's gizmo pass bakes them. A loop joins the last node to
    /// the first.
    /// </summary>
    public static Pathing Path(string name, Transform parent, bool loop, params Vector3[] points)
    {
        var path = Add<Pathing>(name, parent);
        int n = points.Length;
        var nodes = new PathNode[n];
        for (int i = 0; i < n; i++)
        {
            nodes[i] = Add<PathNode>("Node" + i, path.transform);
            nodes[i].transform.localPosition = points[i];
        }
        for (int i = 0; i < n; i++)
        {
            bool hasNext = loop || i + 1 < n;
            var next = points[(i + 1) % n];
            var prev = points[(i + n - 1) % n];
            var ahead = hasNext ? next : points[i];
            var behind = loop || i > 0 ? prev : points[i];
            nodes[i].transform.localRotation = Quaternion.LookRotation(ahead - behind);
            nodes[i].NextNodes = hasNext ? new PathNode[] { nodes[(i + 1) % n] } : new PathNode[0];
            nodes[i].Distances = hasNext ? new float[] { Vector3.Distance(points[i], next) } : new float[0];
        }
        path.EntryNodes = new PathNode[] { nodes[0] };
        path.Nodes = nodes;
        return path;
    }

    /// <summary>
    /// Sets a serialized non-public field, as a scene file sets it.
    /// </summary>
    public static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }
}
