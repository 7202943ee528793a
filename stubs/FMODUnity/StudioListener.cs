// Stand-in for FMODUnity.StudioListener: while enabled it takes its listener slot in RuntimeManager.HasListener.
using UnityEngine;

namespace FMODUnity
{
    public class StudioListener : MonoBehaviour
    {
        public int ListenerNumber;

        void OnEnable()
        {
            RuntimeManager.HasListener[ListenerNumber] = true;
        }

        void OnDisable()
        {
            RuntimeManager.HasListener[ListenerNumber] = false;
        }
    }
}
