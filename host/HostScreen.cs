// The host's part of screen and input: prints what the open panels show (texts, buttons, fields,
// dropdowns, toggles) and runs the typed commands that play the user (see README.md).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds the last render so PrintChanges only prints when the screen has changed.
/// </summary>
public class HostScreen
{
    /// <summary>
    /// Starts empty, and "show" empties it again, so the next PrintChanges always prints.
    /// </summary>
    string last = "";

    public void PrintChanges()
    {
        var now = Render();
        // An unchanged screen prints nothing, so this can be called often without flooding the
        // console.
        if (now == last) return;
        last = now;
        Console.WriteLine("---- screen ----\n" + now + "----------------");
    }

    /// <summary>What a person sees: every active object under no hidden CanvasGroup.</summary>
    public static string Render()
    {
        var sb = new StringBuilder();
        // Walks a snapshot of the roots, so a change to that list during the walk leaves this loop
        // alone.
        foreach (var root in EngineLoop.RootObjects.ToList()) Walk(root.transform, 0, sb, false);
        return sb.ToString();
    }

    // Only what lies under a shown CanvasGroup is on screen (the managers' objects are not UI).
    static void Walk(Transform t, int depth, StringBuilder sb, bool onScreen)
    {
        var go = t.gameObject;
        // activeSelf is enough because an inactive parent already ends the walk for its whole
        // subtree.
        if (!go.activeSelf) return;
        var cg = go.GetComponent<CanvasGroup>();
        // A CanvasGroup faded to zero hides itself and everything under it.
        if (cg != null && cg.alpha <= 0) return;
        // Once under a shown CanvasGroup, every descendant counts as on screen.
        onScreen |= cg != null;
        string line = onScreen ? Describe(go) : null;
        // Only printed objects indent their children, so unprinted containers add no depth.
        if (line != null) { sb.Append(' ', depth * 2).AppendLine(line); depth++; }
        // A toggle's children still print, so its label text shows under "( ) name".
        if (go.GetComponent<Selectable>() is Selectable s && !(s is Toggle)) return; // controls print their own label
        foreach (Transform c in t) Walk(c, depth, sb, onScreen);
    }

