/*
 * Places an extra power outlet with up to four short wires in the room it is built in. OnConstruct
 * registers the outlet and all four wires with the first room GetCurrentRoom returns and with that
 * room's core, matches each wire to the core's on state, then shows only the wires that have a
 * neighbour to connect to. OnPreview runs the same wire check at the hovered cell so the preview
 * matches what gets built.
 */
using UnityEngine;

public class ModuleOutletExtension : Constructable
{
    public PowerWire upWire;
    public PowerWire downWire;
    public PowerWire leftWire;
    public PowerWire rightWire;

    public PowerOutlet outlet;
    
    public override void OnConstruct()
    {
        // Only the first room returned is used; the outlet's grid cell comes from this object's
        // world position.
        ShipRoom room = GetCurrentRoom()[0];

        room.outlets.Add(outlet);
        outlet.isBeingUsed = false;
        outlet.gridPos = ConstructionGrid.WorldToGrid(transform.position);
        powerOutlet = outlet;
        outlet.connectedEnergyCore = room.roomCore;
        outlet.enabled = true;
        
        upWire.core = room.roomCore;
        downWire.core = room.roomCore;
        leftWire.core = room.roomCore;
        rightWire.core = room.roomCore;

        // The wires copy the core's on state at build time.
        upWire.SetState(room.roomCore.isOn);
        downWire.SetState(room.roomCore.isOn);
        leftWire.SetState(room.roomCore.isOn);
        rightWire.SetState(room.roomCore.isOn);

        // All four wires are registered with the core even if ActivateWires then hides some of
        // them.
        room.roomCore.powerWires.Add(upWire);
        room.roomCore.powerWires.Add(downWire);
        room.roomCore.powerWires.Add(leftWire);
        room.roomCore.powerWires.Add(rightWire);

        ActivateWires(ConstructionGrid.WorldToGrid(transform.position));
    }
    
    public override void OnPreview(Cell gridCell)
    {
        outlet.gameObject.SetActive(true);
        // Rotation is zeroed so the object is unrotated while wires are chosen by world direction.
        transform.eulerAngles = Vector3.zero;
        ActivateWires(gridCell);
    }

    /// <summary>
    /// Neighbour cells are found by stepping one cell width in each direction. Wires are hidden on
    /// walls, on doors and outside rooms.
    /// </summary>
    void ActivateWires(Cell gridCell)
    {
        Vector3 worldPos = ConstructionGrid.GridToWorld(gridCell);
        // A cell on a wall or door, or one GetRoomThatContains with argument 2 finds no room for,
        // hides all four wires.
        if (RoomManager.Instance.IsWallOrDoor(gridCell) || RoomManager.Instance.GetRoomThatContains(worldPos, 2) == null)
        {
            upWire.gameObject.SetActive(false);
            downWire.gameObject.SetActive(false);
            leftWire.gameObject.SetActive(false);
            rightWire.gameObject.SetActive(false);
            return;
        }

        Cell upCell = ConstructionGrid.WorldToGrid(worldPos + Vector3.forward * ConstructionGrid.cellsize);
        GridState upState = ConstructionGrid.Instance.GetGridState(constructionTier, upCell);
        // A wire shows only when its neighbour cell in the same tier holds an outlet or is
        // occupied and is not a wall or door; e.g. an empty cell ahead keeps upWire hidden.
        bool upWireActive = ((upState == GridState.Outlet || upState == GridState.Occupied) && !RoomManager.Instance.IsWallOrDoor(upCell));
        upWire.gameObject.SetActive(upWireActive);
        
        Cell downCell = ConstructionGrid.WorldToGrid(worldPos - Vector3.forward * ConstructionGrid.cellsize);
        GridState downState = ConstructionGrid.Instance.GetGridState(constructionTier, downCell);
        bool downWireActive = ((downState == GridState.Outlet || downState == GridState.Occupied) && !RoomManager.Instance.IsWallOrDoor(downCell));
        downWire.gameObject.SetActive(downWireActive);
        
        Cell leftCell = ConstructionGrid.WorldToGrid(worldPos + Vector3.left * ConstructionGrid.cellsize);
        GridState leftState = ConstructionGrid.Instance.GetGridState(constructionTier, leftCell);
        bool leftWireActive = ((leftState == GridState.Outlet || leftState == GridState.Occupied) && !RoomManager.Instance.IsWallOrDoor(leftCell));
        leftWire.gameObject.SetActive(leftWireActive);
        
        // Subtracting Vector3.left steps one cell to the right.
        Cell rightCell = ConstructionGrid.WorldToGrid(worldPos - Vector3.left * ConstructionGrid.cellsize);
        GridState rightState = ConstructionGrid.Instance.GetGridState(constructionTier, rightCell);
        bool rightWireActive = ((rightState == GridState.Outlet || rightState == GridState.Occupied) && !RoomManager.Instance.IsWallOrDoor(rightCell));
        rightWire.gameObject.SetActive(rightWireActive);
    }
}
