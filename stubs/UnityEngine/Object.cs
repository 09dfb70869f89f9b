// Stand-in for UnityEngine.Object (fake null, Instantiate, Destroy, DontDestroyOnLoad, FindObjectOfType) and ScriptableObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int ids;
        internal bool destroyed;
        internal readonly int id = ++ids;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        public override string ToString() => this ? $"{name} ({GetType().FullName})" : "null";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => id;

        // Unity's fake null: a destroyed object equals null and is false.
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Clone(original, parent, true, position, rotation);

        public static void Destroy(Object obj, float t = 0) => Engine.Destroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g && g.transform.parent == null) g.persistent = true; // like Unity, only a root object is kept
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Found(type).FirstOrDefault();

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = Found(type).ToList();
            Array array = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
            return (Object[])array;
        }

        // Objects of the scene on active GameObjects, oldest first.
        static IEnumerable<Object> Found(Type type) => Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy)
            .SelectMany(g => type == typeof(GameObject) ? new Object[] { g } : g.comps.Where(type.IsInstanceOfType).Cast<Object>());

        // A copy of a GameObject tree (or of the tree of a component, returning that component's copy) with references
        // inside the tree pointed at the copies; Awake/OnEnable run once the whole tree exists. Other objects copy their fields.
        static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)Serial.New(original.GetType());
                map[original] = copy;
                Serial.CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Engine.defer++;
            try
            {
                GameObject root = CloneTree(source, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform)) Serial.CopyFields(c, pair.Value, map);
                root.name = source.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
                if (place) { root.transform.position = position; root.transform.rotation = rotation; }
            }
            finally { Engine.defer--; }
            Engine.Flush();
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var g = new GameObject(source.name) { tag = source.tag, layer = source.layer, isStatic = source.isStatic };
            g.activeSelfField = source.activeSelf;
            map[source] = g;
            if (source.transform is RectTransform) g.ReplaceTransform(new RectTransform());
            g.transform.CopyFrom(source.transform);
            map[source.transform] = g.transform;
            foreach (Component c in source.comps)
            {
                if (c is Transform) continue;
                Component copy = g.AddComponent(c.GetType());
                map[c] = copy;
                if (copy is Behaviour b) b.enabledField = ((Behaviour)c).enabledField;
            }
            foreach (Transform child in source.transform.kids) CloneTree(child.gameObject, map).transform.Attach(g.transform);
            return g;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// Runs neither Awake nor OnEnable on the new object, unlike Unity's
        /// ScriptableObject.CreateInstance, which calls both.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serial.Defaults(so);
            return so;
        }
    }
}
