// Stand-in for Rewired.Integration.UnityUI.RewiredStandaloneInputModule: the Rewired players allowed to drive the UI.
using UnityEngine;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
        public int[] RewiredPlayerIds = new int[] { 0, 1, 2, 3 };
    }
}
