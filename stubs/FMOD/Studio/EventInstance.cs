// Stand-in for FMOD.Studio.EventInstance and STOP_MODE: one instance of an event; nothing is heard and no event ends by itself. Keeps the instances that exist, whether they play and what they follow.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public struct EventInstance
    {
        public class State
        {
            public string path;
            public bool playing;
            public bool released;
            public Transform attachedTo;
        }

        /// <summary>The instances that exist: a released one goes once it is stopped.</summary>
        public static readonly List<State> Existing = new List<State>();

        internal readonly State state;

        internal EventInstance(string path)
        {
            state = new State { path = path };
            Existing.Add(state);
        }

        public void start()
        {
            if (state != null) state.playing = true;
        }

        public void stop(STOP_MODE mode)
        {
            if (state == null) return;
            state.playing = false;
            if (state.released) Existing.Remove(state);
        }

        public void release()
        {
            if (state == null) return;
            state.released = true;
            if (!state.playing) Existing.Remove(state);
        }
    }
}
