// Stand-in for FMODUnity.RuntimeManager: plays nothing; keeps which of the 8 listener slots are taken.
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        public static readonly bool[] HasListener = new bool[8];

        static RuntimeManager()
        {
            StandIn.Engine.OnReset += () => { System.Array.Clear(HasListener, 0, HasListener.Length); OneShots.Clear(); };
        }

        /// <summary>The one-shots played since the last reset: no sound device here, so they are only listed.</summary>
        public static readonly System.Collections.Generic.List<string> OneShots = new System.Collections.Generic.List<string>();

        public static void PlayOneShot(string path, Vector3 position)
        {
            OneShots.Add(path);
        }
    }
}
