// The start: does the engine host's part (the frame loop and the scene table) and takes typed commands, one a line;
// after each it prints what changed (preferences, scene) besides what the game logged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the game from the console. Main feeds each non-blank line to Run. Run wraps Command in a
/// before-and-after comparison of PlayerPrefs and the active scene. Command acts on UI components
/// directly and advances time only through Frames.
/// </summary>
public static class Program
{
    /// <summary>
    /// Shown by help, and appended to the unknown-command reply and to Arg's missing-argument
    /// error, so a new case in Command needs its entry here.
    /// </summary>
    public const string Help = "click <object> | set <slider or dropdown> <value> | drag <object> <x> <y> | key <KeyCode> | axis <name> <value> | frames <n> | wait <seconds> | show | prefs [key] | scene | quit";

    public static void Main()
    {
        Scenes.Start();
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name + " (type help for the commands)");
        string line;
        // Stops at end of input, where ReadLine returns null, or once Engine.QuitRequested is set;
        // blank lines are skipped and the rest are trimmed before running.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0) Console.WriteLine(Run(line.Trim()));
        }
        if (!Engine.QuitRequested) Application.Quit();
    }

    // Runs one typed command; returns what it did and what changed.
    public static string Run(string line)
    {
        // Snapshots are taken before the command and again after it, so the comparison includes
        // whatever the frames it ran changed.
        Dictionary<string, string> before = Prefs();
        string scene = SceneManager.GetActiveScene().name;
        string said;
        // Runs of spaces split as one: "click   Play" gives ["click", "Play"]. The line is trimmed
        // and non-empty, so a[0] exists.
        try { said = Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
        catch (Exception e) { said = "error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message; }
        var changes = new List<string>();
        Dictionary<string, string> after = Prefs();
        // The union catches keys both added and removed, and the ordinal sort keeps the order
        // stable. A side lacking the key reads null and is printed as (none), e.g. "pref volume:
        // (none) -> 1".
        foreach (string k in after.Keys.Union(before.Keys).OrderBy(k => k, StringComparer.Ordinal))
        {
            string was, now;
            before.TryGetValue(k, out was);
            after.TryGetValue(k, out now);
            if (was != now) changes.Add("  pref " + k + ": " + (was ?? "(none)") + " -> " + (now ?? "(none)"));
        }
        if (SceneManager.GetActiveScene().name != scene) changes.Add("  scene " + scene + " -> " + SceneManager.GetActiveScene().name);
        return string.Join("\n", new[] { said }.Concat(changes));
    }

    static Dictionary<string, string> Prefs()
    {
        return PlayerPrefs.Keys.ToDictionary(k => k, PlayerPrefs.ValueText);
    }

    static string Command(string[] a)
    {
        switch (a[0])
        {
            case "click":
                GameObject go = Find(Arg(a, 1));
                if (go == null) return "no active object named " + a[1];
                if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(go);
                Button button = go.GetComponent<Button>();
                Toggle toggle = go.GetComponent<Toggle>();
                Graphic graphic = go.GetComponent<Graphic>(); // a graphic that takes no raycast takes no tap
                if (graphic != null && !graphic.raycastTarget) { button = null; toggle = null; }
                // A Button takes precedence over a Toggle on the same object; a non-interactable
                // Button falls through to the Toggle check.
                if (button != null && button.interactable) button.OnPointerClick(null);
                else if (toggle != null && toggle.interactable) toggle.OnPointerClick(null);
                else return a[1] + " is not an interactable button or toggle";
                // One frame runs after the click, so per-frame code sees its effect before the
                // reply.
                Frames(1);
                return "clicked " + a[1];
            case "set":
                GameObject widget = Find(Arg(a, 1));
                // Parsed with the invariant culture, so "0.5" reads as one half on any machine.
                // The number is parsed before the widget is checked, so a bad number is reported
                // even when the name is wrong.
                float v = float.Parse(Arg(a, 2), CultureInfo.InvariantCulture);
                Slider slider = widget == null ? null : widget.GetComponent<Slider>();
                Dropdown dropdown = widget == null ? null : widget.GetComponent<Dropdown>();
                if (slider != null && slider.interactable) slider.value = v;
                else if (dropdown != null && dropdown.interactable) dropdown.value = (int)v;
                else return "no active slider or dropdown named " + a[1];
                Frames(1);
                return "set " + a[1] + " to " + v.ToString(CultureInfo.InvariantCulture);
            case "drag":
                GameObject dragged = Find(Arg(a, 1));
                var at = new PointerEventData { position = new Vector2(float.Parse(Arg(a, 2), CultureInfo.InvariantCulture), float.Parse(Arg(a, 3), CultureInfo.InvariantCulture)) };
                // The check needs only one IDragHandler; all of them then receive the same event,
                // which carries nothing but the position.
                if (dragged == null || dragged.GetComponent<IDragHandler>() == null) return "no active draggable object named " + a[1];
                foreach (IDragHandler h in dragged.GetComponents<IDragHandler>()) h.OnDrag(at);
                Frames(1);
                return "dragged " + a[1] + " to " + at.position.x.ToString(CultureInfo.InvariantCulture) + ", " + at.position.y.ToString(CultureInfo.InvariantCulture);
            case "key":
                // Case is ignored: "key escape" parses as KeyCode.Escape.
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), Arg(a, 1), true);
                Input.PressKey(key);
                // The key is held for one frame and released for the next, so both the press and
                // the release get a frame of their own.
                Frames(1);
                Input.ReleaseKey(key);
                Frames(1);
                return "pressed " + key;
            case "axis":
                // E.g. "axis Mouse ScrollWheel 0.5": a has 4 entries, Skip(1).Take(2) gives "Mouse
                // ScrollWheel" and the value is a[3]. With "axis Horizontal 1" the name is a[1]
                // and the value is a[2].
                string axis = string.Join(" ", a.Skip(1).Take(a.Length - 2)); // a name may hold a space: Mouse ScrollWheel
                // Math.Max keeps the value index at 2 or more, so "axis Horizontal" with no value
                // fails in Arg rather than reading the name as the value.
                Input.SetAxis(axis, float.Parse(Arg(a, Math.Max(2, a.Length - 1)), CultureInfo.InvariantCulture));
                // No frame runs here, and the reply echoes the value as typed.
                return "axis " + axis + " = " + a[a.Length - 1];
            case "frames":
                int n = a.Length > 1 ? int.Parse(a[1], CultureInfo.InvariantCulture) : 1;
                Frames(n);
                return "ran " + n + " frames, game time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s";
            case "wait":
                float seconds = float.Parse(Arg(a, 1), CultureInfo.InvariantCulture);
                // Counts 60 frames to a second, rounded up: 0.5 s runs 30 frames, and 0.01 s runs
                // one.
                Frames(Mathf.CeilToInt(seconds * 60));
                return "waited " + seconds + " s, game time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s";
            case "show":
                // Only enabled Text components with non-empty text are listed, one per line, with
                // their line breaks shown as " / ".
                return string.Join("\n", UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text))
                    .Select(t => t.name + ": " + t.text.Replace("\n", " / ")));
            case "prefs":
                return string.Join("\n", (a.Length > 1 ? new[] { a[1] } : PlayerPrefs.Keys.OrderBy(k => k, StringComparer.Ordinal).ToArray())
                    .Select(k => k + " = " + PlayerPrefs.ValueText(k)));
            case "scene":
                GameObject[] roots = SceneManager.GetActiveScene().GetRootGameObjects();
                return "scene " + SceneManager.GetActiveScene().name + ": " + string.Join(", ", roots.Select(g => g.name))
                    + "\nkept across scenes: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && !roots.Contains(t.gameObject)).Select(t => t.name));
            case "quit":
                Application.Quit();
                return "quit";
            case "help":
                return Help;
            default:
                return "unknown command " + a[0] + "; " + Help;
        }
    }

    static string Arg(string[] a, int i)
    {
        if (a.Length <= i) throw new ArgumentException(a[0] + " needs more arguments; " + Help);
        return a[i];
    }

    static GameObject Find(string name)
    {
        // FindObjectsOfType skips inactive objects; when names are duplicated, the first one found
        // wins.
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
    }

    static void Frames(int n)
    {
        // Stops early once a quit is requested, so a long wait ends along with the game.
        for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Frame();
    }
}
