using UnityEngine;

/// <summary>
/// Marks the object that holds a room's lights; ShipRoom finds it among its children.
/// </summary>
public class LightingRoom : MonoBehaviour
{
}
