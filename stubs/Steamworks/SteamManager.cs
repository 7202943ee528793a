// Stand-in for Steamworks.NET's SteamManager script: no Steam client runs here, so it never initializes.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized { get { return false; } }
}
