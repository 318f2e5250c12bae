// Host helpers: build GameObjects the way a Unity scene or prefab file would hold them
// (stands in for the Unity editor's scene and prefab serialization).
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

public static partial class Scenes
{
    // A plain object under parent, at local position pos (as a scene file stores it).
    public static GameObject Obj(string name, Transform parent = null, Vector3 pos = default(Vector3))
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = pos;
        return go;
    }

    // An inactive object (as a scene object saved unticked).
    public static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    // A UI object: it carries a RectTransform, as every object under a Canvas does.
    public static GameObject Ui(string name, Transform parent, Vector3 pos = default(Vector3))
    {
        GameObject go = Obj(name, parent, pos);
        if (go.GetComponent<RectTransform>() == null)
        {
            go.AddComponent<RectTransform>();
        }
        return go;
    }

    public static Text UiText(string name, Transform parent, string text = "", Vector3 pos = default(Vector3))
    {
        Text t = Ui(name, parent, pos).AddComponent<Text>();
        t.text = text;
        t.fontSize = 40;
        t.color = Color.white;
        return t;
    }

    public static Image UiImage(string name, Transform parent, Sprite sprite = null, Vector3 pos = default(Vector3))
    {
        Image img = Ui(name, parent, pos).AddComponent<Image>();
        img.sprite = sprite;
        img.color = Color.white;
        return img;
    }

    // A Button object with its Image (and optionally a label child named Text).
    public static Button UiButton(string name, Transform parent, string label = null, Vector3 pos = default(Vector3))
    {
        Image img = UiImage(name, parent, null, pos);
        Button b = img.gameObject.AddComponent<Button>();
        if (label != null)
        {
            UiText(name + "Text", b.transform, label);
        }
        return b;
    }

    public static SpriteRenderer SpriteObj(string name, Transform parent, Sprite sprite = null, Vector3 pos = default(Vector3))
    {
        SpriteRenderer sr = Obj(name, parent, pos).AddComponent<SpriteRenderer>();
        sr.sprite = sprite;
        sr.color = Color.white;
        return sr;
    }

    public static TextMesh TextMeshObj(string name, Transform parent, string text = "", Vector3 pos = default(Vector3))
    {
        TextMesh tm = Obj(name, parent, pos).AddComponent<TextMesh>();
        tm.text = text;
        tm.fontSize = 60;
        tm.color = Color.white;
        return tm;
    }

    public static AudioSource Audio(string name, Transform parent = null, string clip = null, bool loop = false)
    {
        AudioSource a = Obj(name, parent).AddComponent<AudioSource>();
        if (clip != null)
        {
            a.clip = Resources.Load<AudioClip>(clip);
        }
        a.loop = loop;
        a.volume = 1f;
        return a;
    }

    // An AudioSource added to an existing object.
    public static AudioSource AudioOn(GameObject go, string clip = null)
    {
        AudioSource a = go.AddComponent<AudioSource>();
        if (clip != null)
        {
            a.clip = Resources.Load<AudioClip>(clip);
        }
        a.volume = 1f;
        return a;
    }

    public static Sprite Spr(string path)
    {
        return Resources.Load<Sprite>(path);
    }

    // An atlas sprite by its number name ("1".."11"...).
    public static Sprite Atlas(string name)
    {
        return Resources.Load<Sprite>("Sprites/MyAtlas/Chessatlas/" + name);
    }

    // A prefab asset root (not in any scene); build its children with Obj(..., asset.transform).
    public static GameObject Asset(string name)
    {
        return Engine.CreateAsset(name);
    }

    public static BoxCollider2D Collider(GameObject go, float w = 1f, float h = 1f)
    {
        BoxCollider2D c = go.AddComponent<BoxCollider2D>();
        c.size = new Vector2(w, h);
        return c;
    }

    // A Canvas stand-in root: a UI object named Canvas (no Canvas type in the API), as a Screen
    // Space - Camera canvas: at the camera's centre, scaled to the camera's 100 pixels a unit, so
    // its children keep their pixel layout and their world points go through the camera.
    public static Transform Canvas(string name = "Canvas")
    {
        Transform canvas = Ui(name, null).transform;
        canvas.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        return canvas;
    }

    public static Camera MainCamera(string name = "Main Camera")
    {
        GameObject go = Obj(name, null, new Vector3(0f, 0f, -10f));
        return go.AddComponent<Camera>();
    }
}
