// Stand-in for Unity's serializer (not Unity): the values an added component's serialized fields
// get, and the copy Instantiate makes of a prefab's hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly Assembly engine = typeof(Object).Assembly;

        /// <summary>Public or [SerializeField], not static; for the engine's own components every field.</summary>
        static IEnumerable<FieldInfo> Fields(Type t, bool all)
        {
            for (Type s = t; s != null && s != typeof(MonoBehaviour) && s != typeof(Behaviour) && s != typeof(Component) && s != typeof(object); s = s.BaseType)
            {
                foreach (FieldInfo f in s.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (all || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
                }
            }
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        internal static void FillDefaults(object target, int depth = 0)
        {
            // Nested serializable classes stop being filled past depth 7, where Unity's serializer
            // goes down to a depth of 10.
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(target.GetType(), false))
            {
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                object value = null;
                if (t == typeof(string)) value = "";
                else if (t.IsArray && t.GetArrayRank() == 1) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                else if (typeof(UnityEventBase).IsAssignableFrom(t) || t == typeof(AnimationCurve) || t == typeof(Gradient)) value = Activator.CreateInstance(t);
                else if (IsSerializableClass(t))
                {
                    value = Activator.CreateInstance(t, true);
                    FillDefaults(value, depth + 1);
                }
                if (value != null) f.SetValue(target, value);
            }
        }

        internal static GameObject CloneHierarchy(GameObject source, Transform parent, Vector3? position, Quaternion? rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool wasLoading = Engine.loading;
            Engine.loading = true;
            GameObject copy;
            try
            {
                copy = CopyObjects(source, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                {
                    if (!(pair.Key is Component from) || from is Transform) continue;
                    bool all = from.GetType().Assembly == engine;
                    foreach (FieldInfo f in Fields(from.GetType(), all)) f.SetValue(pair.Value, Copy(f.GetValue(from), map, all));
                }
                if (parent != null) copy.transform.SetParent(parent, false);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally { Engine.loading = wasLoading; }
            if (!Engine.loading && copy.activeInHierarchy)
            {
                foreach (GameObject g in copy.Subtree())
                    if (g.activeInHierarchy) foreach (Component c in g.components.ToList()) Engine.Awaken(c);
            }
            return copy;
        }

        static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.SetActive(source.activeSelf);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = copy;
                if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
                copy.components.Add(n);
                Engine.Register(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children)
                CopyObjects(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static object Copy(object value, Dictionary<Object, Object> map, bool all)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map, all), i);
                    return arr;
                case IList l when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    IList list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in l) list.Add(Copy(item, map, all));
                    return list;
                // A cloned event keeps the listeners added with AddListener, whereas Unity's
                // Instantiate copies only an event's persistent listeners.
                case UnityEventBase e: return e.Clone();
                case AnimationCurve curve: return new AnimationCurve(curve.keys);
                case Gradient g: return g.Clone();
            }
            Type t = value.GetType();
            if (IsSerializableClass(t))
            {
                object n = Activator.CreateInstance(t, true);
                foreach (FieldInfo f in Fields(t, all)) f.SetValue(n, Copy(f.GetValue(value), map, all));
                return n;
            }
            return value;
        }
    }
}
