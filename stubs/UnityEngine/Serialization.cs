// Stand-in for Unity's serialization: which fields Unity serializes, and Instantiate's copy of a hierarchy through them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialized
    {
        internal const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        // Public or [SerializeField], not static, readonly, const or [NonSerialized], of a type Unity serializes; base classes' too.
        internal static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!fi.IsInitOnly && !fi.IsDefined(typeof(NonSerializedAttribute)) && (fi.IsPublic || fi.IsDefined(typeof(SerializeField))) && IsSerializable(fi.FieldType))
                        list.Insert(0, fi);
            return cache[type] = list.ToArray();
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && !IsList(t.GetElementType()) && IsSerializable(t.GetElementType());
            if (IsList(t)) { var e = t.GetGenericArguments()[0]; return !e.IsArray && !IsList(e) && IsSerializable(e); }
            return IsComposite(t) || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
        }

        // A [Serializable] class or struct of the game or of Unity (not .NET's own types, not delegates).
        internal static bool IsComposite(Type t) =>
            t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !t.IsPrimitive && !t.IsEnum
            && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);

        internal static object New(Type t) =>
            t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        // What Unity's serializer makes of a value: an empty string, array or list for null, a new object for a null [Serializable] class.
        internal static object Normalize(object v, Type t, int depth)
        {
            if (v != null) return v;
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (IsComposite(t) && depth < MaxDepth) { var o = New(t); CopyFields(null, o, null, depth + 1); return o; }
            return null;
        }

        // A copy as Unity's serializer makes one: references found in map are re-pointed, other Objects (assets, outside objects) are shared.
        internal static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t))
                return !(v is Object o) || !o ? null : map != null && map.TryGetValue(o, out var m) ? m : v;
            if (v == null) return Normalize(null, t, depth);
            if (t.IsArray)
            {
                var src = (Array)v; var e = t.GetElementType();
                var dst = Array.CreateInstance(e, src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(Copy(src.GetValue(i), e, map, depth + 1), i);
                return dst;
            }
            if (IsList(t))
            {
                var e = ElementType(t); var dst = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) dst.Add(Copy(x, e, map, depth + 1));
                return dst;
            }
            if (IsComposite(t))
            {
                if (depth >= MaxDepth) return t.IsValueType ? New(t) : null;
                var dst = New(t);
                CopyFields(v, dst, map, depth + 1);
                return dst;
            }
            return v;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(dst.GetType()))
                f.SetValue(dst, src == null ? Normalize(f.GetValue(dst), f.FieldType, depth) : Copy(f.GetValue(src), f.FieldType, map, depth));
        }
    }

    internal static class Clone
    {
        internal static T Copy<T>(T original, Transform parent, (Vector3 pos, Quaternion rot)? at) where T : Object
        {
            if (!(original is GameObject) && !(original is Component))
            {
                // An asset: a shallow copy with its serialized fields.
                var asset = (Object)Serialized.New(original.GetType());
                // A copied Material keeps only its color field in this stub, unlike Unity, whose
                // copy keeps every property. Values given through SetColor or SetFloat live in
                // readonly dictionaries, which Fields skips, so the copy starts with empty ones
                // from its own constructor.
                Serialized.CopyFields(original, asset, null, 0);
                asset.name = original.name + "(Clone)";
                return (T)asset;
            }
            var srcRoot = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var made = new List<GameObject>();
            var root = CopyObject(srcRoot, map, made);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) Serialized.CopyFields(c, pair.Value, map, 0);
            root.name = srcRoot.name + "(Clone)";
            // The position and rotation passed in are set as local values before the root is
            // parented. With a parent, they are taken relative to that parent in this stub, unlike
            // Unity, which treats them as world-space values. Without a parent, both behave the
            // same.
            if (at.HasValue) { root.transform.localPosition = at.Value.pos; root.transform.localRotation = at.Value.rot; }
            if (parent != null) { root.transform.m_Parent = parent; parent.children.Add(root.transform); }
            foreach (var go in made)
            {
                go.inScene = true;
                GameObject.sceneObjects.Add(go);
                foreach (var c in go.comps) if (c is MonoBehaviour mb) MonoBehaviour.live.Add(mb);
            }
            root.SyncActive();
            return original is GameObject ? (T)(object)root : (T)map[original];
        }

        static GameObject CopyObject(GameObject src, Dictionary<Object, Object> map, List<GameObject> made)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, m_Active = src.activeSelf };
            made.Add(go);
            map[src] = go;
            if (src.transform is RectTransform srt) { go.UseRectTransform(); var rt = (RectTransform)go.transform; rt.anchoredPosition = srt.anchoredPosition; rt.sizeDelta = srt.sizeDelta; rt.anchorMin = srt.anchorMin; rt.anchorMax = srt.anchorMax; rt.pivot = srt.pivot; }
            var t = go.transform;
            t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; t.localScale = src.transform.localScale;
            map[src.transform] = t;
            foreach (var c in src.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledSilently(b.enabled);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
            {
                var cc = CopyObject(child.gameObject, map, made);
                cc.transform.m_Parent = t; t.children.Add(cc.transform);
            }
            return go;
        }
    }
}
