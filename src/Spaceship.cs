using UnityEngine;

/// <summary>
/// The ship of the current level: holds its generator and is the parent of the ship's parts.
/// </summary>
public class Spaceship : MonoBehaviour
{
    public static Spaceship Instance;

    public SpaceshipGenerator generator;
    public bool IsTutorialLevel;

    void Awake()
    {
        Instance = this;
        if (generator == null)
            generator = GetComponent<SpaceshipGenerator>();
    }
}
