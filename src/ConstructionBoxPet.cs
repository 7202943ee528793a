using UnityEngine;

/// <summary>
/// Marks the construction box of a pet bed; the shop values it at 0.
/// </summary>
public class ConstructionBoxPet : MonoBehaviour
{
}
