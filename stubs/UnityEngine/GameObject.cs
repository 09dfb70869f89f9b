// Stand-in for UnityEngine.GameObject: components, hierarchy activation, tags, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>(); // the Transform first
        internal readonly bool inScene; // false for the assets Resources loads
        internal bool activeSelfField = true, persistent;
        Transform tr;

        /// <summary>
        /// Any string is taken as a tag here, while Unity throws when a tag is set that is not
        /// defined in its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            inScene = Engine.assetDepth == 0;
            tr = new Transform { go = this };
            comps.Add(tr);
            if (inScene) Engine.objects.Add(this);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (tr.parentT == null || tr.parentT.go.activeInHierarchy);
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was != activeInHierarchy) Engine.SetLive(this, value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) ReplaceTransform(new RectTransform());
                return tr;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Serial.Defaults(c);
            c.go = this;
            comps.Add(c);
            if (inScene && c is Behaviour b)
            {
                Engine.behaviours.Add(b);
                if (activeInHierarchy) Engine.Wake(b);
            }
            return c;
        }

        // A UI object's Transform is a RectTransform: it takes the old one's place, values and children.
        internal void ReplaceTransform(Transform t)
        {
            t.go = this;
            t.CopyFrom(tr);
            t.parentT = tr.parentT;
            if (t.parentT != null) t.parentT.kids[t.parentT.kids.IndexOf(tr)] = t;
            t.kids.AddRange(tr.kids);
            foreach (Transform k in t.kids) k.parentT = t;
            comps[0] = tr = t;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in comps) if (c is T t) return t;
            return default;
        }

        internal Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

        // As in Unity, the InChildren/InParent searches skip inactive objects unless asked (InChildren always searches
        // the object it is called on).
        public T GetComponentInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive, true);

        T InChildren<T>(bool includeInactive, bool self)
        {
            if (self || includeInactive || activeInHierarchy)
                foreach (Component c in comps) if (c is T t) return t;
            foreach (Transform k in tr.kids)
            {
                T found = k.go.InChildren<T>(includeInactive, false);
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy) found.AddRange(comps.OfType<T>());
            foreach (Transform k in tr.kids) k.go.Collect(found, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (GameObject g = this; g != null; g = g.tr.parentT?.go)
                if (g.activeInHierarchy)
                    foreach (Component c in g.comps) if (c is T t) return t;
            return default;
        }

        // Calls the method on every component that declares it (extra optional parameters take their defaults).
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            object[] args = value == null ? Array.Empty<object>() : new[] { value };
            bool found = false;
            // The stub sends the message even when the object is inactive; Unity sends no message
            // to an inactive object.
            foreach (Component c in comps.ToArray())
            {
                var m = Engine.Find(c.GetType(), methodName, args.Length);
                if (m == null) continue;
                found = true;
                Engine.Invoke(c, m, args);
            }
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        static IEnumerable<GameObject> Live => Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy);

        // An active object by name, or by path ("Root/Child/Grandchild") from a root object.
        public static GameObject Find(string name)
        {
            if (!name.Contains('/')) return Live.FirstOrDefault(g => g.name == name);
            string[] parts = name.TrimStart('/').Split('/', 2);
            foreach (GameObject g in Live.Where(g => g.tr.parentT == null && g.name == parts[0]))
            {
                Transform t = parts.Length == 1 ? g.tr : g.tr.Find(parts[1]);
                if (t != null && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }

        /// <summary>
        /// An undefined tag gives null here, or an empty array from FindGameObjectsWithTag; Unity
        /// throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Live.FirstOrDefault(g => g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Live.Where(g => g.tag == tag).ToArray();
    }
}
