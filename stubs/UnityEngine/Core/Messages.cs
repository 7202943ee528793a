// Stand-in for Unity's script messages: finds a method by name on the most derived declaration and calls it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name)
        {
            if (s_cache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type k = type; k != null && k != typeof(MonoBehaviour) && k != typeof(ScriptableObject)
                 && k != typeof(Component) && k != typeof(Object) && found == null; k = k.BaseType)
                foreach (MethodInfo m in k.GetMethods(Flags))
                    if (m.Name == name && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length < found.GetParameters().Length))
                        found = m;
            s_cache[(type, name)] = found;
            return found;
        }

        // Calls the message if the target has it; an exception is logged (as Unity does) and the game goes on.
        internal static bool Send(object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return false;
            Call(target, m, arg);
            return true;
        }

        internal static object Call(object target, MethodInfo m, object arg)
        {
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null,
                    m.GetParameters().Length == 0 ? null : new[] { arg }, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }
    }
}
