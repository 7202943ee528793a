using UnityEngine;

/// <summary>
/// A cloud left by a stinky pest (tag "Cloud"). Players in the same room who stand in it get
/// tired (PlayerCharacter.OnTriggerStay). It fades away after its lifetime.
/// </summary>
public class SleepCloud : MonoBehaviour
{
    public ShipRoom room;
    public float lifetime = 3f;

    void Start()
    {
        Destroy(gameObject, lifetime);
    }
}
