// Stand-in for Rewired.Player: button and axis queries by action name or id, read from StandIn.Pads; the system player combines all pads.
using System.Collections.Generic;
using StandIn;

namespace Rewired
{
    public class Player
    {
        public readonly int id;
        public readonly ControllerHelper controllers;
        readonly int[] pads;

        internal Player(int id, bool system)
        {
            this.id = id;
            pads = system ? new[] { 0, 1, 2, 3 } : new[] { id };
            controllers = new ControllerHelper(system ? null : new Joystick());
        }

        public bool GetButton(int actionId)
        {
            foreach (int p in pads) if (Pads.Held(p, actionId)) return true;
            return false;
        }

        public bool GetButtonDown(int actionId)
        {
            foreach (int p in pads) if (Pads.Down(p, actionId)) return true;
            return false;
        }

        public bool GetButtonDown(string actionName) { return GetButtonDown(Pads.ActionId(actionName)); }

        public bool GetAnyButtonDown()
        {
            foreach (int p in pads) if (Pads.AnyDown(p)) return true;
            return false;
        }

        // True while the button is held once the hold has lasted the short press time.
        public bool GetButtonShortPress(int actionId)
        {
            foreach (int p in pads) if (Pads.HeldFor(p, actionId, Pads.ShortPressTime)) return true;
            return false;
        }

        // True the frame the hold reaches the short press time.
        public bool GetButtonShortPressDown(int actionId)
        {
            foreach (int p in pads) if (Pads.ReachedHold(p, actionId, Pads.ShortPressTime)) return true;
            return false;
        }

        // True the frame the button is released after a short press.
        public bool GetButtonShortPressUp(int actionId)
        {
            foreach (int p in pads) if (Pads.ReleasedAfter(p, actionId, Pads.ShortPressTime)) return true;
            return false;
        }

        // True while the button has been held at least the given time.
        public bool GetButtonTimedPress(string actionName, float time)
        {
            int actionId = Pads.ActionId(actionName);
            foreach (int p in pads) if (Pads.HeldFor(p, actionId, time)) return true;
            return false;
        }

        // The system player answers with the largest tilt of any pad.
        public float GetAxis(int actionId)
        {
            float value = 0f;
            foreach (int p in pads)
            {
                float v = Pads.Axis(p, actionId);
                if (System.Math.Abs(v) > System.Math.Abs(value)) value = v;
            }
            return value;
        }

        public float GetAxis(string actionName) { return GetAxis(Pads.ActionId(actionName)); }

        // No motors here.
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
        }

        public class ControllerHelper
        {
            public readonly List<Joystick> Joysticks = new List<Joystick>();

            internal ControllerHelper(Joystick joystick)
            {
                if (joystick != null) Joysticks.Add(joystick);
            }

            public int joystickCount { get { return Joysticks.Count; } }

            public Controller GetLastActiveController()
            {
                return Joysticks.Count > 0 ? Joysticks[0] : null;
            }
        }
    }
}
