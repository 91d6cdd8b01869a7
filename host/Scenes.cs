// The scenes Unity would load from scene files: the splash scene and the main scene, with the
// inspector data the jobs read. The engine stand-in fills the references a scene leaves null; each
// area's inspector data is set in its own file (Scenes.*.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
    public static void Register()
    {
        // The program reads the dates it writes day first, as on the New Zealand Windows it is built for.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo(Environment.GetEnvironmentVariable("INSPEC_CULTURE") ?? "en-NZ");
        FontSetup.Install();
        SceneManager.RegisterScene("splash", () => new GameObject("Splash", typeof(Starter)));
        SceneManager.RegisterScene("main", BuildMain);
    }

    static readonly Type[] roots =
    {
        typeof(InspecRealm), typeof(Constants), typeof(ContextOptions), typeof(ContextFramingWindow), typeof(SystemState),
        typeof(PanelController), typeof(ModalPanel), typeof(ToastPanel), typeof(UIModalDialog), typeof(PopupPanel),
        typeof(AWSBucket), typeof(RealmLocal), typeof(RealmLocalRemoteConnection), typeof(JobController),
        typeof(PrintingUtility), typeof(PDFCreator), typeof(SendGridEmailController), typeof(UIAddCalibrationReadWrite), typeof(Internet),
    };

    static void BuildMain()
    {
        foreach (var t in roots) new GameObject(t.Name, t);
        var controller = Get<PanelController>();
        controller.canvasGroup = controller.gameObject.AddComponent<CanvasGroup>(); // blocks the panels under it
        var panels = new GameObject(nameof(ContextTarget), typeof(ContextTarget)).transform;
        panels.SetParent(controller.transform);
        foreach (var t in typeof(UIPanel).Assembly.GetTypes().Where(t => typeof(UIPanel).IsAssignableFrom(t) && !t.IsAbstract).OrderBy(t => t.Name))
        {
            var panel = new GameObject(t.Name, t);
            panel.transform.SetParent(panels);
            panel.GetComponent<CanvasGroup>().EnableCanvasGroup(false); // saved hidden, as "Set Active in Editor" leaves the others
        }
        Start(); Navigation(); Accounts(); Clients(); Assets(); Calibrations(); CheckSheets(); Pdfs(); Settings(); Tasks(); Backend();
    }

    static partial void Start();
    static partial void Navigation();
    static partial void Accounts();
    static partial void Clients();
    static partial void Assets();
    static partial void Calibrations();
    static partial void CheckSheets();
    static partial void Pdfs();
    static partial void Settings();
    static partial void Tasks();
    static partial void Backend();

    /// <summary>The scene's one object with component T (inactive ones too).</summary>
    public static T Get<T>() where T : Component => (T)UnityEngine.Object.FindObjectOfType(typeof(T), true);

    /// <summary>The toolbar options a panel offers (its inspector list); the others stay hidden.</summary>
    public static List<ContextOptions.ContextOptionAvailablility> Options(params ContextOptions.ContextOption[] shown) =>
        shown.Select(o => new ContextOptions.ContextOptionAvailablility(o) { availability = ContextOptions.ContextOptionAvailablility.Availability.always }).ToList();

    /// <summary>Gives a holder's empty component fields new children of parent, as its scene data would.</summary>
    public static T Holder<T>(T holder, Component parent)
    {
        foreach (var f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            if (f.GetValue(holder) == null && typeof(Component).IsAssignableFrom(f.FieldType))
                f.SetValue(holder, Child(parent, f.FieldType.IsAbstract ? f.FieldType.Assembly.GetTypes().First(t => !t.IsAbstract && f.FieldType.IsAssignableFrom(t)) : f.FieldType, f.Name));
        return holder;
    }

    static Component Child(Component parent, Type t, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.GetComponent(t) ?? go.AddComponent(t);
    }

    /// <summary>A new child object of parent with component T.</summary>
    public static T Child<T>(Component parent, string name = null) where T : Component
    {
        return (T)Child(parent, typeof(T), name ?? typeof(T).Name);
    }

    /// <summary>A serialized field of t or of a base class, private ones too.</summary>
    public static FieldInfo Field(Type t, string name)
    {
        for (var s = t; s != null; s = s.BaseType)
            if (s.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
        throw new MissingFieldException(t.Name, name);
    }

    /// <summary>Sets a serialized field by name, as the scene data would (private ones too); returns the value.</summary>
    public static T Set<T>(object o, string name, T value)
    {
        Field(o.GetType(), name).SetValue(o, value);
        return value;
    }

    public static object Get(object o, string name) => Field(o.GetType(), name).GetValue(o);

    /// <summary>The component in o's field; one the scene left empty gets its child (named after the field) now, as the loader would.</summary>
    public static T Filled<T>(Component o, string name) where T : Component =>
        Get(o, name) is T value && value != null ? value : Set(o, name, Child<T>(o, name));

    /// <summary>A new text child of parent.</summary>
    public static TMP_Text Text(Component parent, string name, string text = "")
    {
        var t = Child<TextMeshProUGUI>(parent, name);
        t.text = text;
        return t;
    }

    /// <summary>A new button child of parent with its label (a text child "label"), if one is given.</summary>
    public static Button Button(Component parent, string name, string label = null)
    {
        var b = Child<Button>(parent, name);
        if (label != null) Text(b, "label", label);
        return b;
    }

    /// <summary>A new button child of parent drawn on its image (the Image first), with its label.</summary>
    public static Button ImageButton(Component parent, string name, string label, string labelName = "label")
    {
        var b = Child<Image>(parent, name).gameObject.AddComponent<Button>();
        Text(b, labelName, label);
        return b;
    }

    /// <summary>Gives a button the label a person reads on it: its text, or a new text child "label".</summary>
    public static TMP_Text Label(Component button, string text)
    {
        var t = button.GetComponentInChildren<TMP_Text>(true) ?? Child<TextMeshProUGUI>(button, "label");
        t.text = text;
        return t;
    }

    /// <summary>A reference the scene leaves empty ("None"): a destroyed object, which reads as null, so the
    /// scene loader leaves the field to the code that sets it.</summary>
    public static Component None(Type type)
    {
        var c = new GameObject("none").AddComponent(type);
        UnityEngine.Object.DestroyImmediate(c.gameObject);
        return c;
    }
}
