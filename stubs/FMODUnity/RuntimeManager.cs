// Stand-in for FMODUnity.RuntimeManager: plays nothing; keeps which of the 8 listener slots are taken and hands out event instances, buses and the Studio system.
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        public static readonly bool[] HasListener = new bool[8];

        static RuntimeManager()
        {
            StandIn.Engine.OnReset += () =>
            {
                System.Array.Clear(HasListener, 0, HasListener.Length);
                FMOD.Studio.EventInstance.Existing.Clear();
                FMOD.Studio.Bus.Muted.Clear();
                FMOD.Studio.System.parameters.Clear();
            };
        }

        public static FMOD.Studio.System StudioSystem
        {
            get { return new FMOD.Studio.System(); }
        }

        public static FMOD.Studio.EventInstance CreateInstance(string path)
        {
            return new FMOD.Studio.EventInstance(path);
        }

        public static void AttachInstanceToGameObject(FMOD.Studio.EventInstance instance, Transform transform)
        {
            instance.state.attachedTo = transform;
        }

        public static FMOD.Studio.Bus GetBus(string path)
        {
            return new FMOD.Studio.Bus(path);
        }

        /// <summary>Started and released at once: the instance stays until stopped, and nothing stops it.</summary>
        public static void PlayOneShot(string path, Vector3 position)
        {
            FMOD.Studio.EventInstance instance = CreateInstance(path);
            instance.start();
            instance.release();
        }
    }
}
