// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: the parts attached to a GameObject.
using StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.m_transform;
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        internal override string GetName() => m_gameObject?.name;
        internal override void SetName(string value) { m_gameObject.name = value; }

        // Engine hooks, called before the scripts' FixedUpdate / Update on live, active (and enabled) components.
        internal virtual void EngineFixedStep(float dt) { }
        internal virtual void EngineFrame(float dt) { }

        /// <summary>
        /// Plain string comparison; Unity logs an error when the tag is not defined in the tag
        /// manager, a check this stub never makes.
        /// </summary>
        public bool CompareTag(string t) => m_gameObject.tag == t;
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();

        public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) =>
            m_gameObject.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb && m_gameObject != null && m_gameObject.m_live && m_gameObject.activeInHierarchy)
                {
                    if (value) Engine.ActivateComponent(mb); else Engine.DisableBehaviour(mb);
                }
            }
        }
        public bool isActiveAndEnabled => m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy;
    }
}
