// Stand-in for UnityEngine.JsonUtility, and the field rules it shares with Instantiate and the Resources loader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        internal static readonly JsonSerializerOptions Compact = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping },
            Pretty = new JsonSerializerOptions(Compact) { WriteIndented = true, IndentSize = 4 };

        public static string ToJson(object obj, bool prettyPrint = false) =>
            obj == null ? "" : Write(obj, obj.GetType(), 0).ToJsonString(prettyPrint ? Pretty : Compact);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            // Makes an instance of any type, UnityEngine.Object subclasses included; Unity's
            // FromJson refuses types derived from MonoBehaviour or ScriptableObject and leaves
            // them to FromJsonOverwrite.
            object o = Serial.New(type);
            Read(o, JsonNode.Parse(json) as JsonObject, null);
            return o;
        }

        // Like Unity: a null string is "", a null list [], a null nested class an object of default fields; objects by id.
        static JsonObject Write(object o, Type type, int depth)
        {
            var j = new JsonObject();
            if (depth < 10)
                foreach (FieldInfo f in Serial.Fields(type, false)) j[f.Name] = Value(f.GetValue(o), f.FieldType, depth);
            return j;
        }

        static JsonNode Value(object v, Type t, int depth)
        {
            if (t == typeof(string)) return (string)v ?? "";
            if (t == typeof(bool)) return (bool)v;
            if (t.IsEnum) return Convert.ToInt64(v);
            if (v is float f) return float.IsFinite(f) ? f : 0;
            if (v is double d) return double.IsFinite(d) ? d : 0;
            if (t.IsPrimitive) return Convert.ToInt64(v);
            if (typeof(Object).IsAssignableFrom(t)) return new JsonObject { ["instanceID"] = v is Object o && o ? o.id : 0 };
            if (Serial.IsList(t))
            {
                var a = new JsonArray();
                if (v != null) foreach (object x in (IEnumerable)v) a.Add(Value(x, Serial.Element(t), depth));
                return a;
            }
            return Write(v ?? Serial.New(t), t, depth + 1);
        }

        // Sets the fields named in j; `refs` turns a string into an object reference (the Resources loader's rule).
        internal static void Read(object target, JsonObject j, Func<string, Type, object> refs)
        {
            if (j == null) return;
            foreach (FieldInfo f in Serial.Fields(target.GetType(), false))
                if (j[f.Name] is JsonNode n) f.SetValue(target, Parse(n, f.FieldType, f.GetValue(target), refs));
        }

        internal static object Parse(JsonNode n, Type t, object old, Func<string, Type, object> refs)
        {
            JsonValueKind kind = n.GetValueKind();
            if (t == typeof(string)) return kind == JsonValueKind.String ? (string)n : n.ToJsonString();
            if (t == typeof(bool)) return kind == JsonValueKind.True || kind == JsonValueKind.Number && (double)n != 0;
            if (t.IsEnum) return kind == JsonValueKind.String ? Enum.Parse(t, (string)n, true) : Enum.ToObject(t, (long)(double)n);
            if (t.IsPrimitive) return Convert.ChangeType((double)n, t, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t)) return kind == JsonValueKind.String && refs != null ? refs((string)n, t) : old;
            if (Serial.IsList(t))
            {
                if (!(n is JsonArray a)) return old;
                Type e = Serial.Element(t);
                var items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
                foreach (JsonNode x in a) items.Add(x == null ? null : Parse(x, e, null, refs));
                if (!t.IsArray) return items;
                Array array = Array.CreateInstance(e, items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            if (kind == JsonValueKind.Number && t.GetMethod("op_Implicit", new[] { typeof(int) }) is MethodInfo op)
                return op.Invoke(null, new object[] { (int)(double)n }); // e.g. a LayerMask given as a number
            if (!(n is JsonObject obj)) return old;
            object v = old ?? Serial.New(t);
            Read(v, obj, refs);
            return v;
        }
    }

    // Which fields Unity would serialize, and the deep copy Instantiate makes of them.
    internal static class Serial
    {
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly Type[] bases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };
        static readonly Dictionary<(Type, bool), FieldInfo[]> fields = new Dictionary<(Type, bool), FieldInfo[]>();
        static readonly object Skip = new object();

        internal static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        internal static bool IsList(Type t) => t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        internal static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        static bool Serializable(Type t)
        {
            if (t.IsArray && t.GetArrayRank() > 1) return false;
            if (IsList(t)) t = Element(t);
            // Every struct passes here, [Serializable] or not; Unity's serializer takes only its
            // own built-in structs and structs marked [Serializable].
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || IsData(t);
        }

        // A plain class copied by value: [Serializable] ones of the game, and the stand-ins' own helper classes.
        static bool IsData(Type t) => t.IsClass && !typeof(Delegate).IsAssignableFrom(t)
            && (t.Assembly == stubs || t.IsDefined(typeof(SerializableAttribute), false) && !t.FullName.StartsWith("System."));

        // Base class first: public or [SerializeField], not readonly or [NonSerialized], of a serializable type.
        // With `all`, every field the stand-ins' own classes declare (their state is what Unity would serialize).
        internal static FieldInfo[] Fields(Type type, bool all)
        {
            if (fields.TryGetValue((type, all), out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !bases.Contains(t); t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (all && t.Assembly == stubs
                        || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))));
            return fields[(type, all)] = list.ToArray();
        }

        // As Unity's serializer leaves them on a new component or asset of the game: strings "", arrays and lists
        // empty, [Serializable] class fields made (to a depth of 7).
        internal static void Defaults(object o, int depth = 0)
        {
            if (o.GetType().Assembly == stubs || depth > 7) return;
            foreach (FieldInfo f in Fields(o.GetType(), false))
            {
                if (f.GetValue(o) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(o, "");
                else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsList(t)) f.SetValue(o, Activator.CreateInstance(t));
                else if (IsData(t) && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && (t.Assembly != stubs || t.GetConstructor(Type.EmptyTypes) != null)) { object v = New(t); Defaults(v, depth + 1); f.SetValue(o, v); }
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType(), true))
            {
                object v = Copy(f.GetValue(from), map);
                if (v != Skip) f.SetValue(to, v);
            }
        }

        // Objects of the copied tree become their copies, other objects stay; collections and data classes are copied;
        // delegates on copied objects are re-aimed; anything else keeps the new object's own value (Skip).
        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out object mapped)) return mapped;
            Type t = v.GetType();
            if (v is Object || v is string || t.IsValueType) return v;
            if (v is Delegate d)
            {
                Delegate r = null;
                foreach (Delegate x in d.GetInvocationList())
                    r = Delegate.Combine(r, x.Target != null && map.TryGetValue(x.Target, out object target)
                        ? Delegate.CreateDelegate(x.GetType(), target, x.Method) : x);
                return r;
            }
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Plain(Copy(a.GetValue(i), map)), i);
                return n;
            }
            if (v is IList l && t.IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object x in l) n.Add(Plain(Copy(x, map)));
                return n;
            }
            if (v is IDictionary dict && t.IsGenericType)
            {
                var n = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) n[Copy(e.Key, map)] = Plain(Copy(e.Value, map));
                return n;
            }
            if (!IsData(t)) return Skip;
            object o = New(t);
            map[v] = o;
            CopyFields(v, o, map);
            return o;
        }

        static object Plain(object v) => v == Skip ? null : v;
    }
}
