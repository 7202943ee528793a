// Stand-in for UnityEngine.RuntimeAnimatorController: a state machine asset (JSON) of named states with behaviours and parameter-driven transitions.
using System;

namespace UnityEngine
{
    /// <summary>
    /// JSON asset: {"type": "RuntimeAnimatorController", "fields": {"defaultState": "Idle",
    /// "states": [{"name": "Idle", "behaviours": ["CockroachStateIdle"]}],
    /// "transitions": [{"from": "Any", "to": "Stun", "trigger": "Stun"}]}}.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        public string defaultState;
        public AnimState[] states;
        public AnimTransition[] transitions;

        internal AnimState FindState(string stateName)
        {
            if (states != null)
                foreach (AnimState s in states)
                    if (s != null && s.name == stateName)
                        return s;
            return null;
        }
    }

    /// <summary>A state: its name and the StateMachineBehaviour types (simple or full names) that run while it is current.</summary>
    [Serializable]
    public class AnimState
    {
        public string name;
        public string[] behaviours;
    }

    /// <summary>
    /// A transition from a state ("Any" = from every other state) to a state. Each condition that is given must hold:
    /// `trigger` set (the trigger is consumed when the transition is taken); bool parameter `bool` equal to `value`;
    /// int parameter `int` equal to `threshold`; at least `exitTime` seconds spent in the state.
    /// A transition with no condition but exitTime leaves the state on its own.
    /// </summary>
    [Serializable]
    public class AnimTransition
    {
        public string from;
        public string to;
        public string trigger;
        public string @bool;
        public bool value = true;
        public string @int;
        public int threshold;
        public float exitTime;
    }
}
