/*
 * Remembers which Player-tagged character is inside this trigger, and exposes it together with a
 * fixed interaction point.
 */
using UnityEngine;
public class DoorTrigger : MonoBehaviour
{
    [SerializeField]
    private Transform playerInteractPosition;

    private Character nearbyPlayer;

    public Transform PlayerInteractPosition
    {
        get
        {
            return playerInteractPosition;
        }
    }

    public Character NearbyPlayer
    {
        get
        {
            return nearbyPlayer;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Only one character is held; a later entrant replaces the earlier one.
            nearbyPlayer = other.GetComponent<Character>();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Character player = other.GetComponent<Character>();
            // Cleared only when the stored character leaves, so another player leaving does not
            // wipe it.
            if (nearbyPlayer && nearbyPlayer == player)
            {
                nearbyPlayer = null;
            }
        }
    }
}