    /// <summary>
    /// Checks run in this order, so an object that has both a Button and a text prints as a button.
    /// </summary>
    static string Describe(GameObject go)
    {
        if (go.GetComponent<UIPanel>() != null) return "== " + go.name + " ==";
        if (go.GetComponent<Button>() is Button b) return $"[{go.name}] {Label(go)}{(b.interactable ? "" : " (disabled)")}";
        if (go.GetComponent<TMP_InputField>() is TMP_InputField f) return $"{{{go.name}}} = \"{f.text}\"";
        if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown d)
            return $"<{go.name}> = {(d.options.Count > d.value ? d.options[d.value].text : "")} ({string.Join(" | ", d.options.Select(o => o.text))})";
        if (go.GetComponent<Toggle>() is Toggle tg) return $"({(tg.isOn ? "x" : " ")}) {go.name}";
        // Disabled, fully transparent and blank texts are treated as not seen.
        if (go.GetComponent<TMP_Text>() is TMP_Text tx && tx.enabled && tx.color.a > 0 && !string.IsNullOrWhiteSpace(tx.text)) return "\"" + tx.text + "\"";
        return null;
    }

    /// <summary>
    /// Includes inactive children and uses the parsed text, so rich-text tags never reach a label;
    /// it is "" if no text is found.
    /// </summary>
    static string Label(GameObject go) =>
        go.GetComponentsInChildren<TMP_Text>(true).Select(t => t.GetParsedText()).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s)) ?? "";

    /// <summary>
    /// Same visibility rules as Walk, but it also enters controls; the list is in pre-order, so
    /// later entries are drawn over earlier ones.
    /// </summary>
    static IEnumerable<GameObject> Visible()
    {
        var list = new List<GameObject>();
        void Add(Transform t, bool onScreen)
        {
            if (!t.gameObject.activeSelf) return;
            var cg = t.GetComponent<CanvasGroup>();
            if (cg != null && cg.alpha <= 0) return;
            onScreen |= cg != null;
            if (onScreen) list.Add(t.gameObject);
            foreach (Transform c in t) Add(c, onScreen);
        }
        foreach (var r in EngineLoop.RootObjects.ToList()) Add(r.transform, false);
        return list;
    }

    /// <summary>Finds the visible object with component T named (or labelled) so; the last one drawn wins.</summary>
    public static T Find<T>(string name) where T : Component =>
        Pick(Visible().Select(g => g.GetComponent<T>()).Where(c => c != null).ToList(), name, c => c.gameObject);

    // NAME is the last drawn match; NAME#n the n-th (from 1) where several share a name or label.
    static T Pick<T>(List<T> all, string name, Func<T, GameObject> go) where T : class
    {
        // The hash must follow at least one character. "Save#2" gives name "Save" and n = 2. "A#x"
        // stays whole, with n = 0.
        int n = 0, hash = name.LastIndexOf('#');
        if (hash > 0 && int.TryParse(name[(hash + 1)..], out n)) name = name[..hash];
        bool Named(T c) => string.Equals(go(c).name, name, StringComparison.OrdinalIgnoreCase);
        bool Labelled(T c) => string.Equals(Label(go(c)), name, StringComparison.OrdinalIgnoreCase);
        var matches = all.Where(Named).ToList();
        // Labels are tried only when no object has that name.
        if (matches.Count == 0) matches = all.Where(Labelled).ToList();
        // An n past the matches gives null; an n of 0 or less gives the last match.
        return n > 0 ? matches.ElementAtOrDefault(n - 1) : matches.LastOrDefault();
    }

    // Points the mouse at the first character of the visible text link with that id and clicks the text.
    static void ClickLink(string id)
    {
        // The first text in draw order that holds the link wins.
        var text = Visible().Select(g => g.GetComponent<TMP_Text>()).FirstOrDefault(t => t != null && t.textInfo.linkInfo.Any(l => l.GetLinkID() == id))
            ?? throw new Exception("no link " + id);
        var link = text.textInfo.linkInfo.First(l => l.GetLinkID() == id);
        var corners = new Vector3[4];
        text.rectTransform.GetWorldCorners(corners);
        // Uses the top-left corner and assumes half a font size per character. With fontSize 20
        // and first index 4, x is left + 45 and y is one unit below the top.
        Input.SetMousePosition(new Vector2(corners[1].x + (link.linkTextfirstCharacterIndex + 0.5f) * text.fontSize * 0.5f, corners[1].y - 1));
        // The event itself carries no position; only the mouse position set above places the
        // click.
        foreach (var h in text.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData(EventSystem.current));
    }

    // Presses the pointer on the named object at the first point, drags it through the others, and lifts it.
    // "onto TARGET" instead of points: drags the object over the target (its pointer-enter) and lets go there.
    static void Drag(string name, string[] points)
    {
        var go = Pick(Visible().Where(g => g.GetComponent<IDragHandler>() != null).ToList(), name, g => g) ?? throw new Exception("nothing to drag on named " + name);
        // Applies only when there are exactly two words and the first is "onto"; the target must
        // handle pointer-enter.
        var onto = points.Length == 2 && points[0] == "onto" ? Pick(Visible().Where(g => g.GetComponent<IPointerEnterHandler>() != null).ToList(), points[1], g => g)
            ?? throw new Exception("nothing to drop on named " + points[1]) : null;
        // "onto" uses two zero points, so exactly one OnDrag runs. Otherwise each point reads as
        // invariant "x,y", e.g. "10.5,20", and at least one is needed.
        var at = onto != null ? new List<Vector2> { Vector2.zero, Vector2.zero } : points.Select(p => p.Split(','))
            .Select(p => new Vector2(float.Parse(p[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture))).ToList();
        // pointerDrag names the dragged object, so the target's handlers can see what is coming.
        PointerEventData E(Vector2 p) => new PointerEventData(EventSystem.current) { position = p, pointerDrag = go };
        // Down, begin, enter, drags, end, up: the order a real drag raises.
        go.GetComponent<IPointerDownHandler>()?.OnPointerDown(E(at[0]));
        go.GetComponent<IBeginDragHandler>()?.OnBeginDrag(E(at[0]));
        onto?.GetComponent<IPointerEnterHandler>().OnPointerEnter(E(at[0]));
        foreach (var p in at.Skip(1)) go.GetComponent<IDragHandler>().OnDrag(E(p));
        // End and up both land on the last point; with a single point no OnDrag runs.
        go.GetComponent<IEndDragHandler>()?.OnEndDrag(E(at[^1]));
        go.GetComponent<IPointerUpHandler>()?.OnPointerUp(E(at[^1]));
    }

    // Space-separated words; a word with spaces goes in quotes.
    static string[] Words(string s) =>
        System.Text.RegularExpressions.Regex.Matches(s, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();

    /// <summary>Runs one typed command; returns the seconds to wait before the next one.</summary>
    public float Run(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with "#" do nothing and ask for no wait.
        if (line.Length == 0 || line.StartsWith("#")) return 0;
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line[..sp], rest = sp < 0 ? "" : line[(sp + 1)..].Trim();
        string first = rest, tail = "";
        // A quoted first word may hold spaces: type "user name" Bob gives first "user name" and
        // tail "Bob".
        if (rest.StartsWith("\"")) { int q = rest.IndexOf('"', 1); first = rest[1..q]; tail = rest[(q + 1)..].Trim(); }
        else if (rest.IndexOf(' ') is int s2 && s2 > 0) { first = rest[..s2]; tail = rest[(s2 + 1)..]; }
        // Any failure prints "! message" and the script carries on with no wait.
        try
        {
            switch (cmd)
            {
                case "show": last = ""; PrintChanges(); break;
                // The only command that asks for a pause, e.g. "wait 1.5".
                case "wait": return float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture);
                case "quit": Application.Quit(); break;
                // Key names match case-insensitively.
                case "key": Input.PressKey(Enum.Parse<KeyCode>(rest, true)); break;
                case "click":
                    // The whole rest of the line is the name, spaces included.
                    var target = Pick(Visible().Where(g => g.GetComponent<IPointerClickHandler>() != null).ToList(), rest, g => g)
                        ?? throw new Exception("nothing to click named " + rest);
                    foreach (var h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData(EventSystem.current));
                    break;
                case "type":
                    var field = Find<TMP_InputField>(first) ?? throw new Exception("no field " + first);
                    // Selects the field, sets the text, then ends the edit; passing false rather
                    // than submit's true is the only difference from submitting.
                    field.OnSelect(null); field.text = tail; field.SimulateEndEdit(false); break;
                case "submit": (Find<TMP_InputField>(rest) ?? throw new Exception("no field " + rest)).SimulateEndEdit(true); break;
                case "pick":
                    var dd = Find<TMP_Dropdown>(first) ?? throw new Exception("no dropdown " + first);
                    // Matches the option text case-insensitively first; "pick unit 2" picks the
                    // third option only when no option reads "2".
                    int i = dd.options.FindIndex(o => string.Equals(o.text, tail, StringComparison.OrdinalIgnoreCase));
                    dd.value = i >= 0 ? i : int.Parse(tail); break;
                case "files": SFB.StandaloneFileBrowser.Enqueue(Words(rest)); break;
                case "drop": B83.Win32.UnityDragAndDropHook.Drop(Words(rest)); break;
                case "link": ClickLink(rest); break;
                case "drag": Drag(first, Words(tail)); break;
                case "date":
                    (Pick(Visible().Select(g => g.GetComponent<Bitsplash.DatePicker.DatePickerContent>()).Where(c => c != null).ToList(), first, c => c.gameObject)
                        ?? throw new Exception("no date picker " + first)).Click(DateTime.Parse(tail, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "toggle": var tg = Find<Toggle>(rest) ?? throw new Exception("no toggle " + rest); tg.isOn = !tg.isOn; break;
                default: Console.WriteLine("commands: show | click NAME | type FIELD TEXT | submit FIELD | pick DROPDOWN OPTION | link LINKID | drag NAME X,Y...|onto TARGET | date PICKER YYYY-MM-DD | toggle NAME | files PATH... | drop PATH... | key KEY | wait SECONDS | quit"); break;
            }
        }
        catch (Exception e) { Console.WriteLine("! " + e.Message); }
        // Every command except wait asks for no pause.
        return 0;
    }
}
