using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// All rooms of the generated ship and the lookups from a position or a grid cell to its room.
/// Cells given to the Cell lookups are dirt-grid cells (PaintDirtManager), except IsWallOrDoor,
/// which takes a construction-grid cell (ConstructionGrid).
/// </summary>
public class RoomManager : Singleton<RoomManager>
{
    public List<ShipRoom> Rooms = new List<ShipRoom>();
    public ShipRoom entranceRoom;
    public ShipRoom lastOpened;
    /// <summary>Raised when a room is opened up (its fog lifts).</summary>
    public UnityAction areaChangedCallback;

    /// <summary>Rooms that have an energy core, the ones to power up.</summary>
    public int RoomCount
    {
        get { return Rooms.Count(r => r.roomCore != null); }
    }

    public int RoomOnCount
    {
        get { return Rooms.Count(r => r.roomCore != null && r.roomCore.isOn); }
    }

    public ShipRoom GetRoomThatContains(Vector3 position)
    {
        return GetRoomThatContains(DirtCell(position));
    }

    /// <summary>
    /// The room holding the position, or else the nearest room with a floor cell within `radius`
    /// dirt cells of it.
    /// </summary>
    public ShipRoom GetRoomThatContains(Vector3 position, int radius)
    {
        Cell cell = DirtCell(position);
        ShipRoom room = GetRoomThatContains(cell);
        if (room == null)
            room = GetCloseRoomInRadius(cell, radius);
        return room;
    }

    public ShipRoom GetRoomThatContains(Cell dirtCell)
    {
        foreach (ShipRoom room in Rooms)
        {
            if (room.dirtGrid != null && room.dirtGrid.ContainsKey(dirtCell))
                return room;
        }

        return null;
    }

    /// <summary>
    /// The room owning the floor cell nearest to `dirtCell`, looking no farther than `radius`
    /// cells; null when no room is that close.
    /// </summary>
    public ShipRoom GetCloseRoomInRadius(Cell dirtCell, int radius)
    {
        ShipRoom closest = null;
        float closestDistance = float.MaxValue;

        for (int x = -radius; x <= radius; x++)
        {
            for (int y = -radius; y <= radius; y++)
            {
                float distance = Mathf.Sqrt(x * x + y * y);
                if (distance > radius || distance >= closestDistance)
                    continue;

                ShipRoom room = GetRoomThatContains(new Cell(dirtCell.x + x, dirtCell.y + y));
                if (room != null)
                {
                    closest = room;
                    closestDistance = distance;
                }
            }
        }

        return closest;
    }

    public bool IsWallOrDoor(Cell gridCell)
    {
        foreach (ShipRoom room in Rooms)
        {
            if (room.wallCellsHashSet.Contains(gridCell) || room.doorsCellsHashSet.Contains(gridCell))
                return true;
        }

        return false;
    }

    public void RoomOpened(ShipRoom room)
    {
        lastOpened = room;
        if (areaChangedCallback != null)
            areaChangedCallback();
    }

    static Cell DirtCell(Vector3 position)
    {
        return new Cell(Mathf.RoundToInt(position.x / PaintDirtManager.cellSize), Mathf.RoundToInt(position.z / PaintDirtManager.cellSize));
    }
}
