using UnityEngine;

/// <summary>
/// Floor outlet of a room's power network. A module standing on it draws power from
/// connectedEnergyCore; isBeingUsed marks it taken.
/// </summary>
public class PowerOutlet : MonoBehaviour
{
    public bool isBeingUsed;
    public Cell gridPos;
    public ModuleEnergyCore connectedEnergyCore;

    /// <summary>
    /// A room's own outlets take their core from the room they belong to. Their grid cell is set
    /// by SpaceshipGenerator (room outlets) or ModuleOutletExtension (built ones).
    /// </summary>
    void Start()
    {
        if (connectedEnergyCore == null)
        {
            ShipRoom room = GetComponentInParent<ShipRoom>();
            if (room != null) connectedEnergyCore = room.roomCore;
        }
    }
}
