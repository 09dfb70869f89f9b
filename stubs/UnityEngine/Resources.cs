// Stand-in for UnityEngine.Resources: assets are Resources/<path>.json next to the program, a ScriptableObject
// ({"type", "fields"}) or a prefab (a GameObject tree with "components"); loaded once, kept out of the scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    /// <summary>
    /// Only Load is offered here. Unity's Resources also has LoadAll, LoadAsync, UnloadAsset and
    /// UnloadUnusedAssets.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly JsonDocumentOptions lenient = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

        public static T Load<T>(string path) where T : Object
        {
            Object asset = Load(path);
            return asset as T ?? (asset is GameObject g ? g.GetComponent<T>() : null);
        }

        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out Object asset)) return asset;
            cache[path] = null;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            JsonObject j = JsonNode.Parse(File.ReadAllText(file), null, lenient).AsObject();
            if (j["components"] == null && j["type"] != null)
            {
                Type type = FindType((string)j["type"]);
                if (type == null) return null;
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                so.name = Path.GetFileName(path);
                cache[path] = so;
                JsonUtility.Read(so, j["fields"] as JsonObject, (s, t) => Ref(s, t, null));
                return so;
            }
            var fill = new List<(Object, JsonObject)>();
            Engine.assetDepth++;
            try
            {
                GameObject root = Build(j, null, fill);
                // In Unity a prefab's root is always named after its file. Here a "name" in the
                // data overrides that, so a file Enemy.json whose root says "Boss" loads as
                // "Boss".
                if (j["name"] == null) root.name = Path.GetFileName(path);
                cache[path] = root;
                foreach (var (c, fields) in fill) JsonUtility.Read(c, fields, (s, t) => Ref(s, t, root));
                return root;
            }
            finally { Engine.assetDepth--; }
        }

        static GameObject Build(JsonObject j, Transform parent, List<(Object, JsonObject)> fill)
        {
            var g = new GameObject((string)j["name"] ?? "") { tag = (string)j["tag"] ?? "Untagged" };
            if (j["layer"] is JsonNode layer) g.layer = layer.GetValueKind() == JsonValueKind.String ? LayerMask.NameToLayer((string)layer) : (int)layer;
            if (j["active"] is JsonNode active) g.activeSelfField = (bool)active;
            if (parent != null) g.transform.Attach(parent);
            if (j["position"] is JsonObject p) g.transform.localPosition = (Vector3)JsonUtility.Parse(p, typeof(Vector3), null, null);
            if (j["rotation"] is JsonNode r) g.transform.localRotation = Quaternion.Euler(0, 0, (float)r);
            foreach (JsonNode c in j["components"] as JsonArray ?? new JsonArray())
            {
                Type type = FindType((string)c["type"]);
                if (type == null) continue;
                Component comp = g.AddComponent(type);
                if (c["enabled"] is JsonNode e && comp is Behaviour b) b.enabledField = (bool)e;
                if (c["fields"] is JsonObject f) fill.Add((comp, f));
            }
            foreach (JsonNode k in j["children"] as JsonArray ?? new JsonArray()) Build(k.AsObject(), g.transform, fill);
            return g;
        }

        // "." or "./Child/Path": inside this prefab; else another asset's path; else, for a plain asset type
        // (Sprite, AudioClip, Material ...), a blank placeholder with that name.
        static object Ref(string s, Type t, GameObject root)
        {
            if (s == "") return null;
            if (s == "." || s.StartsWith("./"))
            {
                Transform tr = root == null ? null : s == "." ? root.transform : root.transform.Find(s.Substring(2));
                return tr == null ? null : Pick(tr.gameObject, t);
            }
            Object asset = Load(s);
            if (asset is GameObject g) return Pick(g, t);
            if (asset != null) return t.IsInstanceOfType(asset) ? asset : null;
            if (t.IsAbstract || t == typeof(Object) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) || typeof(ScriptableObject).IsAssignableFrom(t))
            {
                Debug.LogWarning($"Resources: no asset '{s}' for a {t.Name}");
                return null;
            }
            string key = t.FullName + ":" + s;
            if (!cache.TryGetValue(key, out Object placeholder))
            {
                placeholder = (Object)Activator.CreateInstance(t, true);
                placeholder.name = s;
                cache[key] = placeholder;
            }
            return placeholder;
        }

        static object Pick(GameObject g, Type t) => t.IsInstanceOfType(g) ? g : typeof(Component).IsAssignableFrom(t) ? g.GetComponent(t) : null;

        // A class named in the data, found among the assemblies built on the stand-ins.
        internal static Type FindType(string name)
        {
            if (name == null) return null;
            if (types.TryGetValue(name, out Type t) && t != null) return t;
            t = Scan(name);
            if (t == null)
            {
                foreach (AssemblyName a in Assembly.GetEntryAssembly()?.GetReferencedAssemblies() ?? new AssemblyName[0])
                    try { Assembly.Load(a); } catch { }
                t = Scan(name);
            }
            if (t == null) Debug.LogError($"Resources: no class '{name}'");
            return types[name] = t;
        }

        static Type Scan(string name) => AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a == typeof(Object).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == typeof(Object).Assembly.GetName().Name))
            .SelectMany(a => a.GetTypes()).FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));

        internal static void Reset() => cache.Clear();
    }
}
