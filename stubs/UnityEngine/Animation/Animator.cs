// Stand-in for UnityEngine.Animator: keeps parameters by name and, with a controller, runs its states' StateMachineBehaviours and transitions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Parameters need no declaration: a missing one reads as false / 0. Each frame (while enabled) the current state's
    /// transitions are checked, "Any" ones first, in file order; at most one is taken per frame and it is instant:
    /// OnStateExit of the old state's behaviours, then OnStateEnter of the new one's. With no transition taken the
    /// state's behaviours get OnStateUpdate. The default state is entered on the first frame. "Any" transitions never
    /// lead back into the current state. As with Unity's default, an Animator that was off (disabled or its object
    /// inactive) for a frame or more resets when it runs again: parameters cleared, the default state entered anew
    /// (the old state gets no OnStateExit). Bools and triggers share one set of names, as Unity's parameters do. Behaviours are made per Animator: a behaviours entry is a type name, or
    /// "@Path" of a behaviour asset ({"type": "CockroachStateIdle", "fields": {...}}) copied for each Animator.
    /// </summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;

        // A parameter's value (bools and triggers 1 or 0) and the frame it was set in.
        struct Param
        {
            public float value;
            public int frame;
        }

        // Runtime state: a copy made by Instantiate starts without it, as in Unity.
        [NonSerialized] Dictionary<string, Param> m_Params = new Dictionary<string, Param>();
        [NonSerialized] RuntimeAnimatorController m_Built;
        [NonSerialized] Dictionary<string, List<StateMachineBehaviour>> m_Behaviours;
        [NonSerialized] AnimState m_State;
        [NonSerialized] float m_StateTime;
        [NonSerialized] int m_LastFrame = -1;

        void Set(string name, float value) { m_Params[name] = new Param { value = value, frame = Time.frameCount }; }
        float Get(string name) { Param p; return m_Params.TryGetValue(name, out p) ? p.value : 0f; }

        public void SetBool(string name, bool value) { Set(name, value ? 1f : 0f); }
        public bool GetBool(string name) { return Get(name) != 0f; }
        public void SetInteger(string name, int value) { Set(name, value); }
        public int GetInteger(string name) { return (int)Get(name); }
        public void SetFloat(string name, float value) { Set(name, value); }
        public float GetFloat(string name) { return Get(name); }
        public void SetTrigger(string name) { Set(name, 1f); }
        public void ResetTrigger(string name) { Set(name, 0f); }

        /// <summary>
        /// Unity's reset on enable: no current state (the default one is entered next), parameters back to defaults
        /// except those set since the Animator last ran (set after it was switched back on).
        /// </summary>
        void ResetState()
        {
            m_State = null;
            foreach (string name in new List<string>(m_Params.Keys))
                if (m_Params[name].frame <= m_LastFrame)
                    m_Params.Remove(name);
        }

        internal override void EngineFrame(float dt)
        {
            // A frame without this call means the Animator was off (disabled or its object inactive): it resets.
            if (m_LastFrame >= 0 && m_LastFrame < Time.frameCount - 1)
                ResetState();
            m_LastFrame = Time.frameCount;

            RuntimeAnimatorController controller = runtimeAnimatorController;
            if (controller == null)
                return;
            if (!ReferenceEquals(controller, m_Built))
            {
                m_Built = controller;
                m_Behaviours = new Dictionary<string, List<StateMachineBehaviour>>();
                m_State = null;
            }

            if (m_State == null)
            {
                AnimState first = controller.FindState(controller.defaultState);
                if (first == null)
                    return;
                Enter(first);
                return;
            }

            m_StateTime += dt;
            AnimTransition taken = FindTransition(controller, "Any") ?? FindTransition(controller, m_State.name);
            if (taken != null)
            {
                AnimState next = controller.FindState(taken.to);
                if (!string.IsNullOrEmpty(taken.trigger))
                    ResetTrigger(taken.trigger);
                if (next != null)
                {
                    AnimState old = m_State;
                    foreach (StateMachineBehaviour b in BehavioursOf(old))
                        b.OnStateExit(this, default(AnimatorStateInfo), 0);
                    if (this == null || !isActiveAndEnabled || m_State != old)
                        return;
                    Enter(next);
                    return;
                }
            }

            AnimState current = m_State;
            foreach (StateMachineBehaviour b in BehavioursOf(current))
            {
                if (m_State != current)
                    break;
                b.OnStateUpdate(this, default(AnimatorStateInfo), 0);
            }
        }

        void Enter(AnimState state)
        {
            m_State = state;
            m_StateTime = 0f;
            foreach (StateMachineBehaviour b in BehavioursOf(state))
            {
                if (m_State != state)
                    break;
                b.OnStateEnter(this, default(AnimatorStateInfo), 0);
            }
        }

        AnimTransition FindTransition(RuntimeAnimatorController controller, string from)
        {
            if (controller.transitions == null)
                return null;
            foreach (AnimTransition t in controller.transitions)
            {
                if (t == null || t.from != from)
                    continue;
                if (from == "Any" && t.to == m_State.name)
                    continue;
                if (Holds(t))
                    return t;
            }
            return null;
        }

        bool Holds(AnimTransition t)
        {
            if (!string.IsNullOrEmpty(t.trigger) && !GetBool(t.trigger))
                return false;
            if (!string.IsNullOrEmpty(t.@bool) && GetBool(t.@bool) != t.value)
                return false;
            if (!string.IsNullOrEmpty(t.@int) && GetInteger(t.@int) != t.threshold)
                return false;
            return m_StateTime >= t.exitTime;
        }

        /// <summary>This Animator's own instances of the state's behaviours, made on first use.</summary>
        List<StateMachineBehaviour> BehavioursOf(AnimState state)
        {
            List<StateMachineBehaviour> list;
            string key = state.name ?? string.Empty;
            if (m_Behaviours.TryGetValue(key, out list))
                return list;
            list = new List<StateMachineBehaviour>();
            if (state.behaviours != null)
            {
                foreach (string entry in state.behaviours)
                {
                    StateMachineBehaviour b = null;
                    if (entry.StartsWith("@"))
                    {
                        // A behaviour asset with tuned fields: each Animator gets its own copy.
                        StateMachineBehaviour asset = Resources.Load<StateMachineBehaviour>(entry.Substring(1));
                        if (asset != null)
                            b = Instantiate(asset);
                    }
                    else
                    {
                        Type type = Resources.FindType(entry, typeof(StateMachineBehaviour));
                        if (type != null)
                            b = (StateMachineBehaviour)ScriptableObject.CreateInstance(type);
                    }
                    if (b == null)
                        Debug.LogError("Animator: no StateMachineBehaviour '" + entry + "' for state " + state.name);
                    else
                        list.Add(b);
                }
            }
            m_Behaviours[key] = list;
            return list;
        }
    }
}
