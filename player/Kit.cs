// Helpers for the scene table: objects and UI made as a Unity scene would hold them, and the filling of the references
// a scene leaves empty: an object of that type the scene already holds, else a blank placeholder named after the field.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Kit
{
    /// <summary>
    /// Only components from the game's own assembly are filled, and Fields reads base types only
    /// while they stay in it.
    /// </summary>
    static readonly Assembly game = typeof(GameManager).Assembly;
    /// <summary>
    /// Holds prefab copies (GameObjects) and (component, field name) pairs that Fill must leave
    /// alone; it is cleared at the end of each Fill.
    /// </summary>
    static readonly HashSet<object> kept = new HashSet<object>();

    public static GameObject Obj(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    public static T Obj<T>(string name, Transform parent = null) where T : Component
    {
        return Obj(name, parent, typeof(T)).GetComponent<T>();
    }

    // A UI object: its Transform is a RectTransform.
    public static GameObject UI(string name, Transform parent = null, params Type[] components)
    {
        GameObject go = Obj(name, parent);
        // Adding a RectTransform replaces the plain Transform, so it goes on before the other
        // components.
        go.AddComponent<RectTransform>();
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    public static T UI<T>(string name, Transform parent = null) where T : Component
    {
        return UI(name, parent, typeof(T)).GetComponent<T>();
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        Text t = UI<Text>(name, parent);
        t.text = text;
        return t;
    }

    // A button whose onClick calls what the scene wired to it.
    public static Button Button(string name, Transform parent, UnityAction onClick = null)
    {
        Button b = UI(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    // A hidden popup: its message text first (the code writes the first Text), then a confirm and a cancel button.
    public static GameObject Warning(string name, Transform parent, UnityAction confirm, UnityAction cancel)
    {
        GameObject panel = UI(name, parent, typeof(Image));
        Text(name + "Text", panel.transform);
        Button(name + "Confirm", panel.transform, confirm);
        Button(name + "Cancel", panel.transform, cancel);
        // The panel is hidden after its children are made; they stay active themselves, so showing
        // the panel shows them all.
        panel.SetActive(false);
        return panel;
    }

    // The scene's main camera (tag MainCamera).
    public static Camera Camera(string name = "Main Camera")
    {
        Camera cam = Obj<Camera>(name);
        cam.tag = "MainCamera";
        cam.orthographicSize = 5;
        return cam;
    }

    // A canvas (UI root) and the scene's EventSystem.
    public static Transform Canvas(string name = "Canvas")
    {
        // One EventSystem per scene: a second canvas reuses the one already found.
        if (UnityEngine.Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>() == null)
            Obj<UnityEngine.EventSystems.EventSystem>("EventSystem");
        return UI(name, null, typeof(Canvas)).transform;
    }

    // A copy of a Resources prefab in the scene.
    public static GameObject Spawn(string path, Transform parent = null)
    {
        var prefab = Resources.Load<GameObject>(path);
        if (prefab == null) throw new ArgumentException("no prefab " + path + " in Resources");
        GameObject go = UnityEngine.Object.Instantiate(prefab, parent);
        // Instantiate gives the copy a (Clone) suffix, so the prefab's own name is put back.
        go.name = prefab.name;
        kept.Add(go); // a prefab's empty references stay empty, as in Unity
        return go;
    }

    // References the scene leaves empty (Unity's "None"), which Fill passes by.
    public static void None(Component c, params string[] fields)
    {
        // Tuples compare by value, so Fill's check with the same component and name matches.
        foreach (string f in fields) kept.Add((c, f));
    }

    // Every empty object reference of the game's components in the active scene gets the one object of its type the
    // scene holds, else a blank placeholder (kept under an inactive root, so it gets no messages and is never found).
    public static void Fill()
    {
        GameObject[] roots = SceneManager.GetActiveScene().GetRootGameObjects();
        // true includes inactive objects, such as a manager switched off until its references are
        // set.
        Component[] all = roots.SelectMany(r => r.GetComponentsInChildren<Component>(true)).ToArray();
        GameObject blank = null;
        foreach (Component c in all.Where(c => c != null && c.GetType().Assembly == game && !InPrefab(c)))
            foreach (FieldInfo f in Fields(c.GetType()))
            {
                Type t = f.FieldType;
                object value = null;
                // ReferenceEquals, not Unity's ==, so a destroyed object still counts as set.
                // ScriptableObject fields and abstract types are skipped, and fields marked by
                // None stay empty.
                if (!ReferenceEquals(f.GetValue(c), null) || typeof(ScriptableObject).IsAssignableFrom(t) || t.IsAbstract || kept.Contains((c, f.Name))) continue;
                if (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject))
                {
                    // A GameObject field never takes an existing object; it always gets a
                    // placeholder.
                    Component[] same = t == typeof(GameObject) ? new Component[0] : all.Where(x => x != null && t.IsInstanceOfType(x)).ToArray();
                    // An existing object is reused only when exactly one exists: two BaseManagers,
                    // or any Text, get a placeholder instead.
                    if (same.Length == 1 && (t.Assembly == game || t == typeof(Camera))) value = same[0];
                    else
                    {
                        // Made once per Fill, on first need, and inactive so the placeholders
                        // under it never wake.
                        if (blank == null) { blank = Obj("(blank)"); blank.SetActive(false); }
                        GameObject go = t.Namespace == "UnityEngine.UI" || t == typeof(RectTransform) ? UI(f.Name, blank.transform) : Obj(f.Name, blank.transform);
                        // Transform and RectTransform fields take the object's own transform,
                        // which cannot be added twice.
                        value = t == typeof(GameObject) ? go : t == typeof(Transform) || t == typeof(RectTransform) ? go.transform : (object)go.AddComponent(t);
                    }
                }
                else if (typeof(UnityEngine.Object).IsAssignableFrom(t) && t != typeof(UnityEngine.Object))
                {
                    var asset = (UnityEngine.Object)Activator.CreateInstance(t, true);
                    asset.name = f.Name;
                    value = asset;
                }
                if (value != null) f.SetValue(c, value);
            }
        // Marks from None and Spawn hold for this one Fill only.
        kept.Clear();
    }

    static bool InPrefab(Component c)
    {
        for (Transform t = c.transform; t != null; t = t.parent) if (kept.Contains(t.gameObject)) return true;
        return false;
    }

    // The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].
    static FieldInfo[] Fields(Type type)
    {
        var list = new List<FieldInfo>();
        for (Type t = type; t != null && t.Assembly == game; t = t.BaseType)
            list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                    && typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)));
        return list.ToArray();
    }
}
