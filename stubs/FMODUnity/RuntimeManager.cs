// Stand-in for FMODUnity.RuntimeManager: plays nothing; keeps which of the 8 listener slots are taken.
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        public static readonly bool[] HasListener = new bool[8];

        static RuntimeManager()
        {
            StandIn.Engine.OnReset += () => System.Array.Clear(HasListener, 0, HasListener.Length);
        }

        // No sound device here: a one-shot is fire and forget.
        public static void PlayOneShot(string path, Vector3 position)
        {
        }
    }
}
