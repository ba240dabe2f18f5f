// Stand-in for the Unity engine: Unity's serialisation rules as far as the game needs them —
// which fields are serialised, cloning for Instantiate, assets read from Resources/<path>.json,
// blank placeholder art, and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serializer
    {
        static Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        static Dictionary<string, Type> types;

        /// <summary>Public fields and [SerializeField] ones of a serialisable type, base classes first.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (fields.TryGetValue(type, out var list)) return list;
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            list = chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && CanSerialize(f.FieldType)).ToArray();
            return fields[type] = list;
        }

        static bool CanSerialize(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested containers such as int[][] or List<List<int>> pass these checks, whereas
            // Unity does not serialise them.
            if (t.IsArray) return t.GetArrayRank() == 1 && CanSerialize(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return CanSerialize(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || typeof(IEnumerable).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            // Any struct counts as serialisable here, whereas Unity serialises a custom struct
            // only if it carries [Serializable].
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute));
        }

        static bool IsNested(Type t) => !t.IsValueType && !t.IsPrimitive && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && !typeof(IList).IsAssignableFrom(t);

        /// <summary>A new instance as Unity makes it: constructor, then serialised lists, strings and nested classes never null.</summary>
        internal static object Create(Type type, int depth = 0)
        {
            object obj = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            foreach (var f in Fields(type))
            {
                if (f.GetValue(obj) != null || f.FieldType.IsValueType) continue;
                if (f.FieldType == typeof(string)) f.SetValue(obj, "");
                else if (f.FieldType.IsArray) f.SetValue(obj, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (typeof(IList).IsAssignableFrom(f.FieldType)) f.SetValue(obj, Activator.CreateInstance(f.FieldType));
                else if (IsNested(f.FieldType) && depth < 7) f.SetValue(obj, Create(f.FieldType, depth + 1));
            }
            return obj;
        }

        internal static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            GameObject clone = CloneNode(source, null, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            return clone;
        }

        static GameObject CloneNode(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false, source.transform is RectTransform) { activeSelf_ = source.activeSelf_ };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform rt) ((RectTransform)go.transform).sizeDelta = rt.sizeDelta;
            foreach (var c in source.components.Skip(1))
            {
                var n = (Component)Create(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).enabledSelf = b.enabledSelf;
                go.Attach(n);
                map[c] = n;
            }
            foreach (var child in source.transform.children)
                CloneNode(child.gameObject, go.transform, map);
            return go;
        }

        internal static Object CloneAsset(Object source)
        {
            var clone = (Object)Create(source.GetType());
            CopyFields(source, clone, new Dictionary<object, object>());
            clone.name = source.name + "(Clone)";
            return clone;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (var f in Fields(source.GetType()))
                f.SetValue(target, Copy(f.GetValue(source), map));
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map), i);
                    return array;
                case IList l:
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var item in l) list.Add(Copy(item, map));
                    return list;
            }
            if (!IsNested(value.GetType())) return value;
            var copy = Create(value.GetType());
            CopyFields(value, copy, map);
            return copy;
        }

        static Type FindType(string name)
        {
            if (types == null)
            {
                types = new Dictionary<string, Type>();
                var engine = typeof(Object).Assembly;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => a == engine || a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name)))
                    foreach (var t in asm.GetTypes())
                        types.TryAdd(t.Name, t);
            }
            return types.TryGetValue(name, out var type) ? type : throw new Exception("No type " + name);
        }

        /// <summary>An asset file: a prefab (name, active, pos, rot, scale, components, children) or an object with a "$type".</summary>
        internal static Object ReadAsset(string path, string file, Dictionary<string, Object> cache)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            var root = doc.RootElement;
            string name = path.Split('/').Last();
            if (root.TryGetProperty("$type", out var typeName))
            {
                var obj = (Object)Create(FindType(typeName.GetString()));
                obj.name = name;
                cache[path] = obj;
                ReadFields(obj, root, null);
                return obj;
            }
            var entries = new List<(Component, JsonElement)>();
            GameObject go = ReadNode(root, null, entries);
            go.name = root.TryGetProperty("name", out var n) ? n.GetString() : name;
            cache[path] = go;
            foreach (var (c, e) in entries) ReadFields(c, e, go);
            return go;
        }

        static GameObject ReadNode(JsonElement e, Transform parent, List<(Component, JsonElement)> entries)
        {
            var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : "GameObject", false, e.TryGetProperty("sizeDelta", out var size));
            go.transform.SetParent(parent, false);
            if (e.TryGetProperty("active", out var active)) go.activeSelf_ = active.GetBoolean();
            if (e.TryGetProperty("pos", out var pos)) go.transform.localPosition = (Vector3)Read(pos, typeof(Vector3), null);
            if (e.TryGetProperty("rot", out var rot)) go.transform.localEulerAngles = (Vector3)Read(rot, typeof(Vector3), null);
            if (e.TryGetProperty("scale", out var scale)) go.transform.localScale = (Vector3)Read(scale, typeof(Vector3), null);
            if (size.ValueKind != JsonValueKind.Undefined) ((RectTransform)go.transform).sizeDelta = (Vector2)Read(size, typeof(Vector2), null);
            if (e.TryGetProperty("components", out var components))
                foreach (var c in components.EnumerateArray())
                {
                    var component = (Component)Create(FindType(c.GetProperty("$type").GetString()));
                    if (c.TryGetProperty("enabled", out var enabled)) ((Behaviour)component).enabledSelf = enabled.GetBoolean();
                    go.Attach(component);
                    entries.Add((component, c));
                }
            if (e.TryGetProperty("children", out var children))
                foreach (var c in children.EnumerateArray()) ReadNode(c, go.transform, entries);
            return go;
        }

        /// <summary>Fields by name; with a prefab root, unknown names are errors in the asset.</summary>
        internal static void ReadFields(object obj, JsonElement e, GameObject prefab, bool strict = true)
        {
            var list = Fields(obj.GetType());
            foreach (var p in e.EnumerateObject())
            {
                // The keys "$type" and "enabled" are skipped for every object, so
                // FromJsonOverwrite on a plain class never sets a field named enabled, which
                // Unity's JsonUtility would set.
                if (p.Name == "$type" || p.Name == "enabled") continue;
                if (p.Name == "name" && obj is Object o) { o.name = p.Value.GetString(); continue; }
                var f = list.FirstOrDefault(x => x.Name == p.Name);
                if (f != null) f.SetValue(obj, Read(p.Value, f.FieldType, prefab));
                else if (strict) throw new Exception($"No field {p.Name} on {obj.GetType().Name}");
            }
        }

        static object Read(JsonElement e, Type t, GameObject prefab)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return e.GetString();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt32());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t);
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (e.ValueKind == JsonValueKind.Object)
                {
                    var inline = Create(t);
                    ReadFields(inline, e, prefab);
                    return inline;
                }
                string s = e.GetString();
                if (s.StartsWith("#"))
                {
                    Transform tr = s.Length == 1 ? prefab.transform : prefab.transform.Find(s.Substring(1));
                    return t == typeof(GameObject) ? tr.gameObject : t == typeof(Transform) || t == typeof(RectTransform) ? (object)tr : tr.gameObject.GetComponent(t);
                }
                return Resources.Load(s.Substring(1), t) ?? throw new Exception("No asset " + s);
            }
            if (t.IsArray || typeof(IList).IsAssignableFrom(t))
            {
                var element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = e.EnumerateArray().Select(x => Read(x, element, prefab)).ToList();
                if (!t.IsArray)
                {
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (var item in items) list.Add(item);
                    return list;
                }
                var array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            var obj = Create(t);
            if (e.ValueKind == JsonValueKind.Array)
            {
                var list = Fields(t);
                int i = 0;
                foreach (var x in e.EnumerateArray()) list[i].SetValue(obj, Read(x, list[i++].FieldType, prefab));
            }
            else ReadFields(obj, e, prefab);
            return obj;
        }

        internal static void Write(Utf8JsonWriter w, object value)
        {
            switch (value)
            {
                // Object references are written as null, whereas Unity's ToJson writes them as an
                // object holding an instanceID.
                case null: case Object _: w.WriteNullValue(); return;
                case string s: w.WriteStringValue(s); return;
                case bool b: w.WriteBooleanValue(b); return;
                case Enum _: w.WriteNumberValue(Convert.ToInt32(value)); return;
                case float f: w.WriteNumberValue(f); return;
                case IList l:
                    w.WriteStartArray();
                    foreach (var item in l) Write(w, item);
                    w.WriteEndArray();
                    return;
            }
            if (value.GetType().IsPrimitive)
            {
                w.WriteNumberValue(Convert.ToDouble(value));
                return;
            }
            w.WriteStartObject();
            foreach (var f in Fields(value.GetType()))
            {
                w.WritePropertyName(f.Name);
                Write(w, f.GetValue(value));
            }
            w.WriteEndObject();
        }
    }

    public static class Resources
    {
        static Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string root;

        /// <summary>The Resources folder: the nearest one up from the program's folder.</summary>
        static string Root()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); root == null && dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "Resources"))) root = Path.Combine(dir.FullName, "Resources");
            return root;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        internal static Object Load(string path, Type type)
        {
            if (!cache.TryGetValue(path, out var asset))
            {
                string file = Path.Combine(Root(), path + ".json");
                if (File.Exists(file)) asset = Serializer.ReadAsset(path, file, cache);
                else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
                else
                {
                    // A missing file for any other type gives a blank asset named after the last
                    // path segment, cached like a loaded one, whereas Unity's Resources.Load
                    // returns null for a path with no asset.
                    asset = (Object)Serializer.Create(type);
                    asset.name = path.Split('/').Last();
                }
                cache[path] = asset;
            }
            return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : type.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>The asset at the path and every asset in its folder and subfolders, in path order.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root(), path);
            var files = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).ToList() : new List<string>();
            if (File.Exists(dir + ".json")) files.Add(dir + ".json");
            return files.Select(f => Path.GetRelativePath(Root(), f)[..^5].Replace('\\', '/')).OrderBy(p => p, StringComparer.Ordinal)
                .Select(p => Load(p, typeof(T)) as T).Where(a => a != null).ToArray();
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint = false)
        {
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                writer.WriteStartObject();
                foreach (var f in Serializer.Fields(obj.GetType()))
                {
                    writer.WritePropertyName(f.Name);
                    Serializer.Write(writer, f.GetValue(obj));
                }
                writer.WriteEndObject();
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using var doc = JsonDocument.Parse(json);
            Serializer.ReadFields(objectToOverwrite, doc.RootElement, null, false);
        }
    }
}
