// Stand-in for the Unity player loop: the host calls Engine.Frame() once a frame and Engine.Reset() for a fresh start;
// messages go by reflection to the most-derived declaration; Awake/OnEnable/OnDisable/OnDestroy follow activation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static event Action OnFixedStep, OnFrameEnd, OnReset;
        public static bool QuitRequested { get; internal set; }

        internal const int FixedPhase = 2, UpdatePhase = 4, EndPhase = 6, LastPhase = 7;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Behaviour> pending = new List<Behaviour>();
        static readonly List<(MonoBehaviour target, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<(Object target, double due)> destroys = new List<(Object, double)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int frame, phase = LastPhase, defer, assetDepth;
        internal static bool inFrame;

        public static void Frame()
        {
            frame++;
            inFrame = true;
            try
            {
                phase = 0;
                Flush();
                for (bool again = true; again;) // objects made by a Start also start this frame
                {
                    again = false;
                    foreach (Behaviour b in behaviours.ToArray())
                        if (b.live && !b.started)
                        {
                            b.started = again = true;
                            if (Call(b, "Start") is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
                        }
                }
                // FixedUpdate runs at most once a frame here, and not at all while timeScale is 0;
                // Unity runs it as many times as whole fixed timesteps have passed, which can be
                // none or several in one frame.
                if (Time.timeScale > 0)
                {
                    phase = 1;
                    Each("FixedUpdate");
                    Raise(OnFixedStep);
                    Coroutine.Run(phase = FixedPhase);
                }
                phase = 3;
                Each("Update");
                Coroutine.Run(phase = UpdatePhase);
                RunInvokes();
                phase = 5;
                Each("LateUpdate");
                Coroutine.Run(phase = EndPhase);
                phase = LastPhase;
                RunDestroys();
                SceneManager.Step();
                Raise(OnFrameEnd);
            }
            finally { inFrame = false; phase = LastPhase; }
            Time.Advance();
        }

        // Everything goes (kept objects too, ended as Destroy ends them); time, scene, assets and the stand-ins' state start over.
        public static void Reset()
        {
            foreach (GameObject g in objects.Where(g => !g.destroyed && g.transform.parent == null).ToList()) DestroyNow(g);
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                foreach (Component c in g.comps) c.destroyed = true;
            }
            objects.Clear(); behaviours.Clear(); pending.Clear(); invokes.Clear(); destroys.Clear(); Coroutine.all.Clear();
            frame = defer = assetDepth = 0;
            QuitRequested = false;
            Time.Reset();
            SceneManager.Reset();
            Resources.Reset();
            Application.Reset();
            Raise(OnReset);
            PlayerPrefs.Load();
        }

        static void Raise(Action a)
        {
            try { a?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void Each(string message)
        {
            foreach (Behaviour b in behaviours.ToArray()) if (b.live && b.started) Call(b, message);
        }

        internal static void Broadcast(string message, params object[] args)
        {
            foreach (Behaviour b in behaviours.ToArray()) if (b.live) Call(b, message, args);
        }

        // The first class up from `type` that declares a method `name` taking `argCount` arguments (the rest optional).
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name, argCount), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && Fits(x.GetParameters(), argCount))
                    .OrderBy(x => x.GetParameters().Length >= argCount ? 0 : 1).FirstOrDefault();
            return methods[(type, name, argCount)] = m;
        }

        static bool Fits(ParameterInfo[] ps, int n) => ps.Length == 0 || ps.Length >= n && ps.Skip(n).All(p => p.IsOptional);

        internal static object Call(object target, string name, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), name, args.Length);
            return m == null ? null : Invoke(target, m, args);
        }

        // Like Unity, an exception in a script is logged and the loop goes on.
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            ParameterInfo[] ps = m.GetParameters();
            var a = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                Type t = ps[i].ParameterType;
                object v = i < args.Length ? args[i] : ps[i].DefaultValue;
                a[i] = v != null && !t.IsInstanceOfType(v) && v is IConvertible && t.IsPrimitive ? Convert.ChangeType(v, t) : v;
            }
            try { return m.Invoke(target, a); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // Awake (once) and OnEnable (if enabled) for a behaviour whose object is active; held back while a scene
        // is built or a tree instantiated, then sent by Flush once it is complete.
        internal static void Wake(Behaviour b)
        {
            if (defer > 0) { pending.Add(b); return; }
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabledField && !b.live && !b.destroyed && b.go.activeInHierarchy) { b.live = true; Call(b, "OnEnable"); }
        }

        internal static void Flush()
        {
            while (defer == 0 && pending.Count > 0)
            {
                Behaviour[] list = pending.ToArray();
                pending.Clear();
                foreach (Behaviour b in list) if (!b.destroyed && b.go.activeInHierarchy) Wake(b);
            }
        }

        // The object's activeInHierarchy changed to `on`: wake its behaviours, or disable them and stop their coroutines.
        internal static void SetLive(GameObject g, bool on)
        {
            if (!g.inScene) return;
            foreach (Component c in g.comps.ToArray())
            {
                if (!(c is Behaviour b)) continue;
                if (on) { if (g.activeInHierarchy) Wake(b); continue; }
                if (b.live) { b.live = false; Call(b, "OnDisable"); }
                if (b is MonoBehaviour mb) Coroutine.Stop(mb, x => true);
            }
            foreach (Transform k in g.transform.kids.ToArray()) if (k.gameObject.activeSelf) SetLive(k.gameObject, on);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time) => invokes.Add((target, method, Time.now + time));

        static void RunInvokes()
        {
            double now = Time.now + 1e-9;
            var due = invokes.Where(i => i.due <= now).OrderBy(i => i.due).ToList();
            invokes.RemoveAll(i => i.due <= now);
            foreach (var (target, method, _) in due)
            {
                if (!target) continue;
                MethodInfo m = Find(target.GetType(), method, 0);
                if (m != null && m.GetParameters().Length == 0) Invoke(target, m, Array.Empty<object>());
                else Debug.LogError($"Trying to Invoke method: {target.GetType().Name}.{method} couldn't be called.");
            }
        }

        internal static void Destroy(Object target, float t)
        {
            if (target is not null) destroys.Add((target, Time.now + t));
        }

        static void RunDestroys()
        {
            for (List<Object> due = Due(); due.Count > 0; due = Due())
                foreach (Object o in due) DestroyNow(o);
            Sweep();
        }

        static List<Object> Due()
        {
            double now = Time.now + 1e-9;
            var due = destroys.Where(d => d.due <= now).Select(d => d.target).ToList();
            destroys.RemoveAll(d => d.due <= now);
            return due;
        }

        static void Sweep()
        {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        // OnDisable then OnDestroy to the behaviours that had them coming, then the objects are gone (fake null).
        static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                var tree = new List<GameObject>();
                Collect(g, tree);
                Kill(tree.SelectMany(x => x.comps).ToList());
                foreach (GameObject x in tree) x.destroyed = true;
                g.transform.Detach();
            }
            else if (o is Component c)
            {
                // Destroying a Transform is skipped without a word here; Unity refuses it too but
                // logs an error saying to destroy the GameObject instead.
                if (c is Transform) return;
                Kill(new List<Component> { c });
                c.go.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Collect(GameObject g, List<GameObject> tree)
        {
            tree.Add(g);
            foreach (Transform k in g.transform.kids) Collect(k.gameObject, tree);
        }

        static void Kill(List<Component> comps)
        {
            foreach (Component c in comps) if (c is Behaviour b && b.live) { b.live = false; Call(b, "OnDisable"); }
            foreach (Component c in comps) if (c is Behaviour b && b.awoken) Call(b, "OnDestroy");
            foreach (Component c in comps) c.destroyed = true;
        }

        // Scene change: every root object not kept by DontDestroyOnLoad is destroyed now.
        internal static void Unload()
        {
            RunDestroys(); // what was destroyed before the load goes first, as at a frame's end
            foreach (GameObject g in objects.Where(g => !g.destroyed && g.transform.parent == null && !g.persistent).ToList()) DestroyNow(g);
            Sweep();
        }
    }
}
