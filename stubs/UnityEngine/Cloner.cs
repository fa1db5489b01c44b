// Instantiate for the engine stand-in: a deep copy of an object, its children and components, with references
// inside the copy pointing into the copy. Game scripts keep their serialized fields (public or [SerializeField]);
// private state starts fresh, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var asset = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, asset, new Dictionary<Object, Object>());
                asset.name = original.name + "(Clone)";
                return asset;
            }
            GameObject source = original as GameObject ?? ((Component)original)._gameObject;
            var map = new Dictionary<Object, Object>();
            Engine.BeginBuild();
            GameObject copy;
            try
            {
                copy = CopyTree(source, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                foreach (var pair in map.ToArray())
                    if (pair.Value is Component c && !(c is Transform)) Engine.Attach(c);
                copy.name = source.name + "(Clone)";
                Transform t = copy._transform;
                if (parent != null) t.SetParent(parent, worldStays && !position.HasValue);
                if (position.HasValue) t.position = position.Value;
                if (rotation.HasValue) t.rotation = rotation.Value;
                foreach (GameObject g in map.Values.OfType<GameObject>())
                {
                    g._asset = false;
                    if (parent == null) g._scene = Engine._activeScene;
                }
            }
            finally { Engine.EndBuild(); }
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name)
            {
                tag = source.tag, layer = source.layer, _activeSelf = source._activeSelf,
                _placeholder = source._placeholder, _asset = source._asset,
            };
            map[source] = go;
            Transform st = source._transform, t = go._transform;
            map[st] = t;
            t._localPosition = st._localPosition; t._localRotation = st._localRotation; t._localScale = st._localScale;
            if (st is RectTransform sr && t is RectTransform r)
            {
                r._sizeDelta = sr._sizeDelta; r._anchorMin = sr._anchorMin; r._anchorMax = sr._anchorMax; r._pivot = sr._pivot;
            }
            foreach (Component c in source._components.ToArray())
            {
                if (c is Transform || c._destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc._gameObject = go;
                go._components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in st._children.ToArray())
            {
                GameObject cc = CopyTree(child._gameObject, map);
                cc._transform._parent = t;
                t._children.Add(cc._transform);
            }
            return go;
        }

        static bool IsStub(Type t) => t.Assembly == typeof(Cloner).Assembly;

        static IEnumerable<FieldInfo> CopiedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                if (!IsStub(t))
                {
                    foreach (FieldInfo f in Placeholders.SerializedFields(t).Where(f => f.DeclaringType == t)) yield return f;
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly) yield return f;
            }
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in CopiedFields(from.GetType()))
            {
                if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(f.FieldType))
                {
                    if (f.GetValue(from) is UnityEngine.Events.UnityEventBase src && f.GetValue(to) is UnityEngine.Events.UnityEventBase dst)
                        foreach (var (target, method) in src._persistent)
                            dst._persistent.Add((target != null && map.TryGetValue(target, out Object t) ? t : target, method));
                    continue;
                }
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                object v = f.GetValue(from);
                if (TryCopy(v, map, out object copied)) f.SetValue(to, copied);
            }
            if (from is Behaviour b) ((Behaviour)to)._enabled = b._enabled;
            if (from is Component c && to is Component nc && c._gameObject == null) nc.name = c.name;
        }

        static bool TryCopy(object v, Dictionary<Object, Object> map, out object copied)
        {
            copied = v;
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object u) { copied = map.TryGetValue(u, out Object m) ? m : u; return true; }
            if (v is Array a)
            {
                Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { TryCopy(a.GetValue(i), map, out object e); na.SetValue(e, i); }
                copied = na;
                return true;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list) { TryCopy(item, map, out object e); nl.Add(e); }
                copied = nl;
                return true;
            }
            if (v.GetType().IsSerializable && !(v is Delegate) && v.GetType().GetConstructor(Type.EmptyTypes) != null)
            {
                object n = Activator.CreateInstance(v.GetType());
                foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsNotSerialized && TryCopy(f.GetValue(v), map, out object e)) f.SetValue(n, e);
                copied = n;
                return true;
            }
            return false;
        }
    }
}
