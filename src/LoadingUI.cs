using UnityEngine;

/// <summary>
/// The loading screen shown while the match scene loads.
/// </summary>
public class LoadingUI : MonoBehaviour
{
}
