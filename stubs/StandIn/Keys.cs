// Stand-in for the keyboard: the host presses and releases keys that UnityEngine.Input reads.
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    public static class Keys
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_previous = new HashSet<KeyCode>();

        /// <summary>Holds or releases a key; Input.GetKeyDown is true in the first frame it is held.</summary>
        public static void Set(KeyCode key, bool held)
        {
            if (held) s_held.Add(key); else s_held.Remove(key);
        }

        internal static bool Held(KeyCode key) => s_held.Contains(key);
        internal static bool Down(KeyCode key) => s_held.Contains(key) && !s_previous.Contains(key);
        internal static void EndFrame() { s_previous.Clear(); s_previous.UnionWith(s_held); }
        internal static void Clear() { s_held.Clear(); s_previous.Clear(); }
    }
}
