// Small builders for the scene code: objects, UI elements, buttons, curves and blank assets.
using Assets.Scripts.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>Makes the scene's objects the way Unity's editor would have made them.</summary>
internal static class Make
{
    /// <summary>A GameObject under parent (or at the root) at a local position.</summary>
    public static GameObject Obj(string name, Transform parent, Vector3 localPosition = default)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }

        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>A UI GameObject (with a RectTransform) under parent; made inactive when asked.</summary>
    public static GameObject Ui(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }

        if (!active)
        {
            go.SetActive(false);
        }

        return go;
    }

    /// <summary>A text label.</summary>
    public static TMP_Text Label(Transform parent, string name, string text = "")
    {
        TextMeshProUGUI label = Ui(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        label.fontSize = 36;
        return label;
    }

    /// <summary>A UI image.</summary>
    public static Image Image(Transform parent, string name, bool active = true)
    {
        return Ui(name, parent, active).AddComponent<Image>();
    }

    /// <summary>
    /// A push button (Image + CommonButton) whose onClick calls the handlers, as the scene's
    /// button entries would.
    /// </summary>
    public static CommonButton Button(Transform parent, string name, params UnityAction[] handlers)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        CommonButton button = go.AddComponent<CommonButton>();
        button.onClick = new UnityEvent();
        foreach (UnityAction handler in handlers)
        {
            button.onClick.AddListener(handler);
        }

        return button;
    }

    /// <summary>An on/off switch with its knob, pressed part, off position, label and four faces.</summary>
    public static CommonToggle Toggle(Transform parent, string name)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        CommonToggle toggle = go.AddComponent<CommonToggle>();

        RectTransform down = (RectTransform)Ui("Down", go.transform).transform;
        RectTransform knob = (RectTransform)Ui("Knob", down).transform;
        knob.localPosition = new Vector3(40, 0, 0);
        RectTransform off = (RectTransform)Ui("OffPosition", down).transform;
        off.localPosition = new Vector3(-40, 0, 0);

        Fields.Set(toggle, "toggle", knob);
        Fields.Set(toggle, "buttonDownPart", down);
        Fields.Set(toggle, "offPosition", off);
        Fields.Set(toggle, "toggleText", Label(go.transform, name + "State", "On"));
        Fields.Set(toggle, "fadeCurve", Linear());
        Fields.Set(toggle, "showCurve", Linear());
        Fields.Set(toggle, "moveCurve", Linear());
        Fields.Set(toggle, "transitionSpeed", 4f);
        Fields.Set(toggle, "toggleOnBack", Image(down, "OnBack"));
        Fields.Set(toggle, "toggleOnFront", Image(knob, "OnFront"));
        Fields.Set(toggle, "toggleOffBack", Image(down, "OffBack"));
        Fields.Set(toggle, "toggleOffFront", Image(knob, "OffFront"));
        toggle.onClick = new BoolEvent();
        return toggle;
    }

    /// <summary>A curve through (time, value) pairs.</summary>
    public static AnimationCurve Curve(params float[] timeValue)
    {
        Keyframe[] keys = new Keyframe[timeValue.Length / 2];
        for (int i = 0; i < keys.Length; i++)
        {
            keys[i] = new Keyframe(timeValue[2 * i], timeValue[2 * i + 1]);
        }

        return new AnimationCurve(keys);
    }

    /// <summary>The straight curve from (0, 0) to (1, 1).</summary>
    public static AnimationCurve Linear()
    {
        return Curve(0f, 0f, 1f, 1f);
    }

    /// <summary>A blank material with a white "_Color".</summary>
    public static Material Material(string name)
    {
        Material material = new Material { name = name };
        material.color = Color.white;
        return material;
    }

    /// <summary>A blank mesh of that name.</summary>
    public static Mesh Mesh(string name)
    {
        return new Mesh { name = name };
    }

    /// <summary>A blank clip of that name.</summary>
    public static AudioClip Clip(string name)
    {
        return new AudioClip(name);
    }

    /// <summary>A blank sprite of that name.</summary>
    public static Sprite Sprite(string name)
    {
        return new Sprite { name = name };
    }

    /// <summary>A MeshFilter and MeshRenderer with a blank mesh and the material.</summary>
    public static MeshRenderer Renderer(GameObject go, string meshName, Material material)
    {
        return Renderer(go, Mesh(meshName), material);
    }

    /// <summary>A MeshFilter with that mesh and a MeshRenderer with that material on go.</summary>
    public static MeshRenderer Renderer(GameObject go, Mesh mesh, Material material)
    {
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = material;
        return renderer;
    }

    /// <summary>A particle system on a new child.</summary>
    public static ParticleSystem Particles(Transform parent, string name)
    {
        return Obj(name, parent).AddComponent<ParticleSystem>();
    }
}
