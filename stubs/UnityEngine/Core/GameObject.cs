// Stand-in for UnityEngine.GameObject: components, active state through the hierarchy, tag, layer, Find, SendMessage.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Set while Resources builds a prefab: objects made then are assets (not in the scene, no lifecycle).
        internal static int s_assetMode;
        // Set while Instantiate builds a copy: objects join the scene only when the copy is complete.
        internal static int s_buildMode;

        internal bool m_isAsset;     // part of a loaded prefab
        internal bool m_live;        // in the scene (registered with the engine)
        internal bool m_keep;        // DontDestroyOnLoad (on roots)
        bool m_activeSelf = true;
        internal Transform m_transform;
        internal readonly List<Component> m_components = new List<Component>();

        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when a tag that is not defined
        /// in the tag manager is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
        /// others.
        /// </summary>
        public int layer { get; set; }

        public GameObject(string name)
        {
            this.name = name;
            m_isAsset = s_assetMode > 0;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (!m_isAsset && s_buildMode == 0) { Engine.Register(this); Engine.Register(m_transform); }
        }

        public GameObject gameObject => this;
        public Transform transform => m_transform;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy =>
            m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (m_live && was != activeInHierarchy)
            {
                if (value) Engine.Activate(this); else Engine.Deactivate(this);
            }
        }

        // ---- Components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_transform;
            if (type == typeof(RectTransform)) return m_transform as RectTransform ?? SwapToRectTransform();
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type r in new[] { req.m_Type0, req.m_Type1 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            Component c = (Component)Activator.CreateInstance(type, true);
            Cloner.InitSerialized(c);
            c.m_gameObject = this;
            m_components.Add(c);
            if (m_live)
            {
                Engine.Register(c);
                if (activeInHierarchy) Engine.ActivateComponent(c);
            }
            return c;
        }

        internal RectTransform SwapToRectTransform()
        {
            Transform old = m_transform;
            RectTransform rt = new RectTransform();
            rt.m_gameObject = this;
            rt.CopyFrom(old);
            m_components[m_components.IndexOf(old)] = rt;
            m_transform = rt;
            if (m_live) { old.m_destroyed = true; Engine.Register(rt); }
            return rt;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_components) if (c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            // As in Unity, the object asked is searched even when inactive; its children only when active.
            foreach (Component c in m_components) if (c is T t) list.Add(t);
            foreach (Transform child in m_transform.m_children) Collect(child.m_gameObject, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_components) if (c is T t) list.Add(t);
            foreach (Transform child in go.m_transform.m_children) Collect(child.m_gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                T c = t.m_gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        // ---- Messages ----
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in m_components.ToArray())
                    if (c is MonoBehaviour && !c.m_destroyed && Messages.Send(c, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }

        // ---- Find: an active live object by name, or by path from a root ("A/B") ----
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (name.IndexOf('/') < 0) { if (go.name == name) return go; continue; }
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                if (go.m_transform.m_parent == null && go.name == path.Substring(0, slash))
                {
                    Transform t = go.m_transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
