using UnityEngine;

/// <summary>
/// Marks a shop entry that delivers a random unlocked item of its category.
/// </summary>
public class RandomObject : MonoBehaviour
{
}
