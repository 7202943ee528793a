// Stand-in for UnityEngine.Input and KeyCode: the keyboard as StandIn.Keys holds it.
using StandIn;

namespace UnityEngine
{
    public static class Input
    {
        public static bool GetKey(KeyCode key) => Keys.Held(key);
        public static bool GetKeyDown(KeyCode key) => Keys.Down(key);
    }

    // Unity's key codes (same numbers).
    public enum KeyCode
    {
        Return = 13, Escape = 27,
        Comma = 44, Minus = 45, Period = 46,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Equals = 61,
        M = 109, N = 110, P = 112, T = 116,
        F1 = 282, F2, F3, F4, F5, F6, F8 = 289, F9,
        LeftShift = 304
    }
}
