// Stand-in for Unity's Instantiate: copies a GameObject hierarchy (or a plain Object) with its serialized fields,
// pointing references that led inside the original at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using StandIn;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly s_stubs = typeof(Object).Assembly;
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3 pos, Quaternion rot,
            bool hasParent = false, bool setWorld = false)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.m_gameObject;
            if (src == null)
            {
                Object copy = (Object)NewInstance(original.GetType());
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            GameObject root;
            GameObject.s_buildMode++;
            try
            {
                root = CopyTree(src, map);
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c && !(c is Transform))
                    {
                        CopyFields(c, pair.Value, map);
                        if (c is Behaviour b) ((Behaviour)pair.Value).m_enabled = b.m_enabled;
                    }
            }
            finally { GameObject.s_buildMode--; }

            root.name = src.name + "(Clone)";
            Transform t = root.m_transform;
            if (!setWorld && (!hasParent || parent == null || worldStays))
            {
                t.localPosition = src.m_transform.position;
                t.localRotation = src.m_transform.rotation;
            }
            if (hasParent && parent != null) t.SetParent(parent, worldStays && !setWorld);
            if (setWorld) { t.position = pos; t.rotation = rot; }

            Engine.RegisterTree(root);
            if (root.activeInHierarchy) Engine.Activate(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.SetActive(src.activeSelf);
            if (src.m_transform is RectTransform) go.SwapToRectTransform();
            go.m_transform.localPosition = src.m_transform.localPosition;
            go.m_transform.localRotation = src.m_transform.localRotation;
            go.m_transform.localScale = src.m_transform.localScale;
            map[src] = go;
            map[src.m_transform] = go.m_transform;
            foreach (Component c in src.m_components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = go;
                go.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.m_transform.m_children)
            {
                Transform ct = CopyTree(child.m_gameObject, map).m_transform;
                ct.m_parent = go.m_transform;
                go.m_transform.m_children.Add(ct);
            }
            return go;
        }

        static object NewInstance(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        static bool IsCore(Type k) => k == null || k == typeof(object) || k == typeof(Object) || k == typeof(Component)
            || k == typeof(Behaviour) || k == typeof(MonoBehaviour) || k == typeof(ScriptableObject);

        // Engine types (this assembly) keep all their fields but [NonSerialized]; scripts keep what Unity serializes.
        static bool ShouldCopy(FieldInfo f) =>
            !f.IsStatic && !f.IsNotSerialized && !f.IsLiteral &&
            (f.DeclaringType.Assembly == s_stubs ||
             !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType));

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t == typeof(object) || t.IsInterface) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            // Lists and arrays whose elements are themselves lists or arrays pass here, while
            // Unity's serializer does not serialize nested collections such as List<List<int>>.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            // Any dictionary counts as serialized here and Copy duplicates it entry by entry,
            // whereas Unity does not serialize Dictionary fields, so a real clone keeps only what
            // its own field initializers set.
            if (typeof(IDictionary).IsAssignableFrom(t)) return true;
            return t.Assembly == s_stubs || t.IsSerializable && !t.IsAbstract;
        }

        /// <summary>As Unity's serializer does for a new script: serialized strings, lists, arrays and
        /// [Serializable] classes left null start empty.</summary>
        internal static void InitSerialized(object o, int depth = 0)
        {
            // Filling stops after three nested levels here, while Unity's serializer goes on to
            // its own depth limit of ten.
            if (o.GetType().Assembly == s_stubs || depth > 3) return;
            for (Type k = o.GetType(); !IsCore(k); k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(Flags))
                {
                    Type t = f.FieldType;
                    if (!ShouldCopy(f) || f.GetValue(o) != null || typeof(Object).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t)) continue;
                    if (t == typeof(string)) f.SetValue(o, "");
                    else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                    else if (t.IsClass)
                    {
                        object v = NewInstance(t);
                        if (!(v is IList)) InitSerialized(v, depth + 1);
                        f.SetValue(o, v);
                    }
                }
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type k = src.GetType(); !IsCore(k); k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(Flags))
                    if (ShouldCopy(f)) f.SetValue(dst, Copy(f.GetValue(src), map));
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
            if (t.IsValueType)
            {
                // v is a fresh box (FieldInfo.GetValue boxes a copy): its fields can be copied in place.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.FieldType.IsPrimitive) f.SetValue(v, Copy(f.GetValue(v), map));
                return v;
            }
            // The map keeps shared references shared, so two fields holding one [Serializable]
            // object end up pointing at one copy; Unity's default serializer copies such plain
            // classes by value, giving each field its own copy.
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array a)
            {
                Array c = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = c;
                for (int i = 0; i < a.Length; i++) c.SetValue(Copy(a.GetValue(i), map), i);
                return c;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList c = (IList)Activator.CreateInstance(t);
                map[v] = c;
                foreach (object e in (IList)v) c.Add(Copy(e, map));
                return c;
            }
            if (v is IDictionary d && t.IsGenericType)
            {
                IDictionary c = (IDictionary)Activator.CreateInstance(t);
                map[v] = c;
                foreach (DictionaryEntry e in d) c[Copy(e.Key, map)] = Copy(e.Value, map);
                return c;
            }
            if (t.IsSerializable)
            {
                object c = NewInstance(t);
                map[v] = c;
                CopyFields(v, c, map);
                return c;
            }
            return v;
        }
    }
}
