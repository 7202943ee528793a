// Stand-in for UnityEngine.Resources: builds assets and prefabs from <AppContext.BaseDirectory>/Resources/<path>.json;
// art with no file comes back as a blank placeholder named after the path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        static readonly string[] s_placeholderTypes = { "GameObject", "Sprite", "Material", "Texture", "AudioClip" };
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            Object asset = LoadFile(path);
            if (asset != null)
            {
                if (type.IsInstanceOfType(asset)) return asset;
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                return null;
            }
            // Where Unity returns null for a path with no asset, this stub returns a blank object
            // for GameObject, Sprite, Material, Texture, AudioClip or their subclasses. The object
            // is named after the last path part, and one is made per path and type pair and then
            // reused. Other types still get null.
            if (!IsPlaceholderType(type)) return null;
            string key = path + "|" + type.FullName;
            if (s_cache.TryGetValue(key, out Object placeholder)) return placeholder;
            string name = Path.GetFileName(path);
            if (type == typeof(GameObject))
            {
                GameObject.s_assetMode++;
                try { placeholder = new GameObject(name); } finally { GameObject.s_assetMode--; }
            }
            else
            {
                placeholder = (Object)(type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
                placeholder.name = name;
            }
            return s_cache[key] = placeholder;
        }

        static bool IsPlaceholderType(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (Array.IndexOf(s_placeholderTypes, t.Name) >= 0 && t.Assembly == typeof(Object).Assembly) return true;
            return false;
        }

        static Object LoadFile(string path)
        {
            if (s_cache.TryGetValue(path, out Object cached)) return cached;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file),
                new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            JsonElement json = doc.RootElement;
            string name = Path.GetFileName(path);
            if (json.TryGetProperty("type", out JsonElement typeName) && !json.TryGetProperty("components", out _))
            {
                // A data asset: {"type": "GameValues", "fields": {...}}
                Type type = FindType(typeName.GetString(), typeof(Object));
                if (type == null) { Debug.LogError("Resources: unknown type '" + typeName.GetString() + "' in " + path); return null; }
                Object asset = (Object)Activator.CreateInstance(type, true);
                Cloner.InitSerialized(asset);
                asset.name = name;
                // The asset is cached before its fields are set, so an "@" reference that leads
                // back to this same path gets this object instead of starting another load of the
                // file.
                s_cache[path] = asset;
                if (json.TryGetProperty("fields", out JsonElement fields)) SetFields(asset, fields, null, path);
                Messages.Send(asset, "Awake", null);
                Messages.Send(asset, "OnEnable", null);
                return asset;
            }
            // A prefab: built as an asset (not in the scene), then its fields are set so "#Child" paths can resolve.
            List<(Component, JsonElement)> pending = new List<(Component, JsonElement)>();
            GameObject root;
            GameObject.s_assetMode++;
            try { root = BuildObject(json, null, name, pending, path); } finally { GameObject.s_assetMode--; }
            // The root is cached before any fields are set, for the same reason as data assets: an
            // "@" reference back to this prefab finds the half-built root instead of loading the
            // file again.
            s_cache[path] = root;
            foreach ((Component c, JsonElement fields) in pending) SetFields(c, fields, root, path);
            return root;
        }

        static GameObject BuildObject(JsonElement json, Transform parent, string defaultName, List<(Component, JsonElement)> pending, string path)
        {
            GameObject go = new GameObject(json.TryGetProperty("name", out JsonElement n) ? n.GetString() : defaultName);
            if (json.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (json.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
            if (json.TryGetProperty("active", out JsonElement active)) go.SetActive(active.GetBoolean());
            if (parent != null) go.transform.SetParent(parent, false);
            if (json.TryGetProperty("position", out JsonElement pos)) go.transform.localPosition = (Vector3)Convert(pos, typeof(Vector3), null, path);
            List<Component> claimed = new List<Component>();
            if (json.TryGetProperty("components", out JsonElement comps))
                foreach (JsonElement entry in comps.EnumerateArray())
                {
                    string typeName = entry.GetProperty("type").GetString();
                    Type type = FindType(typeName, typeof(Component));
                    if (type == null) { Debug.LogError("Resources: unknown component '" + typeName + "' in " + path); continue; }
                    // A component RequireComponent already added is used for its own entry.
                    Component c = null;
                    foreach (Component existing in go.m_components)
                        if (existing.GetType() == type && !claimed.Contains(existing)) { c = existing; break; }
                    c = c ?? go.AddComponent(type);
                    // An entry typed RectTransform always gets the object's own transform, so that
                    // entry's fields are set on that transform.
                    if (type == typeof(RectTransform)) c = go.transform;
                    claimed.Add(c);
                    if (entry.TryGetProperty("fields", out JsonElement fields)) pending.Add((c, fields));
                }
            if (json.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray())
                    BuildObject(child, go.transform, "GameObject", pending, path);
            return go;
        }

        // Sets fields (public or private, inherited included) or settable properties from a JSON object.
        static void SetFields(object target, JsonElement fields, GameObject root, string path)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                try
                {
                    FieldInfo f = null;
                    for (Type k = target.GetType(); k != null && f == null; k = k.BaseType) f = k.GetField(p.Name, Flags);
                    if (f != null) { f.SetValue(target, Convert(p.Value, f.FieldType, root, path)); continue; }
                    PropertyInfo prop = target.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (prop != null && prop.CanWrite) { prop.SetValue(target, Convert(p.Value, prop.PropertyType, root, path)); continue; }
                    Debug.LogWarning("Resources: " + target.GetType().Name + " has no field '" + p.Name + "' (" + path + ")");
                }
                catch (Exception e)
                {
                    Debug.LogError("Resources: can't set " + target.GetType().Name + "." + p.Name + " (" + path + "): " + e.Message);
                }
            }
        }

        static object Convert(JsonElement v, Type t, GameObject root, string path)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t == typeof(bool)) return v.GetBoolean();
            // JSON numbers are read as doubles and then rounded to the target type by
            // System.Convert, so 2.7 given for an int field becomes 3.
            if (t.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t == typeof(object))
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Number ? v.GetDouble()
                    : v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False ? (object)v.GetBoolean() : v.GetRawText();
            if (typeof(Object).IsAssignableFrom(t)) return Reference(v.GetString(), t, root);
            if (v.ValueKind == JsonValueKind.Array)
            {
                List<JsonElement> items = new List<JsonElement>(v.EnumerateArray());
                if (t.IsArray)
                {
                    Array a = Array.CreateInstance(t.GetElementType(), items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(Convert(items[i], t.GetElementType(), root, path), i);
                    return a;
                }
                if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType)
                {
                    IList list = (IList)Activator.CreateInstance(t);
                    foreach (JsonElement item in items) list.Add(Convert(item, t.GetGenericArguments()[0], root, path));
                    return list;
                }
                float F(int i, float d) => i < items.Count ? items[i].GetSingle() : d;
                if (t == typeof(Color)) return new Color(F(0, 0f), F(1, 0f), F(2, 0f), F(3, 1f));
                // Three items are Euler angles in degrees, as in Inspector values; any other count
                // is x, y, z, w, with w defaulting to 1.
                if (t == typeof(Quaternion))
                    return items.Count == 3 ? Quaternion.Euler(F(0, 0f), F(1, 0f), F(2, 0f)) : new Quaternion(F(0, 0f), F(1, 0f), F(2, 0f), F(3, 1f));
                // A struct of floats (vectors, Rect): its fields in declaration order.
                object s = Activator.CreateInstance(t);
                int idx = 0;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
                    if (f.FieldType == typeof(float) && idx < items.Count) f.SetValue(s, items[idx++].GetSingle());
                return s;
            }
            if (v.ValueKind == JsonValueKind.Object && typeof(IDictionary).IsAssignableFrom(t) && t.IsGenericType)
            {
                IDictionary d = (IDictionary)Activator.CreateInstance(t);
                Type[] args = t.GetGenericArguments();
                foreach (JsonProperty p in v.EnumerateObject())
                {
                    object key = args[0].IsEnum ? Enum.Parse(args[0], p.Name, true)
                        : System.Convert.ChangeType(p.Name, args[0], CultureInfo.InvariantCulture);
                    d[key] = Convert(p.Value, args[1], root, path);
                }
                return d;
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                object o = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                SetFields(o, v, root, path);
                return o;
            }
            throw new FormatException("can't read " + v.GetRawText() + " as " + t.Name);
        }

        // "#Child/Path" = a part of the same prefab ("#" the root); "@Name" = another asset by Resources path.
        static Object Reference(string s, Type t, GameObject root)
        {
            // "@" goes back through Load, so it can refer to any JSON asset or get a placeholder,
            // and a reference back to a prefab or asset already in the cache resolves to the
            // cached object.
            if (s.StartsWith("@")) return Load(s.Substring(1), t);
            if (!s.StartsWith("#") || root == null) throw new FormatException("a reference must be \"#Child/Path\" or \"@Asset\", not \"" + s + "\"");
            Transform part = s.Length == 1 ? root.transform : root.transform.Find(s.Substring(1));
            if (part == null) throw new FormatException("no part \"" + s + "\" in the prefab");
            if (t == typeof(GameObject) || t == typeof(Object)) return part.gameObject;
            return part.gameObject.GetComponent(t);
        }

        // A type by full or simple name in the loaded assemblies (the game's types first on a tie).
        internal static Type FindType(string name, Type baseType)
        {
            string key = baseType.FullName + "|" + name;
            if (s_types.TryGetValue(key, out Type found)) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                {
                    if (t == null || !baseType.IsAssignableFrom(t) || t.IsAbstract || t.FullName != name && t.Name != name) continue;
                    if (found == null || t.FullName == name || found.Assembly == typeof(Object).Assembly && found.FullName != name) found = t;
                }
            }
            return s_types[key] = found;
        }
    }
}
