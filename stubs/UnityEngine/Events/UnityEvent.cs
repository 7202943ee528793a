// Stand-in for UnityEngine.Events.UnityEvent / UnityEvent<T0>: a list of runtime listeners run in order by Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        // Runtime listeners are not serialized, so a copied event (Instantiate) starts without them, as in Unity.
        [NonSerialized] List<UnityAction> m_Calls;
        List<UnityAction> Calls { get { return m_Calls ?? (m_Calls = new List<UnityAction>()); } }

        public void AddListener(UnityAction call) { Calls.Add(call); }

        public void Invoke()
        {
            // A copy, so listeners may add or remove listeners while running.
            foreach (UnityAction call in Calls.ToArray())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> m_Calls;
        List<UnityAction<T0>> Calls { get { return m_Calls ?? (m_Calls = new List<UnityAction<T0>>()); } }

        public void AddListener(UnityAction<T0> call) { Calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls.ToArray())
                call(arg0);
        }
    }
}
