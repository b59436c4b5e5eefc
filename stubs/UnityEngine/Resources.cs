// Stand-in for Unity's Resources: Load reads <AppContext.BaseDirectory>/Resources/<path>.json into a prefab (or an asset) that is not in the scene.
//
// A prefab file: { "name": "X", "active": true, "tag": "Untagged", "layer": 0,
//                  "position": {x,y,z}, "rotation": {x,y,z} (euler), "scale": {x,y,z}   (local values, all optional),
//                  "components": { "TypeName": { "field": value, ... }, ... },          (type by name: Assembly-CSharp first, then UnityEngine)
//                  "children": [ { same form }, ... ] }
// Field values as Unity serializes them: public and [SerializeField] fields; numbers, strings, booleans; enums by name;
// Vector2/Vector3/Color/Quaternion as objects ({x,y,z} / {r,g,b,a}; a Quaternion without "w" is taken as euler angles);
// LayerMask as an int; nested [Serializable] classes and structs as objects; arrays and List<T> as arrays.
// A string where a Unity object is expected:
//   "#Child/Path"  an object inside the same prefab ("#" alone is the prefab's root), or that object's component of the field's type;
//   otherwise, for a GameObject or component field, the Resources path of another prefab (its root, or the root's component);
//   otherwise (Sprite, AudioClip, Font, Material, AudioMixer ...) a blank placeholder asset of that type with that name.
// An asset may also be written as an object: { "name": "Intro", "length": 4 }.
// Loaded prefabs and assets are cached; a Selectable without targetGraphic takes its own object's Graphic, as Unity's editor sets it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string), Object> assets = new Dictionary<(Type, string), Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void Clear() { prefabs.Clear(); assets.Clear(); }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
            {
                var go = LoadPrefab(path);
                if (go != null || type != typeof(Object)) return type == typeof(GameObject) || type == typeof(Object) ? (Object)go : go?.GetComponent(type);
                type = typeof(Texture);
            }
            if (assets.TryGetValue((type, "path:" + path), out var cached)) return cached;
            string file = Path.Combine(Root, path + ".json"), dir = Path.GetDirectoryName(Path.Combine(Root, path));
            Object asset = null;
            if (File.Exists(file)) asset = Asset(type, JsonDocument.Parse(File.ReadAllText(file)).RootElement, null, Path.GetFileName(path));
            else if (Directory.Exists(dir) && Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Length > 0) asset = Placeholder(type, Path.GetFileName(path));
            return assets[(type, "path:" + path)] = asset;
        }

        public static void UnloadAsset(Object assetToUnload) { }
        public static void UnloadUnusedAssets() { }

        internal static GameObject LoadPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out var cached)) return cached;
            string file = Path.Combine(Root, path + ".json");
            return File.Exists(file) ? Parse(file, path, true) : prefabs[path] = null;
        }

        // A prefab-form file read into an object that is not in the scene (a scene file is read this way too).
        internal static GameObject Parse(string file, string path, bool cache)
        {
            var json = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
            var fills = new List<(Component, JsonElement)>();
            var root = Build(json, null, fills, path);
            if (cache) prefabs[path] = root;
            var ctx = new Prefab { root = root, path = path };
            foreach (var (c, e) in fills) FillFields(c, e, ctx, 0);
            foreach (var s in root.GetComponentsInChildren<UI.Selectable>(true))
                if (s.targetGraphic == null) s.targetGraphic = s.GetComponent<UI.Graphic>();
            return root;
        }

        class Prefab
        {
            public GameObject root;
            public string path;
            public Object Resolve(string inner, Type t)
            {
                var tr = inner == "" ? root.transform : root.transform.Find(inner);
                if (tr == null) { Debug.LogWarning("Resources " + path + ": no object #" + inner); return null; }
                return t == typeof(GameObject) ? (Object)tr.gameObject : tr.gameObject.GetComponent(t);
            }
        }

        static GameObject Build(JsonElement e, Transform parent, List<(Component, JsonElement)> fills, string path)
        {
            var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : Path.GetFileName(path), false);
            if (e.TryGetProperty("active", out var a)) go.m_Active = a.GetBoolean();
            if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("layer", out var layer)) go.layer = layer.GetInt32();
            if (parent != null) { go.transform.m_Parent = parent; parent.children.Add(go.transform); }
            if (e.TryGetProperty("components", out var comps))
                foreach (var p in comps.EnumerateObject())
                {
                    var type = FindType(p.Name);
                    if (type == null) { Debug.LogWarning("Resources " + path + ": no component type " + p.Name); continue; }
                    var c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
                    fills.Add((c, p.Value));
                }
            var t = go.transform;
            if (e.TryGetProperty("position", out var pos)) t.localPosition = (Vector3)Value(pos, typeof(Vector3), null, 0);
            if (e.TryGetProperty("rotation", out var rot)) t.localRotation = Quaternion.Euler((Vector3)Value(rot, typeof(Vector3), null, 0));
            if (e.TryGetProperty("scale", out var scale)) t.localScale = (Vector3)Value(scale, typeof(Vector3), null, 0);
            if (e.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Build(child, go.transform, fills, path);
            return go;
        }

        static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
            var asms = AppDomain.CurrentDomain.GetAssemblies()
                .OrderBy(a => a.GetName().Name == "Assembly-CSharp" ? 0 : a == typeof(Object).Assembly ? 1 : 2);
            foreach (var asm in asms)
            {
                Type[] all;
                try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { all = ex.Types.Where(x => x != null).ToArray(); }
                t = all.FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x));
                if (t != null) break;
            }
            return types[name] = t;
        }

        static void FillFields(object obj, JsonElement e, Prefab ctx, int depth)
        {
            var fields = Serialized.Fields(obj.GetType());
            foreach (var f in fields)
                f.SetValue(obj, e.TryGetProperty(f.Name, out var v) ? Value(v, f.FieldType, ctx, depth + 1) : Serialized.Copy(f.GetValue(obj), f.FieldType, null, depth + 1));
            foreach (var p in e.EnumerateObject())
                if (p.Name != "name" && !fields.Any(f => f.Name == p.Name))
                    Debug.LogWarning("Resources " + ctx?.path + ": " + obj.GetType().Name + " has no serialized field " + p.Name);
        }

        static object Value(JsonElement e, Type t, Prefab ctx, int depth)
        {
            if (e.ValueKind == JsonValueKind.Null) return Serialized.Normalize(null, t, depth);
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.String ? bool.Parse(e.GetString()) : e.GetBoolean();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? e.GetString() : (object)e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t == typeof(LayerMask)) return (LayerMask)e.GetInt32();
            if (t.IsArray || Serialized.IsList(t))
            {
                var et = Serialized.ElementType(t);
                var items = e.EnumerateArray().Select(x => Value(x, et, ctx, depth + 1)).ToList();
                if (t.IsArray) { var arr = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i); return arr; }
                var list = (IList)Activator.CreateInstance(t); foreach (var x in items) list.Add(x); return list;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (e.ValueKind == JsonValueKind.Object) return Asset(t, e, ctx, "");
                string s = e.GetString();
                if (s.StartsWith("#") && ctx != null) return ctx.Resolve(s.Substring(1), t);
                if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    var go = LoadPrefab(s);
                    if (go == null) Debug.LogWarning("Resources " + ctx?.path + ": no prefab " + s);
                    return t == typeof(GameObject) ? (Object)go : go?.GetComponent(t);
                }
                return Placeholder(t, s);
            }
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
            {
                if (t == typeof(Quaternion) && !e.TryGetProperty("w", out _)) return Quaternion.Euler((Vector3)Value(e, typeof(Vector3), ctx, depth));
                object v = t == typeof(Color) ? Color.white : Activator.CreateInstance(t);
                foreach (var p in e.EnumerateObject())
                {
                    var f = t.GetField(p.Name);
                    if (f != null) f.SetValue(v, Convert.ToSingle(p.Value.GetDouble()));
                }
                return v;
            }
            if (Serialized.IsComposite(t))
            {
                var o = Serialized.New(t);
                FillFields(o, e, ctx, depth);
                return o;
            }
            return null;
        }

        static Object Asset(Type t, JsonElement e, Prefab ctx, string defaultName)
        {
            var a = (Object)Serialized.New(t);
            a.name = e.TryGetProperty("name", out var n) ? n.GetString() : defaultName;
            FillFields(a, e, ctx, 0);
            if (a is Audio.AudioMixer mixer) foreach (var g in mixer.groups) g.audioMixer = mixer;
            return a;
        }

        // One blank asset for each type and name, so the same name is the same asset.
        static Object Placeholder(Type t, string name)
        {
            if (t.IsAbstract || t == typeof(Object)) t = typeof(Texture);
            if (assets.TryGetValue((t, name), out var a)) return a;
            a = (Object)Serialized.New(t);
            a.name = name;
            return assets[(t, name)] = a;
        }
    }
}
