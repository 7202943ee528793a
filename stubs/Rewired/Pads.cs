// Stand-in for the gamepads behind Rewired: the host sets buttons and axes per player, Rewired.Player reads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace StandIn
{
    public static class Pads
    {
        public const float ShortPressTime = 0.25f;
        const float TimeEpsilon = 0.0001f;

        class ButtonState
        {
            public bool set, now, prev;
            public float heldTime, prevHeldTime;
        }

        static readonly Dictionary<string, int> actionIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<long, ButtonState> buttons = new Dictionary<long, ButtonState>();
        static readonly Dictionary<long, float> axes = new Dictionary<long, float>();

        static Pads()
        {
            // Action names resolve only through this JSON table, and with no file only numeric ids
            // work. Rewired takes its actions from its Input Manager configuration.
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "RewiredActions.json");
            if (File.Exists(path))
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (JsonElement action in doc.RootElement.GetProperty("actions").EnumerateArray())
                    {
                        actionIds[action.GetProperty("name").GetString()] = action.GetProperty("id").GetInt32();
                    }
                }
            }
            Engine.OnFrame += Tick;
            Engine.OnReset += Clear;
        }

        public static void SetButton(int player, string action, bool held)
        {
            State(player, ActionId(action)).set = held;
        }

        public static void SetAxis(int player, string action, float value)
        {
            axes[Key(player, ActionId(action))] = value;
        }

        // An action by name (from the table) or by its numeric id.
        public static int ActionId(string action)
        {
            int id;
            if (int.TryParse(action, out id)) return id;
            if (actionIds.TryGetValue(action, out id)) return id;
            throw new ArgumentException("Unknown Rewired action: " + action);
        }

        internal static bool Held(int player, int action)
        {
            ButtonState s;
            return buttons.TryGetValue(Key(player, action), out s) && s.now;
        }

        internal static bool Down(int player, int action)
        {
            ButtonState s;
            return buttons.TryGetValue(Key(player, action), out s) && s.now && !s.prev;
        }

        internal static bool AnyDown(int player)
        {
            foreach (KeyValuePair<long, ButtonState> pair in buttons)
            {
                if ((int)(pair.Key >> 32) == player && pair.Value.now && !pair.Value.prev) return true;
            }
            return false;
        }

        // Held continuously for at least the given time (counting this frame).
        internal static bool HeldFor(int player, int action, float seconds)
        {
            ButtonState s;
            return buttons.TryGetValue(Key(player, action), out s) && s.now && s.heldTime >= seconds - TimeEpsilon;
        }

        // The frame the hold reaches the given time.
        internal static bool ReachedHold(int player, int action, float seconds)
        {
            ButtonState s;
            return buttons.TryGetValue(Key(player, action), out s) && s.now
                && s.heldTime >= seconds - TimeEpsilon && !(s.prev && s.prevHeldTime >= seconds - TimeEpsilon);
        }

        // The frame of release after a hold of at least the given time.
        internal static bool ReleasedAfter(int player, int action, float seconds)
        {
            ButtonState s;
            return buttons.TryGetValue(Key(player, action), out s) && !s.now && s.prev && s.prevHeldTime >= seconds - TimeEpsilon;
        }

        internal static float Axis(int player, int action)
        {
            float v;
            return axes.TryGetValue(Key(player, action), out v) ? v : 0f;
        }

        static ButtonState State(int player, int action)
        {
            ButtonState s;
            if (!buttons.TryGetValue(Key(player, action), out s))
            {
                s = new ButtonState();
                buttons[Key(player, action)] = s;
            }
            return s;
        }

        static long Key(int player, int action)
        {
            return ((long)player << 32) | (uint)action;
        }

        static void Tick(float dt)
        {
            foreach (ButtonState s in buttons.Values)
            {
                s.prev = s.now;
                s.prevHeldTime = s.heldTime;
                s.now = s.set;
                s.heldTime = s.now ? (s.prev ? s.heldTime : 0f) + dt : 0f;
            }
        }

        static void Clear()
        {
            buttons.Clear();
            axes.Clear();
            Rewired.ReInput.ResetPlayers();
        }
    }
}
